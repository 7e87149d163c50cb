/*
 * Runs a boss fight in which the enemy travels between four corner waypoints and a center point,
 * spinning its wheel and turret pivots and swapping body and eye sprites to show which way it
 * faces, with turret bullets fired on some moves. Enabling prepares the sprite angle step and, for
 * a nonzero game type, starts the battle after two seconds; otherwise the battle starts when
 * StartBattle or ChestOpened is called. StartBattleCoroutine plays an intro and then starts
 * AttackCycle, a loop whose moves depend on remaining life. Coroutines started by name share
 * currentWaypoint, currentAngle, rotationDirection, numberOfRotations, rotationTime,
 * fireOrientation and firingBullets, so each caller sets those before starting RotateBoss,
 * FireWarning1 or BulletsFire. Parries and clashes push the boss back through BounceBack, which
 * Update applies each frame, and DeathAnimation plays the defeat sequence and hands off to the
 * room controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;


public class RotatingSpiderBoss : EnemyController
{
    /// <summary>
    /// Placed at the boss position and shown by ActivatePlatformCollider; hidden when the attack
    /// cycle begins, on parry, clash and death, and at the end of each circle attack.
    /// </summary>
    public GameObject bossPlatformCollider;
    /// <summary>
    /// The four corners and the center are the only destinations the waypoint pickers return; top
    /// corners and center count as orientation -1, lower corners as 1.
    /// </summary>
    public Transform topRightWaypoint;
    public Transform topLeftWaypoint;
    public Transform lowerRightWaypoint;
    public Transform lowerLeftWaypoint;
    public Transform centerWaypoint;
    /// <summary>
    /// Shown on the body during MoveToFiring; downEye is shown with it only for orientation -1, and
    /// for 1 the eye sprite is cleared.
    /// </summary>
    public Sprite sideSteppingBody;
    public Sprite downEye;
    /// <summary>
    /// SetSprite indexes both arrays with the same index, so eyeRotation needs at least as many
    /// entries as bodyRotation, whose length sets angleInterval.
    /// </summary>
    public Sprite[] bodyRotation;
    public Sprite[] eyeRotation;

    public SpriteRenderer bodyRenderer;
    public SpriteRenderer eyeRenderer;


    /// <summary>
    /// Both pivots turn about Z in RotateBoss and are posed at a fixed rest angle by
    /// SetWheelsOriginalRotation.
    /// </summary>
    public Transform wheelPivotPoint;
    public Transform turretPivotPoint;

    public Turret turretComponent;


    /// <summary>
    /// Read by RotateBoss: rotationTime is the seconds per full turn and numberOfRotations the
    /// count of turns; MoveTo, BounceBack and CircleFireCoroutine overwrite both before each spin.
    /// </summary>
    public float numberOfRotations;
    public float rotationTime;
    /// <summary>
    /// BulletsFire reads this after every shot, so a change takes effect on the next wait.
    /// </summary>
    public float intervalBetweenBullets;
    /// <summary>
    /// Degrees covered by one sprite, 360 divided by bodyRotation.Length; with 8 sprites it is 45.
    /// </summary>
    private float angleInterval;
    /// <summary>
    /// Facing angle in degrees kept in 0 to 360; 0 and 180 are the two rest poses that
    /// SetWheelsOriginalRotation snaps to.
    /// </summary>
    public float currentAngle;
    public GameObject fireWarning1;
    public Transform fireWarning2;

    public GameObject movementWarning;



    /// <summary>
    /// Either 1 or -1 as set by GetRotationDirection; pivots turn by this sign while currentAngle
    /// moves by the opposite sign.
    /// </summary>
    public int rotationDirection;

    [EventRef]
    public string landingSound;
    [EventRef]
    public string bossMusic;
    [EventRef]
    public string startupSound;
    [EventRef]
    public string moveVoice;
    [EventRef]
    public string moveSound;
    [EventRef]
    public string sideAttackSound;
    [EventRef]
    public string centerAttackSound;
    [EventRef]
    public string spawnVoice;
    [EventRef]
    public string massiveHitVoice;

    [EventRef]
    public string flashingSound;
    public Transform downtownBridge;
    public Transform[] bulbButtons;
    public static bool firstTimeBattle = false;
    /// <summary>
    /// Activated one group at a time by SpawnMinions as life falls below 75%, 50% and 30% of total.
    /// </summary>
    public GameObject minions1;
    public GameObject minions2;
    public GameObject minions3;


    /// <summary>
    /// Last destination given to MoveTo or MoveToFiring; while it is not a corner, the side and
    /// opposite pickers fall back to GetFarthestWaypoint.
    /// </summary>
    private Transform currentWaypoint;
    /// <summary>
    /// While true, Update moves the boss by myPhysics.delta every frame instead of the tween-driven
    /// movement.
    /// </summary>
    private bool bouncingBack;

    /// <summary>
    /// Set by BulletsFire and cleared only at the end of CircleFireCoroutine; FlashRed reads it to
    /// pick pale red over full red.
    /// </summary>
    private bool firingBullets;
    /// <summary>
    /// Sign applied to the fireWarning1 offsets, so -1 places the warning below the body and 1
    /// above.
    /// </summary>
    private int fireOrientation;
    public GameObject fairyBotPortrait;

    public GameObject[] minionsList;

    public GameObject bossCameraBounds;
    public GameObject normalCameraBounds;
    public GameObject meetRaquelFlashback;

    public SpriteRenderer whiteFlash;

    public RotatingSpiderBossRoom bossRoomController;
    public void OnDisable()
    {
        Debug.Log("SPIDER BOSS DISABLED!!!");
    }
    /// <summary>
    /// angleInterval is computed before anything calls SetSprite, and the hitbox stays off and the
    /// boss out of auto-aim until the intro ends.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        angleInterval = 360f / bodyRotation.Length;
        eyeRenderer.enabled = false;
        ActivatePlatformCollider();
        myHitBox.transform.GetComponent<BoxCollider2D>().enabled = false;
        myHitBox.enabled = false;
        myHitBox.pullPlayer = true;

        // StartBattleCoroutine adds the boss back to the auto-aim list once the intro finishes.
        if (PseudoSingleton<LevelController>.instance.autoAimTargets.Contains(myPhysics))
        {
            PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(myPhysics);
        }


        // Game type 0 does not start the fight here; it waits for a call to StartBattle or
        // ChestOpened.
        if ((int)PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != 0)
        {
            StartCoroutine("WaitAndActivate");
        }
    }

    private IEnumerator WaitAndActivate()
    {
        yield return gameTime.WaitForSeconds(2);
        StartBattle();
    }
    /// <summary>
    /// When a bridge is set, each direct child loses its BoxCollider2D and the bridge's Move
    /// component is switched on before the battle starts.
    /// </summary>
    public void ChestOpened()
    {
        if (downtownBridge != null)
        {
            for (int i = 0; i < downtownBridge.childCount; i++)
            {
                downtownBridge.GetChild(i).GetComponent<BoxCollider2D>().enabled = false;
            }

            downtownBridge.GetComponent<Move>().enabled = true;
        }
        StartBattle();
    }

    public void StartBattle()
    {
        StartCoroutine("StartBattleCoroutine");
    }

    private IEnumerator StartBattleCoroutine()
    {
        // Cutscene mode, default time scale and stopped players are applied again after each wait
        // below, so the frozen state holds at every stage of the intro.
        ActivateCameraAnchor();
        if (!firstTimeBattle)
        {
            yield return gameTime.WaitForSeconds(1);
        }
        else
        {
            yield return gameTime.WaitForSeconds(1);
        }
        yield return gameTime.WaitForSeconds(0.5);
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        yield return gameTime.WaitForSeconds(1);
        PseudoSingleton<LevelController>.instance.duringBoss = true;
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        // The first line of dialogue plays only when both data strings are present; the second
        // later needs only "Iris".
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterJumpBoots0", "0", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // SetUpdate(true) makes this DOTween camera tween run on unscaled time; the -15 Z offset
        // keeps the camera in front of the boss.
        PseudoSingleton<CameraSystem>.instance.transform.DOMove(transform.position + Vector3.forward * -15, 0.5f).SetUpdate(true).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(0.5);

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        AudioController.Play(startupSound, 1f, 1f);
        myAnimator.PlayAnimationOnce("Intro", true);

        yield return gameTime.IndependentWaitSeconds(1);

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterJumpBoots0", "1", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Cry", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        // Indexes players 0 and 1 directly, so playerObjects needs at least two entries here.
        PseudoSingleton<PlayersManager>.instance.playerObjects[0].canJump = true;
        PseudoSingleton<PlayersManager>.instance.playerObjects[1].canJump = true;
        if ((int)PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == 0)
        {
            PseudoSingleton<TutorialController>.instance.ShowTutorial("JumpTutorial", 12, false);
        }
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        // After the intro the buttons are removed, music starts, the boss rejoins auto-aim, the
        // attack loop begins and the boss camera bounds apply.
        StartCoroutine("GetRidOfBulbButtons");

        if (PseudoSingleton<FmodMusicController>.instance != null)
        {
            PseudoSingleton<FmodMusicController>.instance.PlayMusic(bossMusic);
        }
        if (!PseudoSingleton<LevelController>.instance.autoAimTargets.Contains(myPhysics))
        {
            PseudoSingleton<LevelController>.instance.autoAimTargets.Add(myPhysics);
        }
        StartCoroutine("AttackCycle");
        ApplyCameraBounds();
    }

    /// <summary>
    /// Buttons shrink to zero over 0.4 seconds and are then moved 1000 units up rather than
    /// deactivated.
    /// </summary>
    private IEnumerator GetRidOfBulbButtons()
    {
        for (int i = 0; i < bulbButtons.Length; i++)
        {
            bulbButtons[i].DOScale(0, 0.4f);
        }
        yield return gameTime.WaitForSeconds(0.4f);
        for (int i = 0; i < bulbButtons.Length; i++)
        {
            bulbButtons[i].transform.position += Vector3.up * 1000;
        }
    }

    /// <summary>
    /// One pass per loop: spawn minions, then moves chosen by life. With totalLife 100 and life 60,
    /// the first block is skipped (60 is not above 80), the boss goes to the waypoint farthest from
    /// the player, fires along a side, then since 60 is above 50 moves to the opposite corner and
    /// fires along a side again, and finally spins at the center.
    /// </summary>
    public override IEnumerator AttackCycle()
    {
        // The hitbox is enabled only here, so the boss cannot be damaged during the intro.
        myHitBox.transform.GetComponent<BoxCollider2D>().enabled = true;
        myHitBox.enabled = true;
        bossPlatformCollider.gameObject.SetActive(false);
        SetSprite(0);
        eyeRenderer.enabled = true;
        myAnimator.StopAllAnimations();
        // Waits one frame before the life check; the extra second of pause happens only while life
        // is above 95% of total.
        yield return null;
        if (myHitBox.myAtributes.life > myHitBox.myAtributes.totalLife * 0.95f)
        {
            yield return gameTime.WaitForSeconds(1);
        }
        while (true)
        {
            // Runs before the moves in every loop, so a threshold crossed mid-loop spawns minions
            // at the next loop start.
            yield return SpawnMinions();
            if (myHitBox.myAtributes.life > myHitBox.myAtributes.totalLife * 0.8f)
            {
                yield return MoveTo(GetFarthestWaypointFromPlayer());


                yield return MoveTo(GetOppositeWaypoint());


                yield return MoveTo(GetSideWaypoint());
            }
            // Called every loop, hiding the jump tutorial shown during the intro.
            PseudoSingleton<TutorialController>.instance.HideTutorial(true);
            yield return MoveTo(GetFarthestWaypointFromPlayer());

            yield return MoveToFiring(GetSideWaypoint());

            if (myHitBox.myAtributes.life > myHitBox.myAtributes.totalLife * 0.5f)
            {

                yield return MoveTo(GetOppositeWaypoint());


                yield return MoveToFiring(GetSideWaypoint());
            }

            yield return MoveTo(centerWaypoint);

            yield return CircleFireCoroutine();
        }
    }

    /// <summary>
    /// Later checks overwrite earlier ones, so the deepest crossed threshold whose group is
    /// inactive wins. With totalLife 100, life 20 and no group active, minions3 is chosen; on the
    /// next call minions2 replaces minions1 in the same way, so at most one group appears per call.
    /// </summary>
    public IEnumerator SpawnMinions()
    {
        GameObject currentMinions = null;
        if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.75f && !minions1.activeInHierarchy)
        {
            currentMinions = minions1;
        }
        if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f && !minions2.activeInHierarchy)
        {
            currentMinions = minions2;
        }
        if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.3f && !minions3.activeInHierarchy)
        {
            currentMinions = minions3;
        }
        if (currentMinions != null)
        {
            SetSprite(0);
            // The shake offsets both renderers 0.1 right, then each of 10 steps tweens x to 0.1
            // left of the start and back over 0.1 seconds, about one second in all.
            Vector3 bodyOriginalPosition = bodyRenderer.transform.localPosition;
            Vector3 eyeOriginalPosition = eyeRenderer.transform.localPosition;
            bodyRenderer.transform.localPosition = bodyOriginalPosition + Vector3.right * 0.1f;
            eyeRenderer.transform.localPosition = eyeOriginalPosition + Vector3.right * 0.1f;

            AudioController.Play(spawnVoice, 1f, 1f);
            for (int i = 0; i < 10; i++)
            {
                bodyRenderer.transform.DOLocalMoveX(bodyOriginalPosition.x - 0.1f, 0.05f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
                eyeRenderer.transform.DOLocalMoveX(eyeOriginalPosition.x - 0.1f, 0.05f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
                yield return gameTime.WaitForSeconds(0.1f);
            }
            // Positions are restored before the hop so the 3-unit jump and landing start from the
            // resting offsets.
            bodyRenderer.transform.localPosition = bodyOriginalPosition;
            eyeRenderer.transform.localPosition = eyeOriginalPosition;
            bodyRenderer.transform.DOLocalMoveY(bodyOriginalPosition.y + 3f, 0.2f).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo);
            eyeRenderer.transform.DOLocalMoveY(eyeOriginalPosition.y + 3f, 0.2f).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo);
            yield return gameTime.WaitForSeconds(0.4f);
            LandingEffect();
            yield return gameTime.WaitForSeconds(0.2f);
            currentMinions.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(0.4f);
        }
    }
    /// <summary>
    /// Mirrors the current corner horizontally; from the center or with no waypoint yet, it falls
    /// back to the waypoint farthest from the boss.
    /// </summary>
    public Transform GetSideWaypoint()
    {
        if (currentWaypoint == topRightWaypoint)
        {
            return topLeftWaypoint;
        }
        if (currentWaypoint == topLeftWaypoint)
        {
            return topRightWaypoint;
        }
        if (currentWaypoint == lowerRightWaypoint)
        {
            return lowerLeftWaypoint;
        }
        if (currentWaypoint == lowerLeftWaypoint)
        {
            return lowerRightWaypoint;
        }
        return GetFarthestWaypoint();
    }

    /// <summary>
    /// Returns the diagonally opposite corner, with the same fallback as GetSideWaypoint.
    /// </summary>
    public Transform GetOppositeWaypoint()
    {
        if (currentWaypoint == topRightWaypoint)
        {
            return lowerLeftWaypoint;
        }
        if (currentWaypoint == topLeftWaypoint)
        {
            return lowerRightWaypoint;
        }
        if (currentWaypoint == lowerRightWaypoint)
        {
            return topLeftWaypoint;
        }
        if (currentWaypoint == lowerLeftWaypoint)
        {
            return topRightWaypoint;
        }
        return GetFarthestWaypoint();
    }

    /// <summary>
    /// Scans the four corners and the center in list order with a strict greater-than, so a tie
    /// keeps the earlier waypoint and the center can be chosen.
    /// </summary>
    public Transform GetFarthestWaypoint()
    {
        Transform returnValue = null;
        float number = 0;
        List<Transform> waypointsList = new List<Transform>();
        waypointsList.Add(topLeftWaypoint);
        waypointsList.Add(topRightWaypoint);
        waypointsList.Add(lowerRightWaypoint);
        waypointsList.Add(lowerLeftWaypoint);
        waypointsList.Add(centerWaypoint);

        foreach (Transform waypoint in waypointsList)
        {
            if (Vector3.Distance(transform.position, waypoint.position) > number)
            {
                number = Vector3.Distance(transform.position, waypoint.position);
                returnValue = waypoint;
            }
        }


        return returnValue;
    }

    /// <summary>
    /// Same scan as GetFarthestWaypoint but measured from the nearest player's position.
    /// </summary>
    public Transform GetFarthestWaypointFromPlayer()
    {
        Transform playerTransform = GetNearestPlayer().transform;
        Transform returnValue = null;
        float number = 0;
        List<Transform> waypointsList = new List<Transform>();
        waypointsList.Add(topLeftWaypoint);
        waypointsList.Add(topRightWaypoint);
        waypointsList.Add(lowerRightWaypoint);
        waypointsList.Add(lowerLeftWaypoint);
        waypointsList.Add(centerWaypoint);

        foreach (Transform waypoint in waypointsList)
        {
            if (Vector3.Distance(playerTransform.position, waypoint.position) > number)
            {
                number = Vector3.Distance(playerTransform.position, waypoint.position);
                returnValue = waypoint;
            }
        }


        return returnValue;
    }
    /// <summary>
    /// The orientation argument is replaced by one derived from the target: -1 for top corners and
    /// center, 1 for lower corners.
    /// </summary>
    private IEnumerator MoveTo(Transform target, int orientation = -1)
    {
        if (target == topLeftWaypoint || target == topRightWaypoint || target == centerWaypoint)
        {
            orientation = -1;
        }
        else
        {
            orientation = 1;
        }
        currentWaypoint = target;
        // The warning is detached so its 0.4-second slide to the target is not carried along by
        // the boss's own movement.
        movementWarning.transform.parent = null;
        movementWarning.transform.position = transform.position;
        movementWarning.transform.DOMove(target.position, 0.4f);
        movementWarning.GetComponent<ParticleSystem>().Clear();
        movementWarning.gameObject.SetActive(true);

        AudioController.Play(moveVoice, 1f, 1f);



        // The boss flashes red for 0.2 seconds after a 0.2-second delay, so travel starts 0.4
        // seconds after the warning appears.
        yield return gameTime.WaitForSeconds(0.2f);
        bodyRenderer.color = Color.red;
        eyeRenderer.color = Color.red;
        yield return gameTime.WaitForSeconds(0.2f);
        bodyRenderer.color = Color.white;
        eyeRenderer.color = Color.white;


        // Travel time scales with distance: 12 units at speed 8 gives 1.5 seconds, passed to the
        // move sound as moveDuration.
        float duration = Vector3.Distance(transform.position, target.position) / speed;

        AudioController.Play(moveSound, 1f, 1f).setParameterValue("moveDuration", duration);


        transform.DOMove(target.position, duration);

        GetRotationDirection();
        // Chooses the spin so the boss ends in the target's rest pose: top and center end at 0,
        // lower corners at 180. Going to a top corner from 180 with duration 1.5, rotationTime
        // becomes 0.99 and 1.5 turns take 1.485 seconds, finishing half a turn away at 0; from 0
        // it makes one full turn over the whole duration.
        if (orientation == -1)
        {
            if (currentAngle == 0)
            {
                numberOfRotations = 1;
                rotationTime = duration;
            }
            else
            {
                numberOfRotations = 1.5f;
                rotationTime = duration * 0.66f;
            }
        }
        else if (orientation == 1)
        {
            if (currentAngle == 0)
            {
                numberOfRotations = 1.5f;
                rotationTime = duration * 0.66f;
            }
            else
            {
                numberOfRotations = 1;
                rotationTime = duration;
            }
        }
        // Restarting by name cancels a spin still running from an earlier move or bounce.
        StopCoroutine("RotateBoss");
        StartCoroutine("RotateBoss");
        myPhysics.delta = (target.position - transform.position).normalized;
        // The boss can be clashed only while travelling; both flags clear once the move time has
        // passed.
        attacking = true;
        myHitBox.clashable = true;
        yield return gameTime.WaitForSeconds(duration);
        attacking = false;
        myHitBox.clashable = false;
        movementWarning.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops this object's coroutines before the base cleanup, then clears and hides both detached
    /// warning effects.
    /// </summary>
    public override void StopAllStatus()
    {
        StopAllCoroutines();
        base.StopAllStatus();
        movementWarning.GetComponent<ParticleSystem>().Clear();
        movementWarning.gameObject.SetActive(false);

        fireWarning1.transform.GetChild(0).GetComponent<ParticleSystem>().Clear();
        fireWarning1.gameObject.SetActive(false);
    }

    /// <summary>
    /// Applies the bounce velocity by hand each frame, checking collisions before adding delta
    /// times the frame time.
    /// </summary>
    private void Update()
    {
        if (bouncingBack)
        {
            myPhysics.SetHeightDelta(false);
            myPosition = myTransform.position;
            DetectCollision(false, true, true, false);
            myPosition += myPhysics.delta * gameTime.deltaTime;
            myTransform.position = myPosition;
        }
    }

    /// <summary>
    /// Silences movement and side-attack sounds, drops the platform collider and stops body tweens
    /// before bouncing, then starts the stun.
    /// </summary>
    public override IEnumerator ParriedCoroutine()
    {
        AudioController.Stop(moveSound);
        AudioController.Stop(sideAttackSound);
        bossPlatformCollider.gameObject.SetActive(false);
        bodyRenderer.transform.DOKill();


        yield return BounceBack();



        StartCoroutine("ParryStun");

    }

    /// <summary>
    /// After the bounce, the attack loop restarts from its beginning rather than resuming the
    /// interrupted move.
    /// </summary>
    public override IEnumerator ClashedCoroutine()
    {

        bossPlatformCollider.gameObject.SetActive(false);
        bodyRenderer.transform.DOKill();

        yield return BounceBack();


        StopCoroutine("AttackCycle");
        StartCoroutine("AttackCycle");

    }


    /// <summary>
    /// Sets delta to -24 times facingDirection right after FaceNearestPlayer, kills tweens on the
    /// transform so the waypoint move stops, and tweens delta to zero over 0.75 seconds while
    /// Update applies it.
    /// </summary>
    public IEnumerator BounceBack()
    {
        bouncingBack = true;

        bodyRenderer.color = Color.white;
        eyeRenderer.color = Color.white;
        FaceNearestPlayer();
        myPhysics.delta = facingDirection * -24;
        DOTween.Kill(transform);
        deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.75f).SetEase(Ease.OutSine);
        basicAnimationsAnimator.StopAllAnimations();


        // A single half-second turn from angle 0 plays during the push-back.
        numberOfRotations = 1;
        rotationTime = 0.5f;
        currentAngle = 0;
        GetRotationDirection();


        StopCoroutine("RotateBoss");
        StartCoroutine("RotateBoss");
        // Waits just past the half-second spin before showing the stunned loop, so the rotation
        // does not overwrite it.
        yield return gameTime.WaitForSeconds(0.52f);
        if (myHitBox.stunned)
        {
            eyeRenderer.enabled = false;
            basicAnimationsAnimator.PlayAnimationLoop("Stunned");
        }
        // The tween ends exactly at Vector3.zero, so this loop exits when the push-back finishes.
        while (myPhysics.delta != Vector3.zero)
            yield return null;
        myPhysics.delta = Vector3.zero;
        bouncingBack = false;
        if (currentTrail != null) currentTrail.Stop(myPhysics, false);
        eyeRenderer.enabled = false;
        // gotHit is set by GotHitBounceBack; in that case the attack loop restarts once the boss
        // stops.
        if (gotHit)
        {
            gotHit = false;

            StopCoroutine("AttackCycle");
            StartCoroutine("AttackCycle");
        }
    }
    /// <summary>
    /// Spawns two pooled smoke puffs, one moved 1 unit left playing rightward and one moved 1 unit
    /// right playing leftward, and shakes the camera.
    /// </summary>
    public void LandingEffect()
    {

        AudioController.Play(landingSound, 1f, 1f);
        DynamicSmokeObject myDynamicSmokeObjectLeft = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
        myDynamicSmokeObjectLeft.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right), 0);
        myDynamicSmokeObjectLeft.transform.position += Vector3.left;

        DynamicSmokeObject myDynamicSmokeObjectRight = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
        myDynamicSmokeObjectRight.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left), 0);
        PseudoSingleton<CameraSystem>.instance.startShake(8, 5);
        myDynamicSmokeObjectRight.transform.position += Vector3.right;

    }
    /// <summary>
    /// Timeline: 0.5 seconds of flashing, the fire warning, 0.75 seconds, bullets every 0.075
    /// seconds, 0.25 seconds, the movement warning, 0.5 seconds, travel at 1.4 times speed, then
    /// 0.5 more seconds of fire before cleanup.
    /// </summary>
    private IEnumerator MoveToFiring(Transform target, int orientation = -1)
    {
        if (target == topLeftWaypoint || target == topRightWaypoint || target == centerWaypoint)
        {
            orientation = -1;
        }
        else
        {
            orientation = 1;
        }
        currentWaypoint = target;
        fireOrientation = orientation;
        bodyRenderer.sprite = sideSteppingBody;
        if (orientation == -1)
        {
            eyeRenderer.sprite = downEye;
        }
        else
        {
            eyeRenderer.sprite = null;
        }
        AudioController.Play(sideAttackSound, 1f, 1f);
        StartCoroutine("FlashRed");
        yield return gameTime.WaitForSeconds(0.5);

        StartCoroutine("FireWarning1");
        yield return gameTime.WaitForSeconds(0.75);

        // Lower corners face 180 and top corners 0; SetWheelsOriginalRotation then poses the
        // pivots and sprite for that angle.
        if (orientation == 1)
        {
            currentAngle = 180;
        }
        else
        {
            currentAngle = 0;
        }
        SetWheelsOriginalRotation();

        intervalBetweenBullets = 0.075f;
        StartCoroutine("BulletsFire");

        yield return gameTime.WaitForSeconds(0.25);

        movementWarning.transform.parent = null;
        movementWarning.transform.position = transform.position;
        movementWarning.transform.DOMove(target.position, 0.4f);
        movementWarning.GetComponent<ParticleSystem>().Clear();
        movementWarning.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(0.5);

        // The faster speed shortens the pass: 14 units at speed 10 takes 14 / 14 = 1 second.
        float duration = Vector3.Distance(transform.position, target.position) / (speed * 1.4f);

        transform.DOMove(target.position, duration).SetEase(Ease.Linear);
        // The body is set to -2 degrees about Z and then rocked by 2 degrees each 0.075 seconds in
        // an endless yoyo until StopBodyShaking kills it.
        bodyRenderer.transform.eulerAngles = Vector3.forward * -2;
        bodyRenderer.transform.DOLocalRotate(Vector3.forward * 2, 0.075f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        attacking = true;
        myHitBox.clashable = true;
        myPhysics.delta = (target.position - transform.position).normalized;
        yield return gameTime.WaitForSeconds(duration);
        StopBodyShaking();
        attacking = false;
        myHitBox.clashable = false;

        yield return gameTime.WaitForSeconds(0.5);
        StopCoroutine("BulletsFire");
        StopCoroutine("FlashRed");
        bodyRenderer.color = Color.white;
        eyeRenderer.color = Color.white;
        movementWarning.gameObject.SetActive(false);
    }

    /// <summary>
    /// Detached from the boss and placed 3 units above or below the body by fireOrientation; its
    /// child slides 15 units the same way in 0.3 seconds, and all is hidden and reset after 3
    /// seconds.
    /// </summary>
    private IEnumerator FireWarning1()
    {
        fireWarning1.transform.parent = null;
        fireWarning1.transform.position = bodyRenderer.transform.position + Vector3.up * 3 * fireOrientation;
        fireWarning1.transform.GetChild(0).GetComponent<ParticleSystem>().Clear();
        fireWarning1.gameObject.SetActive(true);
        fireWarning1.transform.GetChild(0).transform.localPosition = Vector3.zero;
        fireWarning1.transform.GetChild(0).DOLocalMoveY(15 * fireOrientation, 0.3f);
        yield return gameTime.WaitForSeconds(3);

        fireWarning1.gameObject.SetActive(false);
        (fireWarning1.transform.GetChild(0)).transform.localPosition = Vector3.zero;
        fireWarning1.transform.GetChild(0).GetComponent<ParticleSystem>().Clear();
    }




    /// <summary>
    /// DOKill(false) stops every tween on the body transform without completing it, then the tilt
    /// is cleared.
    /// </summary>
    public void StopBodyShaking()
    {
        bodyRenderer.transform.DOKill(false);
        bodyRenderer.transform.eulerAngles = Vector3.zero;
    }
    /// <summary>
    /// Only hits that are not small bullets, landing while the boss is stunned, reach the base
    /// handler; every other hit only plays a hit sound.
    /// </summary>
    public override void GotHit(Atributes hitObject)
    {
        if (hitObject.myType != HitObjectType.SmallBullet)
        {
            if (myHitBox.stunned)
            {
                base.GotHit(hitObject);
                AudioController.Play(massiveHitVoice, 1f, 1f);
            }
            else
            {
                GotHitSound(hitObject);
            }
        }
        else
        {
            GotHitSound(hitObject);
        }
    }

    /// <summary>
    /// A stunned boss struck by anything but a small bullet bounces back and, through gotHit,
    /// restarts its attack loop afterwards.
    /// </summary>
    public override void GotHitBounceBack(Atributes hitObject)
    {
        if (hitObject.myType != HitObjectType.SmallBullet)
        {
            if (myHitBox.stunned)
            {
                gotHit = true;
                StartCoroutine("BounceBack");
            }
        }
    }

    public void ActivatePlatformCollider()
    {
        bossPlatformCollider.gameObject.SetActive(true);
        bossPlatformCollider.transform.position = transform.position;
    }

    /// <summary>
    /// Timeline: flash for 0.5 seconds, raise the platform collider, stop any spin and snap to
    /// angle 0, show the downward warning, fire after 0.75 seconds, add the spinning warning a
    /// second later, then spin three turns of 2 seconds each while firing.
    /// </summary>
    private IEnumerator CircleFireCoroutine()
    {
        fireOrientation = -1;


        rotationTime = 2;
        numberOfRotations = 3;

        AudioController.Play(centerAttackSound, 1f, 1f);
        StartCoroutine("FlashRed");
        yield return gameTime.WaitForSeconds(0.5);

        ActivatePlatformCollider();
        StopCoroutine("RotateBoss");
        currentAngle = 0;
        SetSprite(0);
        SetWheelsOriginalRotation();
        StartCoroutine("FireWarning1");
        yield return gameTime.WaitForSeconds(0.75);
        intervalBetweenBullets = 0.075f;
        StartCoroutine("BulletsFire");
        yield return gameTime.WaitForSeconds(1);
        StartCoroutine("FireWarning2");
        yield return gameTime.WaitForSeconds(0.5);
        // Run inline so the circle attack waits for the full six-second spin; its direction comes
        // from the GetRotationDirection call in FireWarning2 half a second earlier, so the spin
        // follows the warning's sweep.
        yield return RotateBoss();
        // Slows fire for the last second before bullets stop and the flag is cleared.
        intervalBetweenBullets = 0.1f;
        yield return gameTime.WaitForSeconds(1);
        StopCoroutine("BulletsFire");
        firingBullets = false;
        StopCoroutine("FlashRed");
        bodyRenderer.color = Color.white;
        eyeRenderer.color = Color.white;

        bossPlatformCollider.gameObject.SetActive(false);
    }


    /// <summary>
    /// Each cycle shows a tint for 0.05 seconds and white for 0.05 seconds until stopped by name.
    /// </summary>
    private IEnumerator FlashRed()
    {
        while (true)
        {
            if (firingBullets)
            {
                bodyRenderer.color = new Color(1, 0.5f, 0.5f);
                eyeRenderer.color = new Color(1, 0.5f, 0.5f);
            }
            else
            {
                bodyRenderer.color = Color.red;
                eyeRenderer.color = Color.red;
            }
            yield return gameTime.WaitForSeconds(0.05f);
            bodyRenderer.color = Color.white;
            eyeRenderer.color = Color.white;
            yield return gameTime.WaitForSeconds(0.05f);
        }
    }
    /// <summary>
    /// Gives -1 when the nearest player is to the right of the boss, and 1 otherwise, including
    /// equal x.
    /// </summary>
    public void GetRotationDirection()
    {

        rotationDirection = 1;
        if (PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position.x > transform.position.x)
        {
            rotationDirection = -1;
        }
    }


    /// <summary>
    /// Placed 0.2 units toward the camera, the warning sweeps one full turn at 600 degrees per
    /// second on Time.deltaTime, about 0.6 seconds, then resets its angle and hides after 3 more
    /// seconds.
    /// </summary>
    private IEnumerator FireWarning2()
    {

        GetRotationDirection();
        fireWarning2.transform.parent = null;
        fireWarning2.transform.position = bodyRenderer.transform.position - Vector3.forward * 0.2f;
        fireWarning2.gameObject.SetActive(true);
        fireWarning2.localEulerAngles = new Vector3(60, 0, -90);
        float warningRotationSpeed = 600;
        float addedAngle = 0;
        while (addedAngle < 360)
        {
            fireWarning2.localEulerAngles += Vector3.forward * Time.deltaTime * warningRotationSpeed * rotationDirection;
            addedAngle += Time.deltaTime * warningRotationSpeed;
            yield return null;
        }
        fireWarning2.localEulerAngles = new Vector3(60, 0, -90);

        yield return gameTime.WaitForSeconds(3);
        fireWarning2.gameObject.SetActive(false);
    }
    /// <summary>
    /// Fires pattern 0 once per interval until a caller stops it by name; the flag stays set after
    /// that.
    /// </summary>
    private IEnumerator BulletsFire()
    {
        firingBullets = true;
        while (true)
        {
            turretComponent.SpawnBullet(turretComponent.bulletPatterns[0]);

            yield return gameTime.WaitForSeconds(intervalBetweenBullets);
        }

    }


    /// <summary>
    /// Angles other than the rest poses are pushed half a step ahead in the rotation direction
    /// before flooring. With 8 sprites (45 degrees each) and angle 100, direction 1 gives 122.5 and
    /// index 2, direction -1 gives 77.5 and index 1; 0 and 180 map straight to indices 0 and 4.
    /// </summary>
    public void SetSprite(float angle)
    {
        bodyRenderer.flipX = false;
        eyeRenderer.enabled = true;
        if (angle != 0 && angle != 180)
        {
            angle += (angleInterval * 0.5f) * rotationDirection;

        }

        if (angle < 0)
        {
            angle += 360;
        }
        else if (angle > 360)
        {
            angle -= 360;

        }


        // The clamp keeps an angle of exactly 360, which the wrap leaves unchanged, inside the
        // array.
        int spriteIndex = Mathf.Clamp(Mathf.FloorToInt(angle / angleInterval), 0, bodyRotation.Length - 1);
        bodyRenderer.sprite = bodyRotation[spriteIndex];
        eyeRenderer.sprite = eyeRotation[spriteIndex];
    }
    /// <summary>
    /// Angular speed is 360 over rotationTime; the unsigned total counts up to 360 times
    /// numberOfRotations. With rotationTime 2 and 3 turns that is 180 degrees per second for about
    /// 6 seconds. Paused frames add nothing, and the final snap lands on a rest pose.
    /// </summary>
    private IEnumerator RotateBoss()
    {
        float angularVelocity = 360 / rotationTime;
        Debug.Log(angularVelocity);
        float totalAngle = 0;

        SetWheelsOriginalRotation();
        while (totalAngle < 360 * numberOfRotations)
        {
            if (!gameTime.paused)
            {
                wheelPivotPoint.localEulerAngles += Vector3.forward * angularVelocity * Time.deltaTime * rotationDirection;
                turretPivotPoint.localEulerAngles += Vector3.forward * angularVelocity * Time.deltaTime * rotationDirection;

                currentAngle += angularVelocity * Time.deltaTime * -rotationDirection;
                totalAngle += angularVelocity * Time.deltaTime;
                if (currentAngle > 360)
                {
                    currentAngle -= 360;
                }
                if (currentAngle < 0)
                {
                    currentAngle += 360;
                }
                SetSprite(currentAngle);
            }
            yield return null;
        }
        SetWheelsOriginalRotation();
    }

    /// <summary>
    /// Snaps to 0 when within 90 degrees of it and to 180 otherwise, so 100 becomes 180 and 271
    /// becomes 0, then sets the pivots' matching rest rotations and sprite.
    /// </summary>
    public void SetWheelsOriginalRotation()
    {
        if (currentAngle < 90 || currentAngle > 270)
        {
            currentAngle = 0;
        }
        else
        {
            currentAngle = 180;
        }
        if (currentAngle == 0)
        {
            wheelPivotPoint.eulerAngles = new Vector3(60, 0, -60);
            turretPivotPoint.localEulerAngles = new Vector3(60, 0, -90);
        }
        else
        {
            wheelPivotPoint.eulerAngles = new Vector3(60, 0, 60);
            turretPivotPoint.localEulerAngles = new Vector3(60, 0, 90);
        }
        SetSprite(currentAngle);
    }

    public void ApplyCameraBounds()
    {
        bossCameraBounds.gameObject.SetActive(true);
        if (normalCameraBounds != null)
        {
            normalCameraBounds.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing unless normalCameraBounds exists, leaving the boss bounds active in that case.
    /// </summary>
    public void ResetCameraBounds()
    {
        if (normalCameraBounds != null)
        {
            bossCameraBounds.gameObject.SetActive(false);
            normalCameraBounds.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sends DeactivateTrail to whatever dealt the hit, removes the boss from auto-aim, shows its
    /// name for 2 seconds, then clears every DOTween tween before stopping all status, so no
    /// movement or wobble tween survives into the death sequence.
    /// </summary>
    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        hitObject.myOwner.SendMessage("DeactivateTrail", gameObject, SendMessageOptions.DontRequireReceiver);

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "TitleScreen")
        {
            PseudoSingleton<CameraSystem>.instance.startShake(16, 3);
        }

        bossPlatformCollider.gameObject.SetActive(false);
        PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(myPhysics);

        PseudoSingleton<InGameTextController>.instance.ShowText(gameObject.name, transform.position, 2);
        yield return gameTime.WaitForSeconds(2);


        DG.Tweening.DOTween.Clear(true);
        PseudoSingleton<LevelController>.instance.playerInvencible = false;
        PseudoSingleton<CameraSystem>.instance.targetsList.Add(transform);

        StopAllCoroutines();
        StopAllStatus();
        PseudoSingleton<CameraSystem>.instance.startShake(16);

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();


        PseudoSingleton<CameraSystem>.instance.targetsList.Remove(transform);

        // After the flicker the music stops and the camera anchor is released before the final
        // smoke and voice.
        yield return CorpseFlickering();
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        DeactivateCameraAnchor();

        AudioController.Stop(flashingSound);

        eyeRenderer.enabled = false;


        AudioController.Play(massiveHitVoice, 1f, 1f);
        basicAnimationsAnimator.PlayAnimationOnce("Intro", true);
        DynamicSmokeObject myDynamicSmokeObjectLeft = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
        myDynamicSmokeObjectLeft.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right), 0);
        myDynamicSmokeObjectLeft.transform.position += Vector3.left;

        DynamicSmokeObject myDynamicSmokeObjectRight = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
        myDynamicSmokeObjectRight.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left), 0);
        myDynamicSmokeObjectRight.transform.position += Vector3.right;

        yield return gameTime.IndependentWaitSeconds(2);
        // Outside the second phase the camera pans to the flashback object, its first child is
        // shown, the camera returns, and a white flash fades in over 2 seconds before the cutscene
        // ends.
        if (!PseudoSingleton<LevelController>.instance.secondPhase)
        {
            Vector3 initialCameraPosition = PseudoSingleton<CameraSystem>.instance.gameObject.transform.position;
            PseudoSingleton<CameraSystem>.instance.gameObject.transform.DOMove(meetRaquelFlashback.transform.position + Vector3.forward * -15, 0.6f).SetUpdate(true).SetEase(Ease.InOutCubic);
            yield return gameTime.IndependentWaitSeconds(1.25f);
            AudioController.Play("Reset");
            meetRaquelFlashback.transform.GetChild(0).gameObject.SetActive(true);
            

            yield return gameTime.IndependentWaitSeconds(3);
            // Kills any tween carrying the "preLevelTween" id before the fade.
            DG.Tweening.DOTween.Kill("preLevelTween");
            StartCoroutine(PseudoSingleton<CutsceneController>.instance.FadeOut());

            PseudoSingleton<CameraSystem>.instance.gameObject.transform.DOMove(initialCameraPosition, 0.4f).SetUpdate(true).SetEase(Ease.OutCubic);
            AudioController.Play("Melee");
            SetSprite(0);
            yield return gameTime.IndependentWaitSeconds(3);
            whiteFlash.sortingOrder = 500;
            whiteFlash.gameObject.SetActive(true);
            whiteFlash.DOFade(1, 2);
            AudioController.Play("BurningBodyWarning");
            yield return gameTime.IndependentWaitSeconds(2);
        }

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        // The live body is hidden and the room's corpse object shown; the room controller's exit
        // cutscene begins one frame later.
        bodyRenderer.enabled = false;
        bossRoomController.rotatingSpiderCorpse.SetActive(true);


        yield return null;
        bossRoomController.ExitPlatformCutscene();


        if (!PseudoSingleton<LevelController>.instance.secondPhase)
        {
            PseudoSingleton<LevelController>.instance.ActivateAfterBossCutscene();
        }
    }

    /// <summary>
    /// The dead body blinks ten times, a tenth of a second per blink.
    /// </summary>
    private IEnumerator CorpseFlickering()
    {
        for (int i = 0; i < 10; i++)
        {
            bodyRenderer.enabled = false;
            yield return gameTime.IndependentWaitSeconds(0.05f);
            bodyRenderer.enabled = true;
            yield return gameTime.IndependentWaitSeconds(0.05f);
        }
    }

    /// <summary>
    /// Blinks the animator's sprite off for 0.025 seconds and on for 0.075 seconds, spawning a
    /// pooled explosion at a random point in the collider on every cycle until stopped.
    /// </summary>
    private IEnumerator BodyFlash()
    {
        int i = 0;
        while (true)
        {
            myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.025f);
            myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.075f);
            i++;
            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myPhysics.myCollider);
        }
    }
}
