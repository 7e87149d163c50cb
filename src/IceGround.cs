/*
 * Switches a character controller's ice flag on when an object on physics layer 10 touches this
 * collider and off when it leaves, unless dontActivateIcePhysics is set. It also notifies an
 * optional IcePlatform on contact.
 */
using UnityEngine;

public class IceGround : MonoBehaviour
{
    public BoxCollider2D myCollider;
    public IcePlatform myPlatform;


    public bool dontActivateIcePhysics;

    private void OnEnable()
    {
        // Fetched again on each enable, which replaces any value assigned in the inspector.
        myCollider = GetComponent<BoxCollider2D>();
    }

    private void OnCollisionEnter2D(Collision2D hit)
    {
        // Unity still sends collision messages to disabled components, so the enabled check is
        // what actually gates the effect.
        if (enabled)
        {
            ActivateFootstep(hit);
        }
    }

    public void ActivateFootstep(Collision2D hit)
    {
        if (hit.gameObject.layer == 10)
        {
            // The controller is looked up on the colliding object's parent, not on the object
            // itself.
            BasicCharacterController bcc = hit.transform.parent.GetComponent<BasicCharacterController>();

            // A guarding or parrying character is skipped completely, so it neither gets the ice
            // flag nor triggers the platform.
            if (bcc.beginGuarding || bcc.guarding || bcc.parryActive)
            {
                return;
            }

            if (bcc != null && !dontActivateIcePhysics)
            {
                bcc.ice = true;
            }

            if (myPlatform != null)
            {
                myPlatform.CollisionWithPlayer();
            }
        }
    }

    public void StopFootstep(Collision2D hit)
    {
        if (hit.gameObject.layer == 10)
        {
            BasicCharacterController bcc = hit.transform.parent.GetComponent<BasicCharacterController>();
            if (bcc != null && !dontActivateIcePhysics)
            {
                bcc.ice = false;
            }
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (enabled)
        {
            StopFootstep(collision);
        }
    }
}
