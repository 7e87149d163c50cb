/*
 * Each frame, copies a world Transform's position onto this UI element's RectTransform, and
 * deactivates the object once the target is gone.
 */
using UnityEngine;

public class UIFollowTargetPosition : MonoBehaviour
{
    RectTransform myTransform;
    public Transform targetTransform;

    void OnEnable()
    {
        myTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if(targetTransform != null)
            myTransform.position = targetTransform.position;
        else
        {
            gameObject.SetActive(false);
        }
    }
}
