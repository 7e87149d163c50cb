/*
 * Drives a rail cart that, when triggered while idle, finds a waypoint along its track and slides
 * there with DOTween, then does a short recoil bounce before it can move again. EyeButtonHit asks
 * GetNextPosition for a target, and GetNextPosition tries up to four directions through
 * RaycastWaypointTo. MoveTo starts the linear tween, whose completion chains FinalBounce,
 * FinalBounce2 and MovementCompleted, which clears the moving flag. While moving, Update keeps the
 * height and sorting in step and stops the cart early at a raised platform in front of it. A
 * player who touches the moving cart is parented to it, which is how a move detects whether it
 * carried the player.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Handcar : MonoBehaviour
{
    public GameObject startingWaypoint = null;
    public bool moving = false;
    public Transform particlesParent = null;
    public Sprite horizontalSprite = null;
    public Sprite verticalSprite = null;
    private Vector3 originalSpritePosition;

    public bool onlyMoveVertically = false;

    private TopdownPhysics myPhysics;
    private ElevatedGround myElevatedGround;
    public SortingObject handlePhysics;

    public AxisDirections startingDirection = AxisDirections.RIGHT;

    public float speed = 20;
    public int direction = 1;
    RotateMode rotateMode = RotateMode.WorldAxisAdd;
    public float jumpHeight = 15;
    public float finalBounceDuration = 0.15f;
    public float finalBounceDistance = 0.75f;

    [EventRef]
    public string minecartBounceSound = "";

    [EventRef]
    public string minecartRollingSound = "";

    EventInstance minecartRollingSoundInstance;

    public GameObject playerDetector = null;

    /// <summary>
    /// Shared by the pathfinding, sprite, particle, rotation and smoke methods, so MoveTo must
    /// update it before calling any of them.
    /// </summary>
    Vector3 lastMovementDirection;

    public RestoreMinecartPosition myRestorePosition;

    /// <summary>
    /// Set again on every MoveTo. It stays true unless a BasicCharacterController is a direct child
    /// of the cart at the moment the move starts.
    /// </summary>
    public bool traveledWithoutPlayer = false;

    public Transform spriteObjectToRotate = null;

    /// <summary>
    /// True from the first frame of the bounce until the next MoveTo. While it is set, Update skips
    /// the platform check so the recoil tween is not killed and restarted.
    /// </summary>
    bool finalBouncing = false;

    /// <summary>
    /// Where the cart stood when the bounce began, so FinalBounce2 can return to that exact point
    /// after recoiling.
    /// </summary>
    Vector3 finalBounceFinalPosition;
    /// <summary>
    /// The starting waypoint's position is flattened to z = 0, and the sprite's local position is
    /// cached as the rest point for SpriteShake. Each enable creates a new FMOD instance, which
    /// OnDisable stops and releases.
    /// </summary>
    public void OnEnable()
    {
        transform.position = startingWaypoint.transform.position;
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        originalSpritePosition = spriteObjectToRotate.transform.localPosition;
        myPhysics = GetComponent<TopdownPhysics>();
        myElevatedGround = GetComponent<ElevatedGround>();
        lastMovementDirection = Helpers.AxisDirectionToVector3(startingDirection);
        SetSprite();
        minecartRollingSoundInstance = RuntimeManager.CreateInstance(minecartRollingSound);
    }
    public void OnDisable()
    {
        minecartRollingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        minecartRollingSoundInstance.release();
    }

    /// <summary>
    /// Ignored while a move or bounce is in progress. A zero result means no direction found a
    /// target, so the cart stays put.
    /// </summary>
    public void EyeButtonHit()
    {
        if (!moving)
        {
            Vector3 nextPosition = GetNextPosition();
            if (nextPosition != Vector3.zero)
            {
                MoveTo(nextPosition);
            }
        }
    }

    /// <summary>
    /// Maps right to down, down to left, left to up and up to right, checking x before y so a
    /// diagonal input resolves by its x part. With onlyMoveVertically, up and down just swap. A
    /// vector with no component above 0.5, such as zero, is returned unchanged.
    /// </summary>
    public Vector3 RotateClockWise(Vector3 target)
    {
        if (onlyMoveVertically)
        {
            if (target.y < -0.5f)
            {
                return Vector3.up;
            }
            if (target.y > 0.5f)
            {
                return Vector3.down;
            }
        }
        if (target.x > 0.5f)
        {
            return Vector3.down;
        }
        if (target.y < -0.5f)
        {
            return Vector3.left;
        }
        if (target.x < -0.5f)
        {
            return Vector3.up;
        }
        if (target.y > 0.5f)
        {
            return Vector3.right;
        }
        return target;
    }

    /// <summary>
    /// Priority is straight ahead, then clockwise, then counter-clockwise (the negated clockwise
    /// turn), then back the way it came. With onlyMoveVertically and lastMovementDirection up, the
    /// turns give down and then up, so it effectively tries ahead and reverse only.
    /// </summary>
    public Vector3 GetNextPosition()
    {
        Vector3 finalChoice = Vector3.zero;
        finalChoice = RaycastWaypointTo(lastMovementDirection);
        if (finalChoice == Vector3.zero)
        {
            finalChoice = RaycastWaypointTo(RotateClockWise(lastMovementDirection));
        }
        if (finalChoice == Vector3.zero)
        {
            finalChoice = RaycastWaypointTo(RotateClockWise(lastMovementDirection) * -1);
        }
        if (finalChoice == Vector3.zero)
        {
            finalChoice = RaycastWaypointTo(lastMovementDirection * -1);
        }
        return finalChoice;
    }

    /// <summary>
    /// Looks 2.2 units ahead on layer mask 1 &lt;&lt; 8. On a collideable platform it kills the
    /// running tween and parks the cart 2.25 units before the hit point, then starts the bounce as
    /// if the move had ended.
    /// </summary>
    public void CheckPlatformsDuringMovement()
    {
        foreach (var hit in Physics2D.RaycastAll(transform.position, lastMovementDirection, 2.2f, 1 << 8))
        {
            if (IsCollideablePlatform(hit))
            {
                transform.DOKill();
                transform.position = new Vector3(hit.point.x, hit.point.y, 0) - lastMovementDirection * 2.25f;
                transform.position = new Vector3(transform.position.x, transform.position.y, 0);
                FinalBounce();
            }
        }
    }

    /// <summary>
    /// A hit counts only if it is another object with an ElevatedGround, is not a
    /// HoldableCratePlatform, and has a global ground position of at least 0.5.
    /// </summary>
    public bool IsCollideablePlatform(RaycastHit2D platform)
    {
        if (platform.transform.gameObject == transform.gameObject)
        {
            return false;
        }
        if (!platform.transform.GetComponent<ElevatedGround>())
        {
            return false;
        }
        if (platform.transform.GetComponent<HoldableCratePlatform>())
        {
            return false;
        }
        if (platform.transform.GetComponent<ElevatedGround>().GetGlobalGroundPosition() < 0.5f)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// If it returns ZERO, no way can be found
    /// </summary>
    public Vector3 RaycastWaypointTo(Vector3 direction)
    {
        // Collects the waypoints on the startingWaypoint layer along the ray that qualify as
        // destinations. The farthest of them is returned.
        List<Vector3> finalPositions = new List<Vector3>();
        Debug.Log("Trying to find a waypoint in the direction = " + direction);
        Debug.Log("Layer = " + startingWaypoint.gameObject.layer);
        foreach (var hit in Physics2D.RaycastAll(transform.position, direction, 99, 1 << startingWaypoint.gameObject.layer))
        {
            Debug.Log(hit.transform.gameObject);
            //Check if the hit isn't too close
            if (Vector3.Distance(hit.transform.position, transform.position) > 1.5f)
            {
                //Check if path is free
                var allHits = Physics2D.LinecastAll(transform.position, hit.transform.position, 1 << 8);
                bool goodPath = false;
                // A collider on layer mask 1 << 17 between the cart and the waypoint rules the
                // waypoint out, because goodPath becomes true and it is never added.
                if (Physics2D.Linecast(transform.position, hit.transform.position, 1 << 17).collider != null)
                {
                    goodPath = true;
                }
                if (goodPath == false)
                {
                    Debug.Log("Nao encontrou plataforma nessa direção");

                    //Aqui, solta no penúltimo quadrado se tiver uma plataforma
                    float distance = 999999;
                    RaycastHit2D platform = new RaycastHit2D();

                    // Keeps the first collideable platform hit from the layer mask 1 << 8
                    // linecast.
                    foreach (var hit2 in allHits)
                    {
                        if (IsCollideablePlatform(hit2))
                        {
                            if (platform.distance < distance)
                            {
                                platform = hit2;
                                distance = platform.distance;
                            }
                        }
                    }
                    if (platform.collider != null)
                    {
                        // A platform more than 4 units away ends the search at once with a point 2
                        // units short of its hit point. A nearer platform only disqualifies this
                        // waypoint. For example, a platform hit 10 units to the right of x = 0
                        // returns x = 8.
                        if (platform.distance > 4)
                        {
                            Debug.Log("To indo pra plataforma");
                            Debug.Log(platform.distance);
                            Debug.Log(platform.transform.gameObject);
                            return new Vector3(platform.point.x, platform.point.y, 0) - direction * 2.0f;
                        }
                        else
                        {
                            goodPath = true;
                        }
                    }

                    if (!goodPath)
                    {
                        Debug.Log("Found position = " + hit.transform.gameObject.name);
                        finalPositions.Add(hit.transform.position);
                    }
                }
            }
        }
        // Keeping the largest distance means the cart runs as far as the track allows in one go.
        // With no candidates, the result stays zero.
        Vector3 finalChoice = Vector3.zero;
        float finalDistance = 0;
        foreach (var position in finalPositions)
        {
            if (Vector3.Distance(position, transform.position) > finalDistance)
            {
                finalChoice = position;
                finalDistance = Vector3.Distance(position, transform.position);
            }
        }
        return finalChoice;
    }
    /// <summary>
    /// Movement duration is distance over speed: 10 units at speed 20 takes 0.5 s. The Linear ease
    /// keeps the speed constant, and the tween's completion starts the bounce chain.
    /// </summary>
    public void MoveTo(Vector3 nextPosition)
    {
        finalBouncing = false;
        moving = true;
        lastMovementDirection = (nextPosition - transform.position).normalized;
        minecartRollingSoundInstance.start();
        DashSmoke();
        PlayParticles();
        AdjustRotation();
        Debug.Log(lastMovementDirection);
        SetSprite();
        // Started by name so the string-based StopCoroutine calls in FinalBounce and
        // MovementCompleted can stop it.
        StartCoroutine("SpriteShake");
        float movementDuration = Vector3.Distance(transform.position, nextPosition) / speed;
        transform.DOMove(nextPosition, movementDuration).SetEase(Ease.Linear).OnComplete(FinalBounce);
        traveledWithoutPlayer = true;
        // Only direct children are checked. The player becomes one through OnCollisionEnter2D.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<BasicCharacterController>() != null)
            {
                traveledWithoutPlayer = false;
            }  
        }
    }

    /// <summary>
    /// Acts only while the cart is moving and the character's global height is below 1. The
    /// character is nudged 1 unit toward the cart, put on the cart's ElevatedGround at height 0,
    /// and parented so the cart's tween carries it.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log(collision.transform.gameObject);
        if (collision.gameObject.GetComponent<BasicCharacterCollider>() != null)
        {
            if (moving)
            {
                TopdownPhysics physics = collision.gameObject.GetComponent<BasicCharacterCollider>().myController.myPhysics;
                Vector3 direction = (transform.position - physics.transform.position).normalized;
                if (physics.globalHeight < 1)
                {
                    physics.transform.position += direction * 1;
                    physics.currentElevatedGround = GetComponent<ElevatedGround>();
                    physics.height = 0;
                    physics.SetSpritesAtHeight();
                    physics.transform.parent = transform;
                }
            }
        }
    }

    /// <summary>
    /// Tilts the sprite 4 degrees about Z, added to the current angle, for horizontal motion only.
    /// Vertical moves leave it upright. inverse tilts the opposite way for the recoil.
    /// </summary>
    public void AdjustRotation(bool inverse = false)
    {
        rotateMode = RotateMode.WorldAxisAdd;
        if (inverse)
        {
            if (lastMovementDirection == Vector3.right)
            {
                spriteObjectToRotate.DORotate(Vector3.forward * 4, 0.2f, rotateMode).SetEase(Ease.OutBack);
            }
            if (lastMovementDirection == Vector3.left)
            {
                spriteObjectToRotate.DORotate(Vector3.forward * -4, 0.2f, rotateMode).SetEase(Ease.OutBack);
            }
        }
        else
        {
            if (lastMovementDirection == Vector3.right)
            {
                spriteObjectToRotate.DORotate(Vector3.forward * -4, 0.2f, rotateMode).SetEase(Ease.OutBack);
            }
            if (lastMovementDirection == Vector3.left)
            {
                spriteObjectToRotate.DORotate(Vector3.forward * 4, 0.2f, rotateMode).SetEase(Ease.OutBack);
            }
        }
    }

    public void RestoreRotation()
    {
        rotateMode = RotateMode.WorldAxisAdd;
        spriteObjectToRotate.DORotate(Vector3.zero, 0.2f, rotateMode).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Runs only while moving or airborne. Over a hole or deep water, vertical motion is cancelled
    /// and the height is pinned: 1 for deep water, 3 for a hole.
    /// </summary>
    public void Update()
    {
        if (moving || myPhysics.height != 0)
        {
            if (myPhysics.currentElevatedGround != null)
            {
                if (myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater)
                {
                    myPhysics.heightDelta = 0;
                    if (myPhysics.currentElevatedGround.deepWater)
                    {
                        myPhysics.height = 1;
                    }
                    else
                    {
                        myPhysics.height = 3;
                    }
                }
            }
            // Raises the cart's ElevatedGround by its current height, so anything standing on it
            // is sorted at the cart's top.
            myElevatedGround.Zsize = myPhysics.Zsize + myPhysics.globalHeight;
            myPhysics.SetHeightDelta(false);
            myPhysics.SetSpritesAtHeight();
            handlePhysics.SetSpritesAtHeight();
            if (!finalBouncing)
            {
                CheckPlatformsDuringMovement();
            }
        }
    }

    /// <summary>
    /// Any direction except down gives an upward kick of jumpHeight. The cart then recoils
    /// finalBounceDistance backwards over finalBounceDuration; with the defaults, 0.75 units in
    /// 0.15 s. FinalBounce2 then brings it back. Audio, camera shake, reversed smoke and stopping
    /// the particles all happen here at impact.
    /// </summary>
    public void FinalBounce()
    {
        finalBouncing = true;
        if (lastMovementDirection != Vector3.down)
        {
            myPhysics.heightDelta = jumpHeight;
        }
        finalBounceFinalPosition = transform.position;
        AdjustRotation(true);
        transform.DOMove(transform.position - lastMovementDirection * finalBounceDistance, finalBounceDuration).
            SetEase(Ease.OutSine).SetLoops(1, LoopType.Yoyo).OnComplete(FinalBounce2);
        AudioController.Play(minecartBounceSound);
        minecartRollingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        CameraSystem.instance.startShake(5, 5);
        DashSmoke(true);
        StopParticles();
        StopCoroutine("SpriteShake");
    }

    /// <summary>
    /// Restarting the coroutine avoids two blink loops running at once if respawns overlap.
    /// </summary>
    public void RespawnAnimation()
    {
        StopCoroutine("RespawnAnimationCoroutine");
        StartCoroutine("RespawnAnimationCoroutine");
    }

    IEnumerator RespawnAnimationCoroutine()
    {
        // Eight hide/show cycles of 0.05 s each, so the blink lasts 0.4 s.
        for (int i = 0; i < 8; i++)
        {
            spriteObjectToRotate.GetComponent<SpriteRenderer>().enabled = false;
            yield return gameTime.WaitForSeconds(0.025f);
            spriteObjectToRotate.GetComponent<SpriteRenderer>().enabled = true;
            yield return gameTime.WaitForSeconds(0.025f);
        }
    }

    private void FinalBounce2()
    {
        // The return takes three quarters of the recoil time: 0.1125 s with the default 0.15 s.
        // Only its completion clears moving through MovementCompleted.
        transform.DOMove(finalBounceFinalPosition, finalBounceDuration * 0.75f).SetEase(Ease.InSine).SetLoops(1, LoopType.Yoyo).OnComplete(MovementCompleted);
        RestoreRotation();
    }
    public void PlayParticles()
    {
        for (int i = 0; i < particlesParent.transform.childCount; i++)
        {
            particlesParent.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
            // Each child's emitter is turned by exact direction match. Up, down or any non-axis
            // direction falls to the last branch.
            if (lastMovementDirection == Vector3.right)
            {
                particlesParent.transform.GetChild(i).transform.eulerAngles = new Vector3(-60, 270, -180);
            }
            else if (lastMovementDirection == Vector3.left)
            {
                particlesParent.transform.GetChild(i).transform.eulerAngles = new Vector3(-60, 90, 0);
            }
            else
            {
                particlesParent.transform.GetChild(i).transform.eulerAngles = new Vector3(-90, 180, -90);
            }
        }
    }

    public void SetSprite()
    {
        // A normalized diagonal such as (0.71, 0.71) has x above 0.5 and gets the horizontal
        // sprite.
        if (Mathf.Abs(lastMovementDirection.x) > 0.5f)
        {
            spriteObjectToRotate.GetComponent<SpriteRenderer>().sprite = horizontalSprite;
        }
        else
        {
            spriteObjectToRotate.GetComponent<SpriteRenderer>().sprite = verticalSprite;
        }
    }

    public void StopParticles()
    {
        for (int i = 0; i < particlesParent.transform.childCount; i++)
        {
            particlesParent.transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
        }
    }

    /// <summary>
    /// Loops until stopped, lifting the sprite 0.05 units every other 0.03 s wait to give a
    /// rattling look.
    /// </summary>
    IEnumerator SpriteShake()
    {
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.03f);
            spriteObjectToRotate.transform.localPosition = originalSpritePosition + Vector3.up * 0.05f;
            yield return gameTime.WaitForSeconds(0.03f);
            RestoreSpritePosition();
        }
    }

    public void RestoreSpritePosition()
    {
        spriteObjectToRotate.transform.localPosition = originalSpritePosition;
    }

    public void MovementCompleted()
    {
        StopCoroutine("SpriteShake");
        RestoreRotation();
        moving = false;
    }
    /// <summary>
    /// The smoke comes from a pool and is placed 1.5 units behind the direction of travel. With
    /// reverse, the direction is flipped, so at the bounce the smoke appears in front.
    /// </summary>
    public void DashSmoke(bool reverse = false)
    {
        Vector3 dashDir = lastMovementDirection;
        if (reverse)
        {
            dashDir *= -1;
        }
        DynamicSmokeObject obj = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, GetComponent<SortingObject>()).GetComponent<DynamicSmokeObject>();
        obj.transform.position = transform.position - dashDir * 1.5f;
        obj.PlaySmoke(Helpers.instance.Get4AxisDirection(dashDir), 0, 1);
    }
}
