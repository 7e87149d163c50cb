/*
 * At start, gives the global canvas the assigned camera as its world camera.
 */
using UnityEngine;

public class ApplyCameraToCanvas : MonoBehaviour
{
    public Camera targetCamera;

	void Start()
    {
        GlobalGameManager.instance.globalCanvas.worldCamera = targetCamera;
    }
}
