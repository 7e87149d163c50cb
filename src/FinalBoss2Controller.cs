/*
 * Runs a two-player boss fight as one endless attack loop in the Start coroutine, which runs
 * attack coroutines one after another by yielding on them. Most attacks are bracketed by
 * teleport-out and teleport-in effects that hide the boss's children while it moves between arena
 * points; the shared teleporting flag lets RaquelAttack wait until a move is finished. The current
 * health fraction and saved player data choose which attacks run, whether a weapon arm appears,
 * and whether a secret phase is possible. When the secret phase is possible, a teleport taken
 * below half health switches to it, bringing a new body, four-hand arm strikes and enemy waves.
 * Damage ends the fight by stopping every coroutine and starting the flashing explosions and the
 * ending cutscene. The looping FMOD shot sound is created in OnEnable, started and stopped by
 * XLaser, and released in OnDisable or ExplosionFlash.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The class indexes PlayersManager.instance.playerObjects[0] and [1] directly in several places,
/// so both entries must exist whenever those paths run.
/// </summary>
public class FinalBoss2Controller : MonoBehaviour
{
    /// <summary>
    /// FMOD event path played by Damage together with the massive-hit sound. Both are limited to
    /// one play per 0.1 s of unscaled time.
    /// </summary>
    [EventRef]
    public string gotHitSound;

    /// <summary>
    /// Effect prefabs are cloned at the old and new positions on every teleport. Child 1 of the out
    /// effect receives the current cog sprite, and children 2 and 3 of both effects are hidden
    /// whenever arm1 is inactive.
    /// </summary>
    public GameObject teleportOutEffect;
    public GameObject teleportInEffect;
    /// <summary>
    /// Used only in the secret phase, when SecretTransformation relocates the boss because a
    /// player's life has reached zero.
    /// </summary>
    public GameObject teleportOutEffectSecretPhase;
    public GameObject teleportInEffectSecretPhase;
    public SpriteRenderer cogRenderer;
    public Transform arenaParent;

    /// <summary>
    /// Origin of every projectile fired by FireProjectile and FireProjectileWoParticles. It is
    /// shown while a laser charges and hidden when the shot is fired or the sweep ends.
    /// </summary>
    public GameObject laserBallCenter;
    public Transform warning;
    /// <summary>
    /// The two pools are used the same way. FireLaser draws from the first pool, and the rapid
    /// XLaser volleys draw from the pool without particles.
    /// </summary>
    public ObjectPool projectilePool;
    public ObjectPool projectilePoolWoParticles;

    public GameObject arm1;
    public GameObject arm2;
    public GameObject armAttackPrefab;
    public GameObject armAttackWarning;
    public GameObject armAttackWarning2;
    public GameObject armAttackWarning3;
    public GameObject armAttackWarning4;
    public SpriteAnimator raquelAnimator;
    public SpriteAnimator maskAnimator;

    /// <summary>
    /// Each parent holds tile objects. TileShock reorders their children and then activates at most
    /// one inactive child per parent on each call.
    /// </summary>
    public Transform[] tileShockParents;

    public Sprite[] normalArmSprites;
    public Sprite[] axeArm;
    public Sprite[] swordArm;
    public GameObject finalBossPlatform;

    /// <summary>
    /// Reset to None in IntroTeleport and then set from player data. It decides whether SwordAttack
    /// does anything and which arm leads the arm attacks.
    /// </summary>
    public CorruptedWeaponVersion weaponVersion = CorruptedWeaponVersion.None;
    public GameObject axeController;
    public GameObject swordController;

    public GameObject normalBody;
    public GameObject secretBossBody;
    public GameObject secretArm1;
    public GameObject secretArm2;

    public GameObject spaceBackground;
    /// <summary>
    /// SpawnBeasts activates these one at a time in array order and skips any wave that is already
    /// active.
    /// </summary>
    public GameObject[] enemyWaves;
    /// <summary>
    /// Deactivated once, at the end of the secret transformation.
    /// </summary>
    public GameObject[] enemiesToDeactivate;

    /// <summary>
    /// Set by IntroTeleport when player data holds TraveledBackInTime. While it is true and
    /// secretPhase is still false, Damage does not end the fight at zero life.
    /// </summary>
    public bool willHaveSecretPhase;

    /// <summary>
    /// Stays false until the main loop first sees life below half or the secret phase. TileShock
    /// returns immediately while it is false.
    /// </summary>
    bool tileShockAvailable;
    public GameObject xLaserWarning;
    /// <summary>
    /// Gets the ball's position and a near-full Z rotation in XLaser. It is reset to zero rotation
    /// before each sweep.
    /// </summary>
    public GameObject xRotation;

    /// <summary>
    /// The continuous fire aims at these transforms from the ball center, recomputing the
    /// directions on every volley.
    /// </summary>
    public Transform[] xTargets;
    /// <summary>
    /// One reusable FMOD instance for the shot loop. It is created in OnEnable, and stop then
    /// release are called on it in OnDisable and in ExplosionFlash.
    /// </summary>
    FMOD.Studio.EventInstance ballsEvent;

    void OnEnable()
    {
        // Created here but not started. XLaser starts it when the continuous fire begins and stops
        // it with a fade-out when the sweep ends.
        ballsEvent = FMODUnity.RuntimeManager.CreateInstance(GlobalGameManager.instance.gameSounds.fb2BallShotLoop);
        // Started by name, like several coroutines here. Coroutines started by name can later be
        // stopped by the same string.
        StartCoroutine("IntroTeleport");
    }

    /// <summary>
    /// Tests whether a point lies in a box around the boss: x within 6 units either side, and y
    /// from 1 below to 12 above. The edges count as inside. With the boss at (0, 0), the point (6,
    /// 12) is inside and (6.1, 0) is outside.
    /// </summary>
    public bool PointInsideMe(Vector3 point)
    {
        if (point.y > transform.position.y + 12)
        {
            return false;
        }

        if (point.y < transform.position.y - 1)
        {
            return false;
        }

        if (point.x > transform.position.x + 6)
        {
            return false;
        }

        if (point.x < transform.position.x - 6)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Nearly two full turns of a cross-shaped laser fired from the arena center. There is a
    /// warning, then about 6 s of volleys fired every 0.075 s, with a TileShock started halfway
    /// through the sweep.
    /// </summary>
    IEnumerator XLaser()
    {
        // The teleport goes to centerPoint. canTriggerTransformation keeps its default, so this
        // teleport can also start the secret transformation.
        yield return TeleportToARandomPoint(true);

        // A player standing inside the boss's box gets an extra 1.5 s with finalBossPlatform shown
        // before the warning begins.
        if (PointInsideMe(PlayersManager.instance.playerObjects[0].transform.position) ||
            PointInsideMe(PlayersManager.instance.playerObjects[1].transform.position))
        {
            finalBossPlatform.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(1.5f);
        }

        yield return gameTime.WaitForSeconds(0.1f);

        // Moving the rotator to the ball center makes the sweep pivot around the point the shots
        // come from.
        xRotation.transform.position = laserBallCenter.transform.position;
        laserBallCenter.gameObject.SetActive(true);

        AudioController.Play(GlobalGameManager.instance.gameSounds.fb2BallWarning, 0.8f);

        // Toggling the warning off before on re-enables it even if it is still active from an
        // earlier use.
        xLaserWarning.gameObject.SetActive(false);
        xLaserWarning.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(0.75f);

        finalBossPlatform.gameObject.SetActive(false);

        ballsEvent.start();
        // Started by name so that StopCoroutine("XLaserContinuousFire") below can end it. The fire
        // runs for about 1 + 2.5 + 2.5 = 6 s, which is roughly 80 volleys of one shot per xTargets
        // entry.
        StartCoroutine("XLaserContinuousFire");

        yield return gameTime.WaitForSeconds(1f);
        finalBossPlatform.gameObject.SetActive(false);

        // A positive Z angle turns counter-clockwise. The angle is negated to turn clockwise when
        // the nearest player is left of and below the ball, or right of and above it. For example,
        // a player at (-3, -2) relative to the boss and the ball gets a clockwise sweep.
        float angle = 359.99f;
        Vector3 player = PseudoSingleton<Helpers>.instance.GetNearestPlayer(laserBallCenter.transform.position).transform.position;

        if (player.x < transform.position.x && player.y < laserBallCenter.transform.position.y)
        {
            angle = -359.99f;
        }

        if (player.x > transform.position.x && player.y > laserBallCenter.transform.position.y)
        {
            angle = -359.99f;
        }

        // Killing any running tween and zeroing the rotation makes each 2.5 s sweep start from the
        // same orientation instead of stacking on the last one.
        xRotation.transform.DOKill();
        xRotation.transform.eulerAngles = Vector3.zero;
        // LocalAxisAdd adds the angle over 2.5 s with linear easing, which matches the 2.5 s wait
        // that follows.
        xRotation.transform.DORotate(new Vector3(0, 0, angle), 2.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(1);

        yield return gameTime.WaitForSeconds(2.5f);

        // Started rather than yielded, so the tile shock runs during the second sweep.
        StartCoroutine("TileShock");

        xRotation.transform.DOKill();
        xRotation.transform.eulerAngles = Vector3.zero;
        xRotation.transform.DORotate(new Vector3(0, 0, angle), 2.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(1);

        yield return gameTime.WaitForSeconds(2.5f);

        // The shots are stopped before the loop sound fades, and the ball and warning are hidden
        // afterwards. A 1.5 s pause closes the attack.
        StopCoroutine("XLaserContinuousFire");
        ballsEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        laserBallCenter.gameObject.SetActive(false);
        xLaserWarning.gameObject.SetActive(false);
        yield return gameTime.WaitForSeconds(1.5f);
    }

    /// <summary>
    /// Runs until stopped by name from XLaser, or by StopAllCoroutines in Damage. Each volley fires
    /// one projectile toward each target.
    /// </summary>
    IEnumerator XLaserContinuousFire()
    {
        while (true)
        {
            foreach (var item in xTargets)
            {
                FireProjectileWoParticles((item.transform.position - laserBallCenter.transform.position).normalized);
            }

            yield return gameTime.WaitForSeconds(0.075f);
        }
    }


    /// <summary>
    /// Sends Raquel's animated figure away, activates raquelController for the ghost fight, and
    /// waits for it to end before bringing her back. The first call wraps the exit in a camera
    /// cutscene.
    /// </summary>
    IEnumerator RaquelAttack()
    {
        if (!firstRaquelAttack)
        {
            CutsceneController.instance.EnterCutsceneMode();
            // Cutscene mode runs at the game's default time scale. ArmAttack uses a time scale of
            // 1 instead.
            Time.timeScale = gameTime.instance.defaultTimeScale;
            CameraSystem.instance.scriptedMovement = true;

            // The camera position is saved so that it can be tweened back after the close-up.
            Vector3 position = CameraSystem.instance.myTransform.position;

            // The close-up is 15 units toward the viewer and 4 units up from the boss, reached in
            // 1.5 s. The 2 s wait gives the tween time to finish.
            CameraSystem.instance.myTransform.DOMove(transform.position + Vector3.forward * -15 + Vector3.up * 4, 1.5f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(2f);

            raquelAnimator.StopAllAnimations();
            AudioController.Play(GlobalGameManager.instance.gameSounds.raquelTeleportOut, 2.25f, 1f);
            yield return raquelAnimator.PlayAnimation("TeleportOut");
            yield return gameTime.WaitForSeconds(1f);

            CameraSystem.instance.myTransform.DOMove(position, 1.5f).SetEase(Ease.InOutSine);

            yield return gameTime.WaitForSeconds(1.5f);
            CutsceneController.instance.ExitCutsceneMode();
            // Set after the cutscene, so later calls skip straight to the short teleport-out.
            firstRaquelAttack = true;

            yield return gameTime.WaitForSeconds(1.5f);
        }
        else
        {
            raquelAnimator.StopAllAnimations();
            AudioController.Play(GlobalGameManager.instance.gameSounds.raquelTeleportOut, 2.25f, 1f);
            yield return raquelAnimator.PlayAnimation("TeleportOut");
        }

        // The animated figure is hidden and the controller object takes over. The loop below
        // treats the controller becoming inactive as the end of Raquel's part.
        raquelAnimator.gameObject.SetActive(false);
        raquelController.gameObject.SetActive(true);

        // Runs in parallel. It moves the boss away from any player who comes within 9 units
        // horizontally while Raquel is away.
        StartCoroutine("TeleportAwayFromPlayer");

        while (raquelController.gameObject.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        // Also waits out any teleport that is still running, so Raquel's return does not overlap a
        // move by the boss.
        while (teleporting)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        raquelAnimator.gameObject.SetActive(true);

        AudioController.Play(GlobalGameManager.instance.gameSounds.raquelTeleportOut, 1f, 1f);
        // TeleportIn plays once for 0.45 s, and then the idle loop resumes.
        raquelAnimator.PlayAnimationOnce("TeleportIn");

        yield return gameTime.WaitForSeconds(0.45f);
        raquelAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(1f);
    }

    /// <summary>
    /// Runs a tile shock after 3 s, but only if the Raquel controller is still active at that
    /// moment.
    /// </summary>
    IEnumerator TileShockDelay()
    {
        yield return gameTime.WaitForSeconds(3f);

        if (raquelController.gameObject.activeInHierarchy)
        {
            yield return TileShock();
        }
    }

    /// <summary>
    /// Loops while Raquel's animator is hidden. Once a second it checks the nearest player's
    /// horizontal distance. For example, with the boss at x 20 and the player at x 14, the distance
    /// of 6 is below 9, so after another second the boss teleports.
    /// </summary>
    IEnumerator TeleportAwayFromPlayer()
    {
        while (!raquelAnimator.gameObject.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(1f);

            if (Mathf.Abs(transform.position.x - PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position.x) < 9)
            {
                yield return gameTime.WaitForSeconds(1f);
                // Raquel may have returned during the extra second. In that case the loop stops
                // without teleporting.
                if (raquelAnimator.gameObject.activeInHierarchy)
                {
                    yield break;
                }

                // Passes false for canTriggerTransformation, so these dodges never start the
                // secret transformation.
                yield return TeleportToARandomPoint(false, false);
            }
        }
    }

    /// <summary>
    /// Locks the nearest player's current position into targetPlayerPos and shows warnings there.
    /// ArmAttackInstance strikes that stored position, so a warning must come before each strike.
    /// </summary>
    public void ArmAttackWarning()
    {
        targetPlayerPos = PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position;
        AudioController.Play(GlobalGameManager.instance.gameSounds.fb2BallWarning, 0.8f);
        if (secretPhase)
        {
            // The secret phase uses four warnings around the player. For a player at (10, 5), they
            // sit at (10, 6.4), (7.25, 5), (12.75, 5) and (10, 3.6).
            armAttackWarning.transform.position = targetPlayerPos + Vector3.up * 1.4f;
            armAttackWarning.gameObject.SetActive(false);
            armAttackWarning.gameObject.SetActive(true);
            armAttackWarning2.transform.position = targetPlayerPos + Vector3.right * -2.75f;
            armAttackWarning2.gameObject.SetActive(false);
            armAttackWarning2.gameObject.SetActive(true);
            armAttackWarning3.transform.position = targetPlayerPos + Vector3.right * 2.75f;
            armAttackWarning3.gameObject.SetActive(false);
            armAttackWarning3.gameObject.SetActive(true);
            armAttackWarning4.transform.position = targetPlayerPos + Vector3.up * -1.4f;
            armAttackWarning4.gameObject.SetActive(false);
            armAttackWarning4.gameObject.SetActive(true);
        }
        else
        {
            armAttackWarning.transform.position = targetPlayerPos;
            armAttackWarning.gameObject.SetActive(false);
            armAttackWarning.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clones armAttackPrefab at the stored target with a uniform scale of 1.2 times scale. A scale
    /// of 1.25 gives 1.5, and 0 gives a zero scale. The secret phase places four clones at the same
    /// offsets as the warnings.
    /// </summary>
    public void ArmAttackInstance(float scale)
    {
        if (secretPhase)
        {
            var a = Instantiate(armAttackPrefab);
            a.transform.localScale = Vector3.one * 1.2f * scale;
            a.transform.position = targetPlayerPos + Vector3.up * 1.4f;
            var b = Instantiate(armAttackPrefab);
            b.transform.localScale = Vector3.one * 1.2f * scale;
            b.transform.position = targetPlayerPos + Vector3.up * -1.4f;
            var c = Instantiate(armAttackPrefab);
            c.transform.localScale = Vector3.one * 1.2f * scale;
            c.transform.position = targetPlayerPos + Vector3.right * 2.75f;
            var d = Instantiate(armAttackPrefab);
            d.transform.localScale = Vector3.one * 1.2f * scale;
            // Subtracting Vector3.right gives the left offset, which matches armAttackWarning2.
            d.transform.position = targetPlayerPos - Vector3.right * 2.75f;
        }
        else
        {
            var a = Instantiate(armAttackPrefab);
            a.transform.localScale = Vector3.one * 1.2f * scale;
            a.transform.position = targetPlayerPos;
        }
    }

    /// <summary>
    /// Shared by ArmAttackWarning, which writes it, and ArmAttackInstance, which reads it.
    /// FireLaser declares a local variable with the same name and does not touch this field.
    /// </summary>
    Vector3 targetPlayerPos;
    /// <summary>
    /// False until the intro cutscene of RaquelAttack has played once. ArmAttack uses
    /// firstArmAttack below in the same way.
    /// </summary>
    public bool firstRaquelAttack = false;
    public bool firstArmAttack = false;
    public SpriteRenderer[] ground;
    public Color targetGroundColor;
    public GameObject background2;

    /// <summary>
    /// Set by SecretTransformation and never cleared in this class. It enables the extra main-loop
    /// steps, the four-hand strikes, and ends the fight at zero life.
    /// </summary>
    public bool secretPhase;

    /// <summary>
    /// Makes the arms appear and runs four warn-then-strike rounds at the nearest player. The first
    /// call adds a cutscene in which the arms teleport in, with a dialogue first when a weapon arm
    /// is in use.
    /// </summary>
    IEnumerator ArmAttack()
    {
        if (!firstArmAttack)
        {
            CutsceneController.instance.EnterCutsceneMode();
            // Cutscene mode runs at a time scale of 1 here, unlike RaquelAttack, which uses the
            // default time scale.
            Time.timeScale = 1f;
            CameraSystem.instance.scriptedMovement = true;

            Vector3 position = CameraSystem.instance.myTransform.position;

            CameraSystem.instance.myTransform.DOMove(transform.position + Vector3.forward * -15 + Vector3.up * 4, 1.5f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(2f);

            AudioController.Play(GlobalGameManager.instance.gameSounds.fb2BallWarning, 0.8f, 0.75f);
            maskAnimator.PlayAnimationOnce("Open");
            yield return gameTime.WaitForSeconds(1.5f);

            arm1.gameObject.SetActive(true);
            arm2.gameObject.SetActive(true);
            arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            // The sprites are cleared so that the arms show nothing until their TeleportIn
            // animations supply frames.
            arm1.GetComponent<SpriteRenderer>().sprite = null;
            arm2.GetComponent<SpriteRenderer>().sprite = null;

            AudioController.Play(GlobalGameManager.instance.gameSounds.fbTeleportIn, 2.5f, 1f);
            arm1.GetComponent<SpriteAnimator>().PlayAnimationOnce("TeleportIn");
            yield return gameTime.WaitForSeconds(0.25f);
            AudioController.Play(GlobalGameManager.instance.gameSounds.fbTeleportIn, 2.5f, 1f);
            arm2.GetComponent<SpriteAnimator>().PlayAnimationOnce("TeleportIn");
            yield return gameTime.WaitForSeconds(0.25f);
            yield return gameTime.WaitForSeconds(1f);

            if (weaponVersion != CorruptedWeaponVersion.None)
            {
                // The dialogue part is set on the new instance. The loop ends once Unity's null
                // check reports the instance destroyed.
                GameObject dialogueInstance = Instantiate(finalBossDialoguePrefab, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
                dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.WeaponWarning;
                while (dialogueInstance != null)
                {
                    yield return null;
                }

                yield return gameTime.WaitForSeconds(0.5f);
            }

            // With a weapon, arm2 leads the cutscene strike. Otherwise arm1 leads.
            if (weaponVersion != CorruptedWeaponVersion.None)
            {
                AudioController.Play(GlobalGameManager.instance.gameSounds.fbArmAttackCutscene, 2f, 1f);
                arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
                StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                yield return gameTime.WaitForSeconds(0.33f);
            }
            else
            {
                AudioController.Play(GlobalGameManager.instance.gameSounds.fbArmAttackCutscene, 2f, 1f);
                arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
                StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                yield return gameTime.WaitForSeconds(0.33f);
            }

            AudioController.Play(GlobalGameManager.instance.gameSounds.enemyAppearSound, 1f, 0.6f);
            yield return gameTime.WaitForSeconds(0.07f);

            CameraSystem.instance.myTransform.DOMove(position, 1.5f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(1.5f);
            CutsceneController.instance.ExitCutsceneMode();
            firstArmAttack = true;
            yield return gameTime.WaitForSeconds(.5f);
        }
        else
        {
            // Later calls skip the cutscene. arm2 leads only when a weapon is in use outside the
            // secret phase.
            if (weaponVersion != CorruptedWeaponVersion.None && !secretPhase)
            {
                arm1.gameObject.SetActive(true);
                arm2.gameObject.SetActive(true);

                arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
                StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                yield return gameTime.WaitForSeconds(.3f);
            }
            else
            {
                arm1.gameObject.SetActive(true);
                arm2.gameObject.SetActive(true);

                arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
                StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));

                yield return gameTime.WaitForSeconds(.3f);
            }
        }

        // Each round warns, waits 0.5 s, then strikes the stored position. The arm animations
        // between rounds take 0.3 to 0.6 s.
        ArmAttackWarning();

        yield return gameTime.WaitForSeconds(0.5f);

        ArmAttackInstance(1f);

        // In the weapon case arm2 pulls back and strikes again. In every other case the two arms
        // alternate, one striking while the other withdraws.
        if (weaponVersion != CorruptedWeaponVersion.None && !secretPhase)
        {
            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut"));
            yield return gameTime.WaitForSeconds(.3f);

            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
            yield return gameTime.WaitForSeconds(.3f);
        }
        else
        {
            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
            yield return gameTime.WaitForSeconds(.3f);

            arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut"));
        }

        ArmAttackWarning();

        yield return gameTime.WaitForSeconds(0.5f);

        ArmAttackInstance(1f);

        if (weaponVersion != CorruptedWeaponVersion.None && !secretPhase)
        {
            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut"));
            yield return gameTime.WaitForSeconds(.3f);

            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
            yield return gameTime.WaitForSeconds(.3f);
        }
        else
        {
            arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
            yield return gameTime.WaitForSeconds(.3f);

            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut"));
        }

        ArmAttackWarning();

        yield return gameTime.WaitForSeconds(0.5f);

        ArmAttackInstance(1f);

        if (weaponVersion != CorruptedWeaponVersion.None && !secretPhase)
        {
            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut"));
            yield return gameTime.WaitForSeconds(.3f);

            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
            yield return gameTime.WaitForSeconds(.3f);
        }
        else
        {
            arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
            yield return gameTime.WaitForSeconds(.3f);

            arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
            StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut"));
        }

        ArmAttackWarning();

        yield return gameTime.WaitForSeconds(0.5f);

        ArmAttackInstance(1f);

        // After the last strike arm2 withdraws, and the coroutine waits for that animation to
        // finish.
        yield return gameTime.WaitForSeconds(.3f);
        arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
        yield return arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut");
    }

    /// <summary>
    /// Checked after each teleport that allows it, and only when willHaveSecretPhase is set. The
    /// first check below half health turns on the secret phase. After that, the check relocates the
    /// boss whenever a player's life is zero or less.
    /// </summary>
    IEnumerator SecretTransformation()
    {
        if (willHaveSecretPhase)
        {
            // With totalLife 1000, a check at life 499 transforms and a check at life 500 does
            // not. The transformation runs only once because of the secretPhase check.
            if (myAtributes.life < myAtributes.totalLife * 0.5f && !secretPhase)
            {
                secretPhase = true;
                GameObject teleportOutInstance = Instantiate(teleportOutEffect);
                teleportOutInstance.transform.position = transform.position;
                // The out effect shows the current cog sprite, so the vanish matches what was on
                // screen.
                teleportOutInstance.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = cogRenderer.sprite;
                if (!arm1.gameObject.activeInHierarchy)
                {
                    teleportOutInstance.transform.GetChild(2).gameObject.SetActive(false);
                    teleportOutInstance.transform.GetChild(3).gameObject.SetActive(false);
                }
                Helpers.DisableAllChild(this.transform);
                yield return gameTime.WaitForSeconds(0.4f);

                // Having MeteorBlade equipped picks which dialogue variant plays.
                var equip = PseudoSingleton<Helpers>.instance.PlayerEquipeedItem("MeteorBlade") > 0;

                if (equip)
                {
                    // The part is set on the prefab's component before cloning, unlike elsewhere
                    // in this class where it is set on the clone.
                    finalBossDialoguePrefab.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.SecretTransformationWithSword;
                }
                else
                {
                    finalBossDialoguePrefab.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.SecretTransformationWithoutSword;
                }

                GameObject dialogueInstance = Instantiate(finalBossDialoguePrefab, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
                while (dialogueInstance != null)
                {
                    yield return null;
                }

                // Strikes the position stored by the last ArmAttackWarning. Because secretPhase is
                // already true, each call places four hands at scale 1.5.
                ArmAttackInstance(1.25f);

                // secretPhase was set true above, so each of these weapon checks takes the else
                // branch. The arms then strike in the order arm1, arm2, arm2, arm1.
                if (weaponVersion != CorruptedWeaponVersion.None && !secretPhase)
                {
                    arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
                    StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                    yield return gameTime.WaitForSeconds(.3f);
                }
                else
                {
                    arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
                    StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                    yield return gameTime.WaitForSeconds(.3f);
                }

                ArmAttackInstance(1.25f);

                if (weaponVersion != CorruptedWeaponVersion.None && !secretPhase)
                {
                    arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
                    StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                    yield return gameTime.WaitForSeconds(.3f);
                }
                else
                {
                    arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
                    StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                    yield return gameTime.WaitForSeconds(.3f);
                }

                ArmAttackInstance(1.25f);

                if (weaponVersion != CorruptedWeaponVersion.None && !secretPhase)
                {
                    arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
                    StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                    yield return gameTime.WaitForSeconds(.3f);
                }
                else
                {
                    arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
                    StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                    yield return gameTime.WaitForSeconds(.3f);
                }

                ArmAttackInstance(1.25f);

                if (weaponVersion != CorruptedWeaponVersion.None && !secretPhase)
                {
                    arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
                    StartCoroutine(arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                    yield return gameTime.WaitForSeconds(.3f);
                }
                else
                {
                    arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
                    StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttack"));
                    yield return gameTime.WaitForSeconds(.3f);
                }

                ArmAttackInstance(1.25f);

                yield return gameTime.WaitForSeconds(.3f);
                arm2.GetComponent<SpriteAnimator>().StopAllAnimations();
                // The coroutine waits for arm2 to withdraw fully. arm1 withdraws in parallel.
                yield return arm2.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut");

                arm1.GetComponent<SpriteAnimator>().StopAllAnimations();
                StartCoroutine(arm1.GetComponent<SpriteAnimator>().PlayAnimation("ArmAttackOut"));

                // The normal body is replaced by the secret body before the secret arms teleport
                // in.
                normalBody.gameObject.SetActive(false);
                secretBossBody.gameObject.SetActive(true);
                secretBossBody.GetComponent<SpriteAnimator>().PlayAnimation("TeleportIn");

                AudioController.Play(GlobalGameManager.instance.gameSounds.enemyAppearSound, 1f, 0.6f);
                yield return gameTime.WaitForSeconds(0.07f);

                yield return gameTime.WaitForSeconds(0.3f);
                secretArm1.gameObject.SetActive(true);
                AudioController.Play(GlobalGameManager.instance.gameSounds.fbTeleportIn, 2.5f, 1f);
                secretArm1.GetComponent<SpriteAnimator>().PlayAnimationOnce("TeleportIn");
                // Each warning takes the nearest player's position again. The zero-scale strikes
                // use whichever warning was most recent.
                ArmAttackWarning();
                yield return gameTime.WaitForSeconds(0.25f);
                secretArm2.gameObject.SetActive(true);
                AudioController.Play(GlobalGameManager.instance.gameSounds.fbTeleportIn, 2.5f, 1f);
                secretArm2.GetComponent<SpriteAnimator>().PlayAnimationOnce("TeleportIn");
                ArmAttackWarning();
                yield return gameTime.WaitForSeconds(0.25f);
                ArmAttackWarning();
                yield return gameTime.WaitForSeconds(0.25f);
                ArmAttackWarning();
                ArmAttackInstance(0f);
                yield return gameTime.WaitForSeconds(0.25f);
                ArmAttackWarning();

                // Any visible arms are hidden before the children are re-enabled below.
                if (secretArm1.gameObject.activeInHierarchy)
                {
                    secretArm1.gameObject.SetActive(false);
                }

                if (secretArm2.gameObject.activeInHierarchy)
                {
                    secretArm2.gameObject.SetActive(false);
                }

                if (arm1.gameObject.activeInHierarchy)
                {
                    arm1.gameObject.SetActive(false);

                }

                if (arm2.gameObject.activeInHierarchy)
                {
                    arm2.gameObject.SetActive(false);
                }

                ArmAttackInstance(0f);

                Helpers.EnableAllChild(this.transform);
                // The space background and the removal of the listed enemies finish the switch
                // into the secret phase.
                spaceBackground.gameObject.SetActive(true);

                foreach (var item in enemiesToDeactivate)
                {
                    if (item.activeInHierarchy)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
            }
            else if (secretPhase)
            {

                // In the secret phase a downed player makes the boss relocate, using the
                // secret-phase effects and 1 s waits.
                if (PlayersManager.instance.playerObjects[0].currentLife <= 0
                    || PlayersManager.instance.playerObjects[1].currentLife <= 0)
                {
                    // The return value of this call is not used. Its changes to sibling order and
                    // lastChosenPoint still happen, so the second call below skips the point
                    // chosen here.
                    GetNewArenaPoint();
                    GameObject teleportOutInstance = Instantiate(teleportOutEffectSecretPhase);
                    teleportOutInstance.transform.position = transform.position;
                    teleportOutInstance.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = cogRenderer.sprite;
                    Helpers.DisableAllChild(this.transform);
                    yield return gameTime.WaitForSeconds(1f);

                    transform.position = GetNewArenaPoint();

                    GameObject teleportInInstance = Instantiate(teleportInEffectSecretPhase);
                    teleportInInstance.transform.position = transform.position;
                    yield return gameTime.WaitForSeconds(1f);
                    Destroy(teleportInInstance);
                    Destroy(teleportOutInstance);
                    Helpers.EnableAllChild(this.transform);
                }
            }
        }
    }

    /// <summary>
    /// Charges at the ball, aims a warning at the nearest player, and after 0.5 s fires three
    /// projectiles. One goes straight at the player, and one goes toward each of the warning's
    /// first two children.
    /// </summary>
    IEnumerator FireLaser()
    {
        laserBallCenter.gameObject.SetActive(true);
        // A local copy that shadows the field, so this laser does not change the arm attack's
        // target.
        Vector3 targetPlayerPos = PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position;
        AudioController.Play(GlobalGameManager.instance.gameSounds.fb2BallWarning, 0.7f);

        warning.gameObject.SetActive(false);
        warning.gameObject.SetActive(true);
        // The warning is rotated to the angle of the player from the ball. A player 3 right and 3
        // above the ball gives atan2(3, 3), which is 45 degrees.
        warning.transform.eulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(targetPlayerPos.y - laserBallCenter.transform.position.y, targetPlayerPos.x - laserBallCenter.transform.position.x));
        yield return gameTime.WaitForSeconds(0.5f);

        laserBallCenter.gameObject.SetActive(false);
        // The ball is hidden before firing. It still supplies the origin position for the
        // projectiles.
        FireProjectile((targetPlayerPos - laserBallCenter.transform.position).normalized);
        FireProjectile((warning.transform.GetChild(0).transform.position - laserBallCenter.transform.position).normalized);
        FireProjectile((warning.transform.GetChild(1).transform.position - laserBallCenter.transform.position).normalized);

        AudioController.Play(GlobalGameManager.instance.gameSounds.craterTowerLaser, 0.7f, 0.8f);
        AudioController.Play(GlobalGameManager.instance.gameSounds.fb2BallShot, 0.8f, 0.5f);
        // Three shot sounds play 0.05 s apart. With the later 0.45 s wait, the warning stays up
        // 0.6 s after the shots.
        yield return gameTime.WaitForSeconds(0.05f);
        AudioController.Play(GlobalGameManager.instance.gameSounds.fb2BallShot, 0.8f, 0.5f);
        yield return gameTime.WaitForSeconds(0.05f);
        AudioController.Play(GlobalGameManager.instance.gameSounds.fb2BallShot, 0.6f, 0.5f);
        yield return gameTime.WaitForSeconds(0.05f);

        yield return gameTime.WaitForSeconds(0.45f);
        warning.gameObject.SetActive(false);
    }

    /// <summary>
    /// For each tile parent, three random children are moved to the front, and after 0.2 s the
    /// first inactive child in sibling order is activated. Nothing happens while tileShockAvailable
    /// is false.
    /// </summary>
    IEnumerator TileShock()
    {
        if (!tileShockAvailable)
        {
            yield break;
        }

        yield return gameTime.WaitForSeconds(0.1f);

        foreach (var tileShockParent in tileShockParents)
        {
            // Random.Range with integer bounds excludes the upper bound, so these picks come from
            // indices 0 to childCount - 2.
            tileShockParent.GetChild(Random.Range(0, tileShockParent.childCount - 1)).SetAsFirstSibling();
            tileShockParent.GetChild(Random.Range(0, tileShockParent.childCount - 1)).SetAsFirstSibling();
            tileShockParent.GetChild(Random.Range(0, tileShockParent.childCount - 1)).SetAsFirstSibling();

            yield return gameTime.WaitForSeconds(0.2f);

            // Activates at most one tile per parent. If every child is already active, nothing is
            // activated.
            for (int i = 0; i < tileShockParent.childCount; i++)
            {
                if (!tileShockParent.GetChild(i).gameObject.activeInHierarchy)
                {
                    tileShockParent.GetChild(i).gameObject.SetActive(true);
                    break;
                }
            }
        }

        yield return gameTime.WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Sets life and the weapon arm from the game mode and saved data, then plays the teleport-in
    /// effect with the boss's children hidden for 0.42 s.
    /// </summary>
    IEnumerator IntroTeleport()
    {

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            // Modes other than the main story halve life, rounding up. For example, 101 becomes 51.
            myAtributes.totalLife = Mathf.CeilToInt(myAtributes.totalLife * 0.5f);
            myAtributes.life = myAtributes.totalLife;
        }

        // The secret phase becomes possible with this saved flag. life is reset to totalLife, and
        // multiplying by 1 keeps totalLife unchanged.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TraveledBackInTime"))
        {
            willHaveSecretPhase = true;
            myAtributes.totalLife = Mathf.CeilToInt(myAtributes.totalLife * 1f);
            myAtributes.life = myAtributes.totalLife;
        }

        LevelController.instance.duringBoss = true;
        // Cleared first, so a weapon arm appears only when the pedestal flag is present.
        weaponVersion = CorruptedWeaponVersion.None;
        // Owning MeteorBlade gives the sword arm, and otherwise the axe arm is used. Only arm1's
        // Idle sprites are swapped.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MeteorWeaponAtPedestal"))
        {
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorBlade") > 0)
            {
                weaponVersion = CorruptedWeaponVersion.Sword;
                arm1.GetComponent<SpriteRenderer>().GetComponent<SpriteAnimator>().GetAnimation("Idle").sprites = swordArm;
            }
            else
            {
                weaponVersion = CorruptedWeaponVersion.Axe;
                arm1.GetComponent<SpriteRenderer>().GetComponent<SpriteAnimator>().GetAnimation("Idle").sprites = axeArm;
            }

        }

        Helpers.DisableAllChild(this.transform);
        GameObject teleportInInstance = Instantiate(teleportInEffect);
        teleportInInstance.transform.position = transform.position;
        if (!arm1.gameObject.activeInHierarchy)
        {
            teleportInInstance.transform.GetChild(2).gameObject.SetActive(false);
            teleportInInstance.transform.GetChild(3).gameObject.SetActive(false);
        }
        // The 0.42 s wait matches the other teleport-in waits. The effect is then destroyed and
        // the children are shown again.
        yield return gameTime.WaitForSeconds(0.42f);
        Destroy(teleportInInstance);
        Helpers.EnableAllChild(this.transform);
        raquelAnimator.PlayAnimationLoop("Idle");
    }

    /// <summary>
    /// Set by ExplosionFlash. Damage ignores every hit once it is true.
    /// </summary>
    public bool battleEnded;
    /// <summary>
    /// Holds life and totalLife for every health check. Damage subtracts from life and passes this
    /// object to the life bar.
    /// </summary>
    public Atributes myAtributes;

    /// <summary>
    /// Waits out any cutscene and a further 2 s, starts the monster spawner, then loops through the
    /// attack sequence until StopAllCoroutines ends it.
    /// </summary>
    IEnumerator Start()
    {

        while (PlayerInfo.cutscene)
        {
            yield return gameTime.WaitForSeconds(1);
        }

        yield return gameTime.WaitForSeconds(2);
        StartCoroutine("MiniDarkMonsterSpawn");

        // Each step is yielded, so attacks run strictly one after another. TeleportToARandomPoint
        // calls in this loop can also start the secret transformation.
        while (true)
        {
            yield return TileShock();
            yield return SwordAttack();
            yield return TeleportToARandomPoint();

            // Enters the first time life drops below half, which turns tile shocks on, and every
            // pass in the secret phase. With totalLife 1000, it first enters below 500.
            if ((myAtributes.life < myAtributes.totalLife * 0.5f && !tileShockAvailable) || secretPhase)
            {
                tileShockAvailable = true;
                yield return TileShock();
                yield return gameTime.WaitForSeconds(1.5f);
                yield return TeleportToARandomPoint();
                yield return gameTime.WaitForSeconds(0.1f);
            }

            yield return gameTime.WaitForSeconds(0.2f);

            yield return FireLaser();

            // Above 85% health, and in the secret phase, the loop adds 0.5 s after the laser.
            if (myAtributes.life > myAtributes.totalLife * 0.85f || secretPhase)
            {
                yield return gameTime.WaitForSeconds(0.5f);
            }

            yield return gameTime.WaitForSeconds(1f);

            yield return TeleportToARandomPoint();
            yield return gameTime.WaitForSeconds(0.1f);

            yield return TileShock();

            yield return gameTime.WaitForSeconds(0.1f);

            yield return TeleportToARandomPoint();
            yield return gameTime.WaitForSeconds(0.1f);

            yield return XLaser();

            yield return gameTime.WaitForSeconds(0.1f);
            yield return TeleportToARandomPoint();
            yield return TileShock();
            yield return SwordAttack();
            yield return TeleportToARandomPoint();
            yield return FireLaser();
            yield return TeleportToARandomPoint();
            // The arm attack joins the loop below 70% health, or from the start when a weapon arm
            // is in use. With totalLife 1000, that is below 700.
            if (myAtributes.life < myAtributes.totalLife * 0.7f || weaponVersion != CorruptedWeaponVersion.None)
            {
                yield return ArmAttack();
            }

            // The secret phase adds enemy waves and two more lasers to each pass.
            if (secretPhase)
            {
                yield return SpawnBeasts();
                yield return FireLaser();
                yield return TeleportToARandomPoint();
                yield return gameTime.WaitForSeconds(.4f);
                yield return FireLaser();
                yield return gameTime.WaitForSeconds(.4f);
            }

            yield return gameTime.WaitForSeconds(0.4f);

            yield return TeleportToARandomPoint();
            yield return SwordAttack();
            yield return TeleportToARandomPoint();

            yield return gameTime.WaitForSeconds(0.1f);

            // Raquel's attack joins below 85% health, or always in the secret phase.
            if (myAtributes.life < myAtributes.totalLife * 0.85f || secretPhase)
            {
                yield return RaquelAttack();
            }

            yield return TileShock();

            yield return TeleportToARandomPoint();
            yield return FireLaser();

            yield return gameTime.WaitForSeconds(0.1f);
        }

    }

    /// <summary>
    /// Active while Raquel's ghost fights. RaquelAttack and TileShockDelay read its active state,
    /// and ExplosionFlash reads its RaquelGhostController.
    /// </summary>
    public GameObject raquelController;
    public GameObject overlay;

    /// <summary>
    /// Dialogue prefab whose dialoguePart picks the text for the weapon warning, the secret
    /// transformation or the ending.
    /// </summary>
    public GameObject finalBossDialoguePrefab;

    /// <summary>
    /// Teleports the boss away, activates the next inactive enemy wave, waits 4 s, runs a tile
    /// shock, waits 3.5 s more, then reappears at a new arena point.
    /// </summary>
    IEnumerator SpawnBeasts()
    {
        // The flag stays true if every wave is already active, or if there are no waves, and the
        // method then returns without teleporting.
        bool a = true;

        foreach (var item in enemyWaves)
        {
            if (!item.activeInHierarchy)
            {
                a = false;
            }
        }

        if (a)
        {
            yield break;
        }

        // teleporting stays true for the whole absence of about 8 s, so a waiting RaquelAttack
        // holds off until the boss reappears.
        teleporting = true;
        GameObject teleportOutInstance = Instantiate(teleportOutEffect);
        teleportOutInstance.transform.position = transform.position;
        teleportOutInstance.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = cogRenderer.sprite;
        if (!arm1.gameObject.activeInHierarchy)
        {
            teleportOutInstance.transform.GetChild(2).gameObject.SetActive(false);
            teleportOutInstance.transform.GetChild(3).gameObject.SetActive(false);
        }
        Helpers.DisableAllChild(this.transform);
        yield return gameTime.WaitForSeconds(0.4f);

        // Only the first inactive wave in array order is activated on each call.
        foreach (var item in enemyWaves)
        {
            if (!item.activeInHierarchy)
            {
                item.gameObject.SetActive(true);
                break;
            }
        }

        yield return gameTime.WaitForSeconds(4f);

        yield return TileShock();
        yield return gameTime.WaitForSeconds(3.5f);
        transform.position = GetNewArenaPoint();
        GameObject teleportInInstance = Instantiate(teleportInEffect);
        teleportInInstance.transform.position = transform.position;
        if (!arm1.gameObject.activeInHierarchy)
        {
            teleportInInstance.transform.GetChild(2).gameObject.SetActive(false);
            teleportInInstance.transform.GetChild(3).gameObject.SetActive(false);
        }
        yield return gameTime.WaitForSeconds(0.42f);
        Destroy(teleportInInstance);
        Destroy(teleportOutInstance);
        Helpers.EnableAllChild(this.transform);
        if (raquelAnimator.gameObject.activeInHierarchy)
        {
            raquelAnimator.PlayAnimationLoop("Idle");
        }
        teleporting = false;
    }

    bool teleporting = false;
    public Transform centerPoint;
    Transform lastChosenPoint;

    /// <summary>
    /// Vanishes at the current spot and appears at centerPoint or at a point from GetNewArenaPoint.
    /// After 0.42 s the children are restored and teleporting is cleared, and then the secret
    /// transformation check may run.
    /// </summary>
    IEnumerator TeleportToARandomPoint(bool center = false, bool canTriggerTransformation = true)
    {
        teleporting = true;
        GameObject teleportOutInstance = Instantiate(teleportOutEffect);
        teleportOutInstance.transform.position = transform.position;
        teleportOutInstance.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = cogRenderer.sprite;
        if (!arm1.gameObject.activeInHierarchy)
        {
            teleportOutInstance.transform.GetChild(2).gameObject.SetActive(false);
            teleportOutInstance.transform.GetChild(3).gameObject.SetActive(false);
        }
        // The boss's children stay hidden from here until EnableAllChild below.
        Helpers.DisableAllChild(this.transform);

        if (!center)
        {
            transform.position = GetNewArenaPoint();
        }
        else
        {
            transform.position = centerPoint.transform.position;
        }

        GameObject teleportInInstance = Instantiate(teleportInEffect);
        teleportInInstance.transform.position = transform.position;
        if (!arm1.gameObject.activeInHierarchy)
        {
            teleportInInstance.transform.GetChild(2).gameObject.SetActive(false);
            teleportInInstance.transform.GetChild(3).gameObject.SetActive(false);
        }
        yield return gameTime.WaitForSeconds(0.42f);
        Destroy(teleportInInstance);
        Destroy(teleportOutInstance);
        Helpers.EnableAllChild(this.transform);
        if (raquelAnimator.gameObject.activeInHierarchy)
        {
            raquelAnimator.PlayAnimationLoop("Idle");
        }

        // Cleared before SecretTransformation runs, so waiters resume even if the transformation
        // takes several seconds.
        teleporting = false;

        if (canTriggerTransformation)
        {
            yield return SecretTransformation();
        }
    }

    /// <summary>
    /// GetFarthestPointFrom chooses among these when a mini monster is placed.
    /// </summary>
    public Transform[] spawnPoints;
    public EnemyController[] miniDarkMonsters;

    /// <summary>
    /// Unscaled time of the last hit sound, used to limit hit sounds to one per 0.1 s.
    /// </summary>
    float lastHitSoundFinalBoss;

    void OnDisable()
    {
        ballsEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        ballsEvent.release();
    }


    /// <summary>
    /// Only with a weapon arm and arm1 active: the boss vanishes, the sword or axe controller runs,
    /// and the boss reappears at a new point once both controllers are inactive.
    /// </summary>
    IEnumerator SwordAttack()
    {
        if (weaponVersion == CorruptedWeaponVersion.None || !arm1.gameObject.activeInHierarchy)
        {
            yield break;
        }

        teleporting = true;
        GameObject teleportOutInstance = Instantiate(teleportOutEffect);
        teleportOutInstance.transform.position = transform.position;
        teleportOutInstance.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = cogRenderer.sprite;
        if (!arm1.gameObject.activeInHierarchy)
        {
            teleportOutInstance.transform.GetChild(2).gameObject.SetActive(false);
            teleportOutInstance.transform.GetChild(3).gameObject.SetActive(false);
        }
        Helpers.DisableAllChild(this.transform);
        yield return gameTime.WaitForSeconds(0.4f);

        if (weaponVersion == CorruptedWeaponVersion.Sword)
        {
            swordController.gameObject.SetActive(true);
        }

        if (weaponVersion == CorruptedWeaponVersion.Axe)
        {
            axeController.gameObject.SetActive(true);
        }

        // Polled every 0.1 s. The controller being inactive signals that the weapon attack has
        // ended.
        while (swordController.gameObject.activeInHierarchy || axeController.gameObject.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        transform.position = GetNewArenaPoint();
        GameObject teleportInInstance = Instantiate(teleportInEffect);
        teleportInInstance.transform.position = transform.position;
        if (!arm1.gameObject.activeInHierarchy)
        {
            teleportInInstance.transform.GetChild(2).gameObject.SetActive(false);
            teleportInInstance.transform.GetChild(3).gameObject.SetActive(false);
        }
        yield return gameTime.WaitForSeconds(0.42f);
        Destroy(teleportInInstance);
        Destroy(teleportOutInstance);
        Helpers.EnableAllChild(this.transform);
        if (raquelAnimator.gameObject.activeInHierarchy)
        {
            raquelAnimator.PlayAnimationLoop("Idle");
        }

        teleporting = false;
    }

    /// <summary>
    /// Moves four random arena children to the front, then returns the first child in sibling order
    /// that is more than 9 units from the nearest player and more than 8 units from them
    /// horizontally, and is not the last point chosen.
    /// </summary>
    public Vector3 GetNewArenaPoint()
    {
        var player = PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position;
        // Here the upper bound is childCount, so any child can be moved to the front.
        arenaParent.transform.GetChild(Random.Range(0, arenaParent.transform.childCount)).transform.SetAsFirstSibling();
        arenaParent.transform.GetChild(Random.Range(0, arenaParent.transform.childCount)).transform.SetAsFirstSibling();
        arenaParent.transform.GetChild(Random.Range(0, arenaParent.transform.childCount)).transform.SetAsFirstSibling();
        arenaParent.transform.GetChild(Random.Range(0, arenaParent.transform.childCount)).transform.SetAsFirstSibling();

        for (int i = 0; i < arenaParent.transform.childCount; i++)
        {
            // For a player at (0, 0), a point at (10, 0) passes both tests, while (5, 9) is 10.3
            // units away but only 5 units horizontally, so it is skipped.
            if (Vector3.Distance(arenaParent.transform.GetChild(i).transform.position, player) > 9)
            {
                if (Mathf.Abs(arenaParent.transform.GetChild(i).transform.position.x - player.x) > 8)
                {
                    if (lastChosenPoint == null || lastChosenPoint != arenaParent.transform.GetChild(i).transform)
                    {
                        lastChosenPoint = arenaParent.transform.GetChild(i).transform;

                        return arenaParent.transform.GetChild(i).transform.position;
                    }
                }
            }
        }

        // When no point qualifies, a random child is returned. It may be close to the player or
        // the same point as last time, and lastChosenPoint is not updated.
        Debug.Log("Random pos!");
        return arenaParent.transform.GetChild(Random.Range(0, arenaParent.transform.childCount)).transform.position;
    }

    /// <summary>
    /// Every 10 s, if fewer than two mini monsters are alive and active and no cutscene is running,
    /// activates the first living inactive monster with its spawn animation.
    /// </summary>
    IEnumerator MiniDarkMonsterSpawn()
    {
        while (true)
        {
            yield return gameTime.WaitForSeconds(10);

            if (miniDarkMonstersActive() < 2)
            {
                if (!PlayerInfo.cutscene)
                {
                    foreach (var item in miniDarkMonsters)
                    {
                        if (!item.dead)
                        {
                            if (!item.gameObject.activeInHierarchy)
                            {
                                // The spawn point is the one farthest from the first alive player
                                // and from player slot 1.
                                item.transform.position = PseudoSingleton<Helpers>.instance.
                                    GetFarthestPointFrom(spawnPoints, PlayersManager.instance.GetFirstAlivePlayer().transform.position, PlayersManager.instance.playerObjects[1].transform.position);
                                item.playSpawnAnimation = true;
                                item.gameObject.SetActive(true);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts monsters that are both not dead and active in the hierarchy. The spawner compares
    /// this count with 2.
    /// </summary>
    public int miniDarkMonstersActive()
    {
        int quantity = 0;

        foreach (var item in miniDarkMonsters)
        {
            if (!item.dead)
            {
                if (item.gameObject.activeInHierarchy)
                {
                    quantity++;
                }
            }
        }

        return quantity;
    }

    /// <summary>
    /// Subtracts the hit from life, plays limited hit sounds and refreshes the life bar. Once the
    /// battle has ended, hits are ignored.
    /// </summary>
    public void Damage(int value, Atributes hitObject, EnemyController myEnemyController)
    {
        if (battleEnded)
        {
            return;
        }

        myAtributes.life -= value;

        // With a secret phase pending, life can reach zero or below without ending the fight.
        // SecretTransformation runs on the next teleport that allows it, because the life is then
        // below half.
        if (myAtributes.life <= 0 && (!willHaveSecretPhase || secretPhase))
        {
            LevelController.instance.playerInvencible = true;
            // Every coroutine is stopped first, including the main loop, continuous fire and the
            // spawner. The two started afterwards keep running, and ExplosionFlash sets
            // battleEnded before its first yield, so later hits return early.
            StopAllCoroutines();
            StartCoroutine("EndingCutscene");
            StartCoroutine("ExplosionFlash");
        }

        if (Time.unscaledTime > lastHitSoundFinalBoss + 0.1f)
        {
            AudioController.Play(gotHitSound, 1f);
            AudioController.Play(GlobalGameManager.instance.gameSounds.enemyMassiveHit, 1f);
            lastHitSoundFinalBoss = Time.unscaledTime;
        }

        // Keeps totalLife from going below zero before the life bar reads it.
        if (myAtributes.totalLife < 0)
        {
            myAtributes.totalLife = 0;
        }

        EnemyLifeBarPool.instance.ApplyLifeBar(myAtributes, true, 5f);
    }
    /// <summary>
    /// Takes a projectile from the pool, gives it the normalized direction times 25 as its
    /// movement, and places it at the ball center before activating it.
    /// </summary>
    public void FireProjectile(Vector3 direction)
    {
        var instance = projectilePool.activateObject();
        instance.GetComponent<Move>().movement = direction * 25;
        instance.transform.position = laserBallCenter.transform.position;
        instance.gameObject.SetActive(true);
    }

    public void FireProjectileWoParticles(Vector3 direction)
    {
        var instance = projectilePoolWoParticles.activateObject();
        instance.GetComponent<Move>().movement = direction * 25;
        instance.transform.position = laserBallCenter.transform.position;
        instance.gameObject.SetActive(true);
    }


    /// <summary>
    /// Marks the battle ended, silences the shot loop, then blinks the boss's children and Raquel's
    /// sprite every 0.025 s until EndingCutscene stops it by name.
    /// </summary>
    IEnumerator ExplosionFlash()
    {
        battleEnded = true;

        ballsEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        ballsEvent.release();

        // Raquel's ghost is marked dead only if her controller is active.
        if (raquelController.gameObject.activeInHierarchy)
        {
            raquelController.GetComponent<RaquelGhostController>().dead = true;
        }

        xLaserWarning.gameObject.SetActive(false);
        warning.gameObject.SetActive(false);
        int i = 0;
        while (true)
        {
            raquelController.GetComponent<RaquelGhostController>().myAnimator.mySpriteRenderer.enabled = false;
            Helpers.DisableAllChild(this.transform);
            yield return gameTime.WaitForSeconds(0.025f);

            raquelController.GetComponent<RaquelGhostController>().myAnimator.mySpriteRenderer.enabled = true;
            Helpers.EnableAllChild(this.transform);
            yield return gameTime.WaitForSeconds(0.025f);

            // Explosions spawn on iterations 0, 3, 6 and so on, which is about every 0.15 s. They
            // appear at random points in the boss's BoxCollider2D, and also in Raquel's when her
            // controller is active.
            if (i % 3 == 0)
            {
                ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myAtributes.GetComponent<BoxCollider2D>());
                if (raquelController.gameObject.activeInHierarchy)
                {
                    ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(raquelController.GetComponent<RaquelGhostController>().myAnimator.GetComponent<BoxCollider2D>());
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Grants achievements, then after about 15 s of explosions and overlay, plays the ending.
    /// Main story runs go through the ending dialogue to FinalBossRoom, and other modes load the
    /// explosion cutscene scene directly.
    /// </summary>
    IEnumerator EndingCutscene()
    {
        LevelController.instance.playerInvencible = true;
        // Achievements are only granted in the main story.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            if (!RaquelFinalBossTrigger.gotHitDuringFinalBoss)
            {
                AchievementUnlockedPopup.instance.AddAchievement("FinalBossNoDamage");
            }

            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MeteorWeaponAtPedestal"))
            {
                AchievementUnlockedPopup.instance.AddAchievement("HideSins");
            }

            if (secretPhase)
            {
                AchievementUnlockedPopup.instance.AddAchievement("SecretFinalBoss");
            }
        }

        // The music is switched to its early-end state as soon as the ending starts.
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("earlyend", 1f);

        // After 7 s the players are stopped and time is reset. After 2.5 s more, with the overlay
        // shown, the flashing is stopped.
        yield return gameTime.WaitForSeconds(7);
        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        yield return gameTime.WaitForSeconds(1);
        overlay.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(1.5f);
        // Works because Damage started ExplosionFlash by name.
        StopCoroutine("ExplosionFlash");
        yield return gameTime.WaitForSeconds(5.5f);

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // The ending dialogue must close before life is refilled and FinalBossRoom loads with
            // the escape flag set.
            GameObject dialogueInstance = Instantiate(finalBossDialoguePrefab, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
            dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.Ending1;
            while (dialogueInstance != null)
            {
                yield return null;
            }

            PlayersManager.instance.RefillAllPlayerLife();
            RaquelBody.escapeCutscene = true;
            MapManager.instance.LoadRoom("FinalBossRoom");
        }
        else
        {
            // Other modes record the cutscene room as the current, visited room, clear memory and
            // load the scene directly.
            MapManager.instance.playerRoom = Helpers.instance.GetRoomDescription("CraterTowerExplosionCutscene");
            Helpers.instance.CreateVisitedRoomDescriptionData(MapManager.instance.playerRoom);
            GlobalGameManager.instance.CleanMemory();
            SceneManager.LoadScene("CraterTowerExplosionCutscene");
        }
    }

    /// <summary>
    /// Stored in weaponVersion. None means there is no weapon arm, so SwordAttack does nothing and
    /// arm1 leads the arm attacks.
    /// </summary>
    public enum CorruptedWeaponVersion
    {
        None,
        Axe,
        Sword
    }
}
