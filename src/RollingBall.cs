/*
 * Moves a ball in a straight line each frame through a TopdownPhysics component, and turns it back
 * when the physics collision step or another ball changes its velocity. OnEnable hooks Landing
 * into the physics landing callback and starts rolling if a direction was already set. Update then
 * sets the velocity from direction and speed, runs collision, reverses on any velocity change and
 * moves the transform. Landing either bounces the ball or drops it into a hole and destroys it.
 * Once a receiver sets reachedEntrance, Update no longer drives the ball, checks other balls or
 * reverses it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RollingBall : MonoBehaviour
{
    public float speed;
    /// <summary>
    /// Speed captured in OnEnable; after BoostBallMovement raises speed, Update eases it back to
    /// this value.
    /// </summary>
    float originalSpeed;
    public Vector3 direction;
    public SpriteAnimator myAnimator;
    public SpriteRenderer myShadowSprite;
    public TopdownPhysics myPhysics;

    Vector3 myPosition;
    Transform myTransform;

    // Collision handling
    Vector3 deltaBeforeCollision;
    /// <summary>
    /// Set by RollingBallReciever when it captures the ball, alongside zeroing direction and
    /// velocity.
    /// </summary>
    [HideInInspector] public bool reachedEntrance;
    private Vector3 collisionNormal;
    protected Ray ray;
    protected RaycastHit2D hit;
    /// <summary>
    /// Time.time of this ball's last ball-to-ball bounce; DetectCollisionWithOtherBalls does
    /// nothing for 0.5 seconds after it.
    /// </summary>
    float lastCollisionWithOtherBall;

    void OnEnable() {
        originalSpeed = speed;
        myTransform = transform;

        // Added here and removed in OnDisable, so disabling and re-enabling does not leave a
        // second Landing handler on the delegate.
        myPhysics.landedDelegate += Landing;

        // With a zero direction the ball stays still and keeps its current animation until
        // ApplyMovement is called.
        if(direction != Vector3.zero) {
            ApplyMovement(direction);
        }

        StartCoroutine("MaterialCheck");
    }

    IEnumerator MaterialCheck() {
        // The silhouette material is applied 1.25 seconds of game time after enabling;
        // SetDefaultMaterial switches both sprites back.
        yield return gameTime.WaitForSeconds(1.25f);

        myShadowSprite.material = Lists.instance.silhouettedSpriteMaterial;
        myAnimator.mySpriteRenderer.material = Lists.instance.silhouettedSpriteMaterial;
    }

    public void SetDefaultMaterial() {
        myShadowSprite.material = Lists.instance.defaultSpriteMaterial;
        myAnimator.mySpriteRenderer.material = Lists.instance.defaultSpriteMaterial;
    }

    void OnDisable() {
        myPhysics.landedDelegate -= Landing;
    }

    /// <summary>
    /// Runs from the physics landing callback. On hole ground the ball falls; otherwise a landing
    /// faster than 14 height units becomes a bounce at 75 percent speed, e.g. -20 becomes 15, while
    /// -10 is left alone.
    /// </summary>
    public void Landing(float heightDelta) {
        if(myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.hole) {
            StartCoroutine("FallIntoHole");
        } else {
            if(Mathf.Abs(heightDelta) > 14)
                myPhysics.heightDelta = -heightDelta * 0.75f;
        }
    }

    /// <summary>
    /// Zeroes motion and disables the collider so nothing moves or hits the ball during the fall
    /// animation, then destroys the ball once the animation finishes; the sound plays only if the
    /// sprite is visible.
    /// </summary>
    IEnumerator FallIntoHole() {
        direction = Vector3.zero;
        myPhysics.delta = Vector3.zero;
        myPhysics.heightDelta = 0;
        myPhysics.myCollider.enabled = false;

        myAnimator.StopAllAnimations();

        if(myAnimator.mySpriteRenderer.isVisible) {
            AudioController.Play(GlobalGameManager.instance.gameSounds.fallingSound);
        }

        yield return myAnimator.PlayAnimation("Fall", 1, 0, 1);
        Destroy(gameObject);
    }

    /// <summary>
    /// Stores the unit direction and picks a looping animation, testing x before y, so (1,1) plays
    /// Right. A zero vector sets direction to zero and keeps the current animation.
    /// </summary>
    public void ApplyMovement(Vector3 targetDirection) {
        direction = targetDirection.normalized;

        if(targetDirection.x > 0) {
            myAnimator.PlayAnimationLoop("Right");
        }

        else if(targetDirection.x < 0) {
            myAnimator.PlayAnimationLoop("Left");
        }

        else if(targetDirection.y > 0) {
            myAnimator.PlayAnimationLoop("Up");
        }

        else if(targetDirection.y < 0) {
            myAnimator.PlayAnimationLoop("Down");
        }
    }

    // Update is called once per frame
    void Update () {
        myPhysics.SetHeightDelta(false);

        myPosition = myTransform.position;

        if(speed != originalSpeed) {
            // After a boost, speed drops linearly by 3 per second: with originalSpeed 10, a
            // tripled speed of 30 takes about 6.7 seconds to return.
            speed = Mathf.MoveTowards(speed, originalSpeed, Time.deltaTime * 3);
        }

        if(!reachedEntrance)
            myPhysics.delta = direction * speed;

        if(myPhysics.heightDelta != 0) {
            // While airborne the shadow shrinks by 10 percent per height unit, clamped to 0.25..1:
            // height 5 gives 0.5, height 8 or more gives 0.25.
            myShadowSprite.transform.localScale = Vector3.one * Mathf.Clamp(1 - myPhysics.height * 0.1f, 0.25f, 1);
        } else {
            if(myShadowSprite.transform.localScale != Vector3.one) {
                myShadowSprite.transform.localScale = Vector3.one;
            }
        }

        // Snapshot used below to tell whether the collision step or a ball hit changed the
        // velocity.
        deltaBeforeCollision = myPhysics.delta;
        
        // A captured ball runs collision with the fourth flag off, while a rolling ball passes it
        // on.
        if(reachedEntrance) {
            collisionNormal = myPhysics.BasicCollision(myPhysics.myCollider, 8, true, false, false, false, false, false);
        } else {
            collisionNormal = myPhysics.BasicCollision(myPhysics.myCollider, 8, true, true, false, false, false, false);
        }
        if(!reachedEntrance)
            DetectCollisionWithOtherBalls();

        // Any change to the velocity counts as a bounce, and ReverseBallDirection turns the new
        // velocity into direction and animation.
        if(deltaBeforeCollision != myPhysics.delta && !reachedEntrance) {
            ReverseBallDirection();
        }

        // The step uses gameTime.deltaTime, so movement follows the game clock rather than the
        // speed decay's Time.deltaTime.
        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }


    /// <summary>
    /// Does not negate the velocity itself; it expects myPhysics.delta to be changed already and
    /// adopts it as the new direction. playEffect false skips sound and particles, as for the ball
    /// struck by another ball.
    /// </summary>
    public void ReverseBallDirection(bool playEffect = true) {
        if(playEffect && myAnimator.mySpriteRenderer.isVisible) {
            AudioController.Play(GlobalGameManager.instance.gameSounds.rollingBallDeflected);
            // The hit particle sits one unit behind the ball along its motion and one unit above
            // its global height.
            ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.4f).transform.position = transform.position + (-myPhysics.delta.normalized) + Vector3.up * (myPhysics.globalHeight + 1);
        }
        
        // A diagonal normal with the ball more than 0.4 units off the wall's center on both axes
        // counts as a corner hit: the ball turns 90 degrees. For example, delta (5,0) with normal
        // (-0.7,0.7) becomes (0,1).
        if(collisionNormal.x != 0 && collisionNormal.y != 0 && Mathf.Abs(myTransform.position.y - myPhysics.currentWall.transform.position.y) > 0.4f && Mathf.Abs(myTransform.position.x - myPhysics.currentWall.transform.position.x) > 0.4f) { // collision with the corner, 
            if(myPhysics.delta.x != 0) {
                myPhysics.delta.x = 0;
                myPhysics.delta.y = Mathf.Sign(collisionNormal.y);
            } else {
                myPhysics.delta.y = 0;
                myPhysics.delta.x = Mathf.Sign(collisionNormal.x);
            }
        }

        ApplyMovement(myPhysics.delta);
    }

    /// <summary>
    /// Casts one unit ahead on layer 12 with this ball's collider disabled so the ray misses
    /// itself, then re-enables it. A ball within 2 height units and moving another way is reversed
    /// without effects; this ball only negates its delta and lets Update reverse it.
    /// </summary>
    public void DetectCollisionWithOtherBalls() {
        if(Time.time < lastCollisionWithOtherBall + 0.5f)
            return;
        
        myPhysics.myCollider.enabled = false;
        ray = new Ray(myPosition, direction);
        hit = Physics2D.Raycast(ray.origin, ray.direction, 1, 1 << 12);
        // A fraction of 0 means the ray started inside the other collider, and that hit is
        // ignored.
        if(hit.collider != null && hit.fraction != 0 ) {
            // If we hit something check if its the only other ball
            if(hit.transform.parent != null && hit.transform.parent.GetComponent<RollingBall>() != null) {
                
                // Height is checked becasue balls on different heights can be lined up
                if(Mathf.Abs(Helpers.instance.HeightDistance(hit.transform.parent.GetComponent<RollingBall>().myPhysics, myPhysics)) < 2) {
                    // Balls coliding back to back doesnt require deflection
                    if(direction != hit.transform.parent.GetComponent<RollingBall>().direction) {
                        // For axis-aligned movement this normal has a zero component, so the other
                        // ball skips the corner turn in ReverseBallDirection.
                        hit.transform.parent.GetComponent<RollingBall>().collisionNormal = -hit.transform.parent.GetComponent<RollingBall>().direction;
                        hit.transform.parent.GetComponent<RollingBall>().myPhysics.delta *= -1f;
                        hit.transform.parent.GetComponent<RollingBall>().ReverseBallDirection(false);
                        // Only this ball gets the 0.5-second cooldown; the struck ball can still
                        // run its own check.
                        lastCollisionWithOtherBall = Time.time;
                        myPhysics.delta *= -1f;
                        collisionNormal = -direction;
                    }
                }
            }
        }
        myPhysics.myCollider.enabled = true;
    }

    /// <summary>
    /// Triples speed, which Update then eases back. Smoke spawns one unit ahead along the current
    /// velocity and plays in the nearest of eight directions.
    /// </summary>
    public void BoostBallMovement() {
        speed = originalSpeed * 3;
        // Not millisecond perfect but its okay
        DynamicSmokeObject obj = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>();
        obj.transform.position += myPhysics.delta.normalized * 1f;
        obj.PlaySmoke(Helpers.Get8AxisDirection(direction.normalized));
    }
}
