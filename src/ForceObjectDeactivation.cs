/*
 * Turns off every object in targets 0.1 seconds after each enable of this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForceObjectDeactivation : MonoBehaviour 
{

    public GameObject[] targets;
    public void OnEnable()
    {
        DeactivateObjects();
    }
    public void DeactivateObjects()
    {
        StartCoroutine("DelayedOnEnable");
    }
    IEnumerator DelayedOnEnable() 
    {
        yield return new WaitForSeconds(0.1f);
        foreach(GameObject target in targets)
        {
            target.SetActive(false); 
        }
    }
}
