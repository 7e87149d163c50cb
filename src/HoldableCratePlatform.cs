/*
 * When an object on layer 21 collides with this platform, calls GotHit(null) on the linked crate,
 * provided the crate is set and breakable.
 */
using UnityEngine;

public class HoldableCratePlatform : MonoBehaviour
{
    public HoldableObject myCrate;

    public void OnCollisionEnter2D(Collision2D hit)
    {
        if(hit.gameObject.layer == 21)
        {
            if(myCrate != null && myCrate.breakable)
            {
                myCrate.GotHit(null);
            }
        }
    }
}
