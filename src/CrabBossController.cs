/*
 * Runs a two-clawed crab boss fight in Unity, from the saved-progress check through waking up,
 * attacking and dying. On Start the save slot decides whether the boss is skipped straight to its
 * wreckage or the fight begins. The fight begins either asleep until ActivateRobot plays a slow
 * wake-up sequence, or, in the aquarium variant, by dropping the boss from above. Both paths end
 * in an endless AttackLoop of claw combos, jumps and laser sweeps, timed by DOTween tweens and
 * coroutine waits, with most phases shortened under churchVersion or Hard difficulty. Each hit
 * re-sums the body's life from two heart hit boxes, and reaching zero runs OnDeath: coroutines are
 * stopped, then a flash-and-explosion sequence drops coins, restores the camera boundaries and
 * disables the object.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Expects a parent transform that acts as the home anchor: several moves tween localPosition back
/// to zero, which returns the body to that anchor, and jump landings are aimed relative to it.
/// </summary>
public class CrabBossController : MonoBehaviour
{
    [FMODUnity.EventRef]
    public string bossMusic;
    [FMODUnity.EventRef]
    public string awakeningSound;
    [FMODUnity.EventRef]
    public string idleSounds;
    [FMODUnity.EventRef]
    public string crabDead;
    [FMODUnity.EventRef]
    public string crabHit;
    [FMODUnity.EventRef]
    public string legSound;
    [FMODUnity.EventRef]
    public string laserCharge;
    [FMODUnity.EventRef]
    public string clawAttack;
    [FMODUnity.EventRef]
    public string clawCharge;
    [FMODUnity.EventRef]
    public string jumpSound;
    [FMODUnity.EventRef]
    public string jumpSound2;
    [FMODUnity.EventRef]
    public string landingSound;
    [FMODUnity.EventRef]
    public string landingSound2;
    [FMODUnity.EventRef]
    public string ballsSound;
    /// <summary>
    /// One FMOD instance is created in each OnEnable. LaserCoroutine and FireCoroutine start it
    /// while firing and stop it afterwards, and it is stopped and released in both OnDeath and
    /// OnDisable.
    /// </summary>
    public FMOD.Studio.EventInstance ballsEvent;

    /// <summary>
    /// The claws are handed this controller at wake-up and are driven by the attack coroutines
    /// through AttackPlayer, PlayIdleMovement and the firing calls.
    /// </summary>
    public CrabBossClaw claw1;
    public CrabBossClaw claw2;
    /// <summary>
    /// Together with rightPosition, this bounds the horizontal walking range, gives the
    /// FireCoroutine walk targets, and limits where ClampPosition lets a jump land, with one extra
    /// unit of margin.
    /// </summary>
    public Transform leftPosition;
    public Transform rightPosition;
    public Transform laserTurret;
    /// <summary>
    /// AnimateLegs enables these and StopLegs disables them.
    /// </summary>
    public TweenPosition[] crabLegAnimations;
    public SpriteAnimator mouthAnimator;

    public SpriteRenderer[] coloredSprites;
    /// <summary>
    /// While asleep these sit on the Enemies layer, and once awake on EnemyHitBoss. They are
    /// disabled while airborne and on death.
    /// </summary>
    public BoxCollider2D[] colliders;

    public EnemyHitBox defenseHitBox;

    /// <summary>
    /// The body's life is not tracked on its own: DelayedLifeBar rebuilds it as heart1 plus heart2.
    /// </summary>
    public EnemyHitBox heart1;
    public EnemyHitBox heart2;
    /// <summary>
    /// Shortens most waits and speeds up movement like Hard difficulty does, keeps the intact body
    /// sprite, skips the wreckage, and changes the music and coin drops on death.
    /// </summary>
    public bool churchVersion;

    public EnemyHitBox myHitBox;
    /// <summary>
    /// Class-level loop counter shared by FireCoroutine and LaserCoroutine. ActivateRobotAnimation,
    /// JumpCoroutine, SpikesFall and SpriteFlash declare their own local i instead.
    /// </summary>
    int i;
    /// <summary>
    /// Stopped at the end of LaserCoroutine when it is not null.
    /// </summary>
    private Coroutine protectRearCoroutine;

    /// <summary>
    /// Picks the aquarium variant: it starts by dropping in, records defeat under dataName instead
    /// of "CanJump", and adds a second jump phase to each AttackLoop cycle.
    /// </summary>
    public bool aquarium;

    public PlaySpriteAnimation eletricityAnimation;
    public PlaySpriteAnimation eyeAnimation;

    /// <summary>
    /// Active only while the boss is asleep, so the player can stand on the body.
    /// </summary>
    public GameObject addedPlatform;

    /// <summary>
    /// Disabled while the boss camera boundaries are active, and re-enabled after the explosion.
    /// </summary>
    public GameObject[] defaultCameraBoundaries;
    public GameObject[] bossCameraBoundaries;

    /// <summary>
    /// Minion groups revealed one per call by SpawnEnemies, in numeric order. Groups 1 to 3 are
    /// used without a null check, while 4 to 12 may be left unassigned.
    /// </summary>
    public Transform enemies1;
    public Transform enemies2;
    public Transform enemies3;

    public Transform enemies4;
    public Transform enemies5;

    public Transform enemies6;
    public Transform enemies7;
    public Transform enemies8;
    public Transform enemies9;
    public Transform enemies10;
    public Transform enemies11;
    public Transform enemies12;

    /// <summary>
    /// Raised to order 55 during JumpUp so the airborne body draws above other sprites, and reset
    /// to 0 on landing.
    /// </summary>
    public UnityEngine.Rendering.SortingGroup[] sortingGroups;

    /// <summary>
    /// Marks where a jump will land. It is detached while the body is in the air, shrunk to zero on
    /// take-off, grown back to full size during the fall, and re-parented to the body on landing.
    /// </summary>
    public Transform shadowSprite;

    public Sprite alternateIceSpikeSprite;

    /// <summary>
    /// SpikesFall instantiates this prefab at each child of iceSpikesPositionsParent.
    /// </summary>
    public GameObject stalactitePrefab;
    public Transform iceSpikesPositionsParent;
    public ObjectPool crackPool;

    //Color Check
    public SpriteRenderer mySprite;
    /// <summary>
    /// The three palettes are swapped into the body material's "_SwapTex" texture; palette1 is used
    /// for the sleeping and healthy states.
    /// </summary>
    public Sprite palette1;
    public Sprite palette2;
    public Sprite palette3;
    /// <summary>
    /// Shown once the body's life drops below 60% (DelayedLifeBar) or below 50% (ColorCheck),
    /// except in the church version.
    /// </summary>
    public Sprite brokenBodySprite;

    private bool showedFireTutorial;

    /// <summary>
    /// Set fresh at the start of each MovementCoroutine from life and difficulty.
    /// </summary>
    private float speed;
    /// <summary>
    /// Its life and totalLife drive the thresholds for walking speed, laser sweep time and palette
    /// level.
    /// </summary>
    public Atributes myAtributes;

    private Coroutine movementCoroutine;

    private bool showedLaserTutorial;

    /// <summary>
    /// Vertical distance of every jump. A body placed jumpHeight + 1.14 above the shadow lands 1.14
    /// above it after JumpDown.
    /// </summary>
    private float jumpHeight = 25;
    /// <summary>
    /// Pool key used for landing debris; it is also handed to each spawned ice spike.
    /// </summary>
    public string myWallDebris = "IceDebris";

    public GameObject bossWreckage;
    public SpriteRenderer explosionSprite;
    public GameObject deathMessageReciever;

    private bool crabBossDead;
    /// <summary>
    /// Save-slot key used only in the aquarium variant to mark the boss as beaten.
    /// </summary>
    public string dataName = "AquariumCrab";

    public GameObject[] enemiesToDeactivate; // If the crab dies inside the arena, disable the minions
    /// <summary>
    /// Hidden on Start if the boss is already beaten, and otherwise activated when the explosion
    /// fades out.
    /// </summary>
    public BarrierDoor doorToOpen;

    /// <summary>
    /// The body and both hearts all route hits to GotHit. A new FMOD instance is made on every
    /// enable, matching the release in OnDisable.
    /// </summary>
    public void OnEnable()
    {
        myHitBox.hitDelegate += GotHit;
        myHitBox.defending = true;

        heart1.hitDelegate += GotHit;
        heart2.hitDelegate += GotHit;

        ballsEvent = FMODUnity.RuntimeManager.CreateInstance(ballsSound);
    }
    
    public void ShowLifeBar()
    {
        // The life recompute is deferred to a coroutine started by name.
        StartCoroutine("DelayedLifeBar");
    }

    IEnumerator DelayedLifeBar()
    { // Needed to avoid race issues
        yield return null;

        // If either heart has not set up its attributes yet, its OnEnable and Start are run by
        // hand so the sums below have values to read.
        if (heart1.myAtributes == null || heart2.myAtributes == null)
        {
            heart1.OnEnable();
            heart2.OnEnable();

            heart1.Start();
            heart2.Start();
        }

        // For example, hearts at 40 of 100 and 30 of 100 give the body 70 of 200.
        myHitBox.myAtributes.totalLife = heart1.myAtributes.totalLife + heart2.myAtributes.totalLife;
        myHitBox.myAtributes.life = heart1.myAtributes.life + heart2.myAtributes.life;

        // The threshold reads myAtributes.totalLife. With 200 total, anything under 120 switches
        // to the broken sprite.
        if (myHitBox.myAtributes.life < myAtributes.totalLife * 0.6f && !churchVersion)
        {
            mySprite.sprite = brokenBodySprite;
        }
            
        // At zero or less, both hearts are forced to -1 and each active heart runs its own death
        // check. The player is made invincible before OnDeath starts the death sequence.
        if (myHitBox.myAtributes.life <= 0)
        {
            heart1.myAtributes.life = -1;
            heart2.myAtributes.life = -1;

            if (heart1.gameObject.activeInHierarchy)
                heart1.CheckForDeath(heart1.myAtributes);

            if (heart2.gameObject.activeInHierarchy)
                heart2.CheckForDeath(heart2.myAtributes);

            PseudoSingleton<LevelController>.instance.playerInvencible = true;
            OnDeath();
        }
        // A 999-second display keeps the bar up for the rest of the fight.
        EnemyLifeBarPool.instance.ApplyLifeBar(myHitBox.myAtributes, true, 999f);
    }

    /// <summary>
    /// Runs for hits on the body or either heart: it plays the hit sound and schedules the life
    /// recompute.
    /// </summary>
    public void GotHit(Atributes hitter)
    {
        AudioController.Play(crabHit);
        ShowLifeBar();
    }

    /// <summary>
    /// AnimateLegs starts LegSounds once per leg, and this calls StopCoroutine by name once per
    /// leg.
    /// </summary>
    public void StopLegs()
    {
        foreach (var leg in crabLegAnimations)
        {
            leg.enabled = false;
            StopCoroutine("LegSounds");
        }
    }
    public void AnimateLegs()
    {
        foreach (var leg in crabLegAnimations)
        {
            leg.enabled = true;
            StartCoroutine("LegSounds");
        }
    }

    /// <summary>
    /// Plays the step sound every 0.35 seconds until stopped by name.
    /// </summary>
    IEnumerator LegSounds()
    {
        while (true)
        {
            AudioController.Play(legSound);
            yield return new WaitForSeconds(0.35f);
        }
    }

    /// <summary>
    /// A non-aquarium boss counts as beaten when the slot holds "CanJump", and an aquarium boss
    /// when it holds dataName. A beaten boss is set up as wreckage and deactivated. SetDeadBools
    /// runs before SetActive(false) so that crabBossDead is already true when OnDisable checks it,
    /// which keeps "CanJump" in the save.
    /// </summary>
    public void Start()
    {
        if (!aquarium)
        {
            if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("CanJump"))
            {
                PseudoSingleton<CrabBossRoomController>.instance.exitPlatform.PlatformAppear();

                SetBossWreckage();
                SetDeadBools();

                gameObject.SetActive(false);
                return;
            }
        }
        else
        {
            if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName))
            {
                doorToOpen.gameObject.SetActive(false);
                SetBossWreckage();
                SetDeadBools();
                gameObject.SetActive(false);
                return;
            }
        }

        // The anchor becomes a root object with unit scale, so tweening localPosition back to zero
        // returns the body to a fixed world point.
        transform.parent.parent = null;
        transform.parent.localScale = Vector3.one;
        FocusCameraOnBoss();

        // The aquarium boss starts fighting at once. The other variant stays asleep until
        // ActivateRobot is called.
        if (aquarium)
            StartCoroutine("BossIntro");
        else
            ApplySleepColor();
    }

    public void ApplySleepColor()
    {
        // While asleep, the colliders stay on the Enemies layer with their hit boxes, where they
        // have one, off. The extra platform lets the player stand on the body.
        GetComponent<AddCameraAnchor>().enabled = false;

        mySprite.sharedMaterial.SetTexture("_SwapTex", palette1.texture);
        
        foreach (var mySprite in coloredSprites)
        {
            mySprite.color = Color.gray;
        }
        foreach (var myCollider in colliders)
        {
            myCollider.gameObject.layer = (int)Layers.Enemies;
            if (myCollider.GetComponent<EnemyHitBox>() != null)
            {
                myCollider.GetComponent<EnemyHitBox>().enabled = false;
            }
        }
        
        // The limbs are positioned once and then disabled, so the claws hold that pose until
        // ApplyDefaultColor re-enables them.
        claw1.myLimb.UpdateLimbsPosition();
        claw2.myLimb.UpdateLimbsPosition();
        
        claw1.myLimb.enabled = false;
        claw2.myLimb.enabled = false;

        addedPlatform.gameObject.SetActive(true);
    }

    public void ApplyDefaultColor()
    {
        foreach (var mySprite in coloredSprites)
        {
            mySprite.color = Color.white;
        }
        foreach (var myCollider in colliders)
        {
            // Awake colliders move to EnemyHitBoss, and any with a hit box gets its original
            // colors back.
            myCollider.gameObject.layer = (int)Layers.EnemyHitBoss;
            if (myCollider.GetComponent<EnemyHitBox>() != null)
            {
                myCollider.GetComponent<EnemyHitBox>().AssignOriginalColors();
            }
        }

        claw1.myLimb.enabled = true;
        claw2.myLimb.enabled = true;

        eyeAnimation.enabled = true;
        eletricityAnimation.enabled = true;

        addedPlatform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the wake-up sequence by name; on the non-aquarium path this is how sleep leads into
    /// AttackLoop.
    /// </summary>
    public void ActivateRobot()
    {
        StartCoroutine("ActivateRobotAnimation");
    }

    /// <summary>
    /// Swaps the level's camera limits for the arena's. ExplosionAnimation does the reverse.
    /// </summary>
    public void FocusCameraOnBoss()
    {
        Debug.Log("Focused camera on boss");
        foreach (var camPoint in defaultCameraBoundaries)
        {
            camPoint.gameObject.SetActive(false);
        }
        foreach (var camPoint in bossCameraBoundaries)
        {
            camPoint.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The boss wakes in stages: 2 s of silence, the awakening sound, then eye, color, electricity
    /// and mouth at intervals, about 8 s in all before the shake. It then gets its colors, music,
    /// life bar and claw control, and the camera speeds are raised before AttackLoop starts.
    /// </summary>
    IEnumerator ActivateRobotAnimation()
    {
        if (PseudoSingleton<FmodMusicController>.instance != null)
        {
            PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        }
        yield return new WaitForSeconds(2f);

        AudioController.Play(awakeningSound);
        yield return new WaitForSeconds(2f);

        eyeAnimation.enabled = true;

        yield return new WaitForSeconds(1f);

        eyeAnimation.GetComponent<SpriteRenderer>().color = Color.white;

        yield return new WaitForSeconds(1f);

        eletricityAnimation.enabled = true;
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.energySound, 0.3f);

        eletricityAnimation.GetComponent<SpriteRenderer>().color = Color.white;

        yield return new WaitForSeconds(1f);

        mouthAnimator.PlayAnimationLoop("Idle");

        mouthAnimator.GetComponent<SpriteRenderer>().color = Color.white;

        yield return new WaitForSeconds(1f);
        
        int i = 0;
        Vector3 originalShakePosition = transform.position;

        // 20 cycles of 0.1 s each shake the body 0.1 units left and right for 2 seconds.
        while (i < 20)
        {
            transform.position = originalShakePosition + (Vector3.right * 0.1f);
            yield return new WaitForSeconds(0.05f);
            transform.position = originalShakePosition - (Vector3.right * 0.1f);
            yield return new WaitForSeconds(0.05f);
            i++;
        }

        PseudoSingleton<TutorialController>.instance.HideTutorial(true);

        ApplyDefaultColor();

        if (PseudoSingleton<FmodMusicController>.instance != null)
        {
            PseudoSingleton<FmodMusicController>.instance.PlayMusic(bossMusic);
        }

        // A 5-second life bar introduces the boss, and DelayedLifeBar later replaces it with a
        // long-lived one.
        EnemyLifeBarPool.instance.ApplyLifeBar(myHitBox.myAtributes, true, 5f);
        yield return new WaitForSeconds(1f);           

        // The claws get this controller before their idle animation and movement start.
        claw1.myController = this;
        claw2.myController = this;

		claw1.PlayIdleAnimation();
		claw2.PlayIdleAnimation();

		claw1.PlayIdleMovement();
		claw2.PlayIdleMovement();
        
        yield return new WaitForSeconds(1f);

        PseudoSingleton<CameraSystem>.instance.defaultCameraSpeed = 10f;
        PseudoSingleton<CameraSystem>.instance.clampPositionSpeed = 15f;
        StartCoroutine("AttackLoop");
    }

    /// <summary>
    /// Aquarium start: all wake-up visuals are applied at once, then the boss falls into the arena.
    /// The shadow is placed at the anchor minus 1.15 and the body 26.14 above it (jumpHeight 25 +
    /// 1.14). The 25-unit fall leaves the body 1.14 above the shadow, 0.01 below the anchor.
    /// </summary>
    public IEnumerator BossIntro()
    {           
        if (PseudoSingleton<FmodMusicController>.instance != null)
        {
            PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        }


        eyeAnimation.enabled = true;
        eyeAnimation.GetComponent<SpriteRenderer>().color = Color.white;

        eletricityAnimation.enabled = true;
        eletricityAnimation.GetComponent<SpriteRenderer>().color = Color.white;
        
        mouthAnimator.PlayAnimationLoop("Idle");
        mouthAnimator.GetComponent<SpriteRenderer>().color = Color.white;

        ApplyDefaultColor();

        PseudoSingleton<LevelController>.instance.duringBoss = true;
        
        claw1.myController = this;
        claw2.myController = this;

        claw1.PlayIdleAnimation();
        claw2.PlayIdleAnimation();

        claw1.PlayIdleMovement();
        claw2.PlayIdleMovement();

        shadowSprite.transform.parent = null;
        // Starting at zero lets JumpDown grow the shadow as the body falls.
        shadowSprite.transform.localScale = Vector3.zero;

        shadowSprite.transform.position = transform.parent.transform.position - Vector3.up * 1.15f;
        ClampPosition();
        transform.position = shadowSprite.transform.position + Vector3.up * (jumpHeight + 1.14f);

        yield return JumpDown();

        // The life bar appears only after the landing.
        ShowLifeBar();

        if (PseudoSingleton<FmodMusicController>.instance != null)
        {
            PseudoSingleton<FmodMusicController>.instance.PlayMusic(bossMusic);
        }

        yield return gameTime.WaitForSeconds(1f);

        // Only enemies with a controller, an animator with children and an EnemyVisibilitySpawner
        // on its first child are touched; that child is scaled to 15. Any enemy missing a link in
        // that chain is skipped.
        foreach (var enemy in enemiesToDeactivate)
        {
            if (enemy != null && enemy.GetComponent<EnemyController>() != null && enemy.GetComponent<EnemyController>().myAnimator != null && enemy.GetComponent<EnemyController>().myAnimator.transform.childCount > 0 && enemy.GetComponent<EnemyController>().myAnimator.transform.GetChild(0).GetComponent<EnemyVisibilitySpawner>() != null)
            {
                enemy.GetComponent<EnemyController>().myAnimator.transform.GetChild(0).transform.localScale = Vector3.one * 15f;
            }
        }

        StartCoroutine("AttackLoop");
    }

    /// <summary>
    /// One cycle is: combo, a 2 s pause if a claw is parried, an extra jump phase in the aquarium,
    /// laser, another combo, another parry pause, a jump phase, and a laser. The aquarium boss thus
    /// jumps twice per cycle and the other variant once. The loop ends only when coroutines are
    /// stopped.
    /// </summary>
    public IEnumerator AttackLoop()
    { // Ataques basicos que o crab sempre fazara
        while (true)
        {
            yield return AttackComboCoroutine();

            if (claw1.parried || claw2.parried)
            {
                yield return gameTime.WaitForSeconds(2f);
            }

            if (aquarium)
            {
                yield return JumpCoroutine();
            }

            yield return LaserCoroutine();
            yield return AttackComboCoroutine();

            if (claw1.parried || claw2.parried)
            {
                yield return gameTime.WaitForSeconds(2f);
            }
            yield return JumpCoroutine();
            yield return LaserCoroutine();
        }
    }

    /// <summary>
    /// Each call reveals only the first inactive group and then returns. Once every assigned group
    /// is active, further calls do nothing.
    /// </summary>
    void SpawnEnemies()
    {
        Debug.Log("enemies spawned");

        if (!enemies1.gameObject.activeInHierarchy)
        {
            enemies1.gameObject.SetActive(true);
            return;
        } else
        if (!enemies2.gameObject.activeInHierarchy)
        {
            enemies2.gameObject.SetActive(true);
            return;
        } else
        if (!enemies3.gameObject.activeInHierarchy)
        {
            enemies3.gameObject.SetActive(true);
            return;
        } else
        if (enemies4 != null && !enemies4.gameObject.activeInHierarchy)
        {
            enemies4.gameObject.SetActive(true);
            return;
        } else
        if (enemies5 != null && !enemies5.gameObject.activeInHierarchy)
        {
            enemies5.gameObject.SetActive(true);
            return;
        } else
        if (enemies6 != null && !enemies6.gameObject.activeInHierarchy)
        {
            enemies6.gameObject.SetActive(true);
            return;
        } else
        if (enemies7 != null && !enemies7.gameObject.activeInHierarchy)
        {
            enemies7.gameObject.SetActive(true);
            return;
        } else
        if (enemies8 != null && !enemies8.gameObject.activeInHierarchy)
        {
            enemies8.gameObject.SetActive(true);
            return;
        } else
        if (enemies9 != null && !enemies9.gameObject.activeInHierarchy)
        {
            enemies9.gameObject.SetActive(true);
            return;
        } else
        if (enemies10 != null && !enemies10.gameObject.activeInHierarchy)
        {
            enemies10.gameObject.SetActive(true);
            return;
        } else
        if (enemies11 != null && !enemies11.gameObject.activeInHierarchy)
        {
            enemies11.gameObject.SetActive(true);
            return;
        } else
        if (enemies12 != null && !enemies12.gameObject.activeInHierarchy)
        {
            enemies12.gameObject.SetActive(true);
            return;
        }
    }

    /// <summary>
    /// The boss hops onto the nearest player 4 times (3 on church or Hard), then jumps back home
    /// and spawns minions. Each hop teleports the body above a clamped shadow while it is
    /// off-screen above, so JumpDown lands it there.
    /// </summary>
    IEnumerator JumpCoroutine()
    {
        int numberOfLoops = 4;

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            numberOfLoops = 3;
        }

        for (int i = 0; i < numberOfLoops; i++)
        {
            yield return JumpUp();
            // The body is moved horizontally only between JumpUp and JumpDown, while it is 25
            // units up.
            shadowSprite.transform.position = PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position;
            ClampPosition();
            transform.position = shadowSprite.transform.position + Vector3.up * (jumpHeight + 1.14f);
            yield return JumpDown();

            if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
            {
                yield return gameTime.WaitForSeconds(0.2f);
            }
            else
            {
                yield return gameTime.WaitForSeconds(0.35f);
            }
        }

        yield return JumpUp();
        yield return gameTime.WaitForSeconds(0.1f);

        // The home landing spot uses the same anchor minus 1.15 offset as BossIntro.
        shadowSprite.transform.position = transform.parent.transform.position - Vector3.up * 1.15f;
        ClampPosition();
        transform.position = shadowSprite.transform.position + Vector3.up * (jumpHeight + 1.14f);
        yield return JumpDown();

        SpawnEnemies();

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield return gameTime.WaitForSeconds(1f);
        }
        else
        {
            yield return gameTime.WaitForSeconds(2f);
        }

        // Each landing moves the anchor 1.5 further along -z, so after this phase's five landings
        // it would sit at z = -7.5. This resets it to 0.
        transform.parent.position = new Vector3(transform.parent.position.x, transform.parent.position.y, 0);

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield return gameTime.WaitForSeconds(0.5f);
        }
        else
        {
            yield return gameTime.WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// The shadow's x is kept within one unit outside left and right, and its y between 13 below
    /// and 1 above the anchor. With left at -10, right at 10 and the anchor at y 0, a target of
    /// (15, -20) becomes (11, -13).
    /// </summary>
    public void ClampPosition()
    {
        Vector3 clampedPosition = shadowSprite.transform.position;

        clampedPosition = new Vector3(Mathf.Clamp(clampedPosition.x, leftPosition.position.x-1, rightPosition.position.x+1),
                                                    Mathf.Clamp(clampedPosition.y, transform.parent.position.y - 13, transform.parent.position.y + 1),
                                                            clampedPosition.z);
        shadowSprite.transform.position = clampedPosition;
    }

    IEnumerator JumpUp()
    {
        // Colliders stay off until JumpDown lands, so the body can't touch or be hit while
        // airborne.
        DisableAllColliders();

        foreach (var sortingGroup in sortingGroups)
        {
            sortingGroup.sortingOrder = 55;            
        }

        AudioController.Play(jumpSound);
        AudioController.Play(jumpSound2);

        // Detached so the shadow stays on the ground while the body rises.
        shadowSprite.transform.parent = null;
        Vector3 originalPosition = transform.position;

        // Killing the transform's tweens first stops earlier moves, such as a DOLocalMove home,
        // from fighting the rise.
        transform.DOKill();
        DG.Tweening.Tween transformTween = transform.DOMoveY(transform.position.y + jumpHeight, 0.3f).SetEase(Ease.Linear);
        shadowSprite.transform.DOScale(0f, 0.3f);

        yield return gameTime.WaitForSeconds(0.3f);

        while (transformTween.IsPlaying())
        {
            yield return null;
        }

        transform.DOKill();
        // Snaps to the exact height so the following JumpDown descends from a known offset.
        transform.position = originalPosition + Vector3.up * jumpHeight;
    }

    /// <summary>
    /// The shadow grows for 0.4 s while the body is still up, then the body falls for 0.4 s, 0.8 s
    /// in all. Landing then resets sorting, plays sounds, spawns debris 3 units to each side and 2
    /// down plus a crack 1.5 below, re-enables the colliders, and shakes the camera.
    /// </summary>
    IEnumerator JumpDown()
    {
        shadowSprite.transform.DOScale(1f, 0.4f);
        yield return gameTime.WaitForSeconds(0.4f);

        transform.DOKill();

        DG.Tweening.Tween transformTween = transform.DOMoveY(transform.position.y - jumpHeight, 0.4f).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(0.4f);

        while (transformTween.IsPlaying())
        {
            yield return null;
        }

        foreach (var sortingGroup in sortingGroups)
        {
            sortingGroup.sortingOrder = 0;
        }

        AudioController.Play(landingSound);
        AudioController.Play(landingSound2);

        // The debris is taken from the pool inactive, offset, and only then activated.
        var wallDebris1 = ObjectPoolManager.instance.ActivateSortingObjectPool(myWallDebris, false, GetComponent<SortingObject>(), false);
		wallDebris1.transform.position += Vector3.right * 3f + Vector3.up * -2f;
		wallDebris1.gameObject.SetActive(true);

        var wallDebris2 = ObjectPoolManager.instance.ActivateSortingObjectPool(myWallDebris, false, GetComponent<SortingObject>(), false);
		wallDebris2.transform.position += Vector3.right * -3f + Vector3.up * -2f;
		wallDebris2.gameObject.SetActive(true);

        crackPool.activateObject(true).transform.position = transform.position + Vector3.up * -1.5f;
        EnableAllColliders();

        // This accumulates across landings until JumpCoroutine zeroes the anchor's z.
        transform.parent.position += Vector3.forward * -1.5f;
        shadowSprite.transform.parent = transform;

        PseudoSingleton<CameraSystem>.instance.startShake(10, 9, false);

        Debug.Log("finish jump");
    }

    /// <summary>
    /// For each spawn point more than 5 units from the body, one spike is created, 0.1 s apart.
    /// Points closer than that are skipped with no delay.
    /// </summary>
    IEnumerator SpikesFall()
    {
        for (int i = 0; i < iceSpikesPositionsParent.transform.childCount; i++)
        {
            if (Vector3.Distance(iceSpikesPositionsParent.GetChild(i).transform.position, transform.position) > 5)
            {
                GameObject myIceSpike = Instantiate(stalactitePrefab) as GameObject;
                myIceSpike.transform.position = iceSpikesPositionsParent.GetChild(i).transform.position;

                myIceSpike.GetComponent<IceSpike>().debris = myWallDebris;

                if (alternateIceSpikeSprite != null)
                {
                    myIceSpike.GetComponent<IceSpike>().spike.GetComponent<SpriteRenderer>().sprite = alternateIceSpikeSprite;
                }
                yield return gameTime.WaitForSeconds(0.1f);
            }
        }
    }

    public void DisableAllColliders()
    {
        foreach (var collider in colliders)
        {
            collider.enabled = false;
        }
    }

    public void EnableAllColliders()
    {
        foreach (var collider in colliders)
        {
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Polls every 0.075 s, picking level 4 below 30% life, 3 below 50%, 2 below 70% and 1
    /// otherwise. textureLevel stops the same swap repeating. A swap is skipped while the sprite
    /// uses the flash material and is retried on the next poll. With 200 total and 90 life, level 3
    /// applies palette2 and the broken sprite.
    /// </summary>
    IEnumerator ColorCheck()
    {
        if (churchVersion) yield break;

        int textureLevel = 0;
        while (true)
        {
            yield return new WaitForSeconds(0.075f);
            if (myAtributes.life < myAtributes.totalLife * 0.3f)
            {
                if (textureLevel != 4)
                {
                    if (mySprite.sharedMaterial != PseudoSingleton<Lists>.instance.flashMaterial)
                    {
                        textureLevel = 4;
                        mySprite.sprite = brokenBodySprite;
                        mySprite.sharedMaterial.SetTexture("_SwapTex", palette3.texture);
                    }
                }
            }
            else
                if (myAtributes.life < myAtributes.totalLife * 0.5f)
            {
                if (textureLevel != 3)
                {
                    if (mySprite.sharedMaterial != PseudoSingleton<Lists>.instance.flashMaterial)
                    {
                        textureLevel = 3;
                        mySprite.sprite = brokenBodySprite;
                        mySprite.sharedMaterial.SetTexture("_SwapTex", palette2.texture);
                    }
                }
            }
            else
                 if (myAtributes.life < myAtributes.totalLife * 0.7f)
            {
                if (textureLevel != 2)
                {
                    if (mySprite.sharedMaterial != PseudoSingleton<Lists>.instance.flashMaterial)
                    {
                        textureLevel = 2;
                        mySprite.sharedMaterial.SetTexture("_SwapTex", palette2.texture);
                    }
                }
            }
            else
            {
                if (textureLevel != 1)
                {
                    if (mySprite.sharedMaterial != PseudoSingleton<Lists>.instance.flashMaterial)
                    {
                        textureLevel = 1;
                        mySprite.sharedMaterial.SetTexture("_SwapTex", palette1.texture);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The claws move into position and fire while the body walks to a random side, then crosses
    /// twice more before the claws stop and everything returns home. Under church or Hard, time
    /// drops from 1 to 0.6 after the first walk.
    /// </summary>
    IEnumerator FireCoroutine()
    {
        AudioController.Play(idleSounds);
        claw1.MoveToFirePosition();
        claw2.MoveToFirePosition();
        yield return new WaitForSeconds(1);

        claw1.StartFiring();
        yield return new WaitForSeconds(0.05f);

        claw2.StartFiring();
        ballsEvent.start();

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForSeconds(2f);
        }

        float time = 1f;

        Transform targetPosition = leftPosition;

        // Random.Range with ints excludes the upper bound, so this is a 50/50 choice between 0 and
        // 1.
        if (Random.Range(0, 2) == 0)
        {
            targetPosition = rightPosition;
        }

        AnimateLegs();
        transform.DOMove(targetPosition.position, 1f);
        yield return new WaitForSeconds(time);

        StopLegs();
        yield return new WaitForSeconds(time * 0.5f);

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            time = 0.6f;
        }
        
        // Each crossing tweens for time × 2. With time 0.6 outside the church version the wait is
        // 0.9 s, so the legs stop before the 1.2 s move ends; the church wait is 1.8 s.
        for (i = 0; i < 2; i++)
        {
            if (targetPosition == leftPosition)
            {
                targetPosition = rightPosition;
            }
            else
            {
                targetPosition = leftPosition;
            }
            AnimateLegs();
            transform.DOMove(targetPosition.position, time * 2f).SetEase(Ease.Linear);

            if (churchVersion)
            {
                yield return new WaitForSeconds(time * 3f);
            }
            else
            {
                yield return new WaitForSeconds(time * 1.5f);
            }

            StopLegs();
            yield return new WaitForSeconds(time);
        }

        ballsEvent.stop(0);

        claw1.StopFiring();
        claw2.StopFiring();

        yield return new WaitForSeconds(time);
        AudioController.Play(idleSounds);
        claw1.ReturnToOriginalPosition();
        claw2.ReturnToOriginalPosition();
        transform.DOLocalMove(Vector3.zero, time);
        PseudoSingleton<TutorialController>.instance.HideTutorial(true);

        AnimateLegs();
        transform.DOLocalMove(Vector3.zero, time);

        yield return new WaitForSeconds(time);

        StopLegs();
        yield return new WaitForSeconds(time*0.5f);

        claw1.PlayIdleMovement();
        claw2.PlayIdleMovement();
        StopLegs();
    }

    /// <summary>
    /// Speed is 10, rising to 15 below 70% life and 20 below 30%, with church or Hard forcing 20.
    /// Direction flips when the body passes rightPosition moving right or leftPosition moving left.
    /// At speed 10 with no bounce, 0.9 s covers about 9 units.
    /// </summary>
    IEnumerator MovementCoroutine(float direction, float duration)
    {
        speed = 10f;

        if (myAtributes.life < myAtributes.totalLife * 0.7f)
        {
            speed = 15f;
        }

        if (myAtributes.life < myAtributes.totalLife * 0.3f)
        {
            speed = 20f;
        }

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            speed = 20f;
        }
        AnimateLegs();
        float startingTime = Time.time;

        while (Time.time < startingTime + duration)
        {
            transform.localPosition += Vector3.right * direction * gameTime.deltaTime * speed;
            if (transform.position.x > rightPosition.position.x && direction == 1)
                direction = -1;
            if (transform.position.x < leftPosition.position.x && direction == -1)
                direction = 1;
            yield return null;
        }
        StopLegs();
    }

    /// <summary>
    /// The boss makes three 0.9 s shuffles in alternating directions, each followed by a 1 s wait.
    /// Claw1 attacks, then claw2, then both. It then walks home.
    /// </summary>
    IEnumerator AttackComboCoroutine()
    {
        float attackRandom = 1f;
        if (Random.Range(0, 2) == 0)
        {
            attackRandom *= -1f;
        }

        claw1.PlayIdleMovement();
        claw2.PlayIdleMovement();

        attackRandom *= -1;

        // The walk is started but not awaited; the 1 s wait outlasts its 0.9 s duration.
        movementCoroutine = StartCoroutine(MovementCoroutine(attackRandom, 0.9f));

        yield return new WaitForSeconds(1f);

        if (!claw1.dead && !claw1.parried)
        {
			yield return claw1.AttackPlayer(null);
			claw1.PlayIdleMovement();
        }

        attackRandom *= -1;
        movementCoroutine = StartCoroutine(MovementCoroutine(attackRandom, 0.9f));
        yield return new WaitForSeconds(1f);

        if (!claw2.dead && !claw2.parried)
        {
			yield return claw2.AttackPlayer(null);
            claw2.PlayIdleMovement();
        }

        attackRandom *= -1;
        movementCoroutine = StartCoroutine(MovementCoroutine(attackRandom, 0.9f));
        yield return new WaitForSeconds(1f);

        // When both claws are usable, claw1's attack runs alongside and only claw2's is awaited.
        // Otherwise whichever claw is still usable attacks alone.
        if (!claw2.dead && !claw2.parried && !claw1.dead && !claw1.parried)
        {
            StartCoroutine(claw1.AttackPlayer(null));
			yield return claw2.AttackPlayer(null);
        }
        else if (!claw2.dead && !claw2.parried)
        {
            yield return claw2.AttackPlayer(null);
            claw2.PlayIdleMovement();
        }
        else
        if (!claw1.dead && !claw1.parried)
        {
            yield return claw1.AttackPlayer(null);
			claw1.PlayIdleMovement();
        }

        claw1.PlayIdleMovement();
        claw2.PlayIdleMovement();
        AnimateLegs();
        // Return time is 0.2 s per unit of distance: 10 units from home takes 2 s (1 s on church
        // or Hard), followed by a 2.4 s (1.2 s) wait.
        float timeToMove = Vector3.Distance(transform.localPosition, Vector3.zero) * 0.20f;

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard) timeToMove *= 0.5f;

		transform.DOLocalMove(Vector3.zero, timeToMove);
        yield return new WaitForSeconds(timeToMove * 1.2f);

        StopLegs();
    }

    IEnumerator SingleAttack()
    {
        float attackRandom = 1f;
        if (Random.Range(0, 2) == 0)
        {
            attackRandom *= -1f;
        }

        claw1.PlayIdleMovement();
        claw2.PlayIdleMovement();

        attackRandom *= -1;
        movementCoroutine = StartCoroutine(MovementCoroutine(attackRandom, 0.9f));
        // Picks 0, 1 or 2. The three checks below are independent, so more than one block can run:
        // with both claws usable and a roll of 0, claw1 attacks alone and then both attack
        // together.
        int clawToAttack = Random.Range(0, 3);
        

        if (clawToAttack == 0 || (!claw1.dead && !claw1.parried && claw2.dead))
        {
            yield return new WaitForSeconds(1f);
			yield return claw1.AttackPlayer(null);
			claw1.PlayIdleMovement();
        }

        if (clawToAttack == 1 || (!claw2.dead && !claw2.parried && claw1.dead))
        {
            yield return new WaitForSeconds(1f);
			yield return claw2.AttackPlayer(null);
            claw2.PlayIdleMovement();
        }

        if (clawToAttack == 2 || (!claw1.dead && !claw1.parried && !claw2.dead && !claw2.parried))
        {
            yield return new WaitForSeconds(1f);
            StartCoroutine(claw1.AttackPlayer(null));
            yield return claw2.AttackPlayer(null);
			claw1.PlayIdleMovement();
			claw2.PlayIdleMovement();
        }

        AnimateLegs();
        float timeToMove = Vector3.Distance(transform.localPosition, Vector3.zero) * 0.20f;
		transform.DOLocalMove(Vector3.zero, timeToMove);

        yield return new WaitForSeconds(timeToMove * 1.2f);

        StopLegs();
    }

    /// <summary>
    /// The mouth charges for 2.75 s (1.5 s on church or Hard), then fires and the turret rotates to
    /// 89 degrees toward one side. After that it sweeps side to side before shutting off.
    /// </summary>
    IEnumerator LaserCoroutine()
    {
        claw1.PlayIdleMovement();
        claw2.PlayIdleMovement();

        AudioController.Play(laserCharge);
        mouthAnimator.PlayAnimationLoop("PreFire");

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            yield return new WaitForSeconds(2.75f);
        }

        AudioController.Play(idleSounds);
        mouthAnimator.PlayAnimationLoop("Firing");
        ballsEvent.start();
        laserTurret.gameObject.SetActive(true);

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }

        AudioController.Play(idleSounds);

        int orientationMultiplier = 1;
        // A player to the right of the body gives -1, so the first rotation goes to -89 degrees.
        if (PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).myCharacter.myPosition.x > transform.position.x)
        {
            orientationMultiplier = -1;
        }

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            laserTurret.DOLocalRotate(Vector3.forward * orientationMultiplier * 89, 0.75f, RotateMode.Fast);
            yield return new WaitForSeconds(0.8f);
        }
        else
        {
            laserTurret.DOLocalRotate(Vector3.forward * orientationMultiplier * 89, 1.25f, RotateMode.Fast);
            yield return new WaitForSeconds(1.5f);
        }


        // Sweeps last 2 s, 1.675 s below 70% life and 1.25 s below 30%. Church or Hard sets 1.35 s
        // even when 1.25 would apply.
        float sweepDuration = 2f;

        if (myAtributes.life < myAtributes.totalLife * 0.7f)
        {
            sweepDuration = 1.675f;
        }

        if (myAtributes.life < myAtributes.totalLife * 0.3f)
        {
            sweepDuration = 1.25f;
        }

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            sweepDuration = 1.35f;
        }

        // Random.Range(2, 4) is re-rolled at every check, so two sweeps always run and a third
        // runs when the roll at i = 2 is 3. Each sweep waits its duration plus 0.25 s.
        for (i = 0; i < Random.Range(2, 4); i++)
        {
            orientationMultiplier *= -1;
            laserTurret.DOLocalRotate(Vector3.forward * orientationMultiplier * 89, sweepDuration, RotateMode.Fast);

            yield return new WaitForSeconds(sweepDuration + 0.25f);
        }
        AudioController.Play(idleSounds);
        mouthAnimator.PlayAnimationLoop("Idle");
        ballsEvent.stop(0);

        // The turret is hidden first, then rotated back to 0 over 0.25 s.
        laserTurret.gameObject.SetActive(false);
        laserTurret.DOLocalRotate(Vector3.forward * 0f, 0.25f, RotateMode.Fast);
        PseudoSingleton<TutorialController>.instance.HideTutorial(true);

        if (churchVersion || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield return new WaitForSeconds(0.25f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        if (protectRearCoroutine != null)
        {
            StopCoroutine(protectRearCoroutine);
        }
    }

    /// <summary>
    /// Every 0.5 s it checks each living player standing above the body's y minus 2 and more than 4
    /// units away horizontally. For a player on the right, claw2 attacks first and then claw1. For
    /// a player on the left, only claw1 attacks.
    /// </summary>
    IEnumerator ProtectRear()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            foreach (var player in PseudoSingleton<PlayersManager>.instance.players)
            {
                if (player.myCharacter != null && !player.myCharacter.dead && player.myCharacter.myTransform.position.y > transform.position.y - 2f && Mathf.Abs(player.myCharacter.myTransform.position.x - transform.position.x) > 4f)
                {
                    if (player.myCharacter.myTransform.position.x > transform.position.x)
                    {
                        if (!claw2.dead && !claw2.parried)
                        {
                            yield return claw2.AttackPlayer(player);
                        }
                        claw2.PlayIdleMovement();
                    }
                    if (!claw1.dead && !claw1.parried)
                    {
                        yield return claw1.AttackPlayer(player);
                    }
                    claw1.PlayIdleMovement();
                }
            }
        }
    }

    /// <summary>
    /// Achievement: in the "AquariumMiniboss" scene it is awarded unconditionally. Elsewhere it is
    /// awarded only outside the church version and outside MainStory.
    /// </summary>
    public void OnDeath()
    {
        ballsEvent.stop(0);
        ballsEvent.release();

        if (PseudoSingleton<FmodMusicController>.instance != null)
        {
            if (churchVersion)
            {
				if (PseudoSingleton<FmodMusicController>.instance != null)
				{
					PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("transition", 1);
					PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("ending", 1);
				}
			} else
            {
                PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
            }
        }

        if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "AquariumMiniboss")
        {
            PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("CrabBoss");
        }
        else
        {
            if (!churchVersion && PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
            {
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("CrabBoss");
            }
        }


        AudioController.Play(crabDead);
        claw1.OnDeath();
        claw2.OnDeath();

        // SetDeadBools stops all coroutines, so the flash and explosion must be started after it
        // to survive.
        SetDeadBools();

        StartCoroutine("SpriteFlash");
        StartCoroutine("ExplosionAnimation");
    }

    /// <summary>
    /// Marks the boss dead and halts its activity: the turret is hidden, coroutines and transform
    /// tweens are stopped, and colliders are disabled. crabBossDead later keeps OnDisable from
    /// removing "CanJump".
    /// </summary>
    public void SetDeadBools()
    {
        crabBossDead = true;
        laserTurret.gameObject.SetActive(false);
        StopAllCoroutines();

        transform.DOKill();

        foreach (var collider in colliders)
        {
            collider.enabled = false;
        }
    }

    /// <summary>
    /// Outside the church version, the wreckage is placed where the body is, with the shadow
    /// detached at full size. Height is capped at y 22, and that new Vector3 also sets z to 0.
    /// </summary>
    public void SetBossWreckage()
    {
        if (!churchVersion)
        {
            shadowSprite.transform.parent = null;
            shadowSprite.transform.localScale = Vector3.one;

            if (transform.position.y > 22f)
            {
                transform.position = new Vector3(transform.position.x, 22f);
            }

            shadowSprite.transform.DOKill();

            bossWreckage.gameObject.SetActive(true);
            bossWreckage.transform.position = transform.position;
        }
    }

    /// <summary>
    /// In the aquarium, dataName is saved and bossRushProgress goes up once per save slot. After
    /// 4.6 s the explosion fades in over 1 s, minions are hidden, and after 0.75 s it fades out.
    /// The door opens when the fade-out ends. Wreckage is placed, the camera is restored, coins
    /// drop and the object is disabled.
    /// </summary>
    IEnumerator ExplosionAnimation()
    {
        if (aquarium && !PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName))
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add(dataName);

            PseudoSingleton<Helpers>.instance.GetPlayerData().bossRushProgress++;
        }

        if (churchVersion && PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("TombSmasher");
        }

        yield return new WaitForSeconds(4.6f);
        explosionSprite.enabled = true;
        explosionSprite.DOColor(Color.white, 1);

        yield return new WaitForSeconds(1f);

        foreach (var enemy in enemiesToDeactivate)
        {
            if (enemy != null)
            {
                enemy.gameObject.SetActive(false);
            }
        }

        yield return new WaitForSeconds(0.75f);

        if (doorToOpen != null)
        {
            explosionSprite.DOColor(new Color(1, 1, 1, 0), 1).OnComplete(doorToOpen.BlockButtonActivated);
        }
        else
        {
            explosionSprite.DOColor(new Color(1, 1, 1, 0), 1);
        }


        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            SetBossWreckage();
        }

        if (deathMessageReciever != null)
        {
            // Sending with DontRequireReceiver means a receiver without a CrabBossDeath method
            // raises no error.
            deathMessageReciever.SendMessage("CrabBossDeath", SendMessageOptions.DontRequireReceiver);
        }

        foreach (var camPoint in defaultCameraBoundaries)
        {
            if (camPoint != null)
            {
                camPoint.gameObject.SetActive(true);
            }
        }
        foreach (var camPoint in bossCameraBoundaries)
        {
            if (camPoint != null)
            {
                camPoint.gameObject.SetActive(false);
            }
        }

        myHitBox.lotsOfDrops = true;
        // The church version calls DropCoin twice, with 10000 and then 1000.
        if (churchVersion) myHitBox.DropCoin(10000);
        myHitBox.DropCoin(1000);

        PseudoSingleton<LevelController>.instance.duringBoss = false;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Releases the FMOD instance and removes GotHit from the body hit box. If a non-aquarium boss
    /// is disabled before dying, "CanJump" is removed so the next Start sets up the fight instead
    /// of the wreckage.
    /// </summary>
    public void OnDisable()
    {
        ballsEvent.stop(0);
        ballsEvent.release();

        myHitBox.hitDelegate -= GotHit;

        if (!aquarium && !crabBossDead)
        {
            if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("CanJump"))
            {
                PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Remove("CanJump");
            }
        }
    }

    /// <summary>
    /// Blinks the colored sprites off and on every 0.05 s. Every third blink (0.3 s) it spawns a
    /// pooled explosion at a random point inside myAtributes' BoxCollider2D, until the object is
    /// disabled. The local myHitBox hides the field of the same name.
    /// </summary>
    IEnumerator SpriteFlash()
    {
        BoxCollider2D myHitBox = myAtributes.GetComponent<BoxCollider2D>();
        int i = 0;
        while (true)
        {
            foreach (var mySprite in coloredSprites)
            {
                mySprite.enabled = false;
            }
            yield return gameTime.WaitForSeconds(0.05f);
            foreach (var mySprite in coloredSprites)
            {
                mySprite.enabled = true;
            }
            yield return gameTime.WaitForSeconds(0.05f);

            i++;

            if (i == 3)
            {
                i = 0;
                ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox);
            }
        }
    }
}
