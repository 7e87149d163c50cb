/*
 * Bounces a projectile moved by a Move component off colliders on layer 8. A coroutine started on
 * each enable checks every second frame, casting one ray from each of two child points along the
 * current movement. A hit flips the movement component that the surface normal points along and
 * turns the object to face the new direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RicochetBullet : MonoBehaviour
{
    Move myMovement;
    public Transform ray1Transform;
    public Transform ray2Transform;
    Transform myTransform;
    RaycastHit2D hit;
    int i;
    private void OnEnable()
    {
        if (myMovement == null)
        {
            myMovement = GetComponent<Move>();
        }
        if (myTransform == null)
        {
            myTransform = transform;
        }
        StartCoroutine("UpdateCoroutine");
    }

    IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            // Two frames pass between checks, which is why each ray covers twice one frame's
            // travel.
            yield return null;
            yield return null;
            DetectCollision();
        }
    }

    public virtual void DetectCollision()
    {
        for (i = 0;i < 2; i++)
        {
            if (i == 0)
            {
                hit = Physics2D.Raycast(ray1Transform.position, myMovement.movement, myMovement.movement.magnitude * gameTime.deltaTime * 2, (1 << 8));
            }
            if (i == 1)
            {
                hit = Physics2D.Raycast(ray2Transform.position, myMovement.movement, myMovement.movement.magnitude * gameTime.deltaTime * 2, (1 << 8));
            }
            // A fraction of 0 means the ray started inside the collider, and such hits are
            // ignored.
            if (hit.collider != null && hit.fraction != 0f)
            {
                if (hit.normal.x != 0)
                {
                    myMovement.movement.x *= -1f;
                }
                if (hit.normal.y != 0)
                {
                    myMovement.movement.y *= -1f;
                }
                // Atan2 gives the heading in degrees around z. For example, movement (3, -4) off a
                // floor with normal (0, 1) flips to (3, 4) and faces about 53.1°.
                myTransform.eulerAngles = (Mathf.Atan2(myMovement.movement.normalized.y, myMovement.movement.normalized.x) * 180 / Mathf.PI) * Vector3.forward;
            }
        }
    }
}
