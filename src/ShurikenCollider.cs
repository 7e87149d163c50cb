/*
 * Handles a shuriken's 2D collisions. A fire shuriken lights an unlit Torch on the first child of
 * the hit object's parent. Hitting ElevatedGround is passed to the shuriken controller. Touching
 * anything whose great-grandparent holds a lit Torch turns the shuriken into a fire shuriken.
 */
using UnityEngine;

public class ShurikenCollider : MonoBehaviour
{
    public ShurikenController myShuriken;
    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.transform.parent != null &&
            collision.transform.parent.GetChild(0).GetComponent<Torch>() != null &&
            myShuriken.fireShuriken &&
            !collision.transform.parent.GetChild(0).GetComponent<Torch>().lit)
        {
            collision.transform.parent.GetChild(0).GetComponent<Torch>().SetTorchLit(true);
        }

        if (collision.transform.GetComponent<ElevatedGround>() != null)
        {
            ElevatedGround newElevatedGround = collision.transform.GetComponent<ElevatedGround>();
            myShuriken.CollisionWithPlatform(newElevatedGround);
        }

        // Each parent level is null-checked before the next is read. Because this check runs after
        // the lighting check, a shuriken that catches fire here lights no torch in the same
        // collision.
        if (collision.transform.parent != null &&
            collision.transform.parent.parent != null && 
            collision.transform.parent.parent.parent != null &&
            collision.transform.parent.parent.parent.GetComponent<Torch>() != null &&
            collision.transform.parent.parent.parent.GetComponent<Torch>().lit)
        {
            myShuriken.BecomeFireShuriken();
        }
    }
}
