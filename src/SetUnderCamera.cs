/*
 * Reparents this object under the camera transform at start and pins it at myLocalPosition.
 */
using UnityEngine;

public class SetUnderCamera : MonoBehaviour
{
    public Vector3 myLocalPosition;

    void Start()
    {
        transform.parent = PseudoSingleton<CameraSystem>.instance.myTransform;
        transform.localPosition = myLocalPosition;
    }
}
