/*
 * Drives an enemy that, once enabled, runs a looping attack cycle. The cycle waits to be grounded
 * and for cutscenes to end, then runs toward the nearest player and jumps to keep its distance
 * between 5 and 10. It roars, closes in, and makes two attacks, swapping different fail sprites in
 * before each. Update integrates the physics delta after collision detection every frame. Two
 * flags count parries: a first parry triggers a counterattack and restarts the cycle, while a
 * second parry before they reset leaves the enemy stunned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

using DG.Tweening;

public class GhoulBeastController : EnemyController
{
	/// <summary>
	/// Set on enable so that Landing skips its sound and smoke for the first second after spawning.
	/// </summary>
	private float enabledTime;

	/// <summary>
	/// Sprite sets written into the shared "AttackFail"/"AttackFailBACK" animation entries by
	/// ApplyAnimation; the 2 sets are used for the second attack of each cycle and for the
	/// counterattack after a first parry.
	/// </summary>
	public Sprite[] attackFail;
    public Sprite[] attackFailBack;
    public Sprite[] attackFail2;
    public Sprite[] attackFail2Back;

    /// <summary>
    /// When true, AttackCycle never calls CheckForWalls before running.
    /// </summary>
    public bool dontCheckForWalls = false;

    [FMODUnity.EventRef]
    public string roarSound2;

    [FMODUnity.EventRef]
    public string jumpSound;

    [FMODUnity.EventRef]
    public string landingSound;
    /// <summary>
    /// Read by Landing to allow at most one landing sound per 0.5 s, and by AttackCycle, which
    /// skips the roar if a landing happened within the last 0.5 s.
    /// </summary>
    private float lastLandingTime = 0f;

    private Vector3 targetJumpPoint;

    /// <summary>
    /// Holds the collider of the last parry; Clashed and ClashedCoroutine clear it.
    /// </summary>
    private BasicCharacterCollider lastParryPlayer = null;

    /// <summary>
    /// Parry counter: GotParried sets firstParry, and sets secondParry as well if firstParry is
    /// already set; ParriedCoroutine picks its branch from secondParry.
    /// </summary>
    private bool firstParry = false;
    private bool secondParry = false;

    public override void OnEnable()
    {
        enabledTime = Time.time;

		base.OnEnable();

        // Clears hit state left from before the object was disabled, then starts the cycle by
        // name, because ParriedCoroutine restarts it with StopCoroutine("AttackCycle"), which only
        // stops coroutines started by string.
        ClearAllHitBoxes();
        gotHit = false;

        StartCoroutine("AttackCycle");
    }

    public override void Start()
    {
        base.Start();

        basicIdleAnimation = "Idle";
        basicMovementAnimation = "Run";
        basicJumpingAnimation = "Jump";
        prepareJumpAnimation = "BeginJump";
        basicJumpingAnimation = "Jump";
        landingAnimation = "EndJump";

        // Jumping and searching move at the same speed as running.
        basicJumpSpeed = speed;
        playerSearchSpeed = speed;
    }

    void Update()
    {
        myPhysics.SetHeightDelta(false);

        myPosition = myTransform.position;
        // Collision runs before the delta is applied; delta is per second, so a delta of (10,0,0)
        // over a 0.016 s game frame moves 0.16 units.
        DetectCollision(true, false, !dead);
        myPosition += myPhysics.delta * gameTime.deltaTime;

        myTransform.position = myPosition;
    }

    override public IEnumerator AttackCycle()
    {
        // Reset here because ParriedCoroutine restarts this cycle, and a restart must not keep the
        // stunned or defending state or old parry counts.
        myHitBox.clashable = false;
        myHitBox.defending = false;
        myHitBox.stunned = false;

        firstParry = false;
        secondParry = false;

		FaceNearestPlayer();

		PlayIdleAnimation();

        yield return null;

		// Waits until the enemy is on the ground before acting.
		while(myPhysics.height > 0)
		{
			yield return null;
		}

        // Polls every 0.2 s while a cutscene runs.
        while(PlayerInfo.cutscene)
        {
            yield return gameTime.WaitForSeconds(0.2f);
        }

        if(!dontCheckForWalls)
            yield return CheckForWalls();

        yield return StartCoroutine(RunToPlayer(0.45f));

        while (true)
        {
            yield return null;

            // Distance bands: below 5 it jumps away, above 10 it jumps toward the player, and from
            // 5 to 10 it does not jump.
            if(GetPlayerDistance() < 5)
                yield return StartCoroutine(JumpAwayFromPlayer());
            else if(GetPlayerDistance() > 10)
                yield return StartCoroutine(JumpTowardsPlayer());

            if(Time.time - lastLandingTime  > 0.5f)
                yield return Cry(1f);

            // Closes in with repeated 0.45 s runs, checking for walls before each, until within 7.
            while(GetPlayerDistance() > 7)
            {
                if(!dontCheckForWalls)
                    yield return CheckForWalls();

                yield return StartCoroutine(RunToPlayer(0.45f));
            }

            // Both attacks differ only in the ninth argument (0.3 vs 0.6) and the tenth (1 vs 2);
            // the sprite swap before each decides which fail animation that attack shows.
            myAnimator.PlayAnimationOnce("Idle");
            ApplyAnimation("AttackFail", attackFail);
            ApplyAnimation("AttackFailBACK", attackFailBack);

            yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 30, 0.6f, 0.2f, 0.3f, 1, true, 0f, false, true, true));

            myAnimator.PlayAnimationOnce("Idle");
            ApplyAnimation("AttackFail", attackFail2);
            ApplyAnimation("AttackFailBACK", attackFail2Back);

            yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 30, 0.6f, 0.2f, 0.6f, 2, true, 0f, false, true, true));
        }
    }

    /// <summary>
    /// Replaces the sprites of every entry in the animator's SpriteAnimations list whose name
    /// matches, and does nothing if none match. The change persists on the shared entry, so the 2
    /// set stays in place until the next swap.
    /// </summary>
    public void ApplyAnimation(string animationName, Sprite[] sprites)
    {
        foreach(SpriteAnimations.SpriteAnimationObject animationObject in myAnimator.GetComponent<SpriteAnimations>().animationList)
        {
            if(animationObject.animationName == animationName)
            {
                animationObject.sprites = sprites;
            }
        }
    }

    /// <summary>
    /// Roar: plays two sounds, faces the player, puffs smoke and holds for cryTime of game time.
    /// </summary>
    private IEnumerator Cry(float cryTime)
    {
        AudioController.Play(roarSound2, 1f, 1f);
        AudioController.Play(enemyDeathVoice, 1.4f, 1.4f);

        myAnimator.PlayAnimationOnce("Cry");

        FaceNearestPlayer();

        LandingSmokeAnimation();

        yield return gameTime.WaitForSeconds(cryTime);
    }

    /// <summary>
    /// Both jump helpers face the nearest player first, so facingDirection is current; the sign of
    /// the second JumpTowards argument decides toward or away.
    /// </summary>
    private IEnumerator JumpTowardsPlayer(bool preAnimation = true)
    {
        AudioController.Play(jumpSound, 1f, 1f);

        FaceNearestPlayer();

        yield return StartCoroutine(JumpTowards(facingDirection, 10f, 17f));
    }

    private IEnumerator JumpAwayFromPlayer(bool preAnimation = true)
    {
        AudioController.Play(jumpSound, 1f, 1f);

        FaceNearestPlayer();

        yield return StartCoroutine(JumpTowards(facingDirection, -10f, 17f));
    }

    public override void Landing(float value)
    {
        base.Landing(value);

        // Plays the landing sound and smoke only after the first second since enabling, and at
        // most once per 0.5 s.
        if(Time.time - enabledTime > 1f && Time.time - lastLandingTime > 0.5f)
        {
            AudioController.Play(landingSound, 1f, 1f);
            lastLandingTime = Time.time;

            LandingSmokeAnimation();
        }
    }

    public void LandingSmokeAnimation()
    {
        // Two pooled smoke puffs at the physics object, one blowing right and one left.
        PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>().PlaySmoke(AxisDirections.RIGHT, 0);
        PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>().PlaySmoke(AxisDirections.LEFT, 0);
    }

    /// <summary>
    /// Moves at speed toward the nearest player, re-aiming every 0.25 s of game time, until
    /// runDuration of Time.time passes or the player is within 3.5. When game time matches Time,
    /// 0.45 s gives two passes, checked at 0 s and 0.25 s.
    /// </summary>
    private IEnumerator RunToPlayer(float runDuration)
    {
        FaceNearestPlayer();
        
        myPhysics.delta = facingDirection * speed;

        if(basicAnimationCoroutine != null)
            StopCoroutine(basicAnimationCoroutine);
        basicAnimationCoroutine = StartCoroutine(BasicAnimationCoroutine());

        float runEndTime = Time.time + runDuration;

        while(Time.time < runEndTime && GetPlayerDistance() > 3.5f)
		{
            FaceNearestPlayer();
            myPhysics.delta = facingDirection * speed;
            yield return gameTime.WaitForSeconds(.25f);
		}

        // Stops movement and the run animation so nothing keeps drifting after the run.
        myPhysics.delta = Vector3.zero;

        if(basicAnimationCoroutine != null)
            StopCoroutine(basicAnimationCoroutine);
    }

    public override IEnumerator CircleAroundWall(RaycastHit2D blockWall)
    {
        if(basicAnimationCoroutine != null)
            StopCoroutine(basicAnimationCoroutine);

        Atributes hitAtributes = blockWall.collider.gameObject.GetComponent<Atributes>();

        // A destructible object blocking the path is attacked instead of walked around.
        if(hitAtributes != null && hitAtributes.myType == HitObjectType.DestructableObject)
        {
            yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.4f, true, 29, 0.75f, 0.45f, 0.7f, 1, true, 0f, false, true, true));
        }else
        {
            yield return base.CircleAroundWall(blockWall);
        }
    }

    override public void PlayIdleAnimation()
	{
        // Uses the back-facing idle when facing upward past backAnimationValue.
        if(facingDirection.y > backAnimationValue)
            myAnimator.PlayAnimationLoop("GhoulIdleBACK");
        else
            myAnimator.PlayAnimationLoop("GhoulIdle");
	}

    override public void GotParried(BasicCharacterCollider hitObject)
    {
        if(firstParry)
        {
            secondParry = true;
        }

        firstParry = true;

        lastParryPlayer = hitObject;
        base.GotParried(hitObject);
    }

    override public IEnumerator ParriedCoroutine()
    {
        string animationName = "AttackFail";
        if(facingDirection.y > backAnimationValue)
            animationName += "BACK";

        // First parry: the enemy is unstunned and brakes over 0.125 s, then plays the fail
        // animation and counterattacks with the 2 sprites. It then clears the counts and restarts
        // the whole cycle.
        if(!secondParry)
        {
            myHitBox.stunned = false;

            if(deltaTween != null)
                deltaTween.Kill();
            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.125f).SetEase(Ease.OutSine);

            myAnimator.StopAllAnimations();

            yield return myAnimator.PlayAnimation(animationName);

            ApplyAnimation("AttackFail", attackFail2);
            ApplyAnimation("AttackFailBACK", attackFail2Back);

            yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 30, 0.6f, 0.3f, 0.8f, 2, true, 0f, false, true, true));

            firstParry = false;
            secondParry = false;      

            StopCoroutine("AttackCycle");
            StartCoroutine("AttackCycle");
        }else
        {
            // Second parry: the enemy is stunned and starts a slow 2.25 s brake. After 0.225 s it
            // is knocked back opposite its facing, rolls, and enters ParryStun.
            myHitBox.stunned = true;

            firstParry = false;
            secondParry = false;    

            if(deltaTween != null)
                deltaTween.Kill();
            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 2.25f).SetEase(Ease.OutSine);

            myAnimator.StopAllAnimations();
            StartCoroutine(myAnimator.PlayAnimation(animationName));

            yield return gameTime.WaitForSeconds(0.225f);

            if(deltaTween != null)
                deltaTween.Kill();

            // Facing (1,0) gives a knockback delta of (-20,0), which decays to zero over 0.15 s.
            myPhysics.delta = -facingDirection.normalized;
            myPhysics.delta *= 20;

            if(deltaTween != null)
                deltaTween.Kill();
            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.15f).SetEase(Ease.OutSine);

            animationName = "RollFail";
            if(facingDirection.y > backAnimationValue)
                animationName += "BACK";

                myAnimator.StopAllAnimations();
            yield return myAnimator.PlayAnimation(animationName);

            if(currentTrail != null)
                currentTrail.Stop(myPhysics);

            StartCoroutine("ParryStun");
        }
    }

    public override void Clashed(Atributes hitObject)
    {
        // A clash cancels any pending parry count.
        lastParryPlayer = null; 
        firstParry = false;
        secondParry = false;

        base.Clashed(hitObject);
    }

    override public IEnumerator ClashedCoroutine()
    {
        // With the counts cleared, the parried response takes its counterattack branch unless
        // another parry arrives first; the counts are cleared again afterward.
        lastParryPlayer = null;
        firstParry = false;
        secondParry = false;

        yield return ParriedCoroutine();

        lastParryPlayer = null;
        firstParry = false;
        secondParry = false;
    }

    override public void ParriedHitAnimation()
    {
        myAnimator.PlayAnimationOnce("RollFail");
    }

    public override void GotHit(Atributes hitObject)
    {
        if(dead)
            return;

        GotHitSound(hitObject);

        // Unless stunned or frozen, a hit only plays its sound and applies special status,
        // skipping the base hit handling.
        if(myHitBox.stunned || frozen)
        {
            base.GotHit(hitObject);
        }

        CheckSpecialStatus(hitObject);
    }

    public override void GotHitBounceBack(Atributes hitObject)
    {
        // Bounce-back, and stopping the trail, also require being stunned or frozen.
        if(myHitBox.stunned || frozen)
        {
            base.GotHitBounceBack(hitObject);
            if(currentTrail != null)
                currentTrail.Stop(myPhysics);
        }
    }

    override public void StopAllStatus()
    {
        spriteRotationAxis.enabled = false;
        base.StopAllStatus();
    }

    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        if(deltaTween != null)
            deltaTween.Kill();

        AudioController.Play(enemyDeathVoice, 1.4f, 1.4f);
        AudioController.Play(enemyPrepareAttackSound, 1.2f, 1.2f);

        myAnimator.PlayAnimationOnce("RollFail");

        // Knockback direction depends on the hit: the bullet's movement, the destructible's delta,
        // away from an explosion, the attacking character's direction, or else away from the
        // owner. Its magnitude is always 10.
        if(hitObject.myType == HitObjectType.SmallBullet)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement.normalized * 10;
        }else if(hitObject.myType == HitObjectType.DestructableObject)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10;
        }else if(hitObject.myType == HitObjectType.Explosion)
        {
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;
        }else if(hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10;
        }else
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;

        // Launches upward and waits until the vertical motion settles.
        myPhysics.heightDelta = 15;

        while(myPhysics.heightDelta != 0)
        {
            yield return null;
        }

        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);
        myPhysics.delta = Vector3.zero;

        // Nine blink cycles of 0.1 s each (0.9 s in all), each spawning an explosion at a random
        // point in the hitbox collider, raised by the current height.
        for(int i = 0; i < 9; i += 1)
        {
            myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.05f);
            myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.05f);
            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>()) + Vector3.up * myPhysics.globalHeight;
        }

        AudioController.Play(enemyDeathVoice, 1.4f, 1.4f);
        AudioController.Play(enemyPrepareAttackSound, 1.2f, 1.2f);

        SetCorpse();
        myHitBox.Morte(false, true);
    }
}
