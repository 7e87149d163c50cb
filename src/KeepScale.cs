/*
 * Holds the world scale at one whatever the parent's scale. Each frame it detaches, resets the
 * scale and reattaches to the parent saved on enable.
 */
using UnityEngine;

public class KeepScale : MonoBehaviour {

    Transform originalParent;

    public void OnEnable()
    {
        originalParent = transform.parent;
    }

    void Update ()
    {
        transform.parent = null;
        transform.localScale = Vector3.one;
        transform.parent = originalParent;
    }
}
