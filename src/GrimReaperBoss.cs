/*
 * Runs a boss fight in which the boss teleports between arena points, lunges at the nearest
 * player, launches a separate sickle attack object and activates enemy waves. OnEnable hides the
 * boss and disables its collider. WaitForPlayer then waits for any button release and starts
 * AttackCycle, an endless loop that chains the teleport and attack coroutines. The parry and clash
 * overrides share state with that loop through clashedLast, wasStunned, numberOfParries,
 * lastChosenPoint and teleportAnimationSpeed, and they restart the loop by name. CheckForDeath is
 * polled between steps: at zero life it stops the loop and plays a death sequence with dialogue,
 * and EndBoss then opens the door, grants rewards and deactivates the object.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrimReaperBoss : EnemyController
{
	private bool firstTeleport = false;

	[EventRef]
	public string bossMusic;

	public GameObject downDoor;

	public GameObject bossCameraBounds;

	public GameObject normalCameraBounds;

	public float lowestPos;

	public GameObject myPortrait;

	[EventRef]
	public string teleportOutSound;

	[EventRef]
	public string teleportInSound;

	[EventRef]
	public string sickleSpinSound;

	/// <summary>
	/// Read by EndBoss: when false, the Got10Dust popup is shown before deactivating; when true,
	/// the object deactivates at once.
	/// </summary>
	public bool meteorPopupAppeared;

	public GameObject keyCard;

	/// <summary>
	/// Destroyed by DestroyAllEnemies; null entries are skipped, so entries already destroyed are
	/// harmless.
	/// </summary>
	public GameObject[] myEnemies;

	private bool justAttacked;

	public float teleportAnimationSpeed;

	/// <summary>
	/// AttackCycle sets this true after its first pass, so the gameplay-time-gated opener never
	/// runs on the first pass unless this starts true.
	/// </summary>
	public bool firstCyclePassed;

	public GameObject sickleController;

	/// <summary>
	/// SpawnEnemies activates the last entry, in array order, that is currently inactive.
	/// </summary>
	public GameObject[] spawnWaves;

	private bool firstParry = false;

	public float teleportInPitch;

	public float teleportOutPitch;

	private BasicCharacterCollider lastParryPlayer;

	private bool wasStunned = false;

	private int numberOfParries = 0;

	/// <summary>
	/// Set by ClashedCoroutine; the next AttackCycle teleports out first and replaces the opening
	/// lunge sequence with a sickle attack.
	/// </summary>
	public bool clashedLast = false;

	/// <summary>
	/// TeleportNearPlayer uses UP_RIGHT unless that was the last direction, so the approach
	/// alternates UP_RIGHT, UP_LEFT, UP_RIGHT, and so on.
	/// </summary>
	private AxisDirections lastDirection = AxisDirections.MIDDLE;

	private Vector3 previousDelta;

	public Transform centerPoint;

	public Transform pointsParent;

	/// <summary>
	/// Set by GetNewArenaPoint so the same point is not picked twice in a row; SickleAttack clears
	/// it.
	/// </summary>
	private Transform lastChosenPoint;

	/// <summary>
	/// Counted by SkipCutsceneInput; the third press ends the cutscene.
	/// </summary>
	private int numberOfPresses;

	public override void OnEnable()
	{
		base.OnEnable();
		ClearAllHitBoxes();
		gotHit = false;
		wasStunned = false;
		dontPlayGotHitWhenStunned = true;
		firstTeleport = false;
		// AttackCycle multiplies this by 0.75 at the start of every pass and clamps it to [0.3,
		// 1]. It is not reset on restarts, so it goes 0.8625, 0.647, 0.485, 0.364, then stays at
		// 0.3.
		teleportAnimationSpeed = 1.15f;
		// The boss starts invisible and non-collidable, so the first TeleportToARandomPoint skips
		// TeleportOut, which it only plays while the collider is enabled.
		myPhysics.myCollider.enabled = false;
		myAnimator.mySpriteRenderer.sprite = null;
		combatMusicType = CombatMusic.None;
		// Started by name because StopCoroutine("AttackCycle") in CheckForDeath and
		// ParriedCoroutine can only stop coroutines that were started by name.
		StartCoroutine("WaitForPlayer");
	}

	public IEnumerator WaitForPlayer()
	{
		while (true)
		{
			// Polled every frame on input profile 0; releasing any button starts the fight.
			InputReciever inputController = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0);
			if (inputController.InputUpAnyButton())
			{
				break;
			}
			yield return null;
		}
		StartCoroutine("AttackCycle");
	}

	private void Update()
	{
		myPhysics.SetHeightDelta();
		myPosition = myTransform.position;
		// Collisions are resolved only while stunned or airborne; otherwise the boss moves by
		// delta without collision checks.
		if (myHitBox.stunned || myPhysics.height > 0f)
		{
			DetectCollision(fast: true, ricochetWalls: false, collideWithHole: true);
		}
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	/// <summary>
	/// Called with yield return between most steps; if life is above zero it finishes immediately
	/// and the caller continues.
	/// </summary>
	private IEnumerator CheckForDeath()
	{
		if (myHitBox.myAtributes.life <= 0)
		{
			DestroyAllEnemies();
			StopCoroutine("AttackCycle");
			// Life is refilled to 200 and dead is cleared, so any later CheckForDeath call finds
			// life above zero and does not start this sequence a second time.
			myHitBox.myAtributes.life = 200;
			dead = false;
			if (PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position) != null)
			{
				FacePoint(PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position).transform.position);
			}
			yield return null;
			myHitBox.defending = false;
			myHitBox.stunned = false;
			myAnimator.PlayAnimationLoop("Idle");
			yield return new WaitForSeconds(0.1f);
			// A half-second hit freeze. The wait must be realtime, because a scaled wait would
			// never finish while timeScale is 0.
			Time.timeScale = 0f;
			yield return new WaitForSecondsRealtime(0.5f);
			Time.timeScale = 1f;
			yield return null;
			PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
			yield return new WaitForSeconds(0.1f);
			// Ten bursts with random gaps of 0.1 to 0.35 s, about 1 to 3.5 s in total. BloodHit is
			// placed 1.2 units below the camera view's centre and StarImpact on the boss.
			for (int i = 0; i < 10; i++)
			{
				ObjectPoolManager.instance.ActivatePoolObject("BloodHit", Vector3.zero).transform.position = PseudoSingleton<CameraSystem>.instance.cameraView.transform.position + -PseudoSingleton<CameraSystem>.instance.cameraView.transform.up * 1.2f;
				ObjectPoolManager.instance.ActivatePoolObject("StarImpact", Vector3.zero).transform.position = base.transform.position;
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.35f));
			}
			myAnimator.PlayAnimation("DeathShined");
			yield return new WaitForSeconds(0.9f);
			HelmetBreakSound();
			myAnimator.PlayAnimation("DeathWatching");
			yield return new WaitForSeconds(0.5f);
			PseudoSingleton<CameraSystem>.instance.startShake();
			yield return new WaitForSeconds(0.2f);
			yield return new WaitForSeconds(0.1f);
			PlaySwishhSound();
			yield return new WaitForSecondsRealtime(0.8f);
			myAnimator.PlayAnimationLoop("Invisible");
			yield return new WaitForSeconds(0.2f);
			yield return new WaitForSeconds(0.75f);
			// Waits for the dialogue to close before ending the fight.
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "IntroCutscene15", gameObject, PortraitType.LeftPortrait, myPortrait));
			EndBoss();
		}
	}

	/// <summary>
	/// Reached either at the end of the death sequence or through EndCutscene when the player
	/// skips.
	/// </summary>
	public void EndBoss()
	{
		DestroyAllEnemies();
		downDoor.gameObject.SetActive(value: false);
		// The key card is shown only if the player holds none.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("KeyCard") == 0)
		{
			keyCard.gameObject.SetActive(value: true);
		}
		myPhysics.shadowSprite.gameObject.SetActive(value: false);
		myAnimator.mySpriteRenderer.enabled = false;
		PseudoSingleton<LevelController>.instance.duringBoss = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		bossCameraBounds.gameObject.SetActive(value: false);
		normalCameraBounds.gameObject.SetActive(value: true);
		PseudoSingleton<Helpers>.instance.GetNPCData("GrimReaperNPC").affinity = 4;
		PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GrimReaperBoss");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GrimReaperDefeated");
		PseudoSingleton<Helpers>.instance.AddPlayerItem("MeteorDust", 10, fragile: false, giveToAllPlayers: false);
		// The popup coroutine runs on this object, so deactivation must wait until after the
		// popups close; deactivating first would halt the coroutine.
		if (!meteorPopupAppeared)
		{
			StartCoroutine("MeteorPopupCoroutine");
		}
		else
		{
			base.gameObject.SetActive(value: false);
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		}
	}

	private IEnumerator MeteorPopupCoroutine()
	{
		PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "Got10Dust"));
		// Waits until every popup is gone, not just this one.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		base.gameObject.SetActive(value: false);
	}

	public void DestroyAllEnemies()
	{
		foreach (GameObject enemy in myEnemies)
		{
			if (enemy != null)
			{
				Object.Destroy(enemy.gameObject);
			}
		}
	}

	public void PlaySwishhSound()
	{
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathSheen);
	}

	public void HelmetBreakSound()
	{
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathHit);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyAppearSound);
	}

	public override IEnumerator AttackCycle()
	{
		numberOfParries = 0;
		firstParry = false;
		myHitBox.clashable = false;
		myHitBox.defending = false;
		myHitBox.stunned = false;
		yield return CheckForDeath();
		// After a stun or clash the boss is still visible where it stopped, so it teleports out
		// before the loop begins.
		if (wasStunned || clashedLast)
		{
			yield return TeleportOut();
		}
		yield return null;
		while (true)
		{
			teleportAnimationSpeed *= 0.75f;
			if (teleportAnimationSpeed > 1f)
			{
				teleportAnimationSpeed = 1f;
			}
			if (teleportAnimationSpeed < 0.3f)
			{
				teleportAnimationSpeed = 0.3f;
			}
			wasStunned = false;
			FaceNearestPlayer();
			// This extra opener runs only once the save has at least one hour of gameplay time,
			// after the first pass, and when the last exchange was not a clash.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours >= 1 && !clashedLast && firstCyclePassed)
			{
				yield return TeleportToARandomPoint();
				yield return TeleportToARandomPoint();
				yield return SickleAttack();
			}
			firstCyclePassed = true;
			// Lunge sequence: three random hops, then a teleport beside the player, an attack, and
			// a teleport out unless the attack left the boss stunned.
			if (!clashedLast)
			{
				yield return TeleportToARandomPoint();
				yield return TeleportToARandomPoint();
				yield return TeleportToARandomPoint();
				yield return TeleportOut();
				yield return TeleportNearPlayer();
				yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.2f, smoke: true, 29f, 0.75f, 0.25f, 0.8f));
				yield return CheckForDeath();
				yield return TeleportOutAfterAttack();
			}
			if (clashedLast)
			{
				yield return SickleAttack();
			}
			clashedLast = false;
			yield return TeleportToARandomPoint();
			// A 50% chance, forced once life drops below 40% of total; the second check forces at
			// 80%, so a badly hurt boss always lunges at both points.
			if (Random.Range(0, 2) == 0 || myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.4f)
			{
				yield return TeleportOut();
				yield return TeleportNearPlayer();
				yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.2f, smoke: true, 29f, 0.75f, 0.25f, 0.8f));
				yield return CheckForDeath();
				yield return TeleportOutAfterAttack();
			}
			yield return SickleAttack();
			yield return TeleportToARandomPoint();
			yield return TeleportToARandomPoint();
			if (Random.Range(0, 2) == 0 || myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.8f)
			{
				yield return TeleportOut();
				yield return TeleportNearPlayer();
				yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.2f, smoke: true, 29f, 0.75f, 0.25f, 0.8f));
				yield return CheckForDeath();
				yield return TeleportOutAfterAttack();
			}
			yield return SpawnEnemies();
			// On saves with under an hour of play, every pass ends with an extra sickle attack.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours < 1)
			{
				yield return SickleAttack();
			}
		}
	}

	private IEnumerator SickleAttack()
	{
		yield return CheckForDeath();
		if (myPhysics.myCollider.enabled)
		{
			yield return TeleportOut();
		}
		// Parks the boss 40 units up, out of the arena, while the sickle object runs. The loop
		// polls every 0.3 s until that object is inactive again.
		base.transform.position += Vector3.up * 40f;
		lastChosenPoint = null;
		sickleController.gameObject.SetActive(value: true);
		while (sickleController.activeInHierarchy)
		{
			yield return gameTime.WaitForSeconds(0.3f);
		}
	}

	private IEnumerator SpawnEnemies()
	{
		// No wave is spawned while more than two enemies are registered in enemiesActivatingMusic.
		if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 2)
		{
			yield break;
		}
		GameObject chosenWave = null;
		// The loop keeps overwriting chosenWave, so the last inactive wave wins; if every wave is
		// active, nothing spawns.
		foreach (GameObject wave in spawnWaves)
		{
			if (!wave.gameObject.activeInHierarchy)
			{
				chosenWave = wave;
			}
		}
		if (!(chosenWave != null))
		{
			yield break;
		}
		if (lastChosenPoint != centerPoint)
		{
			yield return TeleportToARandomPoint(center: true);
		}
		AudioController.Play(sickleSpinSound);
		myAnimator.PlayAnimationOnce("SickleSpin");
		// A one-second spin, then a death check before the wave appears.
		yield return gameTime.WaitForSeconds(1.0);
		yield return CheckForDeath();
		chosenWave.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(0.3f);
		yield return TeleportToARandomPoint();
		yield return TeleportToARandomPoint();
	}

	private IEnumerator TeleportIn()
	{
		AudioController.Play(teleportInSound, 1f, teleportInPitch);
		yield return myAnimator.PlayAnimation("TeleportIn", 1, 0, teleportAnimationSpeed);
	}

	private IEnumerator TeleportOut()
	{
		AudioController.Play(teleportOutSound, 1f, teleportOutPitch);
		yield return myAnimator.PlayAnimation("TeleportOut", 1, 0, 1f);
		// The pooled particles are positioned before being set active and play the first animation
		// in their list; a null result from the pool is skipped.
		GameObject proj = ObjectPoolManager.instance.ActivatePoolObject("TeleportOutParticles", Vector3.zero, false);
		if (proj != null)
		{
			Vector3 position = myTransform.position;
			proj.transform.position = position;
			proj.gameObject.SetActive(value: true);
			proj.GetComponent<SpriteAnimator>().PlayAnimationOnce(proj.GetComponent<SpriteAnimations>().animationList[0].animationName);
		}
	}

	private IEnumerator TeleportOutAfterAttack()
	{
		// If the attack ended in a stun, the boss stays in place, visible and collidable.
		if (!myHitBox.stunned)
		{
			yield return TeleportOut();
		}
	}

	private IEnumerator TeleportNearPlayer()
	{
		Vector3 playerPos = PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position).transform.position;
		AxisDirections direction = AxisDirections.UP_RIGHT;
		if (direction == lastDirection)
		{
			direction = AxisDirections.UP_LEFT;
		}
		// Placed 4 units from the nearest player along the chosen direction. A y above 4.5 is
		// clamped to 4.5, and z is then forced to 0.
		base.transform.position = playerPos + Helpers.AxisDirectionToVector3(direction) * 4f;
		if (base.transform.position.y > 4.5f)
		{
			base.transform.position = new Vector3(base.transform.position.x, 4.5f, 0f);
		}
		lastDirection = direction;
		FaceNearestPlayer();
		myAnimator.StopAllAnimations();
		// Fades the shadow to 75% alpha over 0.25 s.
		myPhysics.shadowSprite.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 1f, 1f, 0.75f), 0.25f);
		// Of the teleports here, only this one enables the collider, so the boss can be collided
		// with only after a near-player teleport.
		myPhysics.myCollider.enabled = true;
		AudioController.Play(teleportInSound, 1f, teleportInPitch);
		yield return myAnimator.PlayAnimation("TeleportIn", 1, 0, teleportAnimationSpeed);
	}

	public override void GotParried(BasicCharacterCollider hitObject)
	{
		numberOfParries++;
		lastParryPlayer = hitObject;
		base.GotParried(hitObject);
	}

	public override IEnumerator ParryStun()
	{
		clashedLast = false;
		wasStunned = true;
		yield return base.ParryStun();
	}

	public override IEnumerator ParriedCoroutine()
	{
		string parryMiss = "AttackFail";
		// A facing y above backAnimationValue selects the BACK variant of the miss animation.
		if (facingDirection.y > backAnimationValue)
		{
			parryMiss += "BACK";
		}
		// numberOfParries is reset only after the counter lunge. The first parry gives 1 and takes
		// this branch; parrying the counter lunge raises the count to 2 and takes the stun branch
		// instead.
		if (numberOfParries < 2)
		{
			myHitBox.stunned = false;
			if (deltaTween != null)
			{
				deltaTween.Kill();
			}
			deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
			{
				myPhysics.delta = x;
			}, Vector3.zero, 0.4f).SetEase(Ease.OutSine);
			basicAnimationsAnimator.StopAllAnimations();
			yield return basicAnimationsAnimator.PlayAnimation(parryMiss, 1, 0);
			yield return TeleportOut();
			yield return TeleportNearPlayer();
			yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, smoke: true, 29f, 0.75f, 0.25f, 0.8f));
			yield return TeleportOutAfterAttack();
			numberOfParries = 0;
			// Stopping and then starting by name restarts the loop from its top, which resets the
			// parry state.
			StopCoroutine("AttackCycle");
			StartCoroutine("AttackCycle");
		}
		else
		{
			myHitBox.stunned = true;
			numberOfParries = 0;
			if (deltaTween != null)
			{
				deltaTween.Kill();
			}
			deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
			{
				myPhysics.delta = x;
			}, Vector3.zero, 0.75f).SetEase(Ease.OutSine);
			basicAnimationsAnimator.StopAllAnimations();
			StartCoroutine(basicAnimationsAnimator.PlayAnimation(parryMiss, 1, 0));
			yield return gameTime.WaitForSeconds(0.225f);
			if (deltaTween != null)
			{
				deltaTween.Kill();
			}
			// Knocks the boss back at 15 units per second opposite its facing, and a tween then
			// brings delta to zero over 0.1 s.
			myPhysics.delta = -facingDirection.normalized;
			myPhysics.delta *= 15f;
			if (deltaTween != null)
			{
				deltaTween.Kill();
			}
			deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
			{
				myPhysics.delta = x;
			}, Vector3.zero, 0.1f).SetEase(Ease.OutSine);
			parryMiss = "Roll";
			basicAnimationsAnimator.StopAllAnimations();
			yield return basicAnimationsAnimator.PlayAnimation(parryMiss, 1, 0);
			if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics);
			}
			// ParryStun sets wasStunned, so the next AttackCycle teleports out first.
			StartCoroutine("ParryStun");
		}
	}

	/// <summary>
	/// Clashing clears the parry count, so any earlier parry does not carry over toward a stun.
	/// </summary>
	public override void Clashed(Atributes hitObject)
	{
		lastParryPlayer = null;
		firstParry = false;
		numberOfParries = 0;
		base.Clashed(hitObject);
	}

	public override IEnumerator ClashedCoroutine()
	{
		clashedLast = true;
		lastParryPlayer = null;
		firstParry = false;
		numberOfParries = 0;
		yield return base.ClashedCoroutine();
	}

	public override void ParriedHitAnimation()
	{
		myAnimator.PlayAnimationLoop("Roll");
	}

	public override void GotHit(Atributes hitObject)
	{
		// At 1 life or less, players are made invincible through LevelController.
		if (myHitBox.myAtributes.life <= 1)
		{
			PseudoSingleton<LevelController>.instance.playerInvencible = true;
		}
		if (!dead)
		{
			GotHitSound(hitObject);
			// Base hit handling runs only while stunned or frozen; otherwise the hit plays only
			// its sound and applies special status.
			if (myHitBox.stunned || frozen)
			{
				base.GotHit(hitObject);
			}
			CheckSpecialStatus(hitObject);
		}
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{
		if (myHitBox.stunned || frozen)
		{
			base.GotHitBounceBack(hitObject);
			if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics);
			}
		}
	}

	public override void StopAllStatus()
	{
		// Disabled before the base call clears the remaining statuses.
		spriteRotationAxis.enabled = false;
		base.StopAllStatus();
	}

	private IEnumerator TeleportToARandomPoint(bool center = false)
	{
		if (myPhysics.myCollider.enabled)
		{
			yield return TeleportOut();
		}
		if (center)
		{
			base.transform.position = centerPoint.position;
		}
		else
		{
			base.transform.position = GetNewArenaPoint();
		}
		FaceNearestPlayer();
		yield return TeleportIn();
		myAnimator.PlayAnimationLoop("Idle");
		// Waits 0.2×speed, and combatAssist adds 0.6×speed twice. At a speed of 0.3 this is 0.06 s
		// without assist and 0.42 s with it.
		yield return gameTime.WaitForSeconds(0.2f * teleportAnimationSpeed);
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
		{
			yield return gameTime.WaitForSeconds(0.6f * teleportAnimationSpeed);
		}
		yield return CheckForDeath();
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
		{
			yield return gameTime.WaitForSeconds(0.6f * teleportAnimationSpeed);
			yield return CheckForDeath();
		}
	}

	public Vector3 GetNewArenaPoint()
	{
		Vector3 position = PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position).transform.position;
		// Four random children are moved to the front, so the scan below starts from a partly
		// shuffled order.
		pointsParent.transform.GetChild(Random.Range(0, pointsParent.transform.childCount)).transform.SetAsFirstSibling();
		pointsParent.transform.GetChild(Random.Range(0, pointsParent.transform.childCount)).transform.SetAsFirstSibling();
		pointsParent.transform.GetChild(Random.Range(0, pointsParent.transform.childCount)).transform.SetAsFirstSibling();
		pointsParent.transform.GetChild(Random.Range(0, pointsParent.transform.childCount)).transform.SetAsFirstSibling();
		for (int i = 0; i < pointsParent.transform.childCount; i++)
		{
			// Accepts the first point that is more than 5 units from the player on the x axis and
			// is not the previous point. This requires pointsParent to have at least one child,
			// since GetChild fails when it has none.
			if (Vector3.Distance(pointsParent.transform.GetChild(i).transform.position, position) > 5f && Mathf.Abs(pointsParent.transform.GetChild(i).transform.position.x - position.x) > 5f && (lastChosenPoint == null || lastChosenPoint != pointsParent.transform.GetChild(i).transform))
			{
				lastChosenPoint = pointsParent.transform.GetChild(i).transform;
				return pointsParent.transform.GetChild(i).transform.position;
			}
		}
		Debug.Log("Random pos!");
		// The fallback picks any child, which may be close to the player or the previous point.
		return pointsParent.transform.GetChild(Random.Range(0, pointsParent.transform.childCount)).transform.position;
	}

	private IEnumerator SkipCutsceneInput()
	{
		// Input is ignored for 0.3 s. The first later press shows the skip prompt and the third
		// press ends the cutscene.
		yield return gameTime.WaitForSeconds(0.3f);
		while (true)
		{
			yield return null;
			if (!PressedButton())
			{
				continue;
			}
			numberOfPresses++;
			if (numberOfPresses >= 1)
			{
				PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(value: true);
			}
			if (numberOfPresses >= 3)
			{
				break;
			}
		}
		EndCutscene();
	}

	public void EndCutscene()
	{
		// Stops every coroutine on this object, including the death sequence and its dialogue
		// wait, before closing the dialogue and ending the fight.
		StopAllCoroutines();
		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(value: false);
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
		EndBoss();
	}

	public bool PressedButton()
	{
		// Escape, or the skip button on TButtonNavigation.myPlayer's input profile.
		if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
		{
			return true;
		}
		return false;
	}
}
