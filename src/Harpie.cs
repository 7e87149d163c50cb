/*
 * Drives a flying enemy that hovers near the nearest player's height and loops through a dash, two
 * melee attacks, circling and a laser shot. OnEnable starts AttackCycle, which runs for the
 * enemy's lifetime and picks each step from the player's distance. Update moves the body along
 * myPhysics.delta every frame and steers its height. A separate hover coroutine, kept in
 * idleFlight, bobs the sprite's rotation axis; it is stopped and restarted around attacks, stuns,
 * freezes and death. Gravity stays zero while flying and is set to 60 when frozen, stunned on a
 * bounce-back or dying, so the enemy falls.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

// Token: 0x02000483 RID: 1155
public class Harpie : EnemyController
{
    // Token: 0x0600162B RID: 5675 RVA: 0x000FC020 File Offset: 0x000FA220
    public override void OnEnable()
    {
        base.OnEnable();
        // Clears hit boxes and the hit flag from any earlier activation before the behaviour loop
        // starts again.
        ClearAllHitBoxes();
        gotHit = false;
        StartCoroutine("AttackCycle");
        // Puts the sprite's child back at its fixed offset of -1.17 below the rotation axis;
        // IdleFlightAnimation restores the same value every half cycle.
        spriteRotationAxis.transform.GetChild(0).transform.localPosition = Vector3.up * -1.17f;
    }
    
    public override void PlayIdleEnemyVoice()
    {
        base.PlayIdleEnemyVoice();
        // The harpie call plays on top of whatever the base idle voice plays.
        AudioController.Play(harpieVoice);
    }

    // Token: 0x0600162C RID: 5676 RVA: 0x000EE7DA File Offset: 0x000EC9DA
    public override void AttackSound()
    {
        AudioController.Play(attackSound);
    }

    // Token: 0x0600162D RID: 5677 RVA: 0x000F3D0F File Offset: 0x000F1F0F
    public override void Start()
    {
        base.Start();
        deflectPlayerAttacks = true;
        destroyPillars = true;
        basicIdleAnimation = "Idle";
        basicMovementAnimation = "Idle";
        // Jump speed is four times move speed, e.g. speed 3 gives 12, though both jump overrides
        // below do nothing.
        basicJumpSpeed = speed * 4f;
    }

    // Token: 0x0600162E RID: 5678 RVA: 0x0000D79D File Offset: 0x0000B99D
    public override IEnumerator JumpAt(Vector3 position)
    {
        // A flier never jumps: this ends at once, so callers that yield on it continue in the same
        // step.
        yield break;
    }

    // Token: 0x0600162F RID: 5679 RVA: 0x0000D79D File Offset: 0x0000B99D
    public override IEnumerator JumpTowards(Vector3 direction, float jumpSpeed, float thisJumpHeight, bool preAnimation = true, bool faceJumpDirection = true, bool playBigSmokes = false, bool floaterEnemy = false)
    {
        yield break;
    }

    // Token: 0x06001630 RID: 5680 RVA: 0x000FC088 File Offset: 0x000FA288
    private void Update()
    {
        // Height steering runs only while flying (gravity zero), not stunned or frozen, and only
        // while the player stands on the ground (height 0), so a player's jump does not pull the
        // enemy upward.
        if (nearestPlayer != null && myPhysics.gravity == 0f && !myHitBox.stunned && !frozen && nearestPlayer.myCharacter.myPhysics.height == 0f)
        {
            // Target is the player's global height plus 0.2, with a 0.2 dead zone: for a player at
            // 1.0 the target is 1.2, and the enemy moves only when below 1.0 or above 1.4, at one
            // unit per second.
            if (Mathf.Abs(myPhysics.globalHeight - (nearestPlayer.myCharacter.myPhysics.globalHeight + 0.2f)) > 0.2f)
            {
                if (myPhysics.globalHeight < nearestPlayer.myCharacter.myPhysics.globalHeight + 0.2f)
                {
                    myPhysics.height += Time.deltaTime;
                }
                if (myPhysics.globalHeight > nearestPlayer.myCharacter.myPhysics.globalHeight + 0.2f)
                {
                    myPhysics.height -= Time.deltaTime;
                }
            }
            // Local height stays between 0.1 and 99, so steering never sets it down on the ground.
            myPhysics.height = Mathf.Clamp(myPhysics.height, 0.1f, 99f);
            // Over elevated ground whose Zsize is -3, the floor for height rises to 3.1.
            if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.Zsize == -3f)
            {
                myPhysics.height = Mathf.Clamp(myPhysics.height, 3.1f, 99f);
            }
        }
        if (frozen)
        {
            // Once frozen, gravity pulls the enemy down; Landing resets it to zero.
            myPhysics.gravity = 60f;
        }
        myPhysics.SetHeightDelta(false);
        myPosition = myTransform.position;
        // Collision is checked before the position is advanced; the third argument stays true only
        // until the enemy has been hit.
        DetectCollision(true, dead, !gotHit, false);
        // Collision height follows the bobbing rotation axis, so Zsize rises and falls with the
        // hover.
        myPhysics.Zsize = spriteRotationAxis.transform.localPosition.y + 0.5f;
        // Movement uses gameTime.deltaTime, while the height steering above uses Time.deltaTime.
        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }

    // Token: 0x06001631 RID: 5681 RVA: 0x000FC202 File Offset: 0x000FA402
    public override IEnumerator AttackCycle()
    {
        // Starts every activation flying and with the hit box flags reset.
        myPhysics.gravity = 0f;
        myHitBox.clashable = false;
        myHitBox.defending = false;
        myHitBox.stunned = false;
        PlayIdleAnimation();
        // After one frame, any running dive or hover animation is replaced by a fresh hover loop.
        yield return null;
        StopCoroutine("FlightAttackAnimation");
        if (idleFlight != null)
        {
            StopCoroutine(idleFlight);
        }
        idleFlight = StartCoroutine(IdleFlightAnimation());
        // Above 75% of total life the enemy waits 0.5 s before acting: 80 of 100 waits, 75 of 100
        // does not.
        if (myHitBox.myAtributes.life > myHitBox.myAtributes.totalLife * 0.75f)
        {
            yield return gameTime.WaitForSeconds(0.5);
        }
        // While a cutscene runs it polls every 1.5 s and sets firstTime, which skips the 0.5 s
        // opening delay in the loop.
        while (PlayerInfo.cutscene)
        {
            yield return gameTime.WaitForSeconds(1.5);
            firstTime = true;
        }
        for (;;)
        {
            while (PlayerInfo.cutscene)
            {
                yield return gameTime.WaitForSeconds(0.5);
            }
            // Only the first pass that did not wait out a cutscene gets this 0.5 s delay.
            if (!firstTime)
            {
                yield return gameTime.WaitForSeconds(0.5);
                firstTime = true;
            }
            // Either flag adds one second to the start of every cycle.
            if (slowerHarpie || PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
            {
                yield return gameTime.WaitForSeconds(1.0);
            }
            PlayIdleAnimation();
            if (searchForPlayer)
            {
                yield return SearchingForPlayer();
            }
            PlayIdleEnemyVoice();
            // Distance bands: beyond 11 it dashes closer, under 10 it makes two melee attacks,
            // under 8 it then circles, and beyond 9 it fires the laser. Distance is read again
            // before each band, so a dash can lead straight into the attacks.
            if (GetPlayerDistance() > 11f)
            {
                yield return MoveTowardsPlayer();
            }
            if (GetPlayerDistance() < 10f)
            {
                // The hover loop stops before attacking; WaitForAttackEnded then runs the dive
                // animation in its place.
                if (idleFlight != null)
                {
                    StopCoroutine(idleFlight);
                }
                while (PlayerInfo.cutscene)
                {
                    yield return gameTime.WaitForSeconds(0.5);
                }
                // The sound fields are swapped before each AttackCoroutine call so the base attack
                // plays this pair.
                enemyPrepareAttackSound = harpieWindup1;
                attackSound = harpieAttack1;
                yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.3f, true, 50f, 0.6f, 0.4f, 0.3f, 1, true, 0f, false, true, true));
                while (PlayerInfo.cutscene)
                {
                    yield return gameTime.WaitForSeconds(0.5);
                }
                enemyPrepareAttackSound = harpieWindup2;
                attackSound = harpieAttack2;
                // The second attack differs from the first only in the ninth argument, 1.5 instead
                // of 0.3.
                yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.3f, true, 50f, 0.6f, 0.4f, 1.5f, 1, true, 0f, false, true, true));
            }
            if (searchForPlayer)
            {
                PlayIdleAnimation();
                yield return SearchingForPlayer();
            }
            while (PlayerInfo.cutscene)
            {
                yield return gameTime.WaitForSeconds(0.5);
            }
            if (GetPlayerDistance() < 8f)
            {
                StopCoroutine("FlightAttackAnimation");
                if (idleFlight != null)
                {
                    StopCoroutine(idleFlight);
                }
                idleFlight = StartCoroutine(IdleFlightAnimation());
                yield return StartCoroutine(CirclePlayer());
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
                {
                    yield return gameTime.WaitForSeconds(1.0);
                }
            }
            if (GetPlayerDistance() > 9f)
            {
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
                {
                    yield return gameTime.WaitForSeconds(1.0);
                }
                // The laser is fired only when a point 3 units above the sprite is inside the
                // camera view.
                if (PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(myAnimator.transform.position + Vector3.up * 3f, 0f))
                {
                    yield return StartCoroutine(FireLaserCoroutine());
                }
            }
            // Each cycle ends by restarting the hover loop, whichever branches ran.
            StopCoroutine("FlightAttackAnimation");
            if (idleFlight != null)
            {
                StopCoroutine(idleFlight);
            }
            idleFlight = StartCoroutine(IdleFlightAnimation());
            yield return gameTime.WaitForSeconds(0.25);
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
            {
                yield return gameTime.WaitForSeconds(1.0);
            }
        }
    }

    // Token: 0x06001632 RID: 5682 RVA: 0x000FC211 File Offset: 0x000FA411
    private IEnumerator MoveTowardsPlayer()
    {
        FaceNearestPlayer();
        // Starting from zero lets the yo-yo tween below return the velocity to exactly zero.
        myPhysics.delta = Vector3.zero;
        // Peak velocity is 1.5 times speed toward the player. It eases in over 0.5 s and yo-yos
        // back over another 0.5 s, which matches the one-second wait, so the dash ends at rest.
        // The tween is kept in deltaTween so DeathAnimation can kill it.
        Vector3 target = GetPlayerDirection() * speed * 1.5f;
        deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
		{
			myPhysics.delta = x;
		}, target, 0.5f).SetEase(Ease.InSine).SetLoops(2, LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(1.0);
        yield break;
    }

    // Token: 0x06001633 RID: 5683 RVA: 0x000FC220 File Offset: 0x000FA420
    private IEnumerator FireLaserCoroutine()
    {
        FaceNearestPlayer();
        if (idleFlight != null)
        {
            StopCoroutine(idleFlight);
        }
        idleFlight = StartCoroutine(IdleFlightAnimation());
        AudioController.Play(harpieLaserCharge);
        myAnimator.StopAllAnimations();
        yield return StartCoroutine(myAnimator.PlayAnimation("LaserCharge", 1));
        myAnimator.PlayAnimationLoop("LaserIdle");
        FaceNearestPlayer();
        yield return gameTime.WaitForSeconds(0.3f);
        // The target player is fixed here, and the same physics object is faced and handed to the
        // laser after the red flash.
        SortingObject currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        FaceNearestPlayer();
        AudioController.Play(harpieLaserWindup);
        // A 0.2 s red tint warns that the shot is coming.
        myAnimator.mySpriteRenderer.color = Color.red;
        yield return gameTime.WaitForSeconds(0.2f);
        myAnimator.mySpriteRenderer.color = Color.white;
        FacePoint(currentPlayer.transform.position);
        // The pooled laser is configured first and set active last, so its target, speed and start
        // height are already in place when it turns on.
        Transform laser = ObjectPoolManager.instance.ActivateSortingObjectPool("EnemyLaser", false, null, false).transform;
        laser.position = this.transform.position + Vector3.up * 0.1f;
        laser.GetComponent<LaserBallProjectile>().initialWait = false;
        // The shot starts 3.5 above the enemy's current height.
        laser.GetComponent<LaserBallProjectile>().startingHeight = myPhysics.height + 3.5f;
        laser.GetComponent<LaserBallProjectile>().target = currentPlayer;
        laser.GetComponent<LaserBallProjectile>().speed = 35f;
        laser.gameObject.SetActive(true);
        myAnimator.StopAllAnimations();
        yield return StartCoroutine(myAnimator.PlayAnimation("LaserThrow", 1));
        myAnimator.PlayAnimationLoop("Idle");
        yield break;
    }

    // Token: 0x06001634 RID: 5684 RVA: 0x000FC038 File Offset: 0x000FA238
    public override IEnumerator ParryStun()
    {
        // This method has no yield, so the hover restarts as soon as it is called, not when the
        // base stun is iterated. The hover takes the lower 1.5 height if the hit box is already
        // stunned.
        if (idleFlight != null)
        {
            StopCoroutine(idleFlight);
        }
        idleFlight = StartCoroutine(IdleFlightAnimation());
        return base.ParryStun();
    }

    // Token: 0x06001635 RID: 5685 RVA: 0x000FC04F File Offset: 0x000FA24F
    public override void WaitForAttackEnded()
    {
        base.WaitForAttackEnded();
        // When an attack ends, the dive animation replaces the hover loop; AttackCycle restarts
        // the hover later.
        if (idleFlight != null)
        {
            StopCoroutine(idleFlight);
        }
        StopCoroutine("FlightAttackAnimation");
        StartCoroutine("FlightAttackAnimation");
    }

    // Token: 0x06001636 RID: 5686 RVA: 0x000FC078 File Offset: 0x000FA278
    private IEnumerator IdleFlightAnimation()
    {
        // Kills tweens left on the axis so the new loop starts from a single motion.
        DOTween.Kill(spriteRotationAxis.transform);
        float hoverHeight = 2f;
        // Height is chosen once per start: 2 normally, 1.5 if stunned at that moment.
        if (myHitBox.stunned)
        {
            hoverHeight = 1.5f;
        }
        spriteRotationAxis.transform.GetChild(0).transform.localPosition = Vector3.up * -1.17f;
        for (;;)
        {
            // The loop ends as soon as an attack begins, checked before each half cycle.
            if (attacking)
            {
                yield break;
            }
            // One 0.8 s cycle moves between hover plus and minus 0.25, e.g. 2.25 and 1.75.
            spriteRotationAxis.transform.DOLocalMoveY(hoverHeight + 0.25f, 0.4f, false).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(0.4f);
            spriteRotationAxis.transform.GetChild(0).transform.localPosition = Vector3.up * -1.17f;
            if (attacking)
            {
                yield break;
            }
            spriteRotationAxis.transform.DOLocalMoveY(hoverHeight - 0.25f, 0.4f, false).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(0.4f);
        }
    }

    // Token: 0x06001637 RID: 5687 RVA: 0x000FC087 File Offset: 0x000FA287
    private IEnumerator FlightAttackAnimation()
    {
        DOTween.Kill(spriteRotationAxis.transform);
        // Rises to 2 in 0.2 s, holds until 0.6 s, then sinks to 1 over the next 0.6 s.
        spriteRotationAxis.transform.DOLocalMoveY(2f, 0.2f, false).SetEase(Ease.OutSine);
        yield return gameTime.WaitForSeconds(0.6f);
        spriteRotationAxis.transform.DOLocalMoveY(1f, 0.6f, false).SetEase(Ease.OutSine);
        yield return gameTime.WaitForSeconds(0.6f);
        yield break;
    }

    // Token: 0x06001638 RID: 5688 RVA: 0x000FC098 File Offset: 0x000FA298
    public override void GotHit(Atributes hitObject)
    {
        // While flying normally, small bullets, fire and explosions only play the hit sound and
        // run the status check. Any other type, or any hit while stunned or frozen, goes to the
        // base handling.
        if ((hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Fire && hitObject.myType != HitObjectType.Explosion) || (myHitBox.stunned || frozen))
        {
            base.GotHit(hitObject);
            return;
        }
        GotHitSound(hitObject);
        CheckSpecialStatus(hitObject);
    }

    // Token: 0x06001639 RID: 5689 RVA: 0x000FC0E8 File Offset: 0x000FA2E8
    public override void Freeze()
    {
        // Stops the hover and the dive, then settles the axis to 1 over 0.4 s.
        StopCoroutine("IdleFlightAnimation");
        if (idleFlight != null)
        {
            StopCoroutine(idleFlight);
        }
        StopCoroutine("FlightAttackAnimation");
        DOTween.Kill(spriteRotationAxis.transform, false);
        spriteRotationAxis.transform.DOLocalMoveY(1f, 0.4f, false).SetEase(Ease.InSine);
    }

    // Token: 0x0600163A RID: 5690 RVA: 0x000FC137 File Offset: 0x000FA337
    public override void Landing(float value)
    {
        // Landing after a fall sets gravity back to zero so the enemy flies again.
        myPhysics.gravity = 0f;
        base.Landing(value);
    }

    // Token: 0x0600163B RID: 5691 RVA: 0x000FC150 File Offset: 0x000FA350
    public override void GotHitBounceBack(Atributes hitObject)
    {
        // Stunned or frozen hits switch gravity on so the knockback drops the enemy.
        if (myHitBox.stunned || frozen)
        {
            myPhysics.gravity = 60f;
        }
        // Uses the same type filter as GotHit; the trail is stopped only after the base
        // bounce-back runs.
        if ((hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Fire && hitObject.myType != HitObjectType.Explosion) || (myHitBox.stunned || frozen))
        {
            base.GotHitBounceBack(hitObject);
            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics, false);
            }
        }
    }

    // Token: 0x0600163C RID: 5692 RVA: 0x000FC1B8 File Offset: 0x000FA3B8
    public override void StopAllStatus()
    {
        // The rotation axis component is disabled before the base clears its statuses.
        spriteRotationAxis.enabled = false;
        base.StopAllStatus();
    }

    // Token: 0x0600163D RID: 5693 RVA: 0x000D606B File Offset: 0x000D426B
    public override IEnumerator CircleAroundWallException(ElevatedGround targetGround)
    {
        // Instead of going around the wall, the enemy circles the player.
        yield return CirclePlayer();
    }

    // Token: 0x0600163E RID: 5694 RVA: 0x000FC1CC File Offset: 0x000FA3CC
    private IEnumerator CirclePlayer()
    {
        // followPlayer stays off during the circle and comes back on after a 0.2 s pause.
        followPlayer = false;
        int circleDirection = 1;
        // Random.Range(0, 2) returns 0 or 1, so each direction is equally likely.
        if (Random.Range(0, 2) == 1)
        {
            circleDirection = -1;
        }
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        float circleTime = 1f;
        myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
        GetPlayerDirection();
        while (circleTime > 0f)
        {
            GetPlayerDirection();
            FaceNearestPlayer();
            myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
            // Sideways speed is fixed at 10 whatever the distance, for one second of game time.
            myPhysics.delta = myPhysics.delta.normalized * 10f;
            previousDelta = myPhysics.delta;
            circleTime -= gameTime.deltaTime;
            yield return null;
            // If delta changed during the frame after being set, the direction is reversed.
            if (myPhysics.delta != previousDelta)
            {
                circleDirection *= -1;
            }
        }
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
        yield return gameTime.WaitForSeconds(0.2f);
        followPlayer = true;
        yield break;
    }

    // Token: 0x0600163F RID: 5695 RVA: 0x000FC1DB File Offset: 0x000FA3DB
    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        // Stops both flight animations and resets the axis to zero; the height is raised 1.75 in
        // its place.
        StopCoroutine("FlightAttackAnimation");
        if (idleFlight != null)
        {
            StopCoroutine(idleFlight);
        }
        DOTween.Kill(spriteRotationAxis.transform, false);
        spriteRotationAxis.transform.localPosition = Vector3.zero;
        myPhysics.height += 1.75f;
        DeactivateCameraAnchor();
        myPhysics.gravity = 60f;
        if (deltaTween != null)
        {
            deltaTween.Kill(false);
        }
        myAnimator.PlayAnimationLoop("GotHit");
        // Knockback direction depends on the hit source, and each case is normalised to length 10.
        // An explosion pushes straight away from its owner; other sources use their own movement
        // or facing.
        if (hitObject.myType == HitObjectType.SmallBullet)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement.normalized * 10f;
        }
        else if (hitObject.myType == HitObjectType.DestructableObject)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10f;
        }
        else if (hitObject.myType == HitObjectType.Explosion)
        {
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
        }
        else if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10f;
        }
        else
        {
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
        }
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics, false);
        }
        // A red trail follows the rotation axis while the body flies.
        currentTrail = TrailController.trailPool.activateObject(true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, 0.25f, Color.red, 0.75f, 0f, myPhysics, -1);
        // Launches upward and waits until heightDelta comes back to exactly zero before leaving
        // blood and the corpse.
        myPhysics.heightDelta = 15f;
        spriteRotationAxis.enabled = true;
        while (myPhysics.heightDelta != 0f)
        {
            yield return null;
        }
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics, false);
        }
        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor, true, false, false);
        base.SetCorpse(false);
        myHitBox.Morte(false, true);
        yield break;
    }

    // Token: 0x040026EA RID: 9962
    public bool searchForPlayer;

    // Token: 0x040026EB RID: 9963
    [FMODUnity.EventRef]
    public string harpieVoice;

    // Token: 0x040026EC RID: 9964
    [FMODUnity.EventRef]
    public string harpieLaserCharge;

    // Token: 0x040026ED RID: 9965
    [FMODUnity.EventRef]
    public string harpieLaserWindup;

    // Token: 0x040026EE RID: 9966
    [FMODUnity.EventRef]
    public string harpieLaserFire;

    // Token: 0x040026EF RID: 9967
    [FMODUnity.EventRef]
    public string harpieAttack1;

    // Token: 0x040026F0 RID: 9968
    [FMODUnity.EventRef]
    public string harpieAttack2;

    // Token: 0x040026F1 RID: 9969
    [FMODUnity.EventRef]
    public string harpieWindup1;

    // Token: 0x040026F2 RID: 9970
    [FMODUnity.EventRef]
    public string harpieWindup2;

    // Token: 0x040026F3 RID: 9971
    public bool slowerHarpie;

    // Token: 0x040026F4 RID: 9972
    private Coroutine idleFlight;

    // Token: 0x040026F5 RID: 9973
    private bool firstTime;

    // Token: 0x040026F6 RID: 9974
    private Vector3 previousDelta;
}
