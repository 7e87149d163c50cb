/*
 * Forwards 2D collision enter and exit events from this object to a target object through
 * SendMessage, which needs no receiver to exist.
 */
using UnityEngine;

public class CollisionMessager : MonoBehaviour
{
    public GameObject target;

    public void OnCollisionEnter2D(Collision2D hit)
    {
        target.SendMessage("OnCollisionEnter2D", hit, SendMessageOptions.DontRequireReceiver);
        // For layers 11 and 19, an inactive target's melee collider handler is also called
        // directly with the same collision.
        if (hit.gameObject.layer == 11 || hit.gameObject.layer == 19)
        {
            if (!target.activeSelf && target.GetComponent<PlayerMeleeAttackCollider>() != null)
            {
                target.GetComponent<PlayerMeleeAttackCollider>().OnCollisionEnter2D(hit);
            }
        }
    }

    public void OnCollisionExit2D(Collision2D hit)
    {
        target.SendMessage("OnCollisionExit2D", hit, SendMessageOptions.DontRequireReceiver);
    }
}
