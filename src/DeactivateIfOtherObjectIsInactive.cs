/*
 * Hides this object when targetObject is inactive in the hierarchy. It checks 0.15 s and 0.3 s
 * after Start, and with checkAllTheTime set, every 0.15 s after that.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DeactivateIfOtherObjectIsInactive : MonoBehaviour
{
    public GameObject targetObject;
    public bool checkAllTheTime;

    IEnumerator Start()
    {
        yield return gameTime.WaitForSeconds(0.15f);
        if(targetObject.activeInHierarchy == false)
        {
            // Deactivating this GameObject also stops this coroutine, so no further checks run.
            gameObject.SetActive(false);
        }
        yield return gameTime.WaitForSeconds(0.15f);
        if (targetObject.activeInHierarchy == false)
        {
            gameObject.SetActive(false);
        }

        if (checkAllTheTime)
        {
            while (true)
            {
                yield return gameTime.WaitForSeconds(0.15f);
                if (targetObject.activeInHierarchy == false)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
