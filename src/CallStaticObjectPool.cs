using UnityEngine;

public class CallStaticObjectPool : MonoBehaviour {

    public Transform targetPosition;
    public SortingObject copyObject;
	public ObjectPool targetPool;
	public string poolName;
	public bool applyRotation;
	public bool callOnEnable;
	public bool callOnDisable;

	public void ActivateObject()
	{
		if (targetPool == null) {
			// The pool is looked up by name only once and then cached in targetPool.
			targetPool = ObjectPoolManager.instance.GetPoolByName (poolName);
		}
		//If copyObject is null, it will only give a position for the pool object and won't copy anything else
		if (copyObject == null) {
			// Without copyObject, targetPosition is required and provides the scale, the position
			// and, optionally, the rotation.
			GameObject thisObject = targetPool.activateObject (true);
			//Position of the new object
			thisObject.transform.localScale = targetPosition.localScale;
			thisObject.transform.position = targetPosition.position;
			//should it be rotated too?
			if (applyRotation) {
				thisObject.transform.eulerAngles = targetPosition.eulerAngles;
			}
		} 
		//If copy object has something, it will copy everything applicable (filter colors, animations, etc) from that object
		else {
			// The pool copies its settings from copyObject, and targetPosition is not used.
			targetPool.activateSortingObject (true, copyObject, false, false);
		}
	}

	public void OnEnable()
	{
		if (callOnEnable) {
			ActivateObject ();
		}
	}

	public void OnDisable(){
		// Spawning on disable lets an object leave an effect behind as it turns off.
		if (callOnDisable) {
			ActivateObject ();
		}
	}

}
