/*
 * Drives one claw of a crab boss: an idle orbit, a stream of pooled bullets fired straight down, a
 * telegraphed lunge at a player, and its reactions to being hit, parried, clashed, massively hit
 * and killed. Movement is done with DOTween local moves measured from originalPosition, which is
 * captured on enable, so that capture must happen before any move. Most public entry points and
 * coroutines return early when dead or parried is set, so those two flags gate nearly all
 * behaviour. Coroutines are started by name so that they can later be stopped by name or with
 * StopAllCoroutines.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class CrabBossClaw : MonoBehaviour
{
    // Token: 0x04000B3F RID: 2879
    private Transform myTransform;

    // Token: 0x04000B40 RID: 2880
    private Vector3 originalPosition;

    // Token: 0x04000B41 RID: 2881
    public Transform firePosition;

    // Token: 0x04000B42 RID: 2882
    public LineRenderer warningLine;

    // Token: 0x04000B43 RID: 2883
    public SpriteAnimator clawAnimator;

    // Token: 0x04000B44 RID: 2884
    public CrabBossController myController;

    // Token: 0x04000B45 RID: 2885
    public EnemyHitBox myHitBox;

    // Token: 0x04000B46 RID: 2886
    public ObjectPool projectilePool;

    // Token: 0x04000B47 RID: 2887
    public float bulletSpeed;

    // Token: 0x04000B48 RID: 2888
    public SegmentedLimb myLimb;

    // Token: 0x04000B49 RID: 2889
    public Vector3 lastAttackDirection;


    // Token: 0x04000B4D RID: 2893
    [HideInInspector]
    public bool dead;

    // Token: 0x04000B4E RID: 2894
    [HideInInspector]
    public bool parried;

    // Token: 0x04000B4F RID: 2895
    public float fireTime = 0.1f;

    // Token: 0x04000B51 RID: 2897
    public bool duringAttack;

    // Token: 0x04000B53 RID: 2899
    public GameObject myHeart;

    // Token: 0x04000B54 RID: 2900
    public BoxCollider2D myCollider;

    // Token: 0x06000FF2 RID: 4082 RVA: 0x0004F9E1 File Offset: 0x0004DDE1
    public void GetDependencies()
    {
        // Caches the transform used by every tween and orbit step below.
        this.myTransform = base.transform;
        // Records the rest position on each enable; the windup, lunge, return and idle snap are
        // all computed from this local position.
        this.originalPosition = base.transform.localPosition;
    }

    // Token: 0x06000FF3 RID: 4083 RVA: 0x0004F9FA File Offset: 0x0004DDFA
    public void OnEnable()
    {
        // Runs first so that myTransform and originalPosition are set before anything can move the
        // claw.
        this.GetDependencies();
        // Subscribes to hit notifications; OnDisable removes the same handler, so enable and
        // disable stay balanced.
        this.myHitBox.hitDelegate += this.GotHit;
		// Makes the claw an auto-aim target while it is active; it is removed again in OnDisable.
		PseudoSingleton<LevelController>.instance.autoAimTargets.Add(GetComponent<SortingObject>());
    }

    // Token: 0x06000FF4 RID: 4084 RVA: 0x0004FA1F File Offset: 0x0004DE1F
    public void OnDisable()
    {
        this.myHitBox.hitDelegate -= this.GotHit;
        PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(GetComponent<SortingObject>());
    }

    // Token: 0x06000FF5 RID: 4085 RVA: 0x0004FA46 File Offset: 0x0004DE46
    public void GotHit(Atributes hitter)
    {
        // Picks the impact sound from the hitter's type: small bullets get the bullet sound and
        // every other type gets the sword sound, followed by the crab's own hit sound.
        if (hitter.myType == HitObjectType.SmallBullet)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitByBullet, 1f, 1f);
        }
        else
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitBySword, 1f, 1f);
        }
        AudioController.Play(this.myController.crabHit, 1f, 1f);
        // Shows a life bar for this claw's hitbox attributes.
        EnemyLifeBarPool.instance.ApplyLifeBar(this.myHitBox.myAtributes, false, 5f);
    }

    // Token: 0x06000FF6 RID: 4086 RVA: 0x0004FA84 File Offset: 0x0004DE84
    public void MoveToFirePosition()
    {
        if (this.dead)
        {
            return;
        }
        if (this.parried)
        {
            return;
        }
        AudioController.Play(this.myController.clawCharge, 1f, 1f);
        // Stopping by name works only because IdleMovement is started by name in PlayIdleMovement.
        base.StopCoroutine("IdleMovement");
        // Straightens the limb for firing; IdleMovement curves it again.
        this.myLimb.curvedLimb = false;
        this.clawAnimator.PlayAnimationOnce("PreFire");
        // Slides to the fire point over 0.4 s; nothing here waits for the tween, so StartFiring
        // can begin before it ends.
        this.myTransform.DOLocalMove(this.firePosition.localPosition, 0.4f, false);
    }

    // Token: 0x06000FF7 RID: 4087 RVA: 0x0004FB12 File Offset: 0x0004DF12
    public void StartFiring()
    {
        if (this.dead)
        {
            return;
        }
        if (this.parried)
        {
            return;
        }
        // Started by name so that StopFiring's StopAllCoroutines ends the endless fire loop.
        base.StartCoroutine("FireCoroutine");
    }

    // Token: 0x06000FF8 RID: 4088 RVA: 0x0004FB36 File Offset: 0x0004DF36
    private IEnumerator FireCoroutine()
    {
        if (this.parried)
        {
            yield break;
        }
        if (this.dead)
        {
            yield break;
        }
        this.clawAnimator.PlayAnimationLoop("FireLoop");
        // Never exits on its own; it ends only when coroutines are stopped (StopFiring,
        // GotParried, Clashed, OnDeath) or when the object is deactivated.
        for (;;)
        {
            // Spawn a bullet!
            var bullet = projectilePool.activateObject(false);
            
            // Set the position and activate it.
            bullet.transform.position = transform.position + (Vector3.up * 2);
			// Detaches the bullet so that it no longer follows the claw or the pool's parent.
			bullet.transform.parent = null;
			// Sends the bullet straight down, scaled by bulletSpeed.
			bullet.GetComponent<Move>().movement = Vector3.down * bulletSpeed;
            bullet.SetActive(true);
			// Gives the bullet the claw's sorting settings so that it draws at the claw's depth.
			bullet.GetComponent<SortingObject>().CopyOtherObject(GetComponent<SortingObject>(), false);
            
            // With the default fireTime of 0.1 this spawns about ten bullets per second of game
            // time.
            yield return gameTime.WaitForSeconds(fireTime);
        }
    }

    // Token: 0x06000FF9 RID: 4089 RVA: 0x0004FB51 File Offset: 0x0004DF51
    public void PlayIdleAnimation()
    {
        if (this.parried)
        {
            return;
        }
        if (this.dead)
        {
            return;
        }
        this.clawAnimator.PlayAnimationLoop("Idle");
    }

    // Token: 0x06000FFA RID: 4090 RVA: 0x0004FB78 File Offset: 0x0004DF78
    public void PlayIdleMovement()
    {
        if (this.parried)
        {
            return;
        }
        if (this.dead)
        {
            return;
        }
        // Stops any running copy first so that only one orbit loop ever runs.
        base.StopCoroutine("IdleMovement");
        base.StartCoroutine("IdleMovement");
    }

    // Token: 0x06000FFB RID: 4091 RVA: 0x0004FBA8 File Offset: 0x0004DFA8
    private IEnumerator IdleMovement()
    {
        if (this.dead)
        {
            yield break;
        }
        if (this.parried)
        {
            yield break;
        }
        // Idle marks the end of any lunge.
        this.duringAttack = false;
        this.myLimb.curvedLimb = true;
        float idleDistance = 0.6f;
        // b measures how far the claw is from the orbit pivot, which sits 0.6 above the parent.
        // Outside the 0.6–0.9 band, the claw first moves to originalPosition plus 1.35 up over
        // 0.25 s. For example, b = 0.75 skips the move, while b = 2 after a lunge triggers it.
        float b = Vector3.Distance(base.transform.position, base.transform.parent.position + Vector3.up * idleDistance);
        if (b > 0.9f || b < 0.6f)
        {
            this.myTransform.DOLocalMove(this.originalPosition + Vector3.up * (idleDistance + 0.75f), 0.25f, false);
            yield return new WaitForSeconds(0.25f);
        }
        for (;;)
        {
            // Orbits the pivot at 200 degrees per second around the z axis.
            this.myTransform.RotateAround(this.myTransform.parent.position + Vector3.up * idleDistance, Vector3.forward, 200f * Time.deltaTime);
            // RotateAround also spins the transform, so the rotation is reset each frame to keep
            // the sprite upright.
            this.myTransform.eulerAngles = Vector3.zero;
            yield return null;
        }
    }

    // Token: 0x06000FFC RID: 4092 RVA: 0x0004FBC6 File Offset: 0x0004DFC6
    public void StopFiring()
    {
        if (this.dead)
        {
            return;
        }
        if (this.parried)
        {
            return;
        }
        this.clawAnimator.PlayAnimationOnce("StopFiring");
        // Also ends IdleMovement and any other coroutine on this component, not just the fire
        // loop.
        base.StopAllCoroutines();
    }

    // Token: 0x06000FFD RID: 4093 RVA: 0x0004FBF7 File Offset: 0x0004DFF7
    public void ReturnToOriginalPosition()
    {
        if (this.dead)
        {
            return;
        }
        if (this.parried)
        {
            return;
        }
        // Eases back to the rest spot over 0.4 s.
        this.myTransform.DOLocalMove(this.originalPosition, 0.4f, false);
    }

    // Token: 0x06000FFE RID: 4094 RVA: 0x0004FC28 File Offset: 0x0004E028
    public IEnumerator AttackPlayer(PlayerInfo playerTarget = null)
    {
        if (this.dead)
        {
            yield break;
        }
        if (this.parried)
        {
            yield break;
        }
        base.StopCoroutine("IdleMovement");
        // Without an explicit target, the attack aims at the player nearest the claw.
        if (playerTarget == null)
        {
            playerTarget = PseudoSingleton<Helpers>.instance.GetNearestPlayer(this.myTransform.position);
        }
        this.duringAttack = true;
        // Unit vector from the claw toward the player, written as the negated claw-minus-player
        // offset.
        Vector3 toPlayer = -(this.myTransform.position - playerTarget.myCharacter.myTransform.position).normalized;
        AudioController.Play(this.myController.idleSounds, 1f, 1f);
        this.clawAnimator.PlayAnimationOnce("PreFire");
		
		// The church version and Hard difficulty both use the faster windup: a 0.15 s pull-back
		// and a 0.3 s wait instead of 0.3 s and 0.4 s.
		if(myController.churchVersion == true || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			// Pulls back 2 units away from the player, measured from the rest position.
			this.myTransform.DOLocalMove(this.originalPosition - toPlayer * 2f, 0.15f, false);
			this.myLimb.curvedLimb = false;
            yield return new WaitForSeconds(0.3f);
		}
		else
		{
			this.myTransform.DOLocalMove(this.originalPosition - toPlayer * 2f, 0.3f, false);
			this.myLimb.curvedLimb = false;
            yield return new WaitForSeconds(0.4f);
		}
        // Each parried check after a wait ends the attack if a parry set the flag in the meantime.
        if (this.parried)
        {
            yield break;
        }
        // Tints the claw red for 0.25 s as a warning. The tint is cleared at the next white
        // assignment, or right away if a parry lands.
        this.clawAnimator.mySpriteRenderer.color = Color.red;
        yield return new WaitForSeconds(0.25f);
        if (this.parried)
        {
            this.clawAnimator.mySpriteRenderer.color = Color.white;
            yield break;
        }

        AudioController.Play(this.myController.clawAttack, 1f, 1f);
        // Re-aims at the player's current position so that the lunge tracks movement made during
        // the windup.
        toPlayer = -(this.myTransform.position - playerTarget.myCharacter.myTransform.position).normalized;
        // The warning line starts at the claw, and its end point is set along the new direction:
        // 15 units in the church version, 14 otherwise.
        this.warningLine.transform.position = this.myTransform.position;
        if(myController.churchVersion == true)
		{
			this.warningLine.SetPosition(1, toPlayer * 15f);
		}
		else
		{
			this.warningLine.SetPosition(1, toPlayer * 14f);
		}
        this.warningLine.gameObject.SetActive(true);
        Color col1 = new Color(1f, 0f, 0f, 0f);
        Color col2 = new Color(1f, 0f, 0f, 0.75f);
        // The start colour stays transparent while the end colour fades up to 0.75 alpha red over
        // 0.25 s and then back again, giving one 0.5 s pulse.
        this.warningLine.DOColor(new Color2(col1, col1), new Color2(col1, col2), 0.25f).SetLoops(2, LoopType.Yoyo);
        yield return new WaitForSeconds(0.15f);
        this.clawAnimator.mySpriteRenderer.color = Color.white;
        if (this.parried)
        {
            yield break;
        }
        yield return new WaitForSeconds(0.15f);
        if (this.parried)
        {
            yield break;
        }
        this.clawAnimator.PlayAnimationOnce("CloseClaw");
        this.lastAttackDirection = toPlayer;
        // The claw can be clashed only during the lunge window, which is cleared after the 0.3 s
        // wait.
        this.myHitBox.clashable = true;
		
		// The church version lunges 14 units in 0.3 s; the normal version lunges 12.5 units in
		// 0.25 s. Both are measured from originalPosition.
		if(myController.churchVersion == true)
		{
			this.myTransform.DOLocalMove(this.originalPosition + toPlayer * 14f, 0.3f, false);
		}
		else
		{
			this.myTransform.DOLocalMove(this.originalPosition + toPlayer * 12.5f, 0.25f, false);
		}
        yield return new WaitForSeconds(0.3f);
        if (this.parried)
        {
            yield break;
        }
        this.myHitBox.clashable = false;
        yield return new WaitForSeconds(0.2f);
        if (this.parried)
        {
            yield break;
        }
        this.warningLine.gameObject.SetActive(false);
        // The return takes 0.25 s for the church version or Hard difficulty, and 0.5 s otherwise.
        // The coroutine waits the same time before idling.
        if(myController.churchVersion == true || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			this.myTransform.DOLocalMove(this.originalPosition, 0.25f, false);
            yield return new WaitForSeconds(0.25f);
		}
		else
		{
			this.myTransform.DOLocalMove(this.originalPosition, 0.5f, false);
            yield return new WaitForSeconds(0.5f);
		}
        if (this.parried)
        {
            yield break;
        }
        this.clawAnimator.PlayAnimationLoop("Idle");
        yield break;
    }

    // Token: 0x06000FFF RID: 4095 RVA: 0x0004FC3E File Offset: 0x0004E03E
    public void GotParried()
    {
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.parriedSound, 1f, 1f);
        // The flag is set before stopping coroutines, so any attack coroutine running elsewhere
        // also exits at its next parried check.
        this.parried = true;
        base.StopAllCoroutines();
        // Kills in-flight tweens so that no lunge or return fights the recoil move in
        // ParriedCoroutine.
        this.myTransform.DOKill(false);
        this.myHitBox.clashable = false;
        this.warningLine.gameObject.SetActive(false);
        this.clawAnimator.PlayAnimationOnce("CloseClaw");
        base.StartCoroutine("ParriedCoroutine");
    }

    // Token: 0x06001000 RID: 4096 RVA: 0x0004FCD2 File Offset: 0x0004E0D2
    public void GotMassiveHit()
    {
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyMassiveHit, 1f, 1f);
        base.StartCoroutine("MassiveHitCoroutine");
    }

    // Token: 0x06001001 RID: 4097 RVA: 0x0004FCFC File Offset: 0x0004E0FC
    private IEnumerator MassiveHitCoroutine()
    {
        // Spins the claw 360 degrees over 0.5 s while it hops 4 units up and back down (0.25 s
        // each way). The coroutine then waits 0.9 s in total.
        float time = 0.5f;
        // Clears any stun left by a parry.
        this.myHitBox.stunned = false;
        base.transform.DORotate(base.transform.eulerAngles + Vector3.forward * 360f, time, RotateMode.LocalAxisAdd);
        base.transform.DOLocalMoveY(base.transform.localPosition.y + 4f, time * 0.5f, false).SetLoops(2, LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(time + 0.4f);
        // Clears parried before restarting idle, because both idle methods return early while it
        // is set.
        this.parried = false;
        if (!this.dead)
        {
            this.PlayIdleAnimation();
            this.PlayIdleMovement();
        }
        yield break;
    }

    // Token: 0x06001002 RID: 4098 RVA: 0x0004FD18 File Offset: 0x0004E118
    private IEnumerator ParriedCoroutine()
    {
        // Target offset is the limb's first child minus the parent, both in world space, applied
        // as the claw's local position.
        Vector3 d = this.myLimb.transform.GetChild(0).transform.position - base.transform.parent.position;
        this.clawAnimator.PlayAnimationLoop("Parried");
        this.myTransform.DOKill(false);
        this.myTransform.DOLocalMove(d, 0.15f, false);
        this.myHitBox.stunned = true;
        // The claw stays stunned and parried for 13 s of game time before idling again.
        yield return gameTime.WaitForSeconds(13d);
        this.myHitBox.stunned = false;
        this.parried = false;
        this.PlayIdleAnimation();
        this.PlayIdleMovement();
        yield break;
	}

    // Token: 0x06001004 RID: 4100 RVA: 0x0004FD48 File Offset: 0x0004E148
    public void Clashed()
    {
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.swordsClashedSound, 1f, 1f);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.defendedBulletSound, 1f, 1f);
        base.StopAllCoroutines();
        this.myTransform.DOKill(false);
        this.myHitBox.clashable = false;
        this.warningLine.gameObject.SetActive(false);
        this.clawAnimator.PlayAnimationOnce("CloseClaw");
        base.StartCoroutine("ClashedCoroutine");
    }

    // Token: 0x06001005 RID: 4101 RVA: 0x0004FEF0 File Offset: 0x0004E2F0
    private IEnumerator ClashedCoroutine()
    {
        // Same recoil as a parry, but it lasts only 1 s and disables the hitbox collider instead
        // of stunning.
        Vector3 d = this.myLimb.transform.GetChild(0).transform.position - base.transform.parent.position;
        this.myTransform.DOKill(false);
        this.myTransform.DOLocalMove(d, 0.15f, false);
        // Setting parried makes the gated methods ignore calls during the recoil.
        this.parried = true;
        this.myHitBox.GetComponent<BoxCollider2D>().enabled = false;
        yield return gameTime.WaitForSeconds(1d);
        this.myHitBox.GetComponent<BoxCollider2D>().enabled = true;
        this.parried = false;
        this.PlayIdleAnimation();
        this.PlayIdleMovement();
        yield break;
    }

    // Token: 0x06001006 RID: 4102 RVA: 0x0004FF0C File Offset: 0x0004E30C
    public void OnDeath()
    {
        // Guards against running the death sequence twice.
        if (this.dead)
        {
            return;
        }
        this.dead = true;
        // This claw is marked dead before the check, so the shared loop sound fades out when the
        // second of the two claws dies.
        if (this.myController.claw1.dead && this.myController.claw2.dead)
        {
            this.myController.ballsEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        this.warningLine.gameObject.SetActive(false);
        base.StopAllCoroutines();
        // Tweens are killed only when the claw is not parried.
        if (!this.parried)
        {
            this.myTransform.DOKill(false);
        }
        this.clawAnimator.StopAllAnimations();
        // Stops the limb's own coroutines so that its segments stop animating before they are
        // hidden.
        this.myLimb.StopAllCoroutines();
        // Both started by name; deactivating the object at the end stops them along with
        // DeathExplosions.
        base.StartCoroutine("SpriteFlash");
        base.StartCoroutine("DeathAnimation");
    }

    // Token: 0x06001007 RID: 4103 RVA: 0x0004FFBD File Offset: 0x0004E3BD
    private IEnumerator DeathAnimation()
    {
        // Hides each limb segment and spawns an explosion at it, 0.2 s apart; five segments would
        // take 1 s.
        for (int i = 0; i < this.myLimb.limbs.Length; i++)
        {
            this.myLimb.limbs[i].gameObject.SetActive(false);
            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = this.myLimb.limbs[i].transform.position;
            yield return gameTime.WaitForSeconds(0.2f);
        }
        // Random explosions keep spawning for the next 2.5 s.
        base.StartCoroutine("DeathExplosions");
        yield return gameTime.WaitForSeconds(2.5);
        // Tells the controller's defense hitbox not to bounce the player back while they are
        // defending.
        this.myController.defenseHitBox.dontBouncePlayerBackIfDefending = true;
        // Reveals the heart that the claw was covering.
        this.myHeart.gameObject.SetActive(true);
        this.parried = false;
        // Deactivation triggers OnDisable, which unhooks the hit handler and removes the auto-aim
        // entry.
        base.gameObject.SetActive(false);
        yield break;
    }

    // Token: 0x06001008 RID: 4104 RVA: 0x0004FFCC File Offset: 0x0004E3CC
    private IEnumerator DeathExplosions()
    {
        for (;;)
        {
            yield return gameTime.WaitForSeconds(0.2f);
            // Each explosion lands at a random point inside myCollider, every 0.2 s of game time.
            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(this.myCollider);
        }
    }

    // Token: 0x06001009 RID: 4105 RVA: 0x0004FFDB File Offset: 0x0004E3DB
    private IEnumerator SpriteFlash()
    {
        for (;;)
        {
            // Blinks the sprite off and on every 0.05 s, a full cycle each 0.1 s, until the object
            // is deactivated.
            this.clawAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.05f);
            this.clawAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.05f);
        }
    }
}
