/*
 * A minion enemy that hops toward targetTransform again and again, dealing contact damage on the
 * way down, and that can be switched to a spin attack or an aimed laser shot through its public
 * caller methods. AttackCycle loops JumpTowardsTarget and Jump. SpinAttackCaller and
 * FireLaserCaller each call StopAllCoroutines, which ends that loop, and then start their own
 * routine. Update applies myPhysics.delta to the position only while the minion is in the air, and
 * it toggles extraDamageHitBox from the attacking and clashable flags that the coroutines set.
 * DeathAnimation works with the cutscene controller so that the first minion to find every minion
 * dead runs the white-flash finale.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BuddhaMinion : EnemyController
{
    public GameObject attackWarning;

    /// <summary>
    /// Static, so every BuddhaMinion shares it; each instance's Start sets it back to false.
    /// </summary>
    public static bool alreadySpawnedPanthers;

    public Transform targetTransform;

    public GameObject extraDamageHitBox;

    private float activationTime;

    /// <summary>
    /// Static and shared by all minions; LandingEffect reads and updates it so that landings less
    /// than 0.1 s apart play only one sound.
    /// </summary>
    public static float landingTime;

    public GameObject extraColliders;

    public SortingObject laserSpawnPoint;

    /// <summary>
    /// Kept so FireLaser can stop only the aim-line loop, which otherwise never ends;
    /// StopAllCoroutines in either caller also ends it.
    /// </summary>
    private Coroutine laserAimLineCoroutine;

    [FMODUnity.EventRef]
    public string preFireSound;

    /// <summary>
    /// Set by FireLaserCaller. Ids 0 to 3 pick a wait of 0, 0.2, 0.4 or 0.6 s before firing and
    /// 0.6, 0.4, 0.2 or 0 s after it, so each shot is staggered but each id takes the same total
    /// time; any other id gets neither wait.
    /// </summary>
    private int myLaserId;

    public LineRenderer laserAimLine;

    public SpriteRenderer laserBallSprite;

    public BudhaMinibossCutscene budhaCutsceneController;

    public BoxCollider2D fakeHitBox;

    public override void OnEnable()
    {
        // The hit box stays off until ActivateHitBox is called.
        myHitBox.enabled = false;
        base.OnEnable();
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        dontPlayGotHitWhenStunned = true;
    }

    public override void Start()
    {
        base.Start();
        deflectPlayerAttacks = false;
        basicIdleAnimation = "Idle";
        basicJumpingAnimation = "";
        prepareJumpAnimation = "";
        landingAnimation = "";
        activationTime = Time.time;
        basicJumpSpeed = speed;
        playerSearchSpeed = speed;
        myPhysics.CheckCurrentGround(true, true, false, false, false);
        myPhysics.SetSpritesAtHeight();
        alreadySpawnedPanthers = false;
    }

    private void Update()
    {
        myPhysics.SetHeightDelta(false);
        myPosition = myTransform.position;
        DetectCollision(true, false, false, false);
        // Position follows delta only while height is nonzero, so a grounded minion stays put here
        // even if delta is still set.
        if (myPhysics.height != 0f)
        {
            myPosition += myPhysics.delta * gameTime.deltaTime;
        }

        // These two checks keep extraDamageHitBox off during any attack phase (attacking or
        // clashable) and on otherwise, and they call SetActive only when the state has to change.
        if (extraDamageHitBox.gameObject.activeInHierarchy && (attacking || myHitBox.clashable))
        {
            extraDamageHitBox.SetActive(false);
        }

        if (!extraDamageHitBox.gameObject.activeInHierarchy && !attacking && !myHitBox.clashable)
        {
            extraDamageHitBox.SetActive(true);
        }

        myTransform.position = myPosition;
    }

    public override void PlayIdleAnimation()
    {
        myAnimator.StopAllAnimations();
        myAnimator.StartCoroutine(myAnimator.PlayAnimation("Idle", -1, 0, 1f, false, false));
    }

    public void ActivateHitBox()
    {
        myHitBox.enabled = true;
    }

    /// <summary>
    /// Returns at once if the minion is stunned or dead; otherwise it hops forever until
    /// StopAllCoroutines or disabling the object ends it.
    /// </summary>
    public override IEnumerator AttackCycle()
    {

        if (myHitBox.stunned || dead)
        {
            yield break;
        }

        Debug.Log("Attack cycle!");
        followPlayer = true;
        PlayIdleAnimation();
        FaceNearestPlayer();
        while (true)
        {
            yield return JumpTowardsTarget();
        }
    }

    private IEnumerator JumpTowardsTarget()
    {
        // Waits for vertical motion left over from before, such as the pop set by GotParried, to
        // end before the next hop is aimed.
        while (myPhysics.heightDelta != 0f)
        {
            yield return null;
        }
        // Direction times speed; for example, a target 3 units straight to the right with speed 4
        // gives delta (4, 0, 0).
        myPhysics.delta = (targetTransform.position - transform.position).normalized;
        myPhysics.delta *= speed;
        // Within 0.15 units the minion hops in place rather than jumping past the target.
        if (Vector3.Distance(targetTransform.position, transform.position) < 0.15f)
        {
            myPhysics.delta = Vector3.zero;
        }
        yield return Jump();
        yield break;
    }

    private IEnumerator Jump()
    {
        // Contact damage while hopping is 1; SpinAttack raises it to 2.
        myHitBox.myAtributes.damage = 1;
        attacking = false;
        myHitBox.clashable = false;
        deflectPlayerAttacks = false;
        ShadowAnimation();
        // The loop below ends only once height and heightDelta are both back to 0, meaning the
        // minion has landed.
        myPhysics.heightDelta = 10f;
        while (myPhysics.height != 0f || myPhysics.heightDelta != 0f)
        {
            yield return null;
            // Checked every frame, so a target reached mid-air stops the drift at once.
            if (Vector3.Distance(targetTransform.position, transform.position) < 0.15f)
            {
                myPhysics.delta = Vector3.zero;
            }
            // On the way down and below height 0.5 the hop becomes the damaging phase: attacking
            // is set, parries are ignored and the extra box is switched off.
            if (myPhysics.height < 0.5f && myPhysics.heightDelta < 0f)
            {
                extraDamageHitBox.SetActive(false);
                attacking = true;
                myHitBox.clashable = false;
                myHitBox.immuneToParry = true;
            }
        }
        // The landing clears the attack flags and stops drift before the effects play.
        attacking = false;
        myHitBox.clashable = false;
        myHitBox.immuneToParry = false;
        myPhysics.delta = Vector3.zero;
        LandingEffect();
        yield break;
    }

    public void LandingEffect()
    {
        // For example, landings at 5.00 s and 5.05 s by two minions play one sound; the smoke and
        // shake below still run for each landing.
        if (Time.time - landingTime > 0.1f)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.buddhaMinionLand, 0.6f, 1f);
            landingTime = Time.time;
            Debug.Log("caiu no chao");
        }
        // Two pooled smoke puffs: one plays to the right and is moved one unit left, the other
        // plays to the left and is moved one unit right.
        DynamicSmokeObject smoke = (DynamicSmokeObject)DynamicSmokeSpritesHolder.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false).GetComponent(typeof(DynamicSmokeObject));
        smoke.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right), 0);
        smoke.transform.position += Vector3.left;
        DynamicSmokeObject secondSmoke = (DynamicSmokeObject)DynamicSmokeSpritesHolder.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false).GetComponent(typeof(DynamicSmokeObject));
        secondSmoke.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left), 0);
        secondSmoke.transform.position += Vector3.right;
        CameraSystem.instance.startShake(2, 2);
    }

    /// <summary>
    /// Ignored while stunned or dead. Stopping all coroutines also ends any FireLaser run partway
    /// through, so the aim line and spawn point are hidden here by hand.
    /// </summary>
    public void SpinAttackCaller()
    {
        if (!myHitBox.stunned && !dead)
        {
            StopAllCoroutines();
            laserAimLine.enabled = false;
            laserSpawnPoint.gameObject.SetActive(false);
            StartCoroutine("SpinAttack");
        }
    }

    /// <summary>
    /// Timeline: 0.5 s warning, 0.1 s, 0.1 s red flash, 0.1 s scaling up, then a 0.25 s window in
    /// which the minion deflects, can clash and has extraColliders on, then 0.3 s of recovery,
    /// about 1.35 s in all on Unity time.
    /// </summary>
    private IEnumerator SpinAttack()
    {
        attacking = false;
        myHitBox.clashable = false;
        myHitBox.immuneToParry = false;
        myHitBox.myAtributes.damage = 2;
        deflectPlayerAttacks = false;
        myPhysics.delta = Vector3.zero;
        // Static, so this records the attack time for every EnemyController.
        EnemyController.lastAttackTime = Time.time;
        attackWarning.gameObject.SetActive(true);
        AudioController.Play(GlobalGameManager.instance.gameSounds.buddhaMinionPrepareAttack);
        myAnimator.PlayAnimationOnce("PrepareAttack");
        yield return new WaitForSeconds(0.5f);
        AudioController.Play(GlobalGameManager.instance.gameSounds.buddhaMinionAttack);
        yield return new WaitForSeconds(0.1f);
        myAnimator.mySpriteRenderer.color = Color.red;
        yield return new WaitForSeconds(0.1f);
        myAnimator.mySpriteRenderer.color = Color.white;
        myAnimator.PlayAnimationOnce("Attack");
        // The sprite is scaled to 1.35 for the swing and returned to 1 by
        // ReturnToNormalScale, which the parry path and the end of the swing call.
        myAnimator.mySpriteRenderer.transform.DOScale(1.35f, 0.1f);
        myPhysics.delta = Vector3.zero;
        yield return new WaitForSeconds(0.1f);
        // Start of the 0.25 s active window.
        deflectPlayerAttacks = true;
        attacking = true;
        myHitBox.clashable = true;
        extraColliders.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        attacking = false;
        myHitBox.clashable = false;
        deflectPlayerAttacks = false;
        myPhysics.delta = Vector3.zero;
        extraColliders.gameObject.SetActive(false);
        ReturnToNormalScale();
        yield return new WaitForSeconds(0.3f);
        // Ends in idle; this routine does not restart AttackCycle.
        PlayIdleAnimation();
        yield break;
    }

    public void ShadowAnimation()
    {
        // Kills any running tween first and resets to the base scale (0.9, 0.53), then shrinks to
        // 60% (0.54, 0.318) over 0.15 s and yoyos back once, 0.3 s in all.
        myPhysics.shadowSprite.transform.DOKill(false);
        myPhysics.shadowSprite.transform.localScale = new Vector3(0.9f, 0.53f, 1f);
        myPhysics.shadowSprite.transform.DOScale(new Vector3(0.9f, 0.53f, 1f) * 0.6f, 0.15f).SetLoops(2, LoopType.Yoyo);
    }

    public override void Clashed(Atributes hitObject)
    {
        // A clash ends the active window early by turning off the extra colliders and attack
        // flags.
        extraColliders.gameObject.SetActive(false);
        attacking = false;
        myHitBox.clashable = false;
        AudioController.Play(GlobalGameManager.instance.gameSounds.swordsClashedSound, 1f, 1f);
    }

    /// <summary>
    /// Stops the attack, restores the scale and colliders and faces the player before the base
    /// parry handling. The heightDelta of 15, set after that call, pops the minion up harder than a
    /// normal hop (10).
    /// </summary>
    public override void GotParried(BasicCharacterCollider hitObject)
    {
        attacking = false;
        myHitBox.clashable = false;
        AudioController.Play(GlobalGameManager.instance.gameSounds.parriedSound, 1f, 1f);
        AudioController.Play(GlobalGameManager.instance.gameSounds.buddhaMinionDeathVoice, 1.2f, 1f);
        ReturnToNormalScale();
        extraColliders.gameObject.SetActive(false);
        FaceNearestPlayer();
        base.GotParried(hitObject);
        myPhysics.heightDelta = 15f;
    }

    public void ReturnToNormalScale()
    {
        myAnimator.mySpriteRenderer.transform.DOScale(1,0.1f);
    }

    /// <summary>
    /// Small bullets make no hit voice. Base hit handling runs only while stunned, so otherwise a
    /// hit only plays sounds.
    /// </summary>
    public override void GotHit(Atributes hitObject)
    {
        if (dead)
        {
            return;
        }
        if ((hitObject.myType) != HitObjectType.SmallBullet)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.buddhaMinionHitVoice, 1f, 1f);
        }
        GotHitSound(hitObject);
        if (myHitBox.stunned)
        {
            base.GotHit(hitObject);
        }
    }

    /// <summary>
    /// Knockback also applies only while stunned, and any active trail is stopped.
    /// </summary>
    public override void GotHitBounceBack(Atributes hitObject)
    {
        if (myHitBox.stunned)
        {
            base.GotHitBounceBack(hitObject);
            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics, false);
            }
        }
    }

    /// <summary>
    /// Walks toward the nearest player for at most 0.75 s, stopping early once within 4 units.
    /// </summary>
    private IEnumerator GoToPlayer()
    {
        followPlayer = false;
        TopdownPhysics myPlayerPhysics = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(myTransform.position + GetPlayerDirection());
        for (float walkTime = 0.75f; walkTime > 0f && GetPlayerDistance() > 4f; walkTime -= gameTime.deltaTime)
        {
            Vector3 playerDirection = this.GetPlayerDirection();
            myPhysics.delta = playerDirection.normalized * speed;
            yield return null;
        }
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
        yield break;
    }

    /// <summary>
    /// Backs away from the nearest player for at most 0.5 s or until 15 units away; FacePoint uses
    /// the direction toward the player, so the minion keeps facing them while retreating.
    /// </summary>
    private IEnumerator EscapeFromPlayer()
    {
        followPlayer = false;
        TopdownPhysics myPlayerPhysics = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(myTransform.position + GetPlayerDirection());
        for (float walkTime = 0.5f; walkTime > 0f && GetPlayerDistance() < 15f; walkTime -= gameTime.deltaTime)
        {
            Vector3 playerDirection = -GetPlayerDirection();
            myPhysics.delta = playerDirection.normalized * speed;
            yield return null;
        }
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
        yield break;
    }

    /// <summary>
    /// Ignored while stunned or dead; stores the id used for the staggered waits and restarts
    /// everything as a laser attack.
    /// </summary>
    public void FireLaserCaller(int id = 0)
    {
        if (!myHitBox.stunned && !dead)
        {
            myLaserId = id;
            StopAllCoroutines();
            extraColliders.gameObject.SetActive(false);
            StartCoroutine("FireLaser");
        }
    }

    private IEnumerator FireLaser()
    {
        attacking = false;
        myHitBox.clashable = false;

        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationOnce("PrepareShoot");


        AudioController.Play(budhaCutsceneController.swordSeathClip);

        yield return gameTime.WaitForSeconds(0.15f);
        laserSpawnPoint.gameObject.SetActive(true);
        // The target is fixed here, so the aim line, the facing and the projectile all follow this
        // one player even if another comes nearer.
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        laserAimLineCoroutine = StartCoroutine(LaserAimLine(currentPlayer));
        // Faces the player twice, 0.15 s apart.
        for (int i = 0; i < 2; i++)
        {
            FacePoint(currentPlayer.transform.position);
            yield return gameTime.WaitForSeconds(0.15f);
        }
       
        if (this.myLaserId == 0)
        {
            yield return gameTime.WaitForSeconds(0);
        }
        if (this.myLaserId == 1)
        {
            yield return gameTime.WaitForSeconds(0.2f);
        }
        if (this.myLaserId == 2)
        {
            yield return gameTime.WaitForSeconds(0.4f);
        }
        if (this.myLaserId == 3)
        {
            yield return gameTime.WaitForSeconds(0.6f);
        }



        // Three quick red flashes, 0.08 s each, with the aim line blinking in step and the sound
        // replaying each time.
        for (int i = 0; i < 3; i++)
        {
            AudioController.Play(preFireSound);
            FacePoint(currentPlayer.transform.position);
            myAnimator.mySpriteRenderer.color = Color.red;
            laserAimLine.enabled = false;
            yield return new WaitForSeconds(0.04f);
            myAnimator.mySpriteRenderer.color = Color.white;
            laserAimLine.enabled = true;
            yield return new WaitForSeconds(0.04f);
        }

        // With a single pass the flash branch is skipped; a higher count would fire more lasers,
        // each after a 0.066 s flash and followed by a 0.2 s wait.
        for (int i = 0; i < 1; i++)
        {
            if (i != 0)
            {
                myAnimator.mySpriteRenderer.color = Color.red;
                laserAimLine.enabled = false;
                yield return new WaitForSeconds(0.033f);
                myAnimator.mySpriteRenderer.color = Color.white;
                laserAimLine.enabled = true;
                yield return new WaitForSeconds(0.033f);
            }

            // The pooled projectile is unparented so it does not move with the minion, and it
            // starts at the spawn point's height aimed at the fixed player with speed 35.
            Transform laser = ObjectPoolManager.instance.ActivateSortingObjectPool("EnemyLaser", false, laserSpawnPoint, false).transform;
            laser.parent = null;
            laser.GetComponent<LaserBallProjectile>().startingHeight = laserSpawnPoint.height;
            laser.GetComponent<LaserBallProjectile>().target = currentPlayer;
            laser.GetComponent<LaserBallProjectile>().speed = 35f;
            laser.gameObject.SetActive(true);
           
       
            yield return new WaitForSeconds(0.2f);
        }
        // Ends the aim loop by its handle, then hides the line and the spawn point.
        StopCoroutine(laserAimLineCoroutine);
        laserAimLine.enabled = false;
        laserSpawnPoint.gameObject.SetActive(false);
        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationOnce("RecoverShoot");

        if (this.myLaserId == 0)
        {
            yield return gameTime.WaitForSeconds(0.6f);
        }
        if (this.myLaserId == 1)
        {
            yield return gameTime.WaitForSeconds(0.4f);
        }
        if (this.myLaserId == 2)
        {
            yield return gameTime.WaitForSeconds(0.2f);
        }
        if (this.myLaserId == 3)
        {
            yield return gameTime.WaitForSeconds(0);
        }

        // Extra 0.25 s after the id-based recovery wait.
        yield return gameTime.WaitForSeconds(0.25);
    }

    /// <summary>
    /// The start point is set once from the laser ball's position. The end follows the player's
    /// sprite 0.5 units up, and the line sorts behind when the player is higher on screen than the
    /// minion and in front otherwise.
    /// </summary>
    private IEnumerator LaserAimLine(SortingObject nearestPlayer)
    {
        laserAimLine.enabled = true;
        laserAimLine.SetPosition(0, laserBallSprite.transform.position);
        while (true)
        {
            laserAimLine.SetPosition(1, nearestPlayer.objectSprite.transform.position + Vector3.up * 0.5f);
            if (nearestPlayer.objectSprite.transform.position.y > transform.position.y)
            {
                laserAimLine.sortingOrder = -1;
            }
            else
            {
                laserAimLine.sortingOrder = 1;
            }
            yield return null;
        }
    }

    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        AudioController.Play(GlobalGameManager.instance.gameSounds.buddhaMinionDeathVoice, 1.4f, 1f);
        if (deltaTween != null)
        {
            deltaTween.Kill(false);
        }
        myPhysics.delta = Vector3.zero;
        dead = true;

        // Once every minion is dead the player is made invincible for the finale.
        if (budhaCutsceneController.EveryMinionDead())
        {
            PseudoSingleton<LevelController>.instance.playerInvencible = true;
        }
        myAnimator.SetFlipX(false);

        myAnimator.PlayAnimationLoop("GotHit");
        // Waits for the full 1.5 s flash before checking for the finale.
        yield return StartCoroutine(HeadFlash());
        // deathAnimation lets only the first minion that reaches this point with all minions dead
        // run the finale.
        if (budhaCutsceneController.EveryMinionDead() && !budhaCutsceneController.deathAnimation)
        {
            if (PseudoSingleton<FmodMusicController>.instance != null)
            {
                PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
            }
            budhaCutsceneController.deathAnimation = true;
            // Started by name so that StopCoroutine("HeadFlash") one second later can end it.
            StartCoroutine("HeadFlash");
            budhaCutsceneController.whiteFlash.enabled = true;
            // The color is saved so the screen can fade to white over 1 s and then back over 2 s,
            // opening the final door when that fade ends.
            Color tempColor = budhaCutsceneController.whiteFlash.color;
            budhaCutsceneController.whiteFlash.DOColor(Color.white, 1f);
            yield return gameTime.WaitForSeconds(1);
            budhaCutsceneController.DeactivateEnemies();
            StopCoroutine("HeadFlash");
            budhaCutsceneController.whiteFlash.DOColor(tempColor, 2f).OnComplete(budhaCutsceneController.OpenFinalDoor);
            budhaCutsceneController.ResetCameraBounds();
        }
        myAnimator.StopAllAnimations();
        yield return myAnimator.PlayAnimation("Death", 1, 0, 1f, false, false);
        yield return null;

        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics, false);
        }
        myHitBox.deathPoolName = "";

        // The corpse is set before Morte is called.
        SetCorpse(true);
        myHitBox.Morte(false, true);
        yield break;
    }

    /// <summary>
    /// 15 cycles, each hiding the sprite for 0.025 s and showing it for 0.075 s, 1.5 s in all, with
    /// an explosion at a random point inside fakeHitBox each cycle.
    /// </summary>
    private IEnumerator HeadFlash()
    {
        for(int i = 0; i < 15; i++)
        {
            myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.025f);
            myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.075f);

            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(this.fakeHitBox);
        }
        yield break;
    }
}
