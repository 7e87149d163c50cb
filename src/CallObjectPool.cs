/*
 * Spawns a named pooled object at a target, through the sorting-object pool when the target has a
 * SortingObject, otherwise as a plain pool object given the target's scale and position. Runs on
 * enable when callOnEnable is set.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class CallObjectPool : MonoBehaviour
{
    public Transform targetPosition;
    public string poolName;

    private GameObject currentObject;

    public bool callOnEnable;

    public void OnEnable()
    {
        if (callOnEnable)
        {
            ActivateObject();
        }
    }

    public void ActivateObject()
    {
        if (targetPosition != null && targetPosition.GetComponent<SortingObject>() != null)
        {
            ObjectPoolManager.instance.ActivateSortingObjectPool(
                poolName, true, targetPosition.GetComponent<SortingObject>(), false);
            return;
        }

        // A missing target is replaced by this transform for this and every later call.
        if (targetPosition == null)
        {
            targetPosition = transform;
        }

        currentObject = ObjectPoolManager.instance.ActivatePoolObject(
            poolName, targetPosition.lossyScale, false);

        currentObject.transform.position = targetPosition.position;

        currentObject.SetActive(true);
    }
}
