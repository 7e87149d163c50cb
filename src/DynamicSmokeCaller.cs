/*
 * Spawns a smoke effect from a shared pool at this object's position and plays it facing the
 * eight-way direction that points from this object toward myDirectionObject. CallSmoke runs on
 * enable when callOnEnable is set, and can also be called directly.
 */
using UnityEngine;

public class DynamicSmokeCaller : MonoBehaviour
{

    public bool callOnEnable;
    public Transform myDirectionObject;
    public bool localDirection;
    public int sortingOrder;

    void OnEnable()
    {
        if (callOnEnable)
        {
            CallSmoke();
        }
    }

    public void CallSmoke()
    {
        DynamicSmokeObject smoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateObject(true).GetComponent<DynamicSmokeObject>();
        Vector3 normal = myDirectionObject.position - transform.position;
        // With localDirection set, the direction comes from local positions instead, so it follows
        // both objects' offsets within their parents rather than world space.
        if (localDirection)
        {
            normal = myDirectionObject.localPosition - transform.localPosition;
        }
        // Zeroing z keeps the direction in the 2D plane before it is normalized and snapped to an
        // axis direction.
        normal.z = 0;
        smoke.transform.position = transform.position;
        smoke.PlaySmoke(Helpers.Get8AxisDirection(normal.normalized), sortingOrder);
    }
}
