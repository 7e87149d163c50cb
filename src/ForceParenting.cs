/*
 * Moves this object under targetParent whenever it is enabled.
 */
using UnityEngine;

public class ForceParenting : MonoBehaviour {

	public void OnEnable () 
    {
        transform.parent = targetParent;
	}

    public Transform targetParent;
}
