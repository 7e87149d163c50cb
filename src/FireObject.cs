/*
 * A piece of fire debris with a random lifetime. Each time it is enabled, it picks a lifetime and
 * turns its box colliders on. It restarts its color tweens so they begin half a second before that
 * lifetime ends, then turns the colliders off and destroys itself one second later.
 * `DebrisMovement` moves it through `myPhysics` until it lands, and calls `FallOnHole` if it lands
 * on a hole or deep water.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using System;

public class FireObject : ScenarioDebris
{
    public TweenColor[] myTweenColors;
    public BoxCollider2D[] myColliders;
    float delay;

    public void OnEnable()
    {

        // `Random.value` is in [0,1], so the lifetime is between 4.5 and 6.5 seconds.
        SetDelay(4.5f + UnityEngine.Random.value * 2.0f);
        SetTweenScalesDuration();
    }

    IEnumerator CollidersDuration()
    {
        foreach (BoxCollider2D collider in myColliders)
        {
            collider.enabled = true;
        }
        yield return null;
        foreach (TweenColor tween in myTweenColors)
        {
            // With a delay of 5, each color tween gets 4.5, so its change is set to start half a
            // second before the colliders switch off.
            tween.delay = delay - 0.5f;
            tween.enabled = false;
            tween.enabled = true;
        }
        yield return gameTime.WaitForSeconds(delay);
        foreach (BoxCollider2D collider in myColliders)
        {
            collider.enabled = false;
        }
        yield return gameTime.WaitForSeconds(1);
        DestroyFire();
    }

    public void SetDelay(float delayValue)
    {
        delay = delayValue;
    }

    public void SetTweenScalesDuration()
    {
        StartCoroutine("CollidersDuration");
    }

    public void DestroyFire()
    {
        Destroy(gameObject);
    }

    public override IEnumerator DebrisMovement()
    {
        myPhysics.stickToGround = false;
        while (true)
        {

            myPhysics.SetHeightDelta(false);
            // The object only moves while it still has height above the ground.
            if (myPhysics.heightDelta != 0)
            {
                myPhysics.BasicCollision(myPhysics.myCollider, 8, true, true, false, false, false, false);

                myPhysics.myTransform.position += myPhysics.delta * gameTime.deltaTime;
            }

            // Once landed, the coroutine ends. The `stickToGround` and `FallOnHole` path runs only
            // when the ground under it is a hole or deep water.
            if (myPhysics.heightDelta == 0)
            {
                if(myPhysics.currentElevatedGround != null)
                {
                    if(myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater)
                    {
                        myPhysics.stickToGround = true;
                        myPhysics.SetHeightDelta(false);
                        FallOnHole();
                    }
                }
                myPhysics.SetHeightDelta(false);
                // Clearing `delta` stops any leftover velocity from carrying over after landing.
                myPhysics.delta = Vector3.zero;
                yield break;
            }

            yield return null;
        }
    }
}
