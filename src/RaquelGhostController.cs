/*
 * Runs a ghost enemy that repeatedly teleports to a diagonal spot beside the nearest player and
 * attacks. OnEnable starts AttackCycle, which alternates TeleportToARandomPoint with one attack.
 * Parries and clashes update counters that ParriedCoroutine and TeleportToARandomPoint read.
 * numberOfClashes rises with attacks and clashes, and once it is above 3 the next teleport
 * disables the object instead of moving it; OnEnable resets it. Update turns myPhysics.delta into
 * movement, so the tweens on that delta are what move the ghost. Hits only deal base damage while
 * it is stunned or frozen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
/// <summary>
/// This class controls the ghost of the character Raquel, which teleports around the nearest player and attacks
/// </summary>
public class RaquelGhostController : EnemyController
{
    /// <summary>
    /// Attacks and clashes add to this. The +999 steps in ParriedCoroutine push it past 3, so the
    /// next teleport disables the ghost.
    /// </summary>
    private int numberOfClashes;
    /// <summary>
    /// False until the first teleport has run, so the ghost first appears without playing a
    /// teleport-out.
    /// </summary>
    private bool firstTeleport;
    public FinalBoss2Controller myFinalBoss2Controller;
    /// <summary>
    /// The outline
    /// </summary>
	public SpriteRenderer
        outline;
    private bool firstParry;
    private BasicCharacterCollider lastParryPlayer;
    private bool gotStunnedOnce;
    /// <summary>
    /// Parries since the last reset. A count of 1 gives a follow-up attack in ParriedCoroutine; 2
    /// or more gives the stun branch.
    /// </summary>
    private int numberOfParries;
    private Vector3 previousDelta;
	public override void OnEnable()
    {
        base.OnEnable();
        ClearAllHitBoxes();
        gotHit = false;
        gotStunnedOnce = false;
        // Started by name so that ParriedCoroutine can stop and restart it with
        // StopCoroutine("AttackCycle").
        StartCoroutine("AttackCycle");
        numberOfClashes = 0;
        dontPlayGotHitWhenStunned = true;
        firstTeleport = false;
    }
    /// <summary>
	/// Copies the sprite to the outline and moves by the current delta, detecting collisions while stunned.
	/// </summary>
    void Update()
    {
        // The outline copies the current frame and flip every frame, so it stays lined up with the
        // body.
        outline.sprite = myAnimator.mySpriteRenderer.sprite;
        outline.flipX = myAnimator.mySpriteRenderer.flipX;
        myPhysics.SetHeightDelta(false);
        myPosition = myTransform.position;
        // Collision checks run only while stunned, which is the state in which the knockback delta
        // is set.
        if (myHitBox.stunned) DetectCollision(true, false, true, true);
        // Uses the game's own time delta: a delta of (15,0) over 0.1 s moves the ghost 1.5 units.
        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }
    /// <summary>
	/// Teleports near the nearest player and attacks, over and over.
	/// </summary>
	/// <returns>
	/// The attack cycle.
	/// </returns>
	public override IEnumerator AttackCycle()
    {
        numberOfParries = 0;
        firstParry = false;
        myHitBox.clashable = false;
        myHitBox.defending = false;
        myHitBox.stunned = false;
        yield return null;
        while (true)
        {
            // While dead, the loop idles in one-second steps and neither teleports nor attacks.
            if (dead)
            {
                yield return gameTime.WaitForSeconds(1);
                continue;
            }
            yield return TeleportToARandomPoint();
            // Cleared after the teleport, so only the first teleport after a parry stun plays the
            // stunned teleport-out.
            gotStunnedOnce = false;
            FaceNearestPlayer();
            yield return StartCoroutine(AttackCoroutine(null, 0, 0, .25f, true, 1f * 29f, .7f, .3f, .3f, 1, true, 0, false, true, true));
            // With no clashes or parries, four attacks run; the fifth teleport then finds 4 > 3
            // and disables the ghost.
            numberOfClashes++;
            while (dead)
            {
                yield return gameTime.WaitForSeconds(1);
            }
        }
    }
    /// <summary>
	/// Teleports the enemy to a random place
	/// </summary>
	/// <returns>The to a random point.</returns>
	private IEnumerator TeleportToARandomPoint()
    {
        myAnimator.StopAllAnimations();
        // The first call after enabling only places the ghost and plays no teleport-out.
        if (firstTeleport)
        {
            myPhysics.shadowSprite.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0), .25f);
            // After a parry stun, the stunned teleport-out plays. Otherwise the sprite flashes
            // with the flash material for 0.06 s before the default material comes back.
            if (gotStunnedOnce)
            {
                yield return myAnimator.PlayAnimation("StunnedTeleportOut", 1, 0, 1, false, false);
            }
            else
            {
                myAnimator.mySpriteRenderer.sharedMaterial = Lists.instance.flashMaterial;
                yield return gameTime.WaitForSeconds(.06f);
            }
            myAnimator.mySpriteRenderer.sharedMaterial = Lists.instance.defaultSpriteMaterial;
            AudioController.Play(GlobalGameManager.instance.gameSounds.raquelTeleportOut);
            yield return myAnimator.PlayAnimation("TeleportOut", 1, 0, 1, false, false);
        }
        firstTeleport = true;
        var pos = Helpers.instance.GetNearestPlayer(transform.position).transform.position;
        AxisDirections[] availableDirections = new AxisDirections[4];
        // Integer Random.Range excludes the maximum, so rand is 0 to 3.
        var rand = Random.Range(0, 3 + 1);
        // Each value fixes an order of preference over the four diagonals. Rand 3 assigns the same
        // order as rand 2, so that order comes up with a chance of 2 in 4.
        if (rand == 0)
        {
            availableDirections[0] = AxisDirections.UP_RIGHT;
            availableDirections[1] = AxisDirections.DOWN_RIGHT;
            availableDirections[2] = AxisDirections.DOWN_LEFT;
            availableDirections[3] = AxisDirections.UP_LEFT;
        }
        if (rand == 1)
        {
            availableDirections[0] = AxisDirections.UP_LEFT;
            availableDirections[1] = AxisDirections.DOWN_LEFT;
            availableDirections[2] = AxisDirections.DOWN_RIGHT;
            availableDirections[3] = AxisDirections.UP_RIGHT;
        }
        if (rand == 2)
        {
            availableDirections[0] = AxisDirections.DOWN_LEFT;
            availableDirections[1] = AxisDirections.UP_RIGHT;
            availableDirections[2] = AxisDirections.UP_LEFT;
            availableDirections[3] = AxisDirections.DOWN_RIGHT;
        }
        if (rand == 3)
        {
            availableDirections[3] = AxisDirections.DOWN_RIGHT;
            availableDirections[1] = AxisDirections.UP_RIGHT;
            availableDirections[2] = AxisDirections.UP_LEFT;
            availableDirections[0] = AxisDirections.DOWN_LEFT;
        }
        var newDirection = AxisDirections.UP_RIGHT;
        // Takes the first direction that differs from lastDirection, which is always index 0 or 1.
        // For example, rand 0 with lastDirection UP_RIGHT gives DOWN_RIGHT; while lastDirection is
        // MIDDLE, index 0 is used.
        foreach(AxisDirections ad in availableDirections)
        {
            if(ad != lastDirection || lastDirection == AxisDirections.MIDDLE)
            {
                newDirection = ad;
                break;
            }
        }
        // This check comes before any move, so a disabled ghost keeps its old position.
        // Deactivating the object stops its coroutines, and OnEnable starts fresh.
        if (numberOfClashes > 3 && !dead)
        {
            gameObject.SetActive(false);
            yield break;
        }
        // If the target, four times the direction vector from the player, would fall below y -109,
        // a downward diagonal is swapped for an upward one.
        if ((pos + Helpers.AxisDirectionToVector3(newDirection) * 4).y < -109f)
        {
            if (newDirection == AxisDirections.DOWN_LEFT || newDirection == AxisDirections.DOWN_RIGHT)
            {
                // Keeps the horizontal sign and uses a positive vertical part. If that repeats
                // lastDirection, the negated vector is tried, and the two checks below turn any
                // down diagonal still left into the up diagonal on the same side.
                newDirection = Helpers.Get8AxisDirection(new Vector3(Helpers.AxisDirectionToVector3(newDirection).x, 1));
                if (newDirection == lastDirection)
                {
                    newDirection = Helpers.Get8AxisDirection(-new Vector3(Helpers.AxisDirectionToVector3(newDirection).x, 1));
                }
                if(newDirection == AxisDirections.DOWN_LEFT)
                {
                    newDirection = AxisDirections.UP_LEFT;
                }
                if (newDirection == AxisDirections.DOWN_RIGHT)
                {
                    newDirection = AxisDirections.UP_RIGHT;
                }
            }
        }
        // If PointInsideMe reports the spot inside the boss, both components are negated, so the
        // ghost lands on the opposite side of the player.
        if (myFinalBoss2Controller.PointInsideMe(pos + Helpers.AxisDirectionToVector3(newDirection) * 4))
        {
            newDirection = Helpers.Get8AxisDirection(new Vector3(-Helpers.AxisDirectionToVector3(newDirection).x, -Helpers.AxisDirectionToVector3(newDirection).y));
        }
        transform.position = pos + Helpers.AxisDirectionToVector3(newDirection) * 4;
        lastDirection = newDirection;
        FaceNearestPlayer();
        myAnimator.StopAllAnimations();
        // The shadow fades back in over 0.25 s as the ghost reappears.
        myPhysics.shadowSprite.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 1), .25f);
        AudioController.Play(GlobalGameManager.instance.gameSounds.raquelTeleportIn, 2);
        yield return myAnimator.PlayAnimation("TeleportIn", 1, 0, 1, false, false);
    }
	public override void GotParried(BasicCharacterCollider hitObject)
    {
        numberOfParries ++;
        lastParryPlayer = hitObject;
        base.GotParried(hitObject);
    }
    public override IEnumerator ParryStun()
    {
        // Marks the stun so the next teleport plays StunnedTeleportOut; AttackCycle clears this
        // flag after that teleport.
        gotStunnedOnce = true;
        yield return base.ParryStun();
    }
    /// <summary>
	/// Plays the failed attack, then either teleports and attacks again or rolls back and gets stunned.
	/// </summary>
	/// <returns>The parried coroutine.</returns>
	public override IEnumerator ParriedCoroutine()
    {
        string newAnimation = "AttackFail";
        // Facing up past backAnimationValue selects the BACK variant of the fail animation.
        if (facingDirection.y > backAnimationValue)
        {
            newAnimation += "BACK";
        }
        // Below two parries, the ghost slows to a stop over 0.4 s, plays the fail animation,
        // teleports and attacks once more. It then clears the parry count and restarts
        // AttackCycle, which resets the hitbox flags.
        if (numberOfParries < 2)
        {
            myHitBox.stunned = false;
            if (deltaTween != null) deltaTween.Kill();
            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, new Vector3(0, 0), .4f).SetEase(Ease.OutCubic);
            basicAnimationsAnimator.StopAllAnimations();
            yield return basicAnimationsAnimator.PlayAnimation(newAnimation);
            yield return TeleportToARandomPoint();
            yield return StartCoroutine(AttackCoroutine(null, 0, 0, .25f, true, 1f * 29f, .7f, .3f, .3f, 1, true, 0, false, true, true));
            numberOfClashes++;
            numberOfParries = 0;
            // Restarting by name replaces any AttackCycle still running, so a single cycle drives
            // the ghost.
            StopCoroutine("AttackCycle");
            StartCoroutine("AttackCycle");
        }
        else
        {
            // Adding 999 pushes numberOfClashes past the limit of 3, so the next teleport disables
            // the ghost rather than moving it.
            numberOfClashes += 999;
            myHitBox.stunned = true;
            numberOfParries = 0;
            if (deltaTween != null) deltaTween.Kill();
            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, new Vector3(0, 0), .75f).SetEase(Ease.OutCubic);
            basicAnimationsAnimator.StopAllAnimations();
            // The fail animation runs on its own while this coroutine waits 0.225 s before the
            // knockback.
            StartCoroutine(basicAnimationsAnimator.PlayAnimation(newAnimation));
            yield return gameTime.WaitForSeconds(.15f * 1.5f);
            if (deltaTween != null) deltaTween.Kill();
            // The knockback moves opposite the facing direction at 15 units per second and is
            // tweened to zero over 0.1 s.
            myPhysics.delta = -facingDirection.normalized;
            myPhysics.delta *= 15;
            if (deltaTween != null) deltaTween.Kill();
            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, new Vector3(0, 0), .1f).SetEase(Ease.OutCubic);
            newAnimation = "Roll";
            basicAnimationsAnimator.StopAllAnimations();
            yield return basicAnimationsAnimator.PlayAnimation(newAnimation, maxLoops: 1);
            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics);
            }
            numberOfClashes += 999;
            // Started by name instead of awaited, so this coroutine ends while the stun runs.
            StartCoroutine("ParryStun");
        }
    }
    /// <summary>
    /// Plays the stunned loop after 1 frame;
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitAndDisable()
    {
        yield return null;
        basicAnimationsAnimator.PlayAnimationLoop("Stunned");
    }
    public override void Clashed(Atributes hitObject)
    {
        // A clash counts as two attacks toward the limit. After two attacks (2), a clash brings it
        // to 4, and the next teleport disables the ghost.
        numberOfClashes += 2;
        lastParryPlayer = null;
        numberOfParries = 0;
        firstParry = false;
        base.Clashed(hitObject);
    }
    public override IEnumerator ClashedCoroutine()
    {
        // With the parry count cleared, the ParriedCoroutine call below always takes the
        // follow-up-attack branch.
        lastParryPlayer = null;
        numberOfParries = 0;
        firstParry = false;
        yield return ParriedCoroutine();
    }
    public override void ParriedHitAnimation()
    {
        myAnimator.PlayAnimationLoop("Roll");
    }
    /// <summary>
	/// Gots the hit.
	/// </summary>
	/// <param name="hitObject">Hit object.</param>
	public override void GotHit(Atributes hitObject)
    {
        if (dead) return;
        // The hit sound and CheckSpecialStatus run for every hit on a living ghost; only the base
        // damage handling is gated.
        GotHitSound(hitObject);
        // Small bullets and fire never reach the base damage handling. Other hits reach it only
        // while stunned or frozen.
        if(hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Fire)
        {
            if (myHitBox.stunned || frozen) base.GotHit(hitObject);
        }
        CheckSpecialStatus(hitObject);
    }
    /// <summary>
	/// Gots the hit bounce back.
	/// </summary>
	/// <param name="hitObject">Hit object.</param>
	public override void GotHitBounceBack(Atributes hitObject)
    {
        // Uses the same filter as GotHit; a bounce-back that passes also stops any active trail.
        if (hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Fire)
        {
            if (myHitBox.stunned || frozen)
            {
                base.GotHitBounceBack(hitObject);
                if(currentTrail != null)
                {
                    currentTrail.Stop(myPhysics);
                }
            }
        }
    }
    public override void StopAllStatus()
    {
        spriteRotationAxis.enabled = false;
        base.StopAllStatus();
    }
    /// <summary>
    /// Starts at MIDDLE, so the first teleport takes the first direction of its order.
    /// </summary>
    private AxisDirections lastDirection = AxisDirections.MIDDLE;
}
