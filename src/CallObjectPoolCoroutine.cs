using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Requirements for the Call Object Pool coroutine
[System.Serializable]
public class ObjectPoolTarget {
    public ObjectPool myPool;
    public Transform targetPosition;
    /// <summary>
    /// Seconds to wait after spawning this target before moving on to the next one.
    /// </summary>
    public float timeAfter;
}

/// <summary>
/// Spawns pooled objects from each target in turn on every enable, with a wait after each spawn,
/// repeating maxLoops times.
/// </summary>
public class CallObjectPoolCoroutine : MonoBehaviour {

    //List of Targets
    public ObjectPoolTarget[] myTargets;

    //Is Coroutine time independent?
    public bool timeIndependent;

    private Transform myTransform;
    //How many loops were executed?
    private int currentLoop = 0;
    //How many loops the coroutine will execute
    public int maxLoops = -1;
       
    // Use this for initialization
    public void OnEnable () {

        if (this.myTransform == null) {
            myTransform = this.transform;
        }
        // The coroutine is started by name, so StopAllCoroutines in OnDisable ends it.
        currentLoop = 0;
        StartCoroutine ("Cycle");
    }
	
    public void OnDisable () {
		StopAllCoroutines ();
	}

	public IEnumerator Cycle() {
		do {
			if (myTargets.Length == 0) {
				// An empty list ends the coroutine; without this, an endless loop would repeat
				// with no yield and freeze the frame.
				yield break;
			}
            for (int i = 0; i < myTargets.Length; i++) {
                if (myTargets[i].myPool != null) {
                    // The object is taken inactive and then positioned, so it is enabled at its
                    // final place.
                    Transform thisTransform = myTargets[i].myPool.activateObject (false).transform;
                    if (myTargets [i].targetPosition != null) {
                        thisTransform.transform.position = myTargets [i].targetPosition.position;
                    }
                    else{
                        thisTransform.transform.position =myTransform.position;
                    }

                    thisTransform.gameObject.SetActive (true);

                }
                if (timeIndependent){
                    // The unscaled wait runs as a nested coroutine so timing ignores gameplay time
                    // scaling.
                    yield return StartCoroutine(gameTime.IndependentWaitSeconds(myTargets[i].timeAfter));
                }else {
                    yield return gameTime.WaitForSeconds(myTargets[i].timeAfter);
                }
            }
			// currentLoop is reset on every enable, so each run counts its loops from zero.
			currentLoop++;
		} while (currentLoop< maxLoops || maxLoops<= 0);
	}
}
