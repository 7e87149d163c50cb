/*
 * Drives a samurai enemy and its shadow clones through one class, with the `shadow` flag choosing
 * which role an instance plays. `OnEnable` starts `AttackCycle`, which loops forever picking
 * escape, circle or approach moves by distance to the nearest player, while `Update` applies the
 * chosen `delta` each frame. A non-shadow samurai spawns clones into `currentShadows` every 10
 * seconds up to `maxShadows`. Each clone keeps a back-reference in `shadowParent`, and
 * `ShadowSamuraiDeath` uses it to remove itself from that list. When the original dies or falls
 * into a hole, it dismisses its clones.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public class SamuraiEnemy : EnemyController
{
    /// <summary>
    /// Marks this instance as a clone; clones get the tinted sprite and trail, never register as
    /// deceased, and are destroyed instead of leaving a corpse.
    /// </summary>
    public bool shadow;
    public Color shadowColor;
    /// <summary>
    /// When set, the samurai never starts its melee attack; instead `attacking` stays true, so
    /// small bullets are ignored in the hit handlers.
    /// </summary>
    public bool dontAttackBehaviour;
    /// <summary>
    /// Velocity recorded before yielding in `CirclePlayer`, so the loop can tell whether something
    /// else changed `delta` during the frame.
    /// </summary>
    Vector3 previousDelta;
    [FMODUnity.EventRef]
    public string basicSpiderVoice;
    public GameObject samuraiShadowPrefab;
    /// <summary>
    /// Persists across re-enables, so the random startup pause in `AttackCycle` happens only once
    /// per object.
    /// </summary>
    bool alreadyWaited;
    float lastSpawnTime;
    public int maxShadows;
    /// <summary>
    /// Clones spawned by this samurai; `ShadowSamuraiDeath` removes entries from it, and `Count`
    /// gates further spawning against `maxShadows`.
    /// </summary>
    List<SamuraiEnemy> currentShadows = new List<SamuraiEnemy>();
    [HideInInspector]
    public SamuraiEnemy shadowParent;
    [HideInInspector]
    public BudhaHand budhaHand;
    [HideInInspector]
    public BudhaHead budhaHead;

    public GameObject samuraiSmoke;
	public override void OnEnable()
	{
        base.OnEnable();
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        // Started by name so the string-based stop calls elsewhere can reach it.
        StartCoroutine("AttackCycle");
        if (shadow)
        {
            // Clones must not count toward the level's deceased-enemy list that `OnDeath` fills.
            registerOnDeceasedEnemyList = false;
        }
	}
    public override void FallOnHole()
    {
        if (!shadow)
        {
            // Each `ShadowSamuraiDeath` removes index 0 from the list, so this drains it; the
            // counter caps the loop at 10 calls in case an entry is not removed.
            for(int i = 0; currentShadows.Count > 0 && i < 10;i++)
            {
                currentShadows[0].ShadowSamuraiDeath();
            }
        }
        base.FallOnHole();
    }
    public override void PlayIdleEnemyVoice()
    {
        base.PlayIdleEnemyVoice();
        AudioController.Play(basicSpiderVoice);
    }
    public override void Start ()
	{
        base.Start();
        basicMovementAnimation = "Run";
        deflectPlayerAttacks = true;
		basicIdleAnimation = "Idle";
		basicJumpingAnimation = "Jumping";
		prepareJumpAnimation = "";
		landingAnimation = "";
		destroyPillars = true;
        walkDurationWhenSearchingForPlayer = 0.75f;
		// Jump speed matches run speed, and searching runs at three quarters, e.g. speed 8 gives a
		// search speed of 6.
		basicJumpSpeed = speed;
		playerSearchSpeed = speed * 0.75f;
		myPhysics.CheckCurrentGround ();
		myPhysics.SetSpritesAtHeight ();
        if (shadow)
        {
            samuraiSmoke.gameObject.SetActive(true);
            AudioController.Play(GlobalGameManager.instance.gameSounds.samuraiCloneAppear, 1.7f);
            // Overrides any inspector value with a pale blue, partly transparent tint that
            // `ShadowTrail` keeps re-applying.
            shadowColor = new Color(0.7f, 0.7f, 1f, 0.85f);
            myAnimator.GetComponent<SpriteRenderer>().color = shadowColor;
        }
        // Starting at -10 makes the first `Time.time > lastSpawnTime + 10` check pass at once, so
        // clones can appear on the first cycle.
        lastSpawnTime = -10;
    }
    IEnumerator ShadowTrail()
    {
        while (true)
        {
            // Every 0.1 s, drops a trail sprite copied from the current frame while the clone is
            // moving.
            yield return gameTime.WaitForSeconds(0.1f);
            if (myPhysics.delta != Vector3.zero)
            {
                GameObject newProjection = LevelController.instance.playerSpriteTrail.activateObject();
                newProjection.GetComponent<SortingObject>().CopyOtherObject(myPhysics);
                newProjection.GetComponent<PlayerSpriteTrail>().ApplySprite(myAnimator.mySpriteRenderer);
                newProjection.gameObject.SetActive(true);
            }
            // Red is left alone, so only other colours are reset to the clone tint.
            if (myAnimator.mySpriteRenderer.color != Color.red)
            {
                if (myAnimator.mySpriteRenderer.color != shadowColor)
                {
                   
                    myAnimator.mySpriteRenderer.color = shadowColor;
                    
                }
            }
        }
    }
    void Update()
	{
		myPhysics.SetHeightDelta();
		myPosition = myTransform.position;
		// Collision runs before the position update so it can adjust `delta` for this frame; walls
		// ricochet only when dead, and holes are ignored while `gotHit` is set.
		DetectCollision (fast: true, ricochetWalls: dead, collideWithHole: !gotHit, collideWithHoleEvenWhenNotGrounded: false);
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}
    

    IEnumerator CirclePlayer()
	{
		followPlayer = false;
		// Picks clockwise or counter-clockwise at random with equal chance.
		int circleDirection = 1;
		if (Random.Range(0, 2) == 1)
		{
			circleDirection = -1;
		}
		TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
		FacePoint(currentPlayer.transform.position);
		myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
		myAnimator.PlayAnimationLoop("Run");
		GetPlayerDirection();
		// Circles for one second of game time, recomputing the perpendicular to the player each
		// frame at full `speed`.
		for (float circleTime = 1f; circleTime > 0f; circleTime -= gameTime.deltaTime)
		{
			GetPlayerDirection();
			myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
			myPhysics.delta = myPhysics.delta.normalized * speed;
			previousDelta = myPhysics.delta;
			FacePoint(myTransform.position + myPhysics.delta);
			yield return null;
            // If other code changed `delta` during the yield, the circling direction reverses.
            if(myPhysics.delta != previousDelta)
            {
                circleDirection *= -1;
            }
        }
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation();
	}
    
    public override IEnumerator AttackCycle()
	{
        if (shadow)
        {
            // Stopping first ensures only one trail loop runs when the cycle restarts.
            StopCoroutine("ShadowTrail");
            StartCoroutine("ShadowTrail");
        }
        PlayIdleAnimation();
		yield return SearchingForPlayer ();
		yield return gameTime.WaitForSeconds (0.05f);
        // Adds a one-time pause of 0.5 to 1.5 seconds before the first move.
        if (!alreadyWaited)
        {
            alreadyWaited = true;
            yield return gameTime.WaitForSeconds(0.5f + Random.value);
        }
        FaceNearestPlayer();
        if (dontAttackBehaviour)
        {
            attacking = true;
            myHitBox.clashable = true;
        }
        while (true)
		{
			if (GetPlayerDistance () < 6) {
				// Casts 4 units on the side away from the player; if a collider is there, the
				// samurai jumps toward the player instead of staying cornered.
				RaycastHit2D hit = Helpers.instance.WorldRaycast(myTransform.position, -GetPlayerDirection(), myPhysics.globalHeight, 4f);
    			
    			if (hit.collider != null)
				{
                    AudioController.Play(GlobalGameManager.instance.gameSounds.samuraiJump, 1.3f, 0.8f);
					yield return JumpTowards (GetPlayerDirection(), 11f, 17.25f, true,true);
    				PlayIdleAnimation ();
				}
			}
            // Distance bands for clones: under 6 escape, between 6 and 13 circle, over 13
            // approach; exactly 13 leaves the clone idle this pass.
            if (shadow)
            {
                if (GetPlayerDistance() < 6f)
                {
                    yield return EscapeFromPlayer();
                }
                else
                {
                    if (GetPlayerDistance() < 13)
                    {
                        yield return CirclePlayer();
                    }
                    else
                    {
                        if (GetPlayerDistance() > 13f)
                        {
                            yield return GoToPlayer();
                        }
                    }
                }
            }
            else
            {
                if(currentShadows.Count < maxShadows)
                {
                    // Spawns at most once every 10 seconds, e.g. a spawn at t=12 blocks another
                    // until after t=22.
                    if(Time.time > (lastSpawnTime + 10f))
                    {
                        lastSpawnTime = Time.time;
                        PlayIdleAnimation();
                        yield return gameTime.WaitForSeconds(0.125f);
                        SpawnShadows();
                        yield return gameTime.WaitForSeconds(0.75f);
                    }
                }
                if (GetPlayerDistance() < 6f)
                {
                    yield return EscapeFromPlayer();
                }
                else if (GetPlayerDistance() > 13f)
                {
                    yield return GoToPlayer();
                }
                else
                {
                    yield return CirclePlayer();
                }
            }
            GetNearestPlayer();
            FacePoint(myTransform.position + GetPlayerDirection());
            yield return CheckForWalls();
            yield return SearchingForPlayer ();
            if (PlayerInfo.AtLeastOnePlayerAlive())
            {
                // The original engages only within 6 units, while clones engage at any range,
                // first closing in if farther than 8.
                if (shadow || GetPlayerDistance() < 6f)
                {
                    if (GetPlayerDistance() > 8f)
                    {
                        yield return GoToPlayer();
                    }
                    // Below three quarters health, e.g. 70 of 100, there is a 50% chance of a jump
                    // toward the player before attacking.
                    if (myHitBox.myAtributes.life < (myHitBox.myAtributes.totalLife * 0.75f))
                    {
                        if (Random.Range(0, 2) == 0)
                        {
                            AudioController.Play(GlobalGameManager.instance.gameSounds.samuraiJump, 1.4f);
                            yield return JumpTowards(GetPlayerDirection(), 11f, 17.25f, true, true);
                            PlayIdleAnimation();
                        }
                    }
                    if (GetPlayerDistance() < 8f && !dontAttackBehaviour)
                    {
                        yield return StartCoroutine(AttackCoroutine(GetNearestPlayer().myCharacter.myPhysics, 0, 0, 0.25f, false, 26.5f, 0.7f, 0.4f, 0.4f));
                    }
                }
            }
			GetNearestPlayer();
			FacePoint(myTransform.position + GetPlayerDirection());
			PlayIdleAnimation();
			yield return gameTime.WaitForSeconds(1.25f);
		}
	}
    
    public void SpawnShadows()
    {
        List<Vector3> spawnPoints = new List<Vector3>();
        spawnPoints.Add(transform.position + (Vector3.right * 3));
        spawnPoints.Add(transform.position + (Vector3.left * 3));
        spawnPoints.Add(transform.position + (Vector3.down * 2));
        spawnPoints.Add(transform.position + (Vector3.up * 2));
        // Tries right and left 3 units away, then down and up 2 units; stops as soon as the cap is
        // reached, so with `maxShadows` 2 and no clones only the side points are used.
        foreach(Vector3 point in spawnPoints)
        {
            if (PossiblePoint(point))
            {
                SpawnShadowAt(point);
            }
            if(currentShadows.Count >= maxShadows)
            {
                return;
            }
        }
    }
    public bool PossiblePoint(Vector3 position)
    {
        return true;
    }
    public void SpawnShadowAt(Vector3 position)
    {
        // Instantiated at the scene root so the clone moves independently of this samurai.
        GameObject newShadow = Instantiate(samuraiShadowPrefab, null) as GameObject;
        newShadow.transform.position = position;
        // Copies height so the clone starts on the same level as its spawner.
        newShadow.GetComponent<TopdownPhysics>().height = GetComponent<TopdownPhysics>().height;
        // The back-reference lets the clone remove itself from this list when it dies.
        newShadow.GetComponent<SamuraiEnemy>().shadowParent = this;
        currentShadows.Add(newShadow.GetComponent<SamuraiEnemy>());
        newShadow.gameObject.SetActive(true);
    }
	IEnumerator GoToPlayer()
	{
		followPlayer = false;
		TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
		FacePoint(myTransform.position + GetPlayerDirection());
		myAnimator.PlayAnimationLoop("Run");
		// Runs toward the player for at most 0.75 s, stopping early once within 4 units.
		for (float walkTime = 0.75f; walkTime > 0f && GetPlayerDistance() > 4f; walkTime -= gameTime.deltaTime)
		{
			Vector3 playerDirection = GetPlayerDirection();
			myPhysics.delta = playerDirection.normalized * speed;
			yield return null;
		}
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation();
	}
	IEnumerator EscapeFromPlayer()
	{
		followPlayer = false;
		TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
		FacePoint(myTransform.position - GetPlayerDirection());
		myAnimator.PlayAnimationLoop("Run");
		// Runs away for at most 0.5 s, stopping early once 15 units away.
		for (float walkTime = 0.5f; walkTime > 0f && GetPlayerDistance() < 15f; walkTime -= gameTime.deltaTime)
		{
			Vector3 playerDirection = -GetPlayerDirection();
			myPhysics.delta = playerDirection.normalized * speed;
			yield return null;
		}
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation();
	}

	public override void GotHit(Atributes hitObject)
	{
        // Hits from dog attacks only play the hit sound and deal nothing.
        if (hitObject.isDog)
        {
            GotHitSound(hitObject);
            return;
        }
        // Small bullets are shrugged off while `attacking`, which stays true for
        // `dontAttackBehaviour` samurai.
        if(hitObject.myType == HitObjectType.SmallBullet)
        {
            if (attacking)
            {
                GotHitSound(hitObject);
                return;
            }
        }
        base.GotHit(hitObject);
        if (shadow)
        {
            StopCoroutine("ShadowTrail");
            StartCoroutine("ShadowTrail");
        }
	}
	public override void GotHitBounceBack(Atributes hitObject)
	{
        if (hitObject.isDog)
        {
            return;
        }
        if (hitObject.myType == HitObjectType.SmallBullet)
        {
            if (attacking)
            {
                return;
            }
        }
        // Ends any running trail before the base knockback.
        if(currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        base.GotHitBounceBack(hitObject);
        if (shadow)
        {
            StopCoroutine("ShadowTrail");
            StartCoroutine("ShadowTrail");
        }
	}

	public override void Clashed(Atributes hitObject)
	{
		followPlayer = false;
		base.Clashed(hitObject);
        if (shadow)
        {
            StopCoroutine("ShadowTrail");
            StartCoroutine("ShadowTrail");
        }
	}
	public override void GotParried(BasicCharacterCollider hitObject)
	{
		followPlayer = false;
		base.GotParried(hitObject);
        if (shadow)
        {
            StopCoroutine("ShadowTrail");
            StartCoroutine("ShadowTrail");
        }
	}
	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		if (deltaTween != null)
		{
			// Kills any running velocity tween without completing it, so it cannot overwrite the
			// knockback `delta` set below.
			deltaTween.Kill(complete: false);
		}
		myAnimator.PlayAnimationLoop("GotHit");
        if (!shadow)
        {

            // Knockback of 10 units: along a destructible's travel, away from an explosion, along
            // an attacking character's facing, or otherwise away from the hit's owner.
            if (hitObject.myType == HitObjectType.DestructableObject)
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
                currentTrail.Stop(myPhysics);
            }
            currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1f, Color.gray, 0.33f, 0f, myPhysics, -1);
            // Launches the body upward and waits for `heightDelta` to return to zero before
            // applying blood.
            myPhysics.heightDelta = 15f;
            spriteRotationAxis.enabled = true;
            while (myPhysics.heightDelta != 0f)
            {
                yield return null;
            }
            BloodFXPool.instance.ApplyBlood(myPhysics, Lists.instance.enemyBloodColor, false);
        }
        else
        {
            if (shadow)
            {
                myAnimator.GetComponent<SpriteRenderer>().color = shadowColor;
            }
            if (hitObject.myOwner.GetComponent<Move>() != null)
            {
                myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement;
            }
            else
            {
                myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized;
            }
            // Clones slide at 15, eased to zero over 0.3 s, then wait for vertical motion to end.
            myPhysics.delta = myPhysics.delta.normalized * 15f;
            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.3f)
                .SetEase(Ease.OutSine);
            yield return gameTime.WaitForSeconds(0.3f);
            while (myPhysics.heightDelta != 0f)
            {
                yield return gameTime.WaitForSeconds(0.1f);
            }
        }
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        if (shadow)
        {
            // Clones are destroyed here and stop, so `SetCorpse` and `Morte` run only for the
            // original.
            ShadowSamuraiDeath();
            yield break;
        }
        // Same capped drain as in `FallOnHole`, removing every clone of the original.
        for(int i = 0; currentShadows.Count > 0 && i < 10;i++)
        {
            currentShadows[0].ShadowSamuraiDeath();
        }

        if (!shadow)
        {
            SetCorpse(false);
        }
		myHitBox.Morte (false);
	}
    public void ShadowSamuraiDeath()
    {
        if (samuraiSmoke != null)
        {
            // Unparented so the smoke effect stays alive after this object is destroyed.
            samuraiSmoke.transform.parent = null;
            samuraiSmoke.gameObject.SetActive(true);
            AudioController.Play(GlobalGameManager.instance.gameSounds.samuraiCloneDisappear, 2.75f);
        }
        if(sploshParticles != null)
        {
            Destroy(sploshParticles.gameObject);
        }
        // Unity defers destruction to the end of the frame, so the list removals below still run.
        Destroy(gameObject);
        if(shadowParent != null)
        {
            shadowParent.currentShadows.Remove(this);
        }
        if(budhaHand != null)
        {
            budhaHand.currentShadows.Remove(this);
        }
        if (budhaHead != null)
        {
            budhaHead.currentShadows.Remove(this);
        }
    }

    public override bool CheckIfEnemyIsDead()
    {
        if (shadow)
        {
            // Clones always report as not dead through this check.
            return false;
        }
        return base.CheckIfEnemyIsDead();
    }

	public override void OnDeath(Atributes hitObject)
	{
		// Guards against a second death running the sounds, list entry and animation again.
		if (dead)
		{
			return;
		}
        AudioController.Play(enemyDeathVoice);
        AudioController.Play(GlobalGameManager.instance.gameSounds.enemyDeathHit);

        if (registerOnDeceasedEnemyList)
        {
            LevelController.instance.AddDeceasedEnemyToList(this);
        }
        StopAllStatus ();
		// Stops `AttackCycle`, `ShadowTrail` and any move coroutine so none of them alters `delta`
		// during the death animation.
		StopAllCoroutines ();
		dead = true;
		StartCoroutine (DeathAnimation (hitObject));
	}
}
