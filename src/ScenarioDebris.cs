/*
 * Throws a piece of debris through the air with simple bounce physics until it comes to rest or
 * falls into a hole. ApplyMovement gives the TopdownPhysics component a direction, an extra push
 * and an upward speed, picks a random sprite and restarts DebrisMovement. The coroutine moves the
 * debris each frame while it is in the air. At each ground contact it checks for a hole or deep
 * water; otherwise it bounces until its upward speed is 3 or less, then sticks to the ground and
 * moves to the "Ground" sorting layer. Subclasses can override SetDebrisSprite, FallOnWater,
 * DebrisMovement and KickedOnGround.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class ScenarioDebris : MonoBehaviour
{
    public Sprite[] debrisSprites;
    [HideInInspector]
    public TopdownPhysics myPhysics;
    public Rotate spriteRotationComponent;
    public SpriteRenderer debrisRenderer;
    public bool resetRotationOnGround, noFallEffect;
    public float jumpDelta = 15f;
    SortingObject currentCheckElevatedGround;

    public void SetDependencies() {
        myPhysics = GetComponent<TopdownPhysics>();
    }

    //delta = applied movement
    public void ApplyMovement(float targetJumpDelta, Vector3 targetDirection, Vector3 extraDelta) {
        // myPhysics is set on first use if SetDependencies has not been called yet.
        if (myPhysics == null) { SetDependencies(); }
        jumpDelta = targetJumpDelta;
        // Debris that starts inside a wall has its direction reversed. A downward throw is also
        // moved one unit up first.
        if (myPhysics.InsideWall()) {
            if(targetDirection.y < 0){transform.position += Vector3.up;}
            targetDirection *= -1;
        }
        myPhysics.delta = targetDirection;
        myPhysics.delta += extraDelta;
        myPhysics.heightDelta = jumpDelta;
        if (spriteRotationComponent != null) { spriteRotationComponent.enabled = true; }
        gameObject.SetActive(true);
        SetDebrisSprite();
        StopCoroutine("DebrisMovement");
        StartCoroutine("DebrisMovement");
        // In flight the debris sorts at order 0 on "Default"; it moves to "Ground" only once it
        // has settled.
        GetComponent<SortingGroup>().sortingOrder = 0;
        GetComponent<SortingGroup>().sortingLayerName = "Default";
    }
    public virtual void SetDebrisSprite()
    {
        // With an empty array the current sprite stays as it is.
        if (debrisSprites.Length == 0) { return; }
        int index = UnityEngine.Random.Range(0, debrisSprites.Length);
        debrisRenderer.sprite = debrisSprites[index];
    }
    public virtual void FallOnWater() {
        // The splash prefab is chosen by the ground under the debris. It is instantiated, not
        // taken from a pool, set to half scale and placed from myPhysics through CopyOtherObject.
        GameObject somePoolObject = Instantiate(PseudoSingleton<Lists>.instance.waterOrLavaSplosh(myPhysics.currentElevatedGround), null);
        somePoolObject.GetComponent<SortingObject>().CopyOtherObject(myPhysics, false);
        somePoolObject.transform.localScale = Vector3.one * 0.5f;
    }
    public void FallOnHole() {
        // noFallEffect turns off both the splash and the fall animation, but the debris is still
        // stopped and turned off.
        if (myPhysics.currentElevatedGround.deepWater && !noFallEffect) {
            FallOnWater();
        } else if (!noFallEffect) {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fallingSound, 0.5f, 1f);
            Component fallObject = ObjectPoolManager.instance.ActivateSortingObjectPool("ObjectFallAnimation", false, myPhysics, false);
            fallObject.gameObject.SetActive(true);
            fallObject.GetComponent<SpriteAnimator>().PlayAnimationOnce("FallDefaultAnimation");
        }
        StopAllCoroutines();
        gameObject.SetActive(false);
    }
    public virtual IEnumerator DebrisMovement() {
        myPhysics.stickToGround = false;
        while (true) {
            myPhysics.SetHeightDelta(false);
            // Collision and movement run only while heightDelta is nonzero. A zero value counts as
            // touching the ground.
            if (myPhysics.heightDelta != 0) {
                myPhysics.BasicCollision(myPhysics.myCollider, 8, true ,true , false, false, false, false);
                myPhysics.myTransform.position += myPhysics.delta * gameTime.deltaTime;
                
            }
            if (myPhysics.heightDelta == 0) {
                // KickedOnGround runs on every ground contact, before the hole check.
                KickedOnGround();
                if (myPhysics.currentElevatedGround != null) {
                    if(myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater) {
                        myPhysics.stickToGround = true;
                        myPhysics.SetHeightDelta(false);
                        FallOnHole();
                    }
                }
                // Example with jumpDelta 15: it falls to 11.25, 8.44, 6.33, 4.75, 3.56 and 2.67,
                // giving six bounces. The landing at 2.67 ends the loop. Rotation stops once
                // jumpDelta drops below 7, at 6.33. Horizontal speed is cut to 0.3 at each bounce,
                // and the rotation speed follows it.
                if (jumpDelta > 3)
                {
                    myPhysics.delta *= 0.3f;
                    jumpDelta *= 0.75f;
                    myPhysics.heightDelta = jumpDelta;
                    if (spriteRotationComponent != null) { spriteRotationComponent.speed = myPhysics.delta.magnitude * 200; }
                    if (jumpDelta < 7 && spriteRotationComponent != null && spriteRotationComponent.enabled) {
                        spriteRotationComponent.enabled = false;
                    }
                } else
                {
                    // Final landing: the debris sticks to the ground, the ground is checked again,
                    // horizontal speed is cleared and the coroutine ends.
                    myPhysics.stickToGround = true;
                    myPhysics.CheckCurrentGround(false,true,true,false,false);
                    myPhysics.SetHeightDelta(false);
                    if (resetRotationOnGround && spriteRotationComponent != null) { spriteRotationComponent.transform.localEulerAngles = Vector3.zero; }
                    GetComponent<SortingGroup>().sortingOrder = 1;
                    GetComponent<SortingGroup>().sortingLayerName = "Ground";
                    myPhysics.delta = Vector3.zero;
                    yield break;
                }
            }
            yield return null;
        }
    }
    /// <summary>
    /// Hook that subclasses can override to react to each ground contact; it does nothing here.
    /// </summary>
    public virtual void KickedOnGround() { }
}
