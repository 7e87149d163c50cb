/*
 * Drives the shared behaviour of a top-down enemy: enable and respawn bookkeeping with the level
 * controller, facing and animation choice, reactions to hits, clashes, parries and death, pathing
 * around walls and pits toward the player, scripted attacks, dashes and jumps, and burn, shock and
 * freeze effects. Movement works by writing the sibling TopdownPhysics component's delta and
 * heightDelta, usually easing delta back to zero with a DOTween tween held in deltaTween so that a
 * later action can kill it first. Behaviour runs as coroutines: AttackCycle repeatedly yields on
 * CheckForWalls, and hit, clash, parry and freeze reactions stop the coroutines on this component
 * and later restart AttackCycle (or ParryStun) by name. The flags dead, gotHit, attacking,
 * preparingAttack, followPlayer, frozen and the hit box's stunned are state shared between these
 * coroutines. OnEnable calls GetDependencies, which caches the physics body, transform and basic
 * animator that later calls dereference.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity adds a TopdownPhysics component when this one is added, so the GetComponent call in
/// GetDependencies always finds one on the same object.
/// </summary>
[RequireComponent(typeof(TopdownPhysics))]
public class EnemyController : MonoBehaviour
{
	//this class is basically the parent of every monster enemy class.
	//if you want to create a new enemy, inherit from this class, and change what you need to change.
	//if new variables and functions are necessary, add them.
	//a lot of functions are virtual, which means you can override them if you have to.
	
	public bool deflectPlayerAttacks = false;
	/// <summary>
	/// When true, CircleAroundWall attacks a blocking collider whose Atributes type is
	/// DestructableObject instead of walking around it.
	/// </summary>
	public bool destroyPillars = false;
	
	/// <summary>
	/// Cached by GetDependencies; almost all movement here is done by writing its delta (planar
	/// movement vector) and heightDelta (vertical speed).
	/// </summary>
	[HideInInspector]
	public TopdownPhysics myPhysics;
	/// <summary>
	/// When set, a death is stored as a string in player data built by GetNPCUnsightedName,
	/// CheckIfEnemyIsDead keeps it dead from that string, and ResetEnemy never revives it.
	/// </summary>
	[HideInInspector]
	public bool npcUnsighted = false;
	/// <summary>
	/// Snapshot of the physics delta taken in DetectCollision before the collision pass can change
	/// it.
	/// </summary>
	[HideInInspector]
	public Vector3 deltaBeforeCollision;
	[HideInInspector]
	public Vector3 myPosition;
	[HideInInspector]
	public Vector3 myScale;
	[HideInInspector]
	public Transform myTransform;
	public bool stuckOnHookshot;

	/// <summary>
	/// Set by OnDeath, DeathByHole and CheckIfEnemyIsDead, cleared by FinalBossAppear; GotHit,
	/// GotHitBounceBack and most of OnDeath return early while it is true.
	/// </summary>
	public bool dead;
	public bool gotHit;
	/// <summary>
	/// preparingAttack covers the wind-up and attacking covers the lunge window of AttackCoroutine;
	/// StopAllStatus clears both.
	/// </summary>
	public bool preparingAttack;
	public bool attacking;
	/// <summary>
	/// Set false while a scripted move (jump, dash, attack, defence, idle search walk, wall
	/// circling) owns delta, and set back to true when that move finishes.
	/// </summary>
	public bool followPlayer;
	
	/// <summary>
	/// Threshold on facingDirection.y above which a BACK variant of a clip is used when it exists;
	/// since facingDirection is normalized, 0.25 means facing upward more than about 14.5 degrees
	/// above horizontal.
	/// </summary>
	protected float backAnimationValue = 0.25f;
	public float speed = 10f;
    /// <summary>
    /// Overwritten before ledge jumps in CheckForWalls and SearchingForPlayer as 12 + 3 × the
    /// height gap; a 1-unit ledge gives 15.
    /// </summary>
    [HideInInspector]
    public float jumpHeight = 15f;
	/// <summary>
	/// Largest height gap, in world units, between the current ground and a blocking ledge that the
	/// enemy will try to jump onto or treat as not blocking sight.
	/// </summary>
	public float maxJumpDistance = 1f;
	public float stunDuration = 3f;
	/// <summary>
	/// Any value whose underlying number is not zero makes AddEnemyToMusicList register this enemy
	/// with the level's music list.
	/// </summary>
	public CombatMusic combatMusicType = CombatMusic.Regular;
	/// <summary>
	/// Read only in Start: when true the spawn position, parent and height are stored and
	/// ResetEnemy is subscribed to the level's reset event.
	/// </summary>
	public bool respawnable = true;

	public float enemyVoiceVolume = 0.6f;
	
	/// <summary>
	/// Rotation driver on the sprite pivot: enabled during the stunned double bounce and switched
	/// off with zero rotation by ClearSpriteRotation and LandedAfterHitWhenStunned; its transform
	/// is also where trails are attached.
	/// </summary>
	public Rotate spriteRotationAxis;
    /// <summary>
    /// Knockback speed: bullets, explosions and thrown objects push at this value, ground melee
    /// hits at twice it, airborne melee hits at this value again.
    /// </summary>
    [HideInInspector]
    public float bounceBackStrenght = 10f;
    /// <summary>
    /// Seconds GotHitBounceBackAnimation waits after an ordinary hit before resuming the attack
    /// cycle.
    /// </summary>
    [HideInInspector]
    public float hitTime = 0.5f;
	/// <summary>
	/// Trail currently playing on the sprite pivot; each new trail stops this one first and
	/// StopAllStatus stops it.
	/// </summary>
	protected TrailController currentTrail;
	/// <summary>
	/// Consumed once by OnEnable: the sprite is squashed flat and tweened back to full height with
	/// a white flash.
	/// </summary>
	public bool playSpawnAnimation = false;
	/// <summary>
	/// Time of the latest OnEnable; PlayerDetected and PlayerHidden show no reaction icon during
	/// the first 0.5 s after it.
	/// </summary>
	public float lastEnabledTime;
	
	/// <summary>
	/// When set, OnEnable does not add the physics body to the level's auto-aim targets.
	/// </summary>
	public bool dontAddToAutoAimTargets;
	
	/// <summary>
	/// When false, OnEnable disables any AddCameraAnchor component on the rotation pivot and on the
	/// animator.
	/// </summary>
	public bool cameraAnchorAlwaysActive;
	
	/// <summary>
	/// When true, OnDeath and DeathByHole record this enemy with the level controller, and
	/// CheckIfEnemyIsDead reads that record back on later enables.
	/// </summary>
	protected bool registerOnDeceasedEnemyList = true;
	
	/// <summary>
	/// Set by ParryStun and cleared each time FinalBossAppear gets past its guard.
	/// </summary>
	[HideInInspector]
	public bool finalBossGotParried;
	/// <summary>
	/// Guards FinalBossAppear from running twice; FinalBossDisappear clears it half-way through the
	/// shrink.
	/// </summary>
	[HideInInspector]
	public bool finalBossAlreadyAppeared;
	/// <summary>
	/// When set, CheckIfNeedsToStop parks the enemy idling and facing the player; both
	/// FinalBossAppear and FinalBossDisappear clear it.
	/// </summary>
	[HideInInspector]
	public bool stopAfterNextAttack;
	[HideInInspector]
	public bool waitingToDisappear;
	public GameObject myFinalBossParticles;
	/// <summary>
	/// Spawn state captured in Start for respawnable enemies and restored by ResetEnemy.
	/// </summary>
	private Vector3 initialPosition;
	private float initialGlobalHeigh;
	private Transform initialParent;
	public EnemyVisibilitySpawner mySpawner;
	
	/// <summary>
	/// Runs on every enable, so all per-life state is reset here, in this order: dependencies
	/// first, then physics, status, registration and visuals.
	/// </summary>
	public virtual void OnEnable()
	{
		// Cleared so a reaction from a previous life cannot trigger the surprise hop in
		// SearchingForPlayer or the repeated doubt icon in IdleSearchingCoroutine.
		lastReactionWasPlayerDetected = false;
		hadDoubtAtLeastOnce = false;
		lastEnabledTime = Time.time;
		// Must come before the physics lines below, since it is what caches myPhysics and the
		// basic animator.
		GetDependencies();
		myPhysics.delta = Vector3.zero;
		myPhysics.myCollider.enabled = true;
		// Paired with the removal in OnDisable so each enable leaves one Landing handler
		// subscribed.
		myPhysics.landedDelegate += Landing;
		StopAllStatus();
		// PlayIdleAnimation and BasicAnimationCoroutine skip a clip whose name matches the last
		// one played, so blanking the name lets the next clip start fresh.
		myAnimator.lastPlayedAnimation = "";
		// When the level remembers this enemy as dead this disables the object at once and sets
		// dead, which the check below uses to keep it out of auto-aim.
		CheckIfEnemyIsDead();
		// The Contains check keeps the physics body from being added twice across repeated
		// enables.
		if (!dead && !PseudoSingleton<LevelController>.instance.autoAimTargets.Contains(myPhysics) && !dontAddToAutoAimTargets)
		{
			PseudoSingleton<LevelController>.instance.autoAimTargets.Add(myPhysics);
		}
		// Particles may still be running from a burn or shock in an earlier life; the burned and
		// eletricized flags are reset to match.
		if (currentFireParticle != null)
		{
			currentFireParticle.GetComponent<ParticleSystem>().Stop();
		}
		if (currentEletricParticle != null)
		{
			currentEletricParticle.GetComponent<ParticleSystem>().Stop();
		}
		burned = false;
		eletricized = false;
		frozen = false;
		// Needs the hit box for colour handling and is skipped for an enemy that
		// CheckIfEnemyIsDead just marked dead.
		if (playSpawnAnimation && myHitBox != null && !dead)
		{
			playSpawnAnimation = false;
			myHitBox.AssignOriginalColors();
			myHitBox.FlashSpritesWhite();
			// Y scale 0 flattens the sprite; the tween grows it to 1 over 0.3 s with an overshoot,
			// updating regardless of time scale through SetUpdate(true), then SpawnAnimationEnd
			// restores material and colours.
			myPhysics.objectSprite.transform.localScale = new Vector3(1f, 0f, 1f);
			myPhysics.objectSprite.transform.DOScaleY(1f, 0.3f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(SpawnAnimationEnd);
		}
		// The rest of the enable setup (colour, unparenting, idle voice, music registration) runs
		// 0.1 s later.
		StartCoroutine("DelayedOnEnable");
		if (!cameraAnchorAlwaysActive)
		{
			DeactivateCameraAnchor();
		}
	}
	
	public void ActivateCameraAnchor()
	{
	}
	
	/// <summary>
	/// Uses the cached basic animator, so it has to run after GetDependencies; OnDeath calls it on
	/// every death call.
	/// </summary>
	public void DeactivateCameraAnchor()
	{
		if (spriteRotationAxis.GetComponent<AddCameraAnchor>() != null)
		{
			spriteRotationAxis.GetComponent<AddCameraAnchor>().enabled = false;
		}
		if (basicAnimationsAnimator.GetComponent<AddCameraAnchor>() != null)
		{
			basicAnimationsAnimator.GetComponent<AddCameraAnchor>().enabled = false;
		}
	}
	
	/// <summary>
	/// Called when the spawn tween completes: puts back the default sprite material that the white
	/// flash replaced and reapplies the hit box's stored colours.
	/// </summary>
	public void SpawnAnimationEnd()
	{
		basicAnimationsAnimator.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		myHitBox.ApplyOriginalColors();
	}
	
	public virtual IEnumerator DelayedOnEnable()
	{
		yield return new WaitForSeconds(0.1f);
		basicAnimationsAnimator.mySpriteRenderer.color = Color.white;
		// Detaching from the parent and resetting scale to one leaves the physics body in world
		// space at unit size.
		myPhysics.myTransform.parent = null;
		myPhysics.myTransform.localScale = Vector3.one;
		PlayIdleEnemyVoice();
		AddEnemyToMusicList();
	}
	
	/// <summary>
	/// Does nothing when no music controller exists; otherwise registers this enemy once if its
	/// music type is non-zero and asks the controller to re-evaluate.
	/// </summary>
	public void AddEnemyToMusicList()
	{
		if (PseudoSingleton<FmodMusicController>.instance != null)
		{
			if (combatMusicType != 0 && !PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Contains(this))
			{
				PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Add(this);
			}
			PseudoSingleton<FmodMusicController>.instance.CheckForEnemies();
		}
	}
	
	public virtual void PlayIdleEnemyVoice()
	{
	}
	
	/// <summary>
	/// Caches the physics body and transform and lets SetBasicAnimationsAnimator pick the animator
	/// for basic clips; CheckIfEnemyIsDead and OnEnable call it.
	/// </summary>
	public void GetDependencies()
	{
		myPhysics = GetComponent<TopdownPhysics>();
		myTransform = transform;
		SetBasicAnimationsAnimator();
	}
	
	/// <summary>
	/// Coroutine that pops the boss in: scale is zeroed, one frame passes, then the sprite grows to
	/// full size over one second with the flash material and switches to the silhouette material
	/// when the tween completes.
	/// </summary>
	public IEnumerator FinalBossAppear()
	{
		// A second call while the boss is already shown ends at once without touching state.
		if (finalBossAlreadyAppeared)
		{
			yield break;
		}
		stopAfterNextAttack = false;
		waitingToDisappear = false;
		finalBossAlreadyAppeared = true;
		myAnimator.transform.localScale = Vector3.zero;
		yield return null;
		finalBossGotParried = false;
		dead = false;
		myAnimator.mySpriteRenderer.enabled = true;
		myAnimator.transform.DOScale(1f, 1f).OnComplete(ChangeMaterial).SetEase(Ease.OutBack);
		myAnimator.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.flashMaterial;
		myHitBox.originalMaterial = PseudoSingleton<Lists>.instance.silhouettedSpriteMaterial;
		// Turning the particle object off and on again restarts it at the boss's current position.
		myFinalBossParticles.gameObject.SetActive(false);
		myFinalBossParticles.transform.position = transform.position;
		myFinalBossParticles.gameObject.SetActive(true);
		myHitBox.gameObject.SetActive(true);
		// Re-applies the flash material at 0.5 s and 1 s while the scale tween runs; the tween's
		// completion callback sets the silhouette material.
		yield return gameTime.WaitForSeconds(0.5);
		myAnimator.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.flashMaterial;
		yield return gameTime.WaitForSeconds(0.5);
		myAnimator.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.flashMaterial;
	}
	
	public void ChangeMaterial()
	{
		myAnimator.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.silhouettedSpriteMaterial;
	}
	
	/// <summary>
	/// Returns at once unless stopAfterNextAttack is set; in that case it never finishes, so a
	/// caller yielding on it stays parked, idling and turning toward the player every half second,
	/// until it is stopped from outside.
	/// </summary>
	public IEnumerator CheckIfNeedsToStop()
	{
		while (PseudoSingleton<FinalBossController>.instance != null && PseudoSingleton<FinalBossController>.instance.phaseTwo && PseudoSingleton<FinalBossController>.instance.battleEnded)
		{
			yield return gameTime.WaitForSeconds(1.0);
		}
		if (stopAfterNextAttack)
		{
			PlayIdleAnimation();
			waitingToDisappear = true;
			while (true)
			{
				FaceNearestPlayer();
				yield return gameTime.WaitForSeconds(0.5);
			}
		}
	}
	
	/// <summary>
	/// Disables the hit box first so the shrinking boss takes no hits, shrinks to zero over one
	/// second, frees finalBossAlreadyAppeared at the half-way mark and deactivates the object at
	/// the end.
	/// </summary>
	public IEnumerator FinalBossDisappear()
	{
		myHitBox.gameObject.SetActive(false);
		stopAfterNextAttack = false;
		waitingToDisappear = false;
		// The phase swap sound plays only while the final boss controller is not in phase two.
		if (!PseudoSingleton<FinalBossController>.instance.phaseTwo)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fb1PhaseSwap);
		}
		myAnimator.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.flashMaterial;
		myAnimator.transform.localScale = Vector3.one;
		myAnimator.transform.DOScale(0f, 1f).SetEase(Ease.InBack);
		yield return gameTime.WaitForSeconds(0.5);
		finalBossAlreadyAppeared = false;
		yield return gameTime.WaitForSeconds(0.5);
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns true and disables the object when the level holds a death record for it or when its
	/// npcUnsighted death string is in player data; on the first case the stored position and
	/// height are restored and a corpse is placed unless the enemy fell in a hole.
	/// </summary>
	public virtual bool CheckIfEnemyIsDead()
	{
		DeceasedEnemyInfo deceasedEnemyInfo = PseudoSingleton<LevelController>.instance.GetDeceasedEnemyInfo(this);
		// Registration in the room list happens on every call, dead or alive, with Contains
		// preventing duplicates.
		if (!PseudoSingleton<LevelController>.instance.roomEnemyList.Contains(this))
		{
			PseudoSingleton<LevelController>.instance.roomEnemyList.Add(this);
		}
		// Fetches dependencies when this runs before they are cached.
		if (myTransform == null || myPhysics == null)
		{
			GetDependencies();
		}
		if (deceasedEnemyInfo != null)
		{
			dead = true;
			myTransform.position = deceasedEnemyInfo.position;
			myPhysics.height = deceasedEnemyInfo.height;
			// Refreshes the ground under the restored position before SetCorpse reads the physics
			// body.
			myPhysics.CheckCurrentGround();
			if (!deceasedEnemyInfo.fellInHole)
			{
				SetCorpse();
			}
			gameObject.SetActive(false);
			return true;
		}
		if (npcUnsighted && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetNPCUnsightedName()))
		{
			dead = true;
			SetCorpse();
			gameObject.SetActive(false);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Key is a fixed prefix, the object name and the player room's scene name; an object named Bat
	/// in scene Cave1 gives npcUnsightedVersionDeadBatCave1, so two objects with the same name in
	/// one scene share a key.
	/// </summary>
	public string GetNPCUnsightedName()
	{
		return "npcUnsightedVersionDead" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
	}
	
	/// <summary>
	/// Unity runs Start after the first OnEnable, so myTransform and myPhysics are already cached
	/// when the spawn state is stored.
	/// </summary>
	public virtual void Start()
	{
		if (respawnable)
		{
			initialPosition = myTransform.position;
			initialParent = myTransform.parent;
			initialGlobalHeigh = myPhysics.globalHeight;
			PseudoSingleton<LevelController>.instance.ResetEnemies += ResetEnemy;
		}
	}
	
	/// <summary>
	/// Revives only dead enemies that are not npcUnsighted: the object is disabled first, life is
	/// refilled, spawn position, parent and height are restored, and a spawner, when assigned,
	/// resets its positions and is told it became invisible. The object stays disabled here.
	/// </summary>
	public virtual void ResetEnemy()
	{
		if (!dead)
		{
			return;
		}
		if (npcUnsighted)
		{
			return;
		}
		gameObject.SetActive(false);
		// Kills tweens on the transform so none keeps moving the restored body.
		myTransform.DOKill();
		StopAllStatus();
		myHitBox.myAtributes.life = myHitBox.myAtributes.totalLife;
		myTransform.position = initialPosition;
		myTransform.parent = initialParent;
		// Starts from no elevated ground, then the height delta and sprite offsets are recomputed
		// for the restored height.
		myPhysics.currentElevatedGround = null;
		myPhysics.height = initialGlobalHeigh;
		myPhysics.SetHeightDelta();
		myPhysics.SetSpritesAtHeight();
		if (mySpawner == null)
		{
			return;
		}
		mySpawner.ResetPositions();
		mySpawner.BecameInvisible();
	}
	
	/// <summary>
	/// Zeroes the pivot rotation before disabling the driver so the sprite is left upright.
	/// </summary>
	public virtual void ClearSpriteRotation()
	{
		if (spriteRotationAxis != null)
		{
			spriteRotationAxis.transform.eulerAngles = Vector3.zero;
			spriteRotationAxis.enabled = false;
		}
	}
	
	/// <summary>
	/// Cancels trail, idle search, rotation, delta easing, hit boxes and the basic animation loop
	/// and resets the combat flags; it does not stop other coroutines, so callers that must also
	/// end AttackCycle follow it with StopAllCoroutines.
	/// </summary>
	public virtual void StopAllStatus()
	{
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		if (myHitBox != null)
		{
			myHitBox.clashable = false;
		}
		if (idleSearchingCoroutine != null)
		{
			StopCoroutine(idleSearchingCoroutine);
		}
		ClearSpriteRotation();
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		ClearAllHitBoxes();
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		// Only the vertical speed is zeroed; the planar delta keeps whatever value it has.
		myPhysics.heightDelta = 0f;
		gotHit = false;
		attacking = false;
		preparingAttack = false;
		stuckOnHookshot = false;
	}
	
	/// <summary>
	/// The delta snapshot must precede BasicCollision, which can change delta when it stops or
	/// ricochets the body.
	/// </summary>
	public virtual void DetectCollision(bool fast = true, bool ricochetWalls = false, bool collideWithHole = false, bool collideWithHoleEvenWhenNotGrounded = false)
	{
		deltaBeforeCollision = myPhysics.delta;
		myPhysics.BasicCollision(myPhysics.myCollider, 8, fast, ricochetWalls,collideWithHole, collideWithHoleEvenWhenNotGrounded, false, false);
	}
	
	public virtual void ChangeStatus()
	{
	}
	
	private Vector3 tempVector3;
	
	public Vector3 facingDirection;
	
	/// <summary>
	/// Returns a unit vector toward the nearest player computed at the enemy's own z, so depth does
	/// not skew it; enemy at (0,0,5) and player at (3,4,2) gives (0.6,0.8,0). Falls back to
	/// Vector3.right when no player character is available.
	/// </summary>
	public virtual Vector3 GetPlayerDirection()
	{
		if (nearestPlayer == null)
		{
			GetNearestPlayer();
		}
		if (nearestPlayer != null && nearestPlayer.myCharacter != null)
		{
			tempVector3 = nearestPlayer.myCharacter.myTransform.position;
			tempVector3.z = myTransform.position.z;
			return Vector3.Normalize(tempVector3 - myTransform.position);
		}
		return Vector3.right;
	}
	
	/// <summary>
	/// Unlike GetPlayerDirection it assumes a nearest player exists, refetching the player's
	/// dependencies when its character or transform is missing, and returns the player's physics
	/// body for use as an attack target.
	/// </summary>
	public virtual SortingObject FaceNearestPlayer()
	{
		nearestPlayer = GetNearestPlayer();
		if (nearestPlayer.myCharacter == null)
		{
			nearestPlayer.GetDependencies();
		}
		if (nearestPlayer.myCharacter.myTransform == null)
		{
			nearestPlayer.myCharacter.GetDependencies();
		}
		FacePoint(nearestPlayer.myCharacter.myTransform.position);
		return nearestPlayer.myCharacter.myPhysics;
	}
	
	/// <summary>
	/// facingDirection is stored normalized for the BACK checks; only the sign of x flips the
	/// sprite, and x exactly 0 faces right.
	/// </summary>
	public virtual void FacePoint(Vector3 target)
	{
		facingDirection = target - myTransform.position;
		facingDirection = facingDirection.normalized;
		if (facingDirection.x < 0f)
		{
			basicAnimationsAnimator.mySpriteRenderer.flipX = true;
		}
		else
		{
			basicAnimationsAnimator.mySpriteRenderer.flipX = false;
		}
	}
	
	/// <summary>
	/// A zero delta normalizes to zero, so standing still faces right and drops any upward facing.
	/// </summary>
	public virtual void FaceWalkingDirection()
	{
		facingDirection = myPhysics.delta.normalized;
		if (facingDirection.x < 0f)
		{
			basicAnimationsAnimator.mySpriteRenderer.flipX = true;
		}
		else
		{
			basicAnimationsAnimator.mySpriteRenderer.flipX = false;
		}
	}
	
	/// <summary>
	/// Uses full 3D positions, unlike the flattened direction from GetPlayerDirection.
	/// </summary>
	public virtual float GetPlayerDistance()
	{
		nearestDistance = Vector3.Distance(GetNearestPlayer().myCharacter.myTransform.position, transform.position);
		return nearestDistance;
	}
	
	/// <summary>
	/// Refreshed by GetNearestPlayer and FaceNearestPlayer; FallOnHole reads it to credit spike
	/// kills.
	/// </summary>
	[HideInInspector]
	public PlayerInfo nearestPlayer;
	private float nearestDistance;
	private float currentPlayerDistance;
	public virtual PlayerInfo GetNearestPlayer()
	{
		nearestPlayer = PseudoSingleton<Helpers>.instance.GetNearestPlayer(myTransform.position);
		return nearestPlayer;
	}

	/// <summary>
	/// FMOD event paths played through AudioController for hit, death and parry reactions.
	/// </summary>
	[FMODUnity.EventRef]
	public string enemyHitVoice;
	[FMODUnity.EventRef]
	public string enemyDeathVoice;
	[FMODUnity.EventRef]
	public string enemyParriedVoice;
	
	/// <summary>
	/// Handle of the running knockback coroutine so a new hit restarts it rather than stacking a
	/// second one.
	/// </summary>
	private Coroutine currentHitAnimation;

	/// <summary>
	/// Unscaled time of the last hit sound, used to rate limit GotHitSound.
	/// </summary>
	private float lastHitSound;

	/// <summary>
	/// When true, a small bullet hitting a stunned enemy does not play the hit animation.
	/// </summary>
	public bool dontPlayGotHitWhenStunned;
	
	/// <summary>
	/// Tween currently easing myPhysics.delta toward zero; it is killed before most new pushes so
	/// two tweens do not write delta at once.
	/// </summary>
	public Tween deltaTween;
	
	/// <summary>
	/// Damage entry point: the hit sound always plays (rate limited), a small bullet on a stunned
	/// enemy stops there, and otherwise every coroutine on this component is stopped before status
	/// effects are rolled. Knockback is handled separately by GotHitBounceBack.
	/// </summary>
	public virtual void GotHit(Atributes hitObject)
	{
		if (dead)
		{
			return;
		}
		ActivateCameraAnchor();
		GotHitSound(hitObject);
		if (myHitBox.stunned && hitObject.myType == HitObjectType.SmallBullet)
		{
			return;
		}
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		StopAllStatus();
		StopAllCoroutines();
		if (idleSearchingCoroutine != null)
		{
			StopCoroutine(idleSearchingCoroutine);
		}
		// Burn and shock run on other components, so the StopAllCoroutines above leaves them
		// running.
		CheckSpecialStatus(hitObject);
	}

	/// <summary>
	/// Plays at most once per 0.1 s of unscaled time: hits at 1.00 s and 1.05 s make one sound, a
	/// third at 1.12 s makes another. Melee on a stunned enemy plays the death voice with the
	/// massive hit; other melee adds the massive hit when the attack buff is active or the combo
	/// value exceeds 1.7, else the sword hit; non-melee plays the bullet sound.
	/// </summary>
	public void GotHitSound(Atributes hitObject)
	{
		if (Time.unscaledTime < lastHitSound + 0.1f)
		{
			return;
		}
		lastHitSound = Time.unscaledTime;
		if (hitObject.myType == HitObjectType.PlayerMelee)
		{
			if (myHitBox.stunned)
			{
				AudioController.Play(enemyDeathVoice);
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyMassiveHit);
				return;
			}
			AudioController.Play(enemyHitVoice);
			if (myHitBox.CheckIfPlayerHasAttackBuff(hitObject) || myHitBox.GetComboValue(hitObject) > 1.7f)
			{
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyMassiveHit);
			}
			else
			{
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitBySword);
			}
		}
		else
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitByBullet);
		}
	}
	
	/// <summary>
	/// Restarts the knockback coroutine for each hit so only one runs.
	/// </summary>
	public virtual void GotHitBounceBack(Atributes hitObject)
	{
		if (dead)
		{
			return;
		}
		if (currentHitAnimation != null)
		{
			StopCoroutine(currentHitAnimation);
		}
		currentHitAnimation = StartCoroutine(GotHitBounceBackAnimation(hitObject));
	}
	
	/// <summary>
	/// Falls back to Idle only when the enemy has no GotHit clip and is not stunned, so a stunned
	/// enemy keeps its Stunned loop.
	/// </summary>
	public virtual void PlayGotHitAnimation()
	{
		if (basicAnimationsAnimator.AnimationExists("GotHit"))
		{
			basicAnimationsAnimator.PlayAnimationOnce("GotHit");
		}
		else if (!myHitBox.stunned)
		{
			basicAnimationsAnimator.PlayAnimationOnce("Idle");
		}
	}
	
	/// <summary>
	/// Knockback coroutine: picks a push direction by hit type, optionally launches a stunned or
	/// just-unfrozen enemy into a double bounce, then resumes AttackCycle or the Stunned loop
	/// unless frozen.
	/// </summary>
	public virtual IEnumerator GotHitBounceBackAnimation(Atributes hitObject)
	{
		attacking = false;
		FaceNearestPlayer();
		// gotHit stays false for stunned enemies; ParryStun waits on this flag before ending.
		if (!myHitBox.stunned)
		{
			gotHit = true;
		}
		bool forceDoubleBounce = false;
		// The hit animation is skipped for a small bullet on a DarkMonster, and for a small bullet
		// on a stunned enemy with dontPlayGotHitWhenStunned set.
		if (hitObject.myType != HitObjectType.SmallBullet || GetComponent<DarkMonster>() == null)
		{
			if (hitObject.myType != HitObjectType.SmallBullet || !myHitBox.stunned || !dontPlayGotHitWhenStunned)
			{
				PlayGotHitAnimation();
			}
		}
		// A stunned enemy that is already sliding ignores bullet knockback, leaving its current
		// slide unchanged.
		if (hitObject.myType == HitObjectType.SmallBullet && myPhysics.delta != Vector3.zero && myHitBox.stunned)
		{
			Debug.Log("Hit by bullet");
			gotHit = false;
			yield break;
		}
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		// A frozen enemy stays frozen, showing the freeze sprite, under freezing bullets or
		// companion hits; any other hit breaks the ice, sets justUnfreeze and plays the ice
		// debris.
		if (frozen)
		{
			if (hitObject.myType == HitObjectType.SmallBullet && hitObject.freezePossibility > 0 || hitObject.myOwner != null && hitObject.myOwner.GetComponent<CompanionController>() != null)
			{
				basicAnimationsAnimator.StopAllAnimations();
				basicAnimationsAnimator.mySpriteRenderer.sprite = specialStatus.freezeSprite;
			}
			else
			{
				Debug.Log("out of frozen");
				frozen = false;
				justUnfreeze = true;
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyFrozenBreak, 2.6f, 1.4f);
				ObjectPoolManager.instance.ActivateSortingObjectPool("IceDebris", false, myPhysics).gameObject.SetActive(true);
				Unfreeze();
				StopCoroutine("FreezeCoroutine");
			}
		}
		// Explosions push directly away from the explosion owner's position.
		if (hitObject.myType == HitObjectType.Explosion)
		{
			myPhysics.delta = myPhysics.transform.position - hitObject.myOwner.transform.position;
			myPhysics.delta = myPhysics.delta.normalized * bounceBackStrenght;
		}
		else if (hitObject.myType == HitObjectType.SmallBullet)
		{
			// Bullets with a Move component push along their travel direction; others push away
			// from their owner.
			if (hitObject.myOwner.GetComponent<Move>() != null)
			{
				myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement;
			}
			else
			{
				myPhysics.delta = myPhysics.transform.position - hitObject.myOwner.transform.position;
			}
			myPhysics.delta = myPhysics.delta.normalized * bounceBackStrenght;
		}
		else if (hitObject.myType == HitObjectType.DestructableObject)
		{
			// Thrown objects pass on their own direction of travel.
			myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta;
			myPhysics.delta = myPhysics.delta.normalized * bounceBackStrenght;
		}
		else
		{
			// Melee-type hits push along the attacker's facing at double strength;
			// bounceBackStrenght 10 gives speed 20.
			if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
			{
				myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection;
			}
			else
			{
				myPhysics.delta = myPhysics.transform.position - hitObject.myOwner.transform.position;
			}
			myPhysics.delta = myPhysics.delta.normalized * bounceBackStrenght * 2f;
			// Stunned or just-unfrozen enemies are launched upward at 15, which selects the double
			// bounce below.
			if (myHitBox.stunned || justUnfreeze)
			{
				myPhysics.heightDelta = 15f;
				forceDoubleBounce = true;
			}
			// Any airborne hit, including that launch, drops knockback back to bounceBackStrenght,
			// resets the upward speed to 15 and attaches a red trail.
			if (myPhysics.heightDelta != 0f)
			{
				myPhysics.delta = myPhysics.delta.normalized * bounceBackStrenght;
				myPhysics.heightDelta = 15f;
				if (currentTrail != null)
				{
					currentTrail.Stop(myPhysics);
				}
				currentTrail = TrailController.trailPool.activateObject(true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1f, Color.red, trailWidth, 0, myPhysics);
			}
		}
		// Zeroing z keeps the knockback in the ground plane.
		myPhysics.delta.z = 0f;
		// Ordinary hits ease delta to zero over 0.2 s; the double bounce keeps its speed until
		// heightDelta returns to zero.
		if (!forceDoubleBounce)
		{
			deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
			{
				myPhysics.delta = x;
			}, Vector3.zero, 0.2f).SetEase(Ease.OutSine);
		}
		if (forceDoubleBounce)
		{
			spriteRotationAxis.enabled = true;
			ParriedHitAnimation();
			// Waits frame by frame for the physics body to bring heightDelta back to zero.
			while (myPhysics.heightDelta != 0f)
			{
				yield return null;
			}
			yield return LandedAfterHitWhenStunned();
		}
		else
		{
			yield return gameTime.WaitForSeconds(hitTime);
		}
		// After recovery a non-frozen, non-stunned enemy restarts AttackCycle and a stunned one
		// loops Stunned; a frozen one is left to FreezeCoroutine2, which restarts AttackCycle
		// itself.
		if (!frozen)
		{
			if (!myHitBox.stunned)
			{
				StopCoroutine("AttackCycle");
				StartCoroutine("AttackCycle");
			}
			else
			{
				Debug.Log("Tomou hit stunnado");
				basicAnimationsAnimator.PlayAnimationLoop("Stunned");
			}
		}
		gotHit = false;
	}
	
	/// <summary>
	/// Ends the double bounce: stops motion, puts the sprite upright, loops Stunned and stops the
	/// trail 0.2 s later.
	/// </summary>
	public virtual IEnumerator LandedAfterHitWhenStunned()
	{
		myPhysics.delta = Vector3.zero;
		spriteRotationAxis.enabled = false;
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		basicAnimationsAnimator.PlayAnimationLoop("Stunned");
		yield return gameTime.WaitForSeconds(0.2f);
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
	}
	
	public virtual void ParriedHitAnimation()
	{
	}
	
	/// <summary>
	/// Holds the stun for 3.5 s of scaled time, overwriting stunTimeLimit, then waits for any hit
	/// knockback to finish (gotHit) before restarting AttackCycle.
	/// </summary>
	public virtual IEnumerator ParryStun()
	{
		stunTimeLimit = 3.5f;
		myHitBox.stunned = true;
		finalBossGotParried = true;
		basicAnimationsAnimator.PlayAnimationLoop("Stunned");
		float startingTime = Time.time;
		while (Time.time < startingTime + stunTimeLimit)
		{
			yield return null;
		}
		myHitBox.stunned = false;
		while (gotHit)
		{
			Debug.Log("xi tomou hit");
			yield return null;
		}
		StopCoroutine("AttackCycle");
		StartCoroutine("AttackCycle");
	}
	
	/// <summary>
	/// Stun length used by ParryStun; ParryStun sets it to 3.5 on every run.
	/// </summary>
	public float stunTimeLimit;
	
	private Vector3 visualVector;
	
	/// <summary>
	/// Last 8-axis direction ApplyDirectionalAnimation applied, used to skip replaying the same
	/// clip.
	/// </summary>
	private AxisDirections lastAppliedAnimation;
	
	public SpriteAnimator myAnimator;
	
	public EnemyHitBox myHitBox;
	
	protected Coroutine basicAnimationCoroutine;
	
	/// <summary>
	/// Skips work when the 8-axis direction is unchanged unless forced. The clip suffix comes from
	/// the direction with x made positive, so left and right share one clip and SetFlipX mirrors
	/// it; (-0.7, 0.7) plays the same clip as (0.7, 0.7), flipped.
	/// </summary>
	public void ApplyDirectionalAnimation(string animationName, Vector3 animationDirection, bool forceApply = false)
	{
		if (lastAppliedAnimation == Helpers.Get8AxisDirection(animationDirection) && !forceApply)
		{
			return;
		}
		lastAppliedAnimation = Helpers.Get8AxisDirection(animationDirection);
		visualVector = animationDirection;
		visualVector.x = Mathf.Abs(visualVector.x);
		basicAnimationsAnimator.PlayAnimationLoop(animationName + Helpers.Get8AxisDirection(visualVector));
		basicAnimationsAnimator.SetFlipX(animationDirection.x < 0f);
	}
	
	/// <summary>
	/// Weapon clash reaction: stops everything, then pushes at 14 along the attacker's fire
	/// direction when it is mid melee, else reverses the enemy's own motion, or when still pushes
	/// straight away from the attacker; ClashedCoroutine eases that to zero.
	/// </summary>
	public virtual void Clashed(Atributes hitObject)
	{
		Debug.Log("Parou aqui");
		ActivateCameraAnchor();
		StopAllStatus();
		StopAllCoroutines();
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.swordsClashedSound);
		AudioController.Play(enemyParriedVoice);
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		BasicCharacterController basicCharacterController = hitObject.myOwner.GetComponent<BasicCharacterController>();
		if (basicCharacterController != null && basicCharacterController.meeleAttacking)
		{
			myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().fireDirection.normalized;
		}
		else if (myPhysics.delta != Vector3.zero)
		{
			myPhysics.delta = -myPhysics.delta.normalized;
		}
		else
		{
			myPhysics.delta = (transform.position - hitObject.myOwner.transform.position).normalized;
		}
		// Every branch above yields a unit vector, so the knockback speed is exactly 14.
		myPhysics.delta *= 14f;
		StartCoroutine("ClashedCoroutine");
	}
	
	/// <summary>
	/// The one-second ease runs while AttackFail plays; the attack cycle restarts only once the
	/// clip has finished.
	/// </summary>
	public virtual IEnumerator ClashedCoroutine()
	{
		deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
		{
			myPhysics.delta = x;
		}, Vector3.zero, 1f).SetEase(Ease.OutSine);
		basicAnimationsAnimator.StopAllAnimations();
		yield return basicAnimationsAnimator.PlayAnimation("AttackFail");
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		StopCoroutine("AttackCycle");
		StartCoroutine("AttackCycle");
	}
	
	/// <summary>
	/// Marks stunned and not clashable and pushes back opposite the facing at 15; StopAllStatus
	/// only kills tweens and leaves delta as set, so the push survives before ParriedCoroutine
	/// eases it and leads into ParryStun.
	/// </summary>
	public virtual void GotParried(BasicCharacterCollider hitObject)
	{
		myHitBox.clashable = false;
		myHitBox.stunned = true;
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.parriedSound);
		AudioController.Play(enemyParriedVoice);
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		myPhysics.delta = -facingDirection.normalized;
		myPhysics.delta *= 15f;
		StopAllStatus();
		StopAllCoroutines();
		StartCoroutine("ParriedCoroutine");
	}
	
	/// <summary>
	/// Eases the parry push to zero over 0.75 s while AttackFail plays, then starts ParryStun by
	/// name.
	/// </summary>
	public virtual IEnumerator ParriedCoroutine()
	{
		deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
		{
			myPhysics.delta = x;
		}, Vector3.zero, 0.75f).SetEase(Ease.OutSine);
		basicAnimationsAnimator.StopAllAnimations();
		yield return basicAnimationsAnimator.PlayAnimation("AttackFail");
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		StopCoroutine("ParryStun");
		StartCoroutine("ParryStun");
	}
	
	/// <summary>
	/// Virtual and restarted by name after hits, clashes, parries and freezes, so an override with
	/// the same name is what those restarts run; this version checks walls toward the player once a
	/// second forever.
	/// </summary>
	public virtual IEnumerator AttackCycle()
	{
		followPlayer = true;
		while (true)
		{
			yield return CheckForWalls();
			yield return gameTime.WaitForSeconds(1.0);
		}
	}
	
	/// <summary>
	/// FMOD instances for the looping burn and shock sounds; each restart stops and releases the
	/// old instance before creating a new one.
	/// </summary>
	private FMOD.Studio.EventInstance burningSoundInstance;
	
	private FMOD.Studio.EventInstance electricSoundInstance;

	/// <summary>
	/// Stops the status sounds with fade-out and undoes what OnEnable and DelayedOnEnable
	/// registered: the landing handler, the auto-aim entry and the music entry.
	/// </summary>
	public virtual void OnDisable()
	{
		electricSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		electricSoundInstance.release();
		burningSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		burningSoundInstance.release();
		myPhysics.landedDelegate -= Landing;
		PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(myPhysics);
		PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Remove(this);
		PseudoSingleton<FmodMusicController>.instance.CheckForEnemies();
	}
	
	/// <summary>
	/// Camera-anchor deactivation and auto-aim removal happen on every call; the rest runs once,
	/// guarded by dead.
	/// </summary>
	public virtual void OnDeath(Atributes hitObject)
	{
		DeactivateCameraAnchor();
		PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(myPhysics);
		if (dead)
		{
			return;
		}
		AudioController.Play(enemyDeathVoice);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyDeathHit);
		if (registerOnDeceasedEnemyList)
		{
			PseudoSingleton<LevelController>.instance.AddDeceasedEnemyToList(this);
		}
		// Records the npcUnsighted death once in player data so CheckIfEnemyIsDead keeps this
		// enemy dead later.
		if (npcUnsighted && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetNPCUnsightedName()))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(GetNPCUnsightedName());
		}
		StopAllStatus();
		StopAllCoroutines();
		// dead is set before the death animation starts so hits during it return early.
		dead = true;
		StartCoroutine(DeathAnimation(hitObject));
	}
	
	/// <summary>
	/// Waits one frame, then calls the hit box's Morte with false.
	/// </summary>
	public virtual IEnumerator DeathAnimation(Atributes hitObject)
	{
		yield return null;
		myHitBox.Morte(false);
	}
	
	/// <summary>
	/// One pathing step toward the player. A clear ray or a blocker handled in place falls through
	/// to AfterCheckingForWalls; a non-ground blocker is circled; pits, deep water and spikes are
	/// jumped via GetJumpPoint where possible or circled when the player is on other ground;
	/// walkable slopes and low ledges end the check with no action; ledges within maxJumpDistance
	/// are jumped and taller ones circled.
	/// </summary>
	public IEnumerator CheckForWalls(bool darkMonster = false)
	{
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		// The ray length is the player distance clamped to 0–4, so a player 10 units away is
		// checked over the first 4 units only.
		RaycastHit2D wallHit = PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, GetPlayerDirection(), myPhysics.globalHeight, Mathf.Clamp(GetPlayerDistance(), 0f, 4f), true, myPhysics.currentElevatedGround, darkMonster);
		if (wallHit.collider != null)
		{
			ElevatedGround wallCollider = wallHit.transform.GetComponent<ElevatedGround>();
			if (wallCollider == null)
			{
				yield return CircleAroundWall(wallHit);
				yield break;
			}
			if (wallCollider.hole || wallCollider.deepWater || wallCollider.spikes)
			{
				// GetJumpPoint returns Vector3.zero for no usable point, and enemies that cannot
				// jump pits are treated the same way.
				Vector3 jumpPoint = GetJumpPoint();
				if (!canJumpOverPits)
				{
					jumpPoint = Vector3.zero;
				}
				if (jumpPoint != Vector3.zero)
				{
					// Loops while a point exists and the blocker ahead is a hole, deep water or
					// lava, or the enemy stands on deep water or spikes; each pass may jump, idles
					// 0.15 s, then re-raycasts over at most 2 units and leaves once nothing
					// blocks.
					while (jumpPoint != Vector3.zero && (wallCollider != null && (wallCollider.hole || wallCollider.deepWater || wallCollider.lava) || myPhysics.currentElevatedGround != null && (myPhysics.currentElevatedGround.deepWater || myPhysics.currentElevatedGround.spikes)))
					{
						if (jumpWhenIdleSearching)
						{
							yield return JumpAt(jumpPoint);
						}
						basicAnimationsAnimator.PlayAnimationLoop(basicIdleAnimation);
						myPhysics.delta = Vector3.zero;
						yield return gameTime.WaitForSeconds(0.15f);
						wallHit = PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, GetPlayerDirection(), myPhysics.globalHeight, Mathf.Clamp(GetPlayerDistance(), 0f, 2f), true, myPhysics.currentElevatedGround);
						if (wallHit.collider == null)
						{
							yield break;
						}
						wallCollider = wallHit.transform.GetComponent<ElevatedGround>();
						jumpPoint = GetJumpPoint();
						if (jumpPoint != Vector3.zero)
						{
							// If still facing a hole or standing in a hazard, a short slow dash
							// (speed 10 for 0.3 s, no smoke, no pause after) is tried before
							// checking again.
							if (wallCollider != null && wallCollider.hole || myPhysics.currentElevatedGround != null && (myPhysics.currentElevatedGround.deepWater || myPhysics.currentElevatedGround.spikes))
							{
								yield return DashCoroutine(false, 10f, 0.3f, 0f);
								wallHit = PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, GetPlayerDirection(), myPhysics.globalHeight, Mathf.Clamp(GetPlayerDistance(), 0f, 2f), true, myPhysics.currentElevatedGround);
								if (wallHit.collider == null)
								{
									yield break;
								}
								wallCollider = wallHit.transform.GetComponent<ElevatedGround>();
								jumpPoint = GetJumpPoint();
							}
						}
					}
					yield break;
				}
				if (canJumpOverPits && !InTheSameGroundAsPlayer())
				{
					yield return CircleAroundWall(wallHit);
				}
				yield break;
			}
			// Standing on a slope ends the check, as does facing a slope whose height at this
			// position is below its top (height plus slopeHeightVertical).
			if (wallCollider.slope || myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.slope)
			{
				if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.slope)
				{
					yield break;
				}
				if (wallCollider.GetMyHeightAt(myTransform.position) < wallCollider.height + wallCollider.slopeHeightVertical)
				{
					yield break;
				}
			}
			// Ledges under 0.9 tall end the check without moving.
			if (wallCollider.Zsize < 0.9f)
			{
				yield break;
			}
			// Gap between the ledge top here and the current ground; a top of 2.5 over ground at 2
			// gives 0.5, so with maxJumpDistance 1 the jump height is 12 + 0.5 × 3 = 13.5.
			float heightToJump = wallCollider.GetMyHeightAt(myTransform.position) - myPhysics.currentGroundHeight;
			if (heightToJump <= maxJumpDistance && canJumpOverPits && jumpWhenIdleSearching)
			{
				jumpHeight = 12f + heightToJump * 3f;
				yield return JumpTowards(GetPlayerDirection(), basicJumpSpeed, jumpHeight);
				followPlayer = false;
				yield return gameTime.WaitForSeconds(0.2f);
			}
			else
			{
				yield return CircleAroundWall(wallHit);
			}
		}
		yield return AfterCheckingForWalls();
	}
	
	/// <summary>
	/// Stops the idle search and animation loops, halts movement and shows idle; it is virtual so
	/// subclasses can change what follows a wall check.
	/// </summary>
	public virtual IEnumerator AfterCheckingForWalls()
	{
		if (idleSearchingCoroutine != null)
		{
			StopCoroutine(idleSearchingCoroutine);
		}
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation();
		yield return null;
	}

	private GameObject enemyReactionInstance;
	
	private bool lastReactionWasPlayerDetected;

	private bool hadDoubtAtLeastOnce;
	
	/// <summary>
	/// Polls every 0.1 s until the player is in sight, starting the idle search once when a wall
	/// hides the player. It ends through AfterCheckingForWalls, which also stops the idle search,
	/// when the ray is clear, a slope is climbable, or a short ledge is in jump reach; taller
	/// ledges in reach are jumped onto.
	/// </summary>
	public IEnumerator SearchingForPlayer()
	{
		lastReactionWasPlayerDetected = false;
		idleSearching = false;
		myAnimator.lastPlayedAnimation = "";
		if (idleSearchingCoroutine != null)
		{
			StopCoroutine(idleSearchingCoroutine);
		}
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		while (true)
		{
			GetNearestPlayer();
			// The ray covers the whole distance to the player, unlike the 4-unit limit in
			// CheckForWalls.
			RaycastHit2D wallHit = PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, GetPlayerDirection(), myPhysics.globalHeight, Mathf.Clamp(GetPlayerDistance(), 0f, GetPlayerDistance()), true, myPhysics.currentElevatedGround);
			if (wallHit.collider != null)
			{
				ElevatedGround wallCollider = wallHit.transform.GetComponent<ElevatedGround>();
				if (wallCollider == null)
				{
					if (!idleSearching)
					{
						PlayerHidden();
						idleSearchingCoroutine = StartCoroutine(IdleSearchingCoroutine());
					}
					yield return gameTime.WaitForSeconds(0.1f);
					continue;
				}
				if (wallCollider.slope || myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.slope)
				{
					if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.slope)
					{
						PlayerDetected();
						yield return AfterCheckingForWalls();
						break;
					}
					if (wallCollider.GetMyHeightAt(myTransform.position) < wallCollider.height + wallCollider.slopeHeightVertical)
					{
						PlayerDetected();
						yield return AfterCheckingForWalls();
						break;
					}
				}
				float heightToJump = wallCollider.GetMyHeightAt(myTransform.position) - myPhysics.currentGroundHeight;
				// Ledges shorter than 1.5 within jump reach count as not hiding the player.
				if ((wallCollider.Zsize < 1.5f) && heightToJump <= maxJumpDistance)
				{
					PlayerDetected();
					yield return AfterCheckingForWalls();
					break;
				}
				if (heightToJump <= maxJumpDistance && jumpWhenIdleSearching)
				{
					yield return gameTime.WaitForSeconds(0.5);
					jumpHeight = 12f + heightToJump * 3f;
					yield return JumpTowards(GetPlayerDirection(), basicJumpSpeed, jumpHeight);
					followPlayer = false;
					yield return gameTime.WaitForSeconds(0.2f);
				}
				else if (!idleSearching)
				{
					PlayerHidden();
					idleSearchingCoroutine = StartCoroutine(IdleSearchingCoroutine());
				}
			}
			else
			{
				PlayerDetected();
				yield return AfterCheckingForWalls();
				break;
			}
			yield return gameTime.WaitForSeconds(0.1f);
		}
		// After a detection the enemy faces the player and makes a small hop in place (heightDelta
		// 10) with a 0.75 s pause.
		if (lastReactionWasPlayerDetected && surpriseWhenDetectPlayer)
		{
			PlayIdleAnimation();
			FaceNearestPlayer();
			myPhysics.delta = Vector3.zero;
			myPhysics.heightDelta = 10f;
			yield return gameTime.WaitForSeconds(0.75);
		}
	}
	
	/// <summary>
	/// Shows the found icon only on a change from undetected, and not within 0.5 s of enabling; any
	/// previous icon is destroyed first so one shows at a time, placed above the sprite at the
	/// body's Zsize plus 0.125.
	/// </summary>
	public void PlayerDetected()
	{
		if (!playerDetected && Time.time - lastEnabledTime > 0.5f)
		{
			if (enemyReactionInstance != null)
			{
				Destroy(enemyReactionInstance);
			}
			enemyReactionInstance = Instantiate(PseudoSingleton<Lists>.instance.playerFoundReaction, myAnimator.mySpriteRenderer.transform.parent);
			enemyReactionInstance.transform.localPosition = new Vector3(0f, myPhysics.Zsize + 0.125f, 0f);
			lastReactionWasPlayerDetected = true;
		}
		playerDetected = true;
	}
	
	private bool playerDetected;

	/// <summary>
	/// Shows the doubt icon when the player had been detected, or always when forced, with the same
	/// 0.5 s grace; setting hadDoubtAtLeastOnce makes each later idle search walk repeat the doubt
	/// icon.
	/// </summary>
	public void PlayerHidden(bool forceEffect = false)
	{
		if ((playerDetected || forceEffect) && Time.time - lastEnabledTime > 0.5f)
		{
			hadDoubtAtLeastOnce = true;
			if (enemyReactionInstance != null)
			{
				Destroy(enemyReactionInstance);
			}
			enemyReactionInstance = Instantiate(PseudoSingleton<Lists>.instance.doubtReaction, myAnimator.mySpriteRenderer.transform.parent);
			enemyReactionInstance.transform.localPosition = new Vector3(0f, myPhysics.Zsize + 0.125f, 0f);
		}
		lastReactionWasPlayerDetected = false;
		playerDetected = false;
	}
	
	/// <summary>
	/// Speed for idle search walks and wall circling; zero or less makes CircleAroundWall return
	/// right after its exception hook.
	/// </summary>
	[HideInInspector]
	public float playerSearchSpeed;
	
	/// <summary>
	/// Zero or less turns the idle search into turning in place with no walking.
	/// </summary>
	public float walkDurationWhenSearchingForPlayer = 1f;
	
	/// <summary>
	/// Gates ledge jumps in CheckForWalls and SearchingForPlayer and the jumps inside the pit loop
	/// of CheckForWalls.
	/// </summary>
	public bool jumpWhenIdleSearching = true;
	
	/// <summary>
	/// When true, SearchingForPlayer ends a detection with the surprise hop.
	/// </summary>
	public bool surpriseWhenDetectPlayer = true;
	
	protected Coroutine idleSearchingCoroutine;
	
	public bool idleSearching;
	
	/// <summary>
	/// Cycle while idleSearching stays true: stand 2 s, flip the sprite, stand 2 s, then walk for
	/// walkDurationWhenSearchingForPlayer in a random direction; BasicAnimationCoroutine animates
	/// throughout.
	/// </summary>
	private IEnumerator IdleSearchingCoroutine()
	{
		// Making y non-positive keeps it below backAnimationValue, so the basic loop picks
		// front-facing clips.
		facingDirection.y = -Mathf.Abs(facingDirection.y);
		idleSearching = true;
		myPhysics.delta = Vector3.zero;
		followPlayer = false;
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		basicAnimationCoroutine = StartCoroutine(BasicAnimationCoroutine());
		while (idleSearching)
		{
			myPhysics.delta = Vector3.zero;
			followPlayer = false;
			yield return gameTime.WaitForSeconds(2.0);
			myAnimator.SetFlipX(!myAnimator.mySpriteRenderer.flipX);
			yield return gameTime.WaitForSeconds(2.0);
			if (walkDurationWhenSearchingForPlayer > 0f)
			{
				// If both components come out zero, normalizing gives zero and the walk becomes a
				// standstill.
				Vector3 direction = new Vector3(PseudoSingleton<Helpers>.instance.RandomDirection() * UnityEngine.Random.value, PseudoSingleton<Helpers>.instance.RandomDirection() * UnityEngine.Random.value, 0f).normalized;
				int i = 0;
				while (i < 10)
				{
					// Up to 10 random directions are tried for one with no obstacle within 4
					// units; if all are blocked, the last direction generated is used unchecked.
					RaycastHit2D wallHit = PseudoSingleton<Helpers>.instance.WorldRaycast 
						(
							myTransform.position, 
							direction, 
							myPhysics.globalHeight, 
							4f, true, 
							myPhysics.currentElevatedGround
						);
					if (wallHit.collider == null)
					{
						break;
					}
					direction = new Vector3(PseudoSingleton<Helpers>.instance.RandomDirection() * UnityEngine.Random.value, PseudoSingleton<Helpers>.instance.RandomDirection() * UnityEngine.Random.value, 0f).normalized;
					
					i = i + 1;
				}
				myPhysics.delta = direction * playerSearchSpeed;
				FaceWalkingDirection();
				yield return gameTime.WaitForSeconds(walkDurationWhenSearchingForPlayer);
				if (hadDoubtAtLeastOnce)
				{
					PlayerHidden(true);
				}
			}
		}
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
	}
	
	/// <summary>
	/// Picks a jump waypoint closer to the player than the enemy is: until one is accepted any such
	/// candidate qualifies, after that only nearer ones within 6 units of the enemy. The result
	/// aims 6.85 units from the enemy toward it, or toward the player when none qualifies; enemy at
	/// (0,0) with waypoint (2,0) gives (6.85,0). Vector3.zero means none.
	/// </summary>
	public Vector3 GetJumpPoint()
	{
		Vector3 waypointPosition = Vector3.zero;
		Vector3 playerPosition = GetNearestPlayer().transform.position;
		Vector3 correctedJumpPoint = Vector3.zero;
		foreach (Vector3 jumpPoint in JumpWaypoints.jumpPointsList)
		{
			if (waypointPosition == Vector3.zero || Vector3.Distance(jumpPoint, playerPosition) < Vector3.Distance(waypointPosition, playerPosition) && Vector3.Distance(jumpPoint, transform.position) < 6f)
			{
				if (Vector3.Distance(transform.position, playerPosition) > Vector3.Distance(jumpPoint, playerPosition))
				{
					waypointPosition = jumpPoint;
					correctedJumpPoint = myTransform.position + (waypointPosition - myTransform.position).normalized * 6.85f;
				}
			}
		}
		// On shared elevated ground no jump is needed, so none is returned.
		if (InTheSameGroundAsPlayer() && myPhysics.currentElevatedGround != null)
		{
			return Vector3.zero;
		}
		if (waypointPosition == Vector3.zero)
		{
			Vector3 playerDirection = playerPosition - myTransform.position;
			playerDirection = playerDirection.normalized;
			correctedJumpPoint = myTransform.position + playerDirection * 6.85f;
		}
		if (correctedJumpPoint != Vector3.zero && ValidJumpPoint(correctedJumpPoint))
		{
			return correctedJumpPoint;
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// True when both reference the same elevated ground, including both having none, or when
	/// PlatformGroups exists and places both grounds in the same group.
	/// </summary>
	public bool InTheSameGroundAsPlayer()
	{
		if (myPhysics.currentElevatedGround == GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround)
		{
			return true;
		}
		if (PseudoSingleton<PlatformGroups>.instance != null && PseudoSingleton<PlatformGroups>.instance.GetGroup(myPhysics.currentElevatedGround) == PseudoSingleton<PlatformGroups>.instance.GetGroup(GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Valid when no layer-8 collider covers the point, or when some non-hazard ground there has
	/// its top below the enemy's height plus 0.5 or is an infinity wall; at height 2 a floor at
	/// height 1 with Zsize 1 (top 2) passes because 2 &lt; 2.5.
	/// </summary>
	public bool ValidJumpPoint(Vector3 targetJumpPoint)
	{
		Collider2D[] overlapTest = Physics2D.OverlapPointAll(targetJumpPoint, 1 << 8);
		foreach (Collider2D collider in overlapTest)
		{
			ElevatedGround floor = collider.GetComponent<ElevatedGround>();
			if (!floor.hole && !floor.deepWater && !floor.spikes)
			{
				if (floor.Zsize + floor.height < myPhysics.globalHeight + 0.5f || floor.infinityWall)
				{
					return true;
				}
			}
		}
		if (overlapTest.Length == 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Horizontal speed used for ledge jumps in CheckForWalls and SearchingForPlayer.
	/// </summary>
	protected float basicJumpSpeed;
	
	[HideInInspector]
	public bool canJumpOverPits = true;
	
	/// <summary>
	/// Base clip names used by BasicAnimationCoroutine, JumpTowards and PlayIdleAnimation; a BACK
	/// suffix is tried when facing upward.
	/// </summary>
	[HideInInspector]
	public string basicIdleAnimation = "Idle";
	[HideInInspector]
	public string basicMovementAnimation = "Moving";
	[HideInInspector]
	public string prepareJumpAnimation = "PrepareJump";
	[HideInInspector]
	public string basicJumpingAnimation = "Jumping";
	[HideInInspector]
	public string landingAnimation = "Landing";

	/// <summary>
	/// currentAnimation is shared by BasicAnimationCoroutine and JumpTowards; lastAnimation is
	/// reset each time the basic loop starts.
	/// </summary>
	private string currentAnimation;
	private string lastAnimation;

	protected SpriteAnimator basicAnimationsAnimator;
	
	/// <summary>
	/// Virtual so a subclass can play basic clips on an animator other than myAnimator.
	/// </summary>
	public virtual void SetBasicAnimationsAnimator()
	{
		basicAnimationsAnimator = myAnimator;
	}
	
	/// <summary>
	/// Every 0.075 s picks jumping when heightDelta is non-zero, moving when delta is non-zero,
	/// else idle, adds BACK when facing up and such a clip exists, and switches only when the
	/// choice changed and the clip exists. A jump clip plays once and the loop waits in 0.025 s
	/// steps until landing.
	/// </summary>
	public virtual IEnumerator BasicAnimationCoroutine()
	{
		SetBasicAnimationsAnimator();
		lastAnimation = "";
		while (true)
		{
			currentAnimation = "";
			if (myPhysics.heightDelta != 0f)
			{
				currentAnimation = basicJumpingAnimation;
			}
			else if (myPhysics.delta != Vector3.zero)
			{
				currentAnimation = basicMovementAnimation;
			}
			else
			{
				currentAnimation = basicIdleAnimation;
			}
			if (facingDirection.y > backAnimationValue && basicAnimationsAnimator.AnimationExists(currentAnimation + "BACK"))
			{
				currentAnimation += "BACK";
			}

			if (lastAnimation != currentAnimation && basicAnimationsAnimator.AnimationExists(currentAnimation))
			{
				if (myPhysics.heightDelta != 0f)
				{
					lastAnimation = currentAnimation;
					basicAnimationsAnimator.PlayAnimationOnce(currentAnimation);
					while (myPhysics.heightDelta != 0f)
					{
						yield return gameTime.WaitForSeconds(0.025);
					}
				}
				else if (basicAnimationsAnimator.lastPlayedAnimation != currentAnimation)
				{
					lastAnimation = currentAnimation;
					basicAnimationsAnimator.PlayAnimationLoop(currentAnimation);
				}
			}
			yield return gameTime.WaitForSeconds(0.075f);
		}
	}

	public bool fellInHole;
	public bool spiked;
	
	/// <summary>
	/// Shared by all enemies; the fifth and every later ordinary hole fall request the
	/// EnemiesInHole achievement.
	/// </summary>
	public static int numberOfEnemiesInHole;
	
	/// <summary>
	/// Jumps toward a point at a fixed speed and height of 13, ignoring basicJumpSpeed and
	/// jumpHeight.
	/// </summary>
	public virtual IEnumerator JumpAt(Vector3 position)
	{
		Vector3 jumpDirection = position - myTransform.position;
		jumpDirection.z = 0f;
		yield return JumpTowards(jumpDirection.normalized, 13f, 13f, true, true);
	}
	
	public virtual void PlayJumpSound()
	{
	}
	
	public virtual void PlayLandingSound()
	{
	}
	
	/// <summary>
	/// Takes control of movement: kills the delta tween and basic loop, optionally plays the
	/// prepare clip standing still, then sets heightDelta and re-applies direction × jumpSpeed
	/// every 0.05 s so horizontal speed stays constant through the arc. Landing plays a landing
	/// clip, then idle, and hands movement back.
	/// </summary>
	public virtual IEnumerator JumpTowards(Vector3 direction, float jumpSpeed, float thisJumpHeight, bool preAnimation = true, bool faceJumpDirection = true, bool playBigSmokes = false, bool floaterEnemy = false)
	{
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		followPlayer = false;
		if (faceJumpDirection)
		{
			FacePoint(myTransform.position + direction);
		}
		if (!string.IsNullOrEmpty(prepareJumpAnimation) && basicAnimationsAnimator.AnimationExists(prepareJumpAnimation) && preAnimation)
		{
			myPhysics.delta = Vector3.zero;
			myPhysics.heightDelta = 0f;
			currentAnimation = prepareJumpAnimation;
			if (facingDirection.y > 0.25f && basicAnimationsAnimator.AnimationExists(currentAnimation + "BACK"))
			{
				currentAnimation += "BACK";
			}
			basicAnimationsAnimator.StopAllAnimations();
			yield return basicAnimationsAnimator.PlayAnimation(currentAnimation);
		}
		if (!string.IsNullOrEmpty(basicJumpingAnimation) && basicAnimationsAnimator.AnimationExists(basicJumpingAnimation))
		{
			currentAnimation = basicJumpingAnimation;
			if (facingDirection.y > 0.25f && basicAnimationsAnimator.AnimationExists(currentAnimation + "BACK"))
			{
				currentAnimation += "BACK";
			}
			basicAnimationsAnimator.PlayAnimationLoop(currentAnimation);
		}
		myPhysics.heightDelta = thisJumpHeight;
		myPhysics.delta = direction * jumpSpeed;
		PlayJumpSound();

		if (playBigSmokes)
		{
			PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics)
				.GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(myPhysics.delta.normalized));
		}

		// Floater enemies also stop once descending (heightDelta at most 0) within 0.1 of the
		// ground, and they skip the landing clip.
		while (myPhysics.heightDelta != 0f && (!floaterEnemy || myPhysics.heightDelta > 0 || myPhysics.globalHeight > 0.1f))
		{
			myPhysics.delta = direction * jumpSpeed;
			yield return gameTime.WaitForSeconds(0.05f);
		}
		myPhysics.delta = Vector3.zero;
		myPhysics.heightDelta = 0f;
		if (!string.IsNullOrEmpty(landingAnimation) && basicAnimationsAnimator.AnimationExists(landingAnimation) && !floaterEnemy)
		{
			PlayLandingSound();
			// Landing is called directly here with the zeroed heightDelta as well as through the
			// physics landedDelegate.
			Landing(myPhysics.heightDelta);
			currentAnimation = landingAnimation;
			if (facingDirection.y > 0.25f && basicAnimationsAnimator.AnimationExists(currentAnimation + "BACK"))
			{
				currentAnimation += "BACK";
			}

			if (playBigSmokes)
			{
				// The right-facing puff is shifted one unit left and the left-facing one one unit
				// right.
				DynamicSmokeObject smokeRight = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
					.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
				smokeRight.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right));
				smokeRight.transform.position += Vector3.left;

				DynamicSmokeObject smokeLeft = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
					.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
				smokeLeft.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left));
				smokeLeft.transform.position += Vector3.right;
			}

			basicAnimationsAnimator.StopAllAnimations();
			yield return basicAnimationsAnimator.PlayAnimation(currentAnimation);
		}

		PlayIdleAnimation();
		followPlayer = true;
	}
	
	/// <summary>
	/// Landing handler, also subscribed to the physics body: hazard ground triggers FallOnHole, a
	/// low crate platform (Zsize under 1.5) holding a crate hits that crate, and bamboo is hit with
	/// this transform.
	/// </summary>
	public virtual void Landing(float value)
	{
		if (myPhysics.currentElevatedGround != null)
		{
			if (myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater || myPhysics.currentElevatedGround.spikes)
			{
				FallOnHole();
			}
			if (myPhysics.currentElevatedGround.Zsize < 1.5f && myPhysics.currentElevatedGround.GetComponent<HoldableCratePlatform>() != null && myPhysics.currentElevatedGround.GetComponent<HoldableCratePlatform>().myCrate != null)
			{
				myPhysics.currentElevatedGround.GetComponent<HoldableCratePlatform>().myCrate.GotHit(null);
			}
			if (myPhysics.currentElevatedGround.GetComponent<BambooController>() != null)
			{
				myPhysics.currentElevatedGround.GetComponent<BambooController>().GotHit(base.transform);
			}
		}
	}
	
	/// <summary>
	/// Spikes kill once through ReduceLife 99999 credited to the nearest player's melee collider,
	/// pushing back at 10 when still, and return without DeathByHole. Deep water hides the sprite
	/// and spawns a splash copying this body; other holes count toward the achievement and play a
	/// fall animation. Both of those end in DeathByHole.
	/// </summary>
	public virtual void FallOnHole()
	{
		if (myPhysics.currentElevatedGround.spikes)
		{
			if (!spiked && !dead)
			{
				spiked = true;
				FaceNearestPlayer();
				if (myPhysics.delta == Vector3.zero)
				{
					myPhysics.delta = -facingDirection * 10f;
				}
				myHitBox.ReduceLife(99999, nearestPlayer.myCharacter.meeleAttackCollider.GetComponent<Atributes>());
			}
			return;
		}
		else if (myPhysics.currentElevatedGround.deepWater)
		{
			basicAnimationsAnimator.StopAllAnimations();
			basicAnimationsAnimator.StopAllCoroutines();
			basicAnimationsAnimator.mySpriteRenderer.sprite = null;
			GameObject temp = Instantiate(PseudoSingleton<Lists>.instance.waterOrLavaSplosh(myPhysics.currentElevatedGround));
			temp.GetComponent<SortingObject>().CopyOtherObject(myPhysics);
		}
		else
		{
			numberOfEnemiesInHole++;
			if (numberOfEnemiesInHole >= 5)
			{
				PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("EnemiesInHole");
			}
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fallingSound);
			Component holeAnimation = ObjectPoolManager.instance.ActivateSortingObjectPool("ObjectFallAnimation", false, myPhysics);

			// The pooled fall object's first clip takes this enemy's Hole sprites and frame times,
			// so one pooled fall animation serves every enemy type.
			holeAnimation.GetComponent<SpriteAnimations>().animationList[0].sprites = basicAnimationsAnimator.GetAnimation("Hole").sprites;
			holeAnimation.GetComponent<SpriteAnimations>().animationList[0].frameTimes = basicAnimationsAnimator.GetAnimation("Hole").frameTimes;

			holeAnimation.gameObject.SetActive(true);
			holeAnimation.GetComponent<SpriteAnimator>().PlayAnimationOnce("Fall");
		}
		DeathByHole();
	}
	
	/// <summary>
	/// Drops coins and advances the drop index without dropping an item, empties life and shows the
	/// bar, sets fellInHole before registering the death, then stops everything and disables the
	/// object.
	/// </summary>
	public virtual void DeathByHole()
	{
		myHitBox.DropCoin(myHitBox.dropValue);
		AddDropInfoIndex();
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		// Subtracts only while life is positive; life 30 becomes -99969.
		if (myHitBox.myAtributes.life > 0)
		{
			myHitBox.myAtributes.life -= 99999;
			EnemyLifeBarPool.instance.ApplyLifeBar(myHitBox.myAtributes, false, 5f);
		}
		AudioController.Play(enemyDeathVoice);
		fellInHole = true;
		if (registerOnDeceasedEnemyList)
		{
			PseudoSingleton<LevelController>.instance.AddDeceasedEnemyToList(this);
		}
		StopAllStatus();
		if (idleSearchingCoroutine != null)
		{
			StopCoroutine(idleSearchingCoroutine);
		}
		StopAllCoroutines();
		dead = true;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Pillar-breaking enemies attack destructible blockers instead. Otherwise it backs off along
	/// the hit normal for 0.5 s, picks a turning direction around the wall from the player's
	/// position, and walks perpendicular for up to 4 s, re-aiming every 0.3 s. If delta changed
	/// during a step it reverses once and returns after 0.5 s; it stops early when the ray to the
	/// player is clear or blocked only by ground at most 1 unit up.
	/// </summary>
	public virtual IEnumerator CircleAroundWall(RaycastHit2D blockWall)
	{
		Debug.Log("Circling around wall");
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		if (destroyPillars)
		{
			Atributes wallAtributes = blockWall.collider.gameObject.GetComponent<Atributes>();
			if (wallAtributes != null && wallAtributes.myType == HitObjectType.DestructableObject)
			{
				yield return AttackCoroutine(wallAtributes.myOwner, 10f, 0.2f, 0.2f, true, 29f, 0.75f, 0.45f, 0.7f, 1, true, 0f, false, true, true);
				yield break;
			}
		}
		yield return CircleAroundWallException(blockWall.transform.GetComponent<ElevatedGround>());
		if (playerSearchSpeed <= 0f)
		{
			yield break;
		}
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		basicAnimationCoroutine = StartCoroutine(BasicAnimationCoroutine());
		followPlayer = false;
		myPhysics.delta = (Vector3)blockWall.normal * playerSearchSpeed;
		FaceWalkingDirection();
		yield return gameTime.WaitForSeconds(0.5);
		int rotationDirection = PseudoSingleton<Helpers>.instance.ClockWiseOrCounterClockWise(myTransform.position, blockWall.transform.position, GetNearestPlayer().transform.position);
		Vector3 originalDelta = Vector3.zero;
		float startingTime = Time.time;
		while (Time.time - startingTime < 4f)
		{
			myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, blockWall.transform.position, rotationDirection) * playerSearchSpeed;
			originalDelta = myPhysics.delta;
			FaceWalkingDirection();
			yield return gameTime.WaitForSeconds(0.3f);
			if (myPhysics.delta != originalDelta)
			{
				Debug.Log("delta changed :o");
				rotationDirection *= -1;
				myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, blockWall.transform.position, rotationDirection) * playerSearchSpeed;
				FaceWalkingDirection();
				yield return gameTime.WaitForSeconds(0.5);
				yield break;
			}
			blockWall = PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, GetPlayerDirection(), myPhysics.globalHeight, GetPlayerDistance());
			if (blockWall.collider == null || blockWall.collider != null && blockWall.transform.GetComponent<ElevatedGround>() != null && blockWall.transform.GetComponent<ElevatedGround>().GetMyHeightAt(myTransform.position) - myPhysics.currentGroundHeight <= 1f)
			{
				yield return gameTime.WaitForSeconds(0.2f);
				myPhysics.delta = Vector3.zero;
				Debug.Log("Found player");
				break;
			}
		}
		followPlayer = true;
	}
	
	/// <summary>
	/// Width of the red trails started by knockback, attacks and dashes.
	/// </summary>
	[HideInInspector]
	public float trailWidth = 0.75f;
	
	/// <summary>
	/// Deactivates every attack hit box; StopAllStatus and the end of each attack's collision
	/// window call it.
	/// </summary>
	public void ClearAllHitBoxes()
	{
		for (int i = 0; i < myAttackHitBoxes.Length; i++)
		{
			myAttackHitBoxes[i].targetHitBox.SetActive(false);
		}
	}
	
	/// <summary>
	/// Pairs of animation name and hit box object; ApplyHitBox enables the first entry whose name
	/// matches.
	/// </summary>
	public AnimationHitBoxes[] myAttackHitBoxes;
	
	/// <summary>
	/// Mirrors the hit box with a negative x scale when facing left, matching the flipped sprite.
	/// </summary>
	public void ApplyHitBox(string animationName)
	{
		for (int i = 0; i < myAttackHitBoxes.Length; i++)
		{
			if (myAttackHitBoxes[i].animationName == animationName)
			{
				if (facingDirection.x < 0f)
				{
					myAttackHitBoxes[i].targetHitBox.transform.localScale = new Vector3(-1f, 1f, 1f);
				}
				else
				{
					myAttackHitBoxes[i].targetHitBox.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				myAttackHitBoxes[i].targetHitBox.SetActive(true);
				break;
			}
		}
	}
	
	/// <summary>
	/// Shared by all enemies, so AttackCoroutine keeps attacks that register here at least 0.75 s
	/// apart across enemies.
	/// </summary>
	public static float lastAttackTime;
	
	[FMODUnity.EventRef]
	public string enemyPrepareAttackSound;

	[FMODUnity.EventRef]
	public string attackSound;
	
	/// <summary>
	/// Detaches still-burning flames, hides shock particles, updates the level's death position and
	/// places a pooled corpse from the Corpses sheet; CheckIfEnemyIsDead calls it before the
	/// animator may be cached, hence the fallback fetch.
	/// </summary>
	public virtual void SetCorpse(bool neverFlip = false)
	{
		if (burned)
		{
			DeparentBurnParticles();
		}
		if (eletricized)
		{
			currentEletricParticle.gameObject.SetActive(false);
		}
		PseudoSingleton<LevelController>.instance.UpdateDeathPosition(this);
		if (basicAnimationsAnimator == null)
		{
			SetBasicAnimationsAnimator();
		}
		ObjectPoolManager.instance.ActivateSortingObjectPool("Corpse", false, myPhysics, true).GetComponent<EnemyCorpse>().ApplyCorpse(basicAnimationsAnimator.GetAnimationSheet("Corpses"), myPhysics, burned, neverFlip);
	}
	
	/// <summary>
	/// Leaves the flames behind at the shadow position with a flattened shape (Y scale 0.25) and
	/// stops them over 0.75 s.
	/// </summary>
	public void DeparentBurnParticles(float additionalTime = 3f)
	{
		if (currentFireParticle == null)
		{
			return;
		}
		currentFireParticle.transform.position = myPhysics.shadowSprite.transform.position;
		currentFireParticle.transform.parent = null;
		currentFireParticle.transform.localEulerAngles = Vector3.zero;
		ParticleSystem.ShapeModule module = currentFireParticle.GetComponent<ParticleSystem>().shape;
		module.scale = new Vector3(module.scale.x, 0.25f, module.scale.z);
		currentFireParticle.GetComponent<FireParticle>().StopParticles(0.75f);
	}
	
	/// <summary>
	/// Virtual hook that CircleAroundWall yields on before walking; this version waits one frame.
	/// </summary>
	public virtual IEnumerator CircleAroundWallException(ElevatedGround targetGround)
	{
		yield return null;
	}
	
	public virtual void WaitForAttackEnded()
	{
	}
	
	/// <summary>
	/// Sequence: wait for the shared 0.75 s rhythm, face the target (nearest player if none), play
	/// PrepareAttack&lt;ID&gt;, optionally dash backwards, wait prepareAtkT, face again, play
	/// Attack&lt;ID&gt; with a 0.2 s red tint, lunge at atkDelta, enable the hit box for colisT,
	/// then wait afterT. With defaults and no dash: 0.4 + 0.2 + 0.45 + 0.7 = 1.75 s after the
	/// rhythm wait.
	/// </summary>
	public virtual IEnumerator AttackCoroutine(SortingObject target = null, float initialDashSpeed = 0f, float initialDashT = 0f, float prepareAtkT = 0.4f, bool smoke = true, float atkDelta = 29f, float atkDeltaT = 0.75f, float colisT = 0.45f, float afterT = 0.7f, int attackID = 1, bool playTrail = true, float heightDelta = 0f, bool dontRegisterAttack = false, bool playIdleAfter = true, bool waitForAttackRythm = true)
	{
		if (waitForAttackRythm)
		{
			while (Time.time - lastAttackTime < 0.75f)
			{
				yield return gameTime.WaitForSeconds(0.1f);
			}
			WaitForAttackEnded();
		}
		// Unregistered attacks still wait for the rhythm but do not delay other enemies.
		if (dontRegisterAttack == false)
		{
			lastAttackTime = Time.time;
		}
		if (idleSearchingCoroutine != null)
		{
			StopCoroutine(idleSearchingCoroutine);
		}
		if (basicAnimationCoroutine != null)
		{
			StopCoroutine(basicAnimationCoroutine);
		}
		preparingAttack = true;
		if (target == null)
		{
			target = FaceNearestPlayer();
		}
		else
		{
			FacePoint(target.myTransform.position);
		}
		if (facingDirection.y > backAnimationValue && basicAnimationsAnimator.AnimationExists("PrepareAttackBACK" + attackID))
		{
			basicAnimationsAnimator.PlayAnimationOnce("PrepareAttackBACK" + attackID);
		}
		else
		{
			basicAnimationsAnimator.PlayAnimationOnce("PrepareAttack" + attackID);
		}
		PrepareAttackSound();
		myPhysics.delta = Vector3.zero;
		followPlayer = false;
		if (initialDashSpeed > 0f)
		{
			FacePoint(target.myTransform.position);
			myPhysics.delta = facingDirection;
			// Negative speed sends the dash away from the target, easing to zero over
			// initialDashT.
			myPhysics.delta = myPhysics.delta.normalized * -initialDashSpeed;
			if (playTrail)
			{
				if (currentTrail != null)
				{
					currentTrail.Stop(myPhysics);
				}
				currentTrail = TrailController.trailPool.activateObject(true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, initialDashT, Color.red, trailWidth, 0, myPhysics);
			}
			if (deltaTween != null)
			{
				deltaTween.Kill();
			}
			deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
			{
				myPhysics.delta = x;
			}, Vector3.zero, initialDashT).SetEase(Ease.OutSine);
			yield return gameTime.WaitForSeconds(initialDashT);
		}
		yield return gameTime.WaitForSeconds(prepareAtkT);
		if (target == null)
		{
			target = FaceNearestPlayer();
		}
		else
		{
			FacePoint(target.myTransform.position);
		}
		if (facingDirection.y > backAnimationValue && basicAnimationsAnimator.AnimationExists("AttackBACK" + attackID))
		{
			basicAnimationsAnimator.PlayAnimationOnce("AttackBACK" + attackID);
		}
		else
		{
			basicAnimationsAnimator.PlayAnimationOnce("Attack" + attackID);
		}	
		basicAnimationsAnimator.mySpriteRenderer.color = Color.red;
		// Uses Unity's WaitForSeconds rather than gameTime.WaitForSeconds used elsewhere.
		yield return new WaitForSeconds(0.2f);
		basicAnimationsAnimator.mySpriteRenderer.color = Color.white;
		if (smoke)
		{
			PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(facingDirection));
		}
		myPhysics.delta = facingDirection * atkDelta;
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
		{
			myPhysics.delta = x;
		}, Vector3.zero, atkDeltaT).SetEase(Ease.OutSine);
		if (playTrail)
		{
			if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics);
			}
			// The trail lasts 80 percent of the lunge easing time.
			currentTrail = TrailController.trailPool.activateObject(true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, atkDeltaT * 0.8f, Color.red, trailWidth, 0, myPhysics);
		}
		preparingAttack = false;
		attacking = true;
		// The enemy can clash only during the collision window; it is cleared with the hit boxes
		// afterward.
		myHitBox.clashable = true;
		AttackSound();
		// Extra vertical speed is applied only when the enemy is on the ground.
		if (myPhysics.height == 0f)
		{
			myPhysics.heightDelta = heightDelta;
		}
		if (facingDirection.y > backAnimationValue && basicAnimationsAnimator.AnimationExists("AttackBACK" + attackID))
		{
			ApplyHitBox("AttackBACK" + attackID);
		}
		else
		{
			ApplyHitBox("Attack" + attackID);
		}
		yield return gameTime.WaitForSeconds(colisT);
		myHitBox.clashable = false;
		ClearAllHitBoxes();
		attacking = false;
		yield return gameTime.WaitForSeconds(afterT);
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		attacking = false;
		if (playIdleAfter)
		{
			PlayIdleAnimation();
		}
		followPlayer = true;
	}
	
	public virtual void PrepareAttackSound()
	{
		AudioController.Play(enemyPrepareAttackSound);
	}
	
	public virtual void AttackSound()
	{
		AudioController.Play(attackSound);
	}
	
	/// <summary>
	/// Any positive stepBackwardsSpeed steps back at a fixed speed of 25 for stepBackwardsT; then
	/// the sprite is tinted blue and the hit box defends for defenseT.
	/// </summary>
	public virtual IEnumerator DefendCoroutine(float stepBackwardsSpeed = 0f, float stepBackwardsT = 0f, float defenseT = 0.4f)
	{
		followPlayer = false;
		FaceNearestPlayer();
		if (stepBackwardsSpeed > 0f)
		{
			myPhysics.delta = facingDirection;
			myPhysics.delta = myPhysics.delta.normalized * -25f;
			deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
			{
				myPhysics.delta = x;
			}, Vector3.zero, stepBackwardsT).SetEase(Ease.OutSine);
			if (facingDirection.y > backAnimationValue && basicAnimationsAnimator.AnimationExists("StepBackwards"))
			{
				basicAnimationsAnimator.PlayAnimationOnce("StepBackwardsBACK");
			}
			else
			{
				basicAnimationsAnimator.PlayAnimationOnce("StepBackwards");
			}
			yield return gameTime.WaitForSeconds(stepBackwardsT);
		}
		basicAnimationsAnimator.mySpriteRenderer.color = Color.blue;
		myHitBox.defending = true;
		if (facingDirection.y > backAnimationValue && basicAnimationsAnimator.AnimationExists("DefendingBack"))
		{
			basicAnimationsAnimator.PlayAnimationOnce("DefendingBACK");
		}
		else
		{
			basicAnimationsAnimator.PlayAnimationOnce("Defending");
		}
		yield return gameTime.WaitForSeconds(defenseT);
		PlayIdleAnimation();
		myHitBox.defending = false;
		basicAnimationsAnimator.mySpriteRenderer.color = Color.white;
		followPlayer = true;
	}
	
	/// <summary>
	/// Bullets and thrown objects are blocked with a sound only; other hits clear stun and defence,
	/// stop all coroutines and counter-attack the attacker.
	/// </summary>
	public virtual void Defended(Atributes hitObject)
	{
		if (hitObject.myType == HitObjectType.PlayerMelee)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.defendedSwordSound);
		}
		else
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.defendedBulletSound);
		}
		if (hitObject.myType == HitObjectType.SmallBullet || hitObject.myType == HitObjectType.DestructableObject)
		{
			return;
		}
		myHitBox.clashable = false;
		myHitBox.stunned = false;
		myHitBox.defending = false;
		StopAllCoroutines();
		StartCoroutine(CounterAttackCoroutine(hitObject.myOwner));
	}
	
	/// <summary>
	/// Keeps defending for 0.3 s, then attacks with short 0.1 s backstep and wind-up, then restarts
	/// AttackCycle.
	/// </summary>
	public virtual IEnumerator CounterAttackCoroutine(SortingObject target)
	{
		followPlayer = false;
		myHitBox.defending = true;
		yield return gameTime.WaitForSeconds(0.3f);
		myHitBox.defending = false;
		yield return AttackCoroutine(target, 0.1f, 0.1f, 0.1f, true, 29f, 0.75f, 0.45f, 0.7f, 1, true, 0f, false, true, true);
		followPlayer = true;
		StopCoroutine("AttackCycle");
		StartCoroutine("AttackCycle");
	}
	
	/// <summary>
	/// Dashes along the facing toward the nearest player; a negative dashSpeed moves away and uses
	/// StepBackwards, so speed -25 facing right gives delta (-25, 0) with smoke pointing left.
	/// </summary>
	public virtual IEnumerator DashCoroutine(bool smoke = true, float dashSpeed = 25f, float dashT = 0.4f, float afterT = 0.1f, bool playTrail = true)
	{
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dashSound);
		followPlayer = false;
		FaceNearestPlayer();
		myPhysics.delta = facingDirection;
		myPhysics.delta = myPhysics.delta.normalized * dashSpeed;
		string animationName = "StepForward";
		if (dashSpeed < 0f)
		{
			animationName = "StepBackwards";
		}
		if (facingDirection.y > backAnimationValue && basicAnimationsAnimator.AnimationExists(animationName + "BACK"))
		{
			basicAnimationsAnimator.PlayAnimationOnce(animationName + "BACK");
		}
		else
		{
			basicAnimationsAnimator.PlayAnimationOnce(animationName);
		}
		if (smoke)
		{
			PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
				.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>()
				.PlaySmoke(Helpers.Get8AxisDirection(facingDirection * Mathf.Sign(dashSpeed)));
		}
		deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
		{
			myPhysics.delta = x;
		}, Vector3.zero, dashT).SetEase(Ease.OutSine);
		if (playTrail)
		{
			if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics);
			}
			currentTrail = TrailController.trailPool.activateObject(true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, dashT, Color.red, trailWidth, 0f, myPhysics);
		}
		yield return gameTime.WaitForSeconds(dashT);
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		PlayIdleAnimation();
		yield return gameTime.WaitForSeconds(afterT);
		followPlayer = true;
	}
	
	/// <summary>
	/// Places a pooled smoke under this enemy's parent at originPos, raises its first child by
	/// addedHeight and turns it toward fireDir, enabling that child's second and fourth children
	/// and disabling the first and third. fireDir (1,0) gives angle 90 - 90 = 0, so only the added
	/// 90° about y applies.
	/// </summary>
	public void SpawnBulletSmokes(Vector3 fireDir, Vector3 originPos, float addedHeight)
	{
		fireDir = fireDir.normalized;
		GameObject temp = ObjectPoolManager.instance.ActivatePoolObject("GunFireSmokes");
		temp.transform.parent = transform.parent;
		temp.transform.position = originPos;
		temp.transform.GetChild(0).transform.localPosition = Vector3.up * addedHeight;
		temp.transform.GetChild(0).eulerAngles = (Mathf.Atan2(fireDir.x, fireDir.y) * Mathf.Rad2Deg - 90f) * Vector3.right;
		temp.transform.GetChild(0).eulerAngles += Vector3.up * 90f;
		temp.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
		temp.transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
		temp.transform.GetChild(0).transform.GetChild(2).gameObject.SetActive(false);
		temp.transform.GetChild(0).transform.GetChild(3).gameObject.SetActive(true);
		temp.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Does not restart the idle clip that is already playing, so repeated calls keep the loop
	/// running smoothly.
	/// </summary>
	public virtual void PlayIdleAnimation()
	{
		if (facingDirection.y > backAnimationValue && basicAnimationsAnimator.AnimationExists(basicIdleAnimation + "BACK"))
		{
			if (basicAnimationsAnimator.lastPlayedAnimation != basicIdleAnimation + "BACK")
			{
				basicAnimationsAnimator.PlayAnimationLoop(basicIdleAnimation + "BACK");
			}
		}
		else if (basicAnimationsAnimator.AnimationExists(basicIdleAnimation))
		{
			if (basicAnimationsAnimator.lastPlayedAnimation != basicIdleAnimation)
			{
				basicAnimationsAnimator.PlayAnimationLoop(basicIdleAnimation);
			}
		}
	}

	/// <summary>
	/// Callbacks for entering and leaving water, typed by the nested WaterDelegate.
	/// </summary>
	public EnemyController.WaterDelegate EnteredWater;
	public EnemyController.WaterDelegate ExitWater;
	[HideInInspector]
	public bool insideWater;
	
	/// <summary>
	/// Per-enemy tuning for statuses: defence percentages, freeze sprite and duration, and particle
	/// position and size.
	/// </summary>
	public SpecialStatusConfig specialStatus;
	
	/// <summary>
	/// Rolls statuses from the hit's percentages with integer rolls 0–99. While frozen or just
	/// unfrozen, freezing bullets refreeze and other hits only cancel the freeze, with no other
	/// rolls. Otherwise a non-stunned enemy freezes when one roll is below freezePossibility and
	/// another exceeds iceDefense; failing that, shock is tried, and fire only if shock failed.
	/// freezePossibility 30 with iceDefense 50 gives 0.30 × 0.49 ≈ 15%.
	/// </summary>
	public void CheckSpecialStatus(Atributes hitObject)
	{
		elementalHitObject = hitObject;
		if (justUnfreeze || frozen)
		{
			if (hitObject.myType == HitObjectType.SmallBullet && hitObject.freezePossibility > 0)
			{
				StopAllStatus();
				StopAllCoroutines();
				Freeze();
				StopCoroutine("FreezeCoroutine");
				StartCoroutine("FreezeCoroutine");
			}
			else
			{
				StopCoroutine("FreezeCoroutine");
				if (justUnfreeze)
				{
					Debug.Log("Unfreeze");
					justUnfreeze = false;
					frozen = false;
				}
			}
			return;
		}
		if (myHitBox == null || !myHitBox.stunned)
		{
			if (UnityEngine.Random.Range(0, 100) < hitObject.freezePossibility && UnityEngine.Random.Range(0, 100) > specialStatus.iceDefense && !frozen && !justUnfreeze)
			{
				StopAllStatus();
				StopAllCoroutines();
				Freeze();
				StopCoroutine("FreezeCoroutine");
				StartCoroutine("FreezeCoroutine");
				return;
			}
		}
		if (UnityEngine.Random.Range(0, 100) < hitObject.eletricPossibility && UnityEngine.Random.Range(0, 100) > specialStatus.eletricDefense)
		{
			myPhysics.StopAllCoroutines();
			// Runs on the physics component, so it survives StopAllCoroutines on this enemy; a new
			// shock stops the physics component's coroutines before restarting.
			myPhysics.StartCoroutine(EletricCoroutine());
		}
		else if (UnityEngine.Random.Range(0, 100) < hitObject.firePossibility || (myHitBox.onlyRecieveDamageFromFire && hitObject.firePossibility > 0))
		{
			// Enemies that only take fire damage skip both fire rolls when the hit carries any
			// fire chance.
			if (UnityEngine.Random.Range(0, 100) > specialStatus.fireDefense || (myHitBox.onlyRecieveDamageFromFire && hitObject.firePossibility > 0))
			{
				// Ten percent of the hit's damage, clamped to 1–999 and truncated: damage 25 gives
				// 2, damage 5 gives 1.
				burnDamage = (int)Mathf.Clamp(hitObject.damage * 0.1f, 1f, 999f);
				myHitBox.myAtributes.StopAllCoroutines();
				// Runs on the hit box's Atributes component, which restarting a burn clears first.
				myHitBox.myAtributes.StartCoroutine(BurnCoroutine());
			}
		}
	}
	
	/// <summary>
	/// Virtual hooks for subclasses; FreezeCoroutine2 and the ice break in
	/// GotHitBounceBackAnimation call Unfreeze.
	/// </summary>
	public virtual void Freeze()
	{
	}
	
	public virtual void Unfreeze()
	{
	}
	
	/// <summary>
	/// Last hit passed to CheckSpecialStatus; FreezeCoroutine2 pushes the enemy away from its
	/// owner.
	/// </summary>
	private Atributes elementalHitObject;
	
	private int burnDamage;
	
	public bool burned;
	
	private GameObject currentFireParticle;
	
	/// <summary>
	/// Ten ticks 0.4 s apart (4 s) each dealing burnDamage credited to the nearest player's melee
	/// collider; the label shows only when not already burning, and a restart replaces the sound
	/// and reuses the particle object.
	/// </summary>
	private IEnumerator BurnCoroutine()
	{
		if (!burned)
		{
			PseudoSingleton<InGameTextController>.instance.ShowText(TranslationSystem.FindTerm("Terms", "Burn").ToUpper(), transform.position + Vector3.up * (myPhysics.globalHeight + myPhysics.Zsize * 1.5f), 1f, ColorNames.Orange, 0f, 1f, true, ColorNames.White, 1f, ColorNames.Black);
		}
		burned = true;
		burningSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		burningSoundInstance.release();
		burningSoundInstance = AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyBurn, 3f, 1f);
		burningSoundInstance.start();
		if (currentFireParticle == null)
		{
			currentFireParticle = Instantiate(PseudoSingleton<Lists>.instance.fireParticle, basicAnimationsAnimator.mySpriteRenderer.transform);
		}
		else
		{
			currentFireParticle.transform.parent = basicAnimationsAnimator.mySpriteRenderer.transform;
			currentFireParticle.gameObject.SetActive(true);
		}
		currentFireParticle.GetComponent<ParticleSystem>().Play();
		currentFireParticle.transform.localPosition = specialStatus.fireParticlePosition - Vector3.forward;
		currentFireParticle.transform.localEulerAngles = Vector3.zero;
		ParticleSystem.MainModule module = currentFireParticle.GetComponent<ParticleSystem>().main;
		module.loop = true;
		ParticleSystem.ShapeModule module2 = currentFireParticle.GetComponent<ParticleSystem>().shape;
		module2.scale = specialStatus.fireParticleSize;
		Debug.Log(currentFireParticle.name);
		for (int i = 0; i < 10; i++)
		{
			yield return gameTime.WaitForSeconds(0.4f);
			myHitBox.ReduceLife(burnDamage, PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).myCharacter.meeleAttackCollider.GetComponent<Atributes>());
		}
		currentFireParticle.GetComponent<ParticleSystem>().Stop();
		burningSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		burningSoundInstance.release();
		burned = false;
		yield break;
	}
	
	public bool eletricized;
	
	private GameObject currentEletricParticle;
	
	/// <summary>
	/// Ten white flashes, one per 0.45 s (4.5 s in all), with no damage here; the label shows only
	/// on a fresh shock.
	/// </summary>
	private IEnumerator EletricCoroutine()
	{
		if (!eletricized)
		{
			PseudoSingleton<InGameTextController>.instance.ShowText(TranslationSystem.FindTerm("Terms", "DefDown").ToUpper(), transform.position + Vector3.up * (myPhysics.globalHeight + myPhysics.Zsize * 1.5f), 1f, ColorNames.Green, 0f, 1f, true, ColorNames.White, 1f, ColorNames.Black);
		}
		electricSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		electricSoundInstance.release();
		electricSoundInstance = AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyElectrified, 3f, 1f);
		electricSoundInstance.start();
		eletricized = true;
		if (currentEletricParticle == null)
		{
			currentEletricParticle = Instantiate(PseudoSingleton<Lists>.instance.eletricParticle, basicAnimationsAnimator.mySpriteRenderer.transform);
		}
		else
		{
			currentEletricParticle.gameObject.SetActive(true);
		}
		currentEletricParticle.GetComponent<ParticleSystem>().Play();
		currentEletricParticle.transform.localPosition = specialStatus.eletricParticlePosition - Vector3.forward;
		currentEletricParticle.transform.localEulerAngles = Vector3.zero;
		ParticleSystem.MainModule module = currentEletricParticle.GetComponent<ParticleSystem>().main;
		module.loop = true;
		ParticleSystem.ShapeModule module2 = currentEletricParticle.GetComponent<ParticleSystem>().shape;
		module2.scale = specialStatus.eletricParticleSize;
		for (int i = 0; i < 10; i++)
		{
			yield return gameTime.WaitForSeconds(0.4f);
			myHitBox.FlashSpritesWhite();
			yield return gameTime.WaitForSeconds(0.05f);
			myHitBox.ApplyOriginalColors();
		}
		currentEletricParticle.GetComponent<ParticleSystem>().Stop();
		electricSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		electricSoundInstance.release();
		eletricized = false;
		yield break;
	}
	
	public bool frozen;
	
	public bool justUnfreeze;
	
	/// <summary>
	/// Waits a frame, stops every coroutine on this component including itself, then starts
	/// FreezeCoroutine2 by name; the current step still runs to its end, so the new coroutine
	/// starts.
	/// </summary>
	private IEnumerator FreezeCoroutine()
	{
		yield return null;
		StopAllStatus();
		StopAllCoroutines();
		StartCoroutine("FreezeCoroutine2");
		yield break;
	}
	
	/// <summary>
	/// Shows the label only on a fresh freeze, pins the freeze sprite, slides away from the hitter
	/// at 20 easing over 0.2 s, holds for freezeTime, shakes, breaks the ice and restarts
	/// AttackCycle.
	/// </summary>
	private IEnumerator FreezeCoroutine2()
	{
		if (!frozen)
		{
			PseudoSingleton<InGameTextController>.instance.ShowText(TranslationSystem.FindTerm("Terms", "Frozen").ToUpper(), transform.position + Vector3.up * (myPhysics.globalHeight + myPhysics.Zsize * 1.5f), 1f, ColorNames.Blue, 0f, 1f, true, ColorNames.White, 1f, ColorNames.Black);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyFrozen, 2f, 1f);
		}
		justUnfreeze = false;
		frozen = true;
		basicAnimationsAnimator.StopAllAnimations();
		basicAnimationsAnimator.mySpriteRenderer.sprite = specialStatus.freezeSprite;
		StopAllStatus();
		myPhysics.delta = Vector3.zero;
		followPlayer = false;
		myPhysics.delta = myPhysics.transform.position - elementalHitObject.myOwner.transform.position;
		myPhysics.delta = myPhysics.delta.normalized * 20f;
		deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
		{
			myPhysics.delta = x;
		}, Vector3.zero, 0.2f).SetEase(Ease.OutSine);
		yield return gameTime.WaitForSeconds(specialStatus.freezeTime);
		// The initial +0.05 makes the shake swing between -0.05 and +0.05 over ten 0.07 s cycles;
		// the final -0.05 puts the sprite back where it started.
		myPhysics.objectSprite.transform.localPosition += Vector3.right * 0.05f;
		for (int i = 0; i < 10; i++)
		{
			myPhysics.objectSprite.transform.localPosition -= Vector3.right * 0.1f;
			yield return gameTime.WaitForSeconds(0.035f);
			myPhysics.objectSprite.transform.localPosition += Vector3.right * 0.1f;
			yield return gameTime.WaitForSeconds(0.035f);
		}
		myPhysics.objectSprite.transform.localPosition -= Vector3.right * 0.05f;
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyFrozenBreak, 2f, 1f);
		ObjectPoolManager.instance.ActivateSortingObjectPool("IceDebris", false, myPhysics).gameObject.SetActive(true);
		Unfreeze();
		StopCoroutine("AttackCycle");
		StartCoroutine("AttackCycle");
		frozen = false;
		yield break;
	}
	
	[HideInInspector]
	public GameObject sploshParticles;
	
	/// <summary>
	/// Holds the enemy type ID and its cyclic item list used by DropItem.
	/// </summary>
	public DropController dropController;
	
	/// <summary>
	/// Skipped during the gym minigame. All enemies of one type share a DropInfo index that cycles
	/// through itemList, so successive kills drop the entries in turn; quest items drop only when
	/// the player has none, except DarkEssence.
	/// </summary>
	public void DropItem()
	{
		if (PseudoSingleton<GymMinigame>.instance != null && PseudoSingleton<GymMinigame>.instance.duringMinigame)
		{
			return;
		}
		if (dropController != null && !string.IsNullOrEmpty(dropController.enemyNameID))
		{
			if (GetEnemyDropInfo() == null)
			{
				InsertNewDropInfo();
			}
			DropInfo temp = GetEnemyDropInfo();
			if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("ScavengerChip") > 0 || PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("ScavengerChip", 1) > 0 || PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip") > 0 || PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip") > 0)
			{
				// With a scavenger or glitch chip equipped, up to four empty or out-of-range slots
				// are skipped; list ["", "Ore", ""] at index 0 moves to index 1 and drops Ore.
				for (int i = 0; (temp.index >= dropController.itemList.Count || string.IsNullOrEmpty(dropController.itemList[temp.index])) && i < 4; i++)
				{
					temp.index++;
					if (temp.index >= dropController.itemList.Count)
					{
						temp.index = 0;
					}
				}
			}
			if (!string.IsNullOrEmpty(dropController.itemList[temp.index]))
			{
				if (dropController.itemList[temp.index] == "DarkEssence" || PseudoSingleton<Helpers>.instance.GetItemObject(dropController.itemList[temp.index]).itemType != ItemType.questItem || PseudoSingleton<Helpers>.instance.PlayerHaveItem(dropController.itemList[temp.index]) == 0)
				{
					GameObject obj = Instantiate(PseudoSingleton<Lists>.instance.materialPrefab);
					obj.GetComponent<TopdownPhysics>().CopyOtherObject(GetComponent<SortingObject>());
					obj.GetComponent<MaterialCollectable>().itemName = dropController.itemList[temp.index];
				}
			}
			AddDropInfoIndex();
		}
	}
	
	/// <summary>
	/// Advances and wraps the shared index; with three items, index 2 goes back to 0.
	/// </summary>
	public void AddDropInfoIndex()
	{
		if (dropController != null && !string.IsNullOrEmpty(dropController.enemyNameID))
		{
			if (GetEnemyDropInfo() == null)
			{
				InsertNewDropInfo();
			}
			DropInfo temp = GetEnemyDropInfo();
			temp.index++;
			if (temp.index >= dropController.itemList.Count)
			{
				temp.index = 0;
			}
		}
	}
	
	/// <summary>
	/// Searches the static drop list by enemyNameID and returns the first match, or null when the
	/// type has no entry yet.
	/// </summary>
	public DropInfo GetEnemyDropInfo()
	{
		foreach (DropInfo dropInfo in LevelController.dropInfo)
		{
			if (dropInfo.enemyNameID == dropController.enemyNameID)
			{
				return dropInfo;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Adds a new entry for this enemy type; callers check GetEnemyDropInfo first so each type gets
	/// one entry.
	/// </summary>
	public void InsertNewDropInfo()
	{
		LevelController.dropInfo.Add(new DropInfo(dropController.enemyNameID));
	}
	
	/// <summary>
	/// Virtual animation hooks played while a hookshot pulls the enemy and after it lets go.
	/// </summary>
	public virtual void GotPulledByHookshotAnimation()
	{
		myAnimator.PlayAnimationLoop("GotHit");
	}
	
	public virtual	void AfterPulledByHookshot()
	{
		myAnimator.PlayAnimationLoop("Idle");
	}
	
	public delegate void WaterDelegate();
}
