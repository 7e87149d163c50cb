/*
 * Controls an object that a character can lift, throw or set down, and that then moves with simple
 * height physics until it settles, optionally breaking on impact, dropping a material and
 * respawning or switching off when it ends on a hole, deep water or spikes. The flags lifted,
 * thrown, placedOnGround and destroyed are set by LiftBy, ThrownAt, PlacedOnGround and
 * HitCoroutine, and Update branches on them each frame. An optional ElevatedGround platform is
 * detached from the object and moved back onto it by ApplyMyPlatform whenever the object rests, so
 * other bodies can stand on it. LiftBy must run before ThrownAt or PlacedOnGround, since both copy
 * position and height from the holder it records.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering;

public class HoldableObject : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Velocity recorded when the object is thrown or set down; Update compares against it to
    /// notice that something changed delta in flight, which ends a breakable throw.
    /// </summary>
    private Vector3 originalDelta;
    [HideInInspector] public TopdownPhysics myPhysics;
    public bool breakable;
    public Rotate spriteRotationComponent;

    public EnemyHitBox myHitBox;
    public GameObject myProjectileSimulator;

    private TrailController currentTrail;
    [HideInInspector] public Vector3 originalSpriteLocalPosition;

    [HideInInspector] public Vector3 originalSpriteRendererLocalPosition;

    [HideInInspector] public HoldableObjectTrigger myTrigger;

    public SpriteRenderer mySpriteRenderer;

    [HideInInspector] public bool isUsed;

    [EventRef] public string liftSound;
    [EventRef] public string hitSound;

    public ElevatedGround myPlatform;
    public bool alwaysRespawnAtTheSamePlace;
    public bool respawn;
    public ElevatedGround originalGround;
    public Vector3 originalPosition;

    private bool alreadyDroppedMaterialOnce;

    #endregion

    #region GameLoop

    public virtual void Start()
    {
        StartCoroutine("DelayedStart");
    }

    private IEnumerator DelayedStart()
    {
        // Without JumpBoots the platform is made at least one unit tall, so a Zsize of 0.5 becomes
        // 1.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") == 0)
            if (myPlatform != null && myPlatform.Zsize < 1)
                myPlatform.Zsize = 1;

        if (myPlatform != null)
        {
            myPlatform.SetDependencies();
            // Unparenting means the platform no longer follows the object; its collider stays off
            // until ApplyMyPlatform runs at the end of the delayed start.
            myPlatform.transform.parent = null;
            myPlatform.myCollider.enabled = false;
            myPlatform.GetComponent<ElevatedGround>().movableGround = true;
            myPlatform.GetComponent<HoldableCratePlatform>().myCrate = this;
        }


        // Setup is staggered over 0.6 s of game time: ground check and sprite offsets after 0.1 s,
        // the respawn ground and position after 0.2 s, and the platform after 0.6 s.
        yield return gameTime.WaitForSeconds(0.1f);
        myPhysics.CheckCurrentGround();
        myPhysics.SetSpritesAtHeight();

        originalSpriteLocalPosition = spriteRotationComponent.transform.localPosition;
        originalSpriteRendererLocalPosition = mySpriteRenderer.transform.localPosition;

        yield return gameTime.WaitForSeconds(0.1f);
        originalGround = myPhysics.currentElevatedGround;
        originalPosition = transform.position;


        yield return gameTime.WaitForSeconds(0.4f);
        ApplyMyPlatform();
    }

    /// <summary>
    /// Puts the platform at the object's position and global height and enables it, and sizes the
    /// hitbox like the platform collider. Update calls this with resetZ true when a throw settles
    /// and with false every frame while a resting object is elevated.
    /// </summary>
    public void ApplyMyPlatform(bool resetZ = true)
    {
        if (myPlatform != null)
        {
            myPlatform.SetDependencies();
            myPlatform.height = myPhysics.globalHeight;
            myPlatform.myCollider.enabled = true;
            myPlatform.transform.position = transform.position;
        }

        if (myHitBox != null && myPlatform != null)
        {
            myHitBox.GetComponent<BoxCollider2D>().size = myPlatform.myCollider.size;
            myHitBox.GetComponent<BoxCollider2D>().offset = myPlatform.myCollider.offset;
        }

        if (resetZ)
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);

        if (myPlatform != null)
            myPlatform.gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        // The hitDelegate subscription made here is removed in OnDisable, so each enable adds it
        // once.
        myPhysics = GetComponent<TopdownPhysics>();
        myProjectileSimulator.gameObject.SetActive(false);
        thrown = false;
        placedOnGround = false;
        if (myHitBox != null) myHitBox.hitDelegate += GotHit;
    }

    public void GotHit(Atributes hit = null)
    {
        if (!breakable) return;
        // Unity runs a coroutine synchronously up to its first yield, so destroyed is already true
        // when StartCoroutine returns and a second hit in the same frame stops here.
        if (destroyed) return;

        StartCoroutine("HitCoroutine");
    }


    private IEnumerator HitCoroutine()
    {
        destroyed = true;
        yield return null;

        AudioController.Play(hitSound);
        myPhysics.shadowSprite.gameObject.SetActive(false);
        myHitBox.GetComponent<BoxCollider2D>().gameObject.SetActive(false);
        myTrigger.gameObject.SetActive(false);
        myProjectileSimulator.gameObject.SetActive(false);
        mySpriteRenderer.enabled = false;
        ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f)
            .transform.position = transform.position + Vector3.up * myPhysics.globalHeight;

        ObjectPoolManager.instance.ActivateSortingObjectPool("CrateDestroyEffect", false, myPhysics)
            .gameObject
            .SetActive(true);

        if (myPlatform != null) myPlatform.myCollider.enabled = false;


        // Nothing here clears this flag, so an object that respawns through HoldableCrate can drop
        // a material only once.
        if (!alreadyDroppedMaterialOnce)
        {
            alreadyDroppedMaterialOnce = true;
            MaterialDrop();
        }

        yield return gameTime.WaitForSeconds(0.3f);

        if (currentTrail != null)
            currentTrail.Stop(myPhysics);

        // After the 0.3 s effect, a HoldableCrate decides about respawning; any other holdable is
        // simply deactivated.
        if (GetComponent<HoldableCrate>() != null)
            GetComponent<HoldableCrate>().CheckRespawn();
        else
            gameObject.SetActive(false);
    }


    public void FallOnHole()
    {
        if (currentTrail != null)
            currentTrail.Stop(myPhysics);

        // Deep water spawns a half-scale splash; otherwise the fall animation and sound play.
        // Because && binds tighter than ||, a hole plays them whether or not respawn is set, while
        // spikes need respawn.
        if (myPhysics.currentElevatedGround.deepWater)
        {
            GameObject newWaterFalling =
                Instantiate(
                    PseudoSingleton<Lists>.instance.waterOrLavaSplosh(myPhysics.currentElevatedGround),
                    null);

            newWaterFalling.GetComponent<SortingObject>().CopyOtherObject(myPhysics);
            newWaterFalling.transform.localScale = Vector3.one * 0.5f;
        }
        else if (myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.spikes && respawn)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fallingSound, 0.5f);

            var newFallingEffect = ObjectPoolManager.instance.ActivateSortingObjectPool("ObjectFallAnimation", false,
                myPhysics);
            newFallingEffect.gameObject.SetActive(true);
            newFallingEffect.GetComponent<SpriteAnimator>()
                .PlayAnimationOnce("FallDefaultAnimation");
        }


        if (respawn)
        {
            // Respawn either restores the ground, height and position saved in DelayedStart, or
            // uses the nearest player's safe height and a point near their safe position.
            if (alwaysRespawnAtTheSamePlace)
            {
                myPhysics.currentElevatedGround = originalGround;
                myPhysics.height = originalGround.GetGlobalGroundPosition();
                transform.position = originalPosition;
            }
            else
            {
                myPhysics.currentElevatedGround = null;

                myPhysics.height = PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).myCharacter
                    .safeHeight;
                transform.position = SafePositionThatDoesntOverlapPlayer();
            }


            // The object restarts as a throw one unit above the chosen height with upward
            // heightDelta 5. With jumpDelta 0, Update skips the bounce branch and settles on the
            // first landing.
            thrown = true;
            myPhysics.height++;
            myPhysics.heightDelta = 5;
            jumpDelta = 0;
            myPhysics.delta = Vector2.zero;
            myPhysics.SetSpritesAtHeight();
        }
        else if (!myPhysics.currentElevatedGround.spikes)
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tries the nearest player's safe position, then 1.5 units right, left, up and down of it. The
    /// last offset is returned without a check even if it also fails.
    /// </summary>
    public Vector3 SafePositionThatDoesntOverlapPlayer()
    {
        Vector3 lastPlayerSafePosition = PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position)
            .myCharacter.safePosition;

        Vector3 newPoint = lastPlayerSafePosition;
        if (!ValidPositionAndHeightToRespawn(newPoint))
        {
            newPoint = lastPlayerSafePosition + Vector3.right * 1.5f;

            if (!ValidPositionAndHeightToRespawn(newPoint))
            {
                newPoint = lastPlayerSafePosition + Vector3.left * 1.5f;

                if (!ValidPositionAndHeightToRespawn(newPoint))
                {
                    newPoint = lastPlayerSafePosition + Vector3.up * 1.5f;

                    if (!ValidPositionAndHeightToRespawn(newPoint))
                    {
                        newPoint = lastPlayerSafePosition + Vector3.down * 1.5f;
                    }
                }
            }
        }

        return newPoint;
    }

    /// <summary>
    /// A missing ground counts as height 0. Example: ground at global height 3 against a current
    /// height of 1 gives a difference of 2, which is more than 1, so the point is rejected.
    /// </summary>
    public bool ValidPositionAndHeightToRespawn(Vector3 point)
    {
        float newHeight = 0;
        var newGround = PseudoSingleton<Helpers>.instance.HighestGround(point, false, true);
        if (newGround != null)
        {
            newHeight = newGround.GetGlobalGroundPosition();

            if (newGround.movableGround)
                return false;
        }


        if (PseudoSingleton<Helpers>.instance.OverlapPlayer(point) || Mathf.Abs(newHeight - myPhysics.height) > 1 ||
            PseudoSingleton<Helpers>.instance.OverlapHoleOrWater(point))
            return false;

        return true;
    }

    public virtual void Update()
    {
        // While lifted, the object is put back under the holder's transform every frame if its
        // parent changed.
        if (lifted && transform.parent != targetParent)
            transform.parent = targetParent;

        // Once destroyed, only the reparenting above still runs until HitCoroutine ends.
        if (destroyed) return;

        if (thrown || placedOnGround)
        {
            myPhysics.SetHeightDelta(false);

            if (myPhysics.heightDelta != 0)
            {
                myPhysics.BasicCollision(myPhysics.myCollider, 8);
                myPhysics.myTransform.position += myPhysics.delta * gameTime.deltaTime;
            }

            // A landing is handled when vertical motion stops, or for a thrown breakable as soon
            // as delta differs from the throw velocity, for example after HitAnEnemy changes it.
            if (myPhysics.heightDelta == 0 || (breakable && myPhysics.delta != originalDelta && !placedOnGround))
            {
                if (myPhysics.globalHeight < 0 && myPhysics.currentElevatedGround != null)
                    if (myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater ||
                        (myPhysics.currentElevatedGround.spikes && respawn))
                    {
                        FallOnHole();
                        return;
                    }


                if (myPhysics.height == 0 && myPhysics.currentElevatedGround != null)
                {
                    if (myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater ||
                        (myPhysics.currentElevatedGround.spikes && respawn))
                    {
                        FallOnHole();
                        return;
                    }
                }

                // Bounces: ThrownAt sets jumpDelta to 7. The first landing halves delta and gives
                // 6.3, the second gives about 5.67, and the third lands in the else branch, so a
                // throw bounces twice.
                if (jumpDelta > 6 && !placedOnGround)
                {
                    myPhysics.delta *= 0.5f;
                    jumpDelta *= 0.9f;
                    myPhysics.heightDelta = jumpDelta;
                    // The spin speed follows the remaining ground speed, so each bounce spins
                    // slower as delta halves.
                    spriteRotationComponent.speed = myPhysics.delta.magnitude * 100;
                }
                else
                {
                    // Settling stops the trail and spin, clears both motion flags, and restores
                    // the platform and the pick-up trigger.
                    if (currentTrail != null)
                        currentTrail.Stop(myPhysics);

                    myPhysics.delta = Vector3.zero;
                    spriteRotationComponent.enabled = false;
                    spriteRotationComponent.transform.localEulerAngles = Vector3.zero;
                    thrown = false;
                    placedOnGround = false;
                    myProjectileSimulator.gameObject.SetActive(false);
                    ApplyMyPlatform(true);
                    myTrigger.gameObject.SetActive(true);
                }


                // A non-breakable object plays hitSound on every landing, bounces included.
                if (!breakable && hitSound != null)
                    AudioController.Play(hitSound);

                // The first landing of a throw takes the bounce branch and leaves thrown true, so
                // a breakable object breaks on that first impact.
                if (breakable && thrown && !placedOnGround) GotHit();
            }
        }

        // A resting object that is above ground, or sits on movable ground, keeps getting a height
        // update and drags its platform along without touching z. Here spikes cause a fall even
        // when respawn is off.
        if (!lifted && !thrown && myPhysics != null)
            if (myPhysics.height != 0 || (myPhysics.currentElevatedGround != null &&
                                          myPhysics.currentElevatedGround.movableGround))
            {
                myPhysics.SetHeightDelta(false);
                ApplyMyPlatform(false);

                if (myPhysics.height == 0 && myPhysics.currentElevatedGround != null)
                    if (myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater ||
                        myPhysics.currentElevatedGround.spikes)
                        FallOnHole();
            }
    }

    public float deaccelerationRate = 10;


    [HideInInspector] public bool lifted;

    /// <summary>
    /// Records the holder and character, disables the platform and trigger, and parents the object
    /// to futureParent at height 2 with sorting order 3.
    /// </summary>
    public void LiftBy(TopdownPhysics holder, Transform futureParent, BasicCharacterController myCharacter)
    {
        LevelController.playerInteractedWithScene = true;
        currentPlayer = myCharacter;

        if (myPlatform != null) myPlatform.myCollider.enabled = false;
        if (myTrigger != null && myTrigger.showTutorial) PseudoSingleton<TutorialController>.instance.HideTutorial();
        myTrigger.gameObject.SetActive(false);

        if (currentTrail != null) currentTrail.Stop(myPhysics);

        AudioController.Play(liftSound);


        lifted = true;
        thrown = false;
        placedOnGround = false;
        spriteRotationComponent.enabled = false;
        myProjectileSimulator.gameObject.SetActive(false);

        // The sprite's world position is saved before SetSpritesAtHeight moves it, then restored
        // and tweened to local zero over 0.2 s, so it slides into the held spot instead of
        // jumping.
        Vector3 oldSpritePositionB = spriteRotationComponent.transform.position;

        currentHolder = holder;
        myPhysics.CopyOtherObject(holder);
        myPhysics.mySortingGroup.sortingOrder = 3;

        myPhysics.height = 2;

        myPhysics.myTransform.parent = futureParent;
        targetParent = futureParent;


        myPhysics.shadowSprite.gameObject.SetActive(false);

        myPhysics.SetSpritesAtHeight();

        spriteRotationComponent.transform.position = oldSpritePositionB;

        // Any running lift tween is killed first so two tweens never drive the sprite at once.
        if (spriteLiftTween != null)
            spriteLiftTween.Kill();

        spriteLiftTween = spriteRotationComponent.transform.DOLocalMove(Vector3.zero, 0.2f)
            .OnComplete(myPhysics.SetSpritesAtHeight);
    }

    private Tween spriteLiftTween;

    private Transform targetParent;
    public bool playingTween;

    private TopdownPhysics currentHolder;

    /// <summary>
    /// Starts a throw from the holder's position at the holder's Zsize with upward speed 7 and
    /// ground velocity direction × speed. The trail is gray for breakables and blue otherwise.
    /// </summary>
    public void ThrownAt(Vector3 direction, float speed)
    {
        lifted = false;
        jumpDelta = 7;
        if (spriteLiftTween != null)
            spriteLiftTween.Kill();

        if (currentTrail != null)
            currentTrail.Stop(myPhysics);


        var trailColor = Color.blue;
        if (breakable) trailColor = Color.gray;
        currentTrail =
            TrailController.trailPool.activateObject().GetComponent<TrailController>()
                .Play(spriteRotationComponent.transform, 1, trailColor, 0.33f, 0, myPhysics);


        myPhysics.CopyOtherObject(currentHolder);
        myPhysics.height = currentHolder.Zsize;
        myPhysics.SetSpritesAtHeight();
        myPhysics.mySortingGroup.sortingOrder = 0;
        myPhysics.heightDelta = jumpDelta;
        myPhysics.delta = direction * speed;


        originalDelta = myPhysics.delta;

        myPhysics.SetSpritesAtHeight();
        myPhysics.shadowSprite.gameObject.SetActive(true);

        myPhysics.myTransform.parent = null;

        spriteRotationComponent.enabled = true;

        // Only the sign of the spin speed changes: a throw toward positive x spins with negative
        // speed, anything else with positive speed.
        if (myPhysics.delta.x > 0)
            spriteRotationComponent.speed = -Mathf.Abs(spriteRotationComponent.speed);
        else
            spriteRotationComponent.speed = Mathf.Abs(spriteRotationComponent.speed);

        spriteRotationComponent.transform.localPosition = originalSpriteLocalPosition;

        thrown = true;

        // The projectile simulator runs only during the throw. The trigger stays off until Update
        // settles the object.
        myProjectileSimulator.gameObject.SetActive(true);
        myTrigger.gameObject.SetActive(false);
    }

    [HideInInspector] public bool thrown;

    /// <summary>
    /// Like ThrownAt but with no upward speed, a fixed ground speed of direction × 10, and no trail
    /// or spin. placedOnGround makes Update settle on the first landing and skip breaking.
    /// </summary>
    public virtual void PlacedOnGround(Vector3 direction)
    {
        lifted = false;
        jumpDelta = 0;
        if (spriteLiftTween != null)
            spriteLiftTween.Kill();

        if (currentTrail != null)
            currentTrail.Stop(myPhysics);


        myPhysics.CopyOtherObject(currentHolder);
        myPhysics.height = currentHolder.Zsize;
        myPhysics.SetSpritesAtHeight();
        GetComponent<SortingGroup>().sortingOrder = 0;
        myPhysics.heightDelta = jumpDelta;
        myPhysics.delta = direction * 10;

        originalDelta = myPhysics.delta;

        myPhysics.SetSpritesAtHeight();
        myPhysics.shadowSprite.gameObject.SetActive(true);

        myPhysics.myTransform.parent = null;


        spriteRotationComponent.transform.localPosition = originalSpriteLocalPosition;


        placedOnGround = true;

        myTrigger.gameObject.SetActive(false);
    }

    private bool placedOnGround;
    public GameObject materialPrefab;

    #endregion

    #region GlobalFunctions

    public void OnDisable()
    {
        // Unsubscribing here pairs with OnEnable, and a trail still attached is stopped when the
        // object is disabled.
        if (myHitBox != null) myHitBox.hitDelegate -= GotHit;
        if (currentTrail != null)
            currentTrail.Stop(myPhysics);
    }

    /// <summary>
    /// A breakable object is killed through its hitbox; otherwise its ground velocity is reversed
    /// so it bounces off.
    /// </summary>
    public void HitAnEnemy()
    {
        if (breakable)
            myHitBox.Morte(false, true);
        else
            myPhysics.delta *= -1;
    }

    protected BasicCharacterController currentPlayer;

    public bool destroyed;

    #endregion

    private float jumpDelta;

    /// <summary>
    /// Metal: with fewer than 35 scraps the chance is 1/7 + 6/7 × 1/15 = 1/5, otherwise 1/15; the
    /// drop is skipped at 99 or more scraps. Berries are rolled only when the metal roll fails.
    /// </summary>
    public void MaterialDrop()
    {
        if ((PseudoSingleton<Helpers>.instance.PlayerHaveItem("MetalScrap") < 35 && Random.Range(0, 7) == 0) ||
            Random.Range(0, 15) == 0)
        {
            //METAL
            if (materialPrefab != null && PseudoSingleton<Helpers>.instance.PlayerHaveItem("MetalScrap") < 99)
            {
                GameObject newMaterial = Instantiate(materialPrefab);
                newMaterial.GetComponent<TopdownPhysics>().CopyOtherObject(GetComponent<SortingObject>());
                newMaterial.GetComponent<MaterialCollectable>().itemName = "MetalScrap";
            }
        }
        else if ((PseudoSingleton<Helpers>.instance.PlayerHaveItem("PetBerry") < 15 && Random.Range(0, 15) == 0) ||
                 Random.Range(0, 20) == 0)
        {
            // Berries also need story progress or JumpBoots, fewer than 20 berries and the main
            // story game type; the roll is (fewer than 15 berries and 1 in 15) or 1 in 20.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart") ||
                PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
            {
                if (materialPrefab != null && PseudoSingleton<Helpers>.instance.PlayerHaveItem("PetBerry") < 20 &&
                    PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
                {
                    GameObject newMaterial = Instantiate(materialPrefab);
                    newMaterial.GetComponent<TopdownPhysics>().CopyOtherObject(GetComponent<SortingObject>());
                    newMaterial.GetComponent<MaterialCollectable>().itemName = "PetBerry";
                }
            } //Pet Berry
        }
    }
}
