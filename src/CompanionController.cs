/*
 * Drives a companion that follows the nearest player, hops over holes and up walls, lunges at
 * nearby EnemyControllers and offers a pet prompt. Update runs each frame: it shows or hides the
 * interaction HUD and polls input, steers myPhysics.delta toward target, may start a hole jump or
 * wall jump, then resolves collisions and moves the transform. AttackCycle, started in OnEnable,
 * repeats about every quarter second to pick a target with FindBestTarget, restart the animation
 * loop, set speed and run AttackCoroutine. The attacking, prepareAttack, eating and duringHoleJump
 * flags are shared between these coroutines and Update, and they gate steering, input and
 * animation choice.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core.Surrogates;
using UnityEngine;

/// <summary>
/// Position is integrated here rather than by TopdownPhysics: Update adds myPhysics.delta times
/// gameTime.deltaTime to myPosition and writes the result to the transform.
/// </summary>
public class CompanionController : MonoBehaviour
{
	public TopdownPhysics myPhysics;

	/// <summary>
	/// Working copy of the transform position for the frame; Update refreshes it from the
	/// transform, adds delta and writes it back.
	/// </summary>
	private Vector3 myPosition;

	private Transform myTransform;

	/// <summary>
	/// Physics of whatever is followed or attacked; FindBestTarget sets it to the nearest player's
	/// myPhysics or the nearest live enemy's myPhysics, and most checks use its layer to tell
	/// which.
	/// </summary>
	public SortingObject target;

	public GameObject petPopup;

	[HideInInspector]
	public bool deactivateTutorials;

	[HideInInspector]
	public bool runAwayFromPlayer;

	/// <summary>
	/// Chosen by SetSpeed from walkSpeed, runSpeed or spinnerSpeed. It stays 0 until SetSpeed first
	/// assigns it, so the companion stands still for at least the 0.4 s that AttackCycle waits at
	/// the start.
	/// </summary>
	private float speed;

	public float walkSpeed;

	public float runSpeed;

	public float spinnerSpeed;

	/// <summary>
	/// Units per second by which MoveTowards in Update changes delta toward the desired axis; for
	/// example, acceleration 20 at 60 fps changes delta by at most about 0.33 per frame.
	/// </summary>
	public float acceleration;

	public SpriteAnimator myAnimator;

	public SpriteAnimations myAnimations;

	/// <summary>
	/// Exclusive upper bound on the landing distances JumpOverHole probes; CheckRegion sets it to 8
	/// or 15.
	/// </summary>
	public float maxJumpDistance;

	private Move myMovementScript;

	public bool tired;

	/// <summary>
	/// Base damage read in Start, so the DogChip bonus is always computed from the unboosted value.
	/// </summary>
	private int originalAttack;

	private bool largeCreature;

	/// <summary>
	/// Cooldown stamp shared by PlayLandingSound and PlayJumpSound, so a jump sound within 0.3 s of
	/// a landing sound is dropped, and the reverse.
	/// </summary>
	private float lastLandingSoundTime;

	public DogEmotionController myEmotionController;

	/// <summary>
	/// Last time DeactivateHUD ran; ShowSpecificPlayerInputHUD reopens the prompt only after more
	/// than 1 s has passed since then, unless hunger or sleep is negative.
	/// </summary>
	private float lastTimeAway;

	private ElevatedGround frontWall;

	private RaycastHit2D frontWallHit;

	private Vector3 axis;

	/// <summary>
	/// Update resets this to true each frame; JumpOverWall clears it when a wall is too high, which
	/// skips DetectCollision for that frame.
	/// </summary>
	private bool detectCollisions;

	public bool eating;

	public bool duringHoleJump;

	/// <summary>
	/// Set when a hole jump ends; HaventJumpedRecently uses it to require a 0.5 s gap before the
	/// next hole jump, wall jump or unforced teleport.
	/// </summary>
	private float lastHoleJumpTime;

	private Vector3 deltaBeforeCollision;

	public Vector3 facingDirection;

	/// <summary>
	/// Handle to the running BasicAnimationCoroutine, so AttackCycle can stop the old loop before
	/// starting a new one and only one loop stays alive.
	/// </summary>
	private Coroutine basicAnimations;

	[HideInInspector]
	public Vector3 originalPosition;

	/// <summary>
	/// Tween that eases delta to zero during the wind-up; it is killed before the lunge so it can't
	/// overwrite the lunge velocity.
	/// </summary>
	public DG.Tweening.Tween deltaTween;

	public float attackRange;

	public float prepareAttackSpeed;

	public float prepareAttackTime;

	public float attackSpeed;

	public float attackHeight;

	public BoxCollider2D myAttackCollider;

	private EnemyController nearestEnemy;

	private float nearestEnemyDistance;

	public bool prepareAttack;

	public bool attacking;

	/// <summary>
	/// Together with currentAnimation, this lets BasicAnimationCoroutine restart an animation only
	/// when the chosen name changes; it starts null, so the first pass always plays.
	/// </summary>
	private string lastAnimation;

	private string currentAnimation;

	public void OnEnable()
	{
		if (myTransform == null)
		{
			myTransform = base.transform;
		}
		if (myMovementScript == null)
		{
			myMovementScript = GetComponent<Move>();
		}
		if (myEmotionController == null)
		{
			myEmotionController = GetComponent<DogEmotionController>();
		}
		// Started by string name. StopAllCoroutines in RunAwayFromPlayer ends it, and in this
		// class only OnEnable starts it again.
		StartCoroutine("AttackCycle");
		myPhysics.landedDelegate += Landing;
	}

	/// <summary>
	/// Sets jump reach and the largeCreature flag from the player's current area name: 15 units in
	/// SuburbsRails and Factory, 8 units elsewhere, with largeCreature false only in SuburbsRails.
	/// The cached field mirrors TopdownPhysics and is passed to the hole, raycast and ground
	/// queries. AttackCycle calls this once, after its first 0.4 s wait.
	/// </summary>
	public void CheckRegion()
	{
		maxJumpDistance = 8f;
		if (PseudoSingleton<MapManager>.instance.playerRoom.areaName == "SuburbsRails" || PseudoSingleton<MapManager>.instance.playerRoom.areaName == "Factory")
		{
			maxJumpDistance = 15f;
		}
		if (PseudoSingleton<MapManager>.instance.playerRoom.areaName == "SuburbsRails")
		{
			GetComponent<TopdownPhysics>().largeCreature = false;
		}
		else
		{
			GetComponent<TopdownPhysics>().largeCreature = true;
		}
		largeCreature = GetComponent<TopdownPhysics>().largeCreature;
	}

	/// <summary>
	/// Marks the attack hitbox as the dog's, stores its base damage for AttackCoroutine and places
	/// the sprites at the height of the ground under the spawn point.
	/// </summary>
	public void Start()
	{
		myAttackCollider.GetComponent<Atributes>().isDog = true;
		originalAttack = myAttackCollider.GetComponent<Atributes>().damage;
		myPhysics.CheckCurrentGround();
		myPhysics.SetSpritesAtHeight();
	}

	public void PlayLandingSound()
	{
		// Applies the 0.3 s cooldown and plays nothing until the player has interacted with the
		// scene; for example, a landing at 5.0 s blocks landing and jump sounds until after 5.3 s.
		if (Time.time > lastLandingSoundTime + 0.3f && LevelController.playerInteractedWithScene)
		{
			lastLandingSoundTime = Time.time;
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dogLanding, 0.6f, 0.8f);
		}
	}

	public void PlayJumpSound()
	{
		if (Time.time > lastLandingSoundTime + 0.3f && LevelController.playerInteractedWithScene)
		{
			lastLandingSoundTime = Time.time;
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dogJump);
		}
	}

	/// <summary>
	/// Runs through myPhysics.landedDelegate. Landing on hole, deep water or spikes ground calls
	/// FallOnHole instead of playing the sound. Landing on a crate platform hits its crate, and
	/// landing on bamboo hits the bamboo with this transform.
	/// </summary>
	public virtual void Landing(float value)
	{
		if (myPhysics.currentElevatedGround != null)
		{
			if (myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater || myPhysics.currentElevatedGround.spikes)
			{
				FallOnHole();
			}
			else
			{
				PlayLandingSound();
			}
			// Only platforms with Zsize under 1.5 that still hold a crate react; deeper ones
			// ignore the landing.
			if (myPhysics.currentElevatedGround.Zsize < 1.5f && myPhysics.currentElevatedGround.GetComponent<HoldableCratePlatform>() != null && myPhysics.currentElevatedGround.GetComponent<HoldableCratePlatform>().myCrate != null)
			{
				myPhysics.currentElevatedGround.GetComponent<HoldableCratePlatform>().myCrate.GotHit();
			}
			if (myPhysics.currentElevatedGround.GetComponent<BambooController>() != null)
			{
				myPhysics.currentElevatedGround.GetComponent<BambooController>().GotHit(base.transform);
			}
		}
		else
		{
			PlayLandingSound();
		}
	}

	/// <summary>
	/// Deep water spawns a splash placed at the companion's sorting position. Other hazards play
	/// the fall sound and a pooled fall effect that reuses this animator's Hole frames. After that
	/// the companion either waits out a falling player or force-teleports at once.
	/// </summary>
	public virtual void FallOnHole()
	{
		if (myPhysics.currentElevatedGround.deepWater)
		{
			Object.Instantiate(PseudoSingleton<Lists>.instance.waterOrLavaSplosh(myPhysics.currentElevatedGround)).GetComponent<SortingObject>().CopyOtherObject(myPhysics);
		}
		else
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fallingSound);
			Component fallAnimation = ObjectPoolManager.instance.ActivateSortingObjectPool("ObjectFallAnimation", false, myPhysics);
			// The pooled effect's first animation takes this companion's Hole sprites and frame
			// times, so the shared effect shows this companion's own art.
			fallAnimation.GetComponent<SpriteAnimations>().animationList[0].sprites = myAnimator.GetAnimation("Hole").sprites;
			fallAnimation.GetComponent<SpriteAnimations>().animationList[0].frameTimes = myAnimator.GetAnimation("Hole").frameTimes;
			fallAnimation.gameObject.SetActive(true);
			fallAnimation.GetComponent<SpriteAnimator>().PlayAnimationOnce("Fall");
		}
		Debug.Log("Caiu no buraco");
		// When the target is a player, the teleport is delayed until that player's own hole fall
		// has finished.
		if (target != null && target.GetComponent<BasicCharacterController>() != null)
		{
			StartCoroutine("WaitEndOfHole");
		}
		else
		{
			TeleportToTarget(true);
		}
	}

	/// <summary>
	/// Keeps the sprite hidden, checking every 0.25 s while the target player is still falling into
	/// a hole, then shows it and force-teleports. If the target is not a player, or is not falling,
	/// the loop is skipped and the teleport happens at once.
	/// </summary>
	private IEnumerator WaitEndOfHole()
	{
		while (target != null && target.GetComponent<BasicCharacterController>() != null && target.GetComponent<BasicCharacterController>().fallingIntoHole)
		{
			Debug.Log("Desligando");
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.25);
		}
		myAnimator.mySpriteRenderer.enabled = true;
		TeleportToTarget(true);
	}

	/// <summary>
	/// Returns false during either attack phase or while eating; GetInput applies the same check.
	/// </summary>
	public bool CanInteractWithDog()
	{
		if (attacking || prepareAttack || eating)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Opens the pet popup when player playerNum presses interact within 1.5 units. The player must
	/// not be holding an object, be near a holdable or an NPC, be carrying, climbing or in an input
	/// popup. The target player must not be riding, fishing or using the shovel, and must not have
	/// left the mecha within the last 0.1 s.
	/// </summary>
	public void GetInput(int playerNum)
	{
		if (!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].gameObject.activeInHierarchy)
		{
			return;
		}
		if (attacking || prepareAttack || eating)
		{
			return;
		}
		if (target == null || target.GetComponent<BasicCharacterController>() == null)
		{
			return;
		}
		if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(playerNum).interact) && Vector3.Distance(base.transform.position, PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].transform.position) < 1.5f && !PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.holdingObject && PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.NearAHoldableObject() == null && !PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.nearNPC && !PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.carryingRaquel && !PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.climbing && !IngameInputPopupManager.instance.AtLeastOneActive() && !target.GetComponent<BasicCharacterController>().ridingMecha && !target.GetComponent<BasicCharacterController>().fishing && !target.GetComponent<BasicCharacterController>().usingShovel && !(Time.time <= target.GetComponent<BasicCharacterController>().endedRidingMechaTime + 0.1f))
		{
			// A popup is added only when the stack is empty; the lines below configure whichever
			// popup is last on the stack, which is the new one when it was just added.
			if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
			{
				PseudoSingleton<PopupManager>.instance.AddPopup(petPopup, base.gameObject);
			}
			PseudoSingleton<TutorialController>.instance.HideTutorial();
			Debug.Log(myEmotionController.dogID);
			PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<PetPopup>().SetDogID(myEmotionController.dogID);
			PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<PetPopup>().inGameEmotionController = myEmotionController;
		}
	}

	/// <summary>
	/// Shows the prompt matching the target player's number when that target is on layer 10, within
	/// 1.5 units, not on movable ground and not blocked by any listed state (healing, tools, mecha,
	/// shurikens, cutscenes, invincibility, boss, popups, minigame, following weapon HUD).
	/// Otherwise both prompts are hidden. Input is polled for both players either way.
	/// </summary>
	public void ShowInputHUD()
	{
		if (target != null && target.gameObject.layer == 10 && Vector3.Distance(target.transform.position, base.transform.position) < 1.5f && !target.GetComponent<BasicCharacterController>().healing && (myPhysics.currentElevatedGround == null || !myPhysics.currentElevatedGround.movableGround) && !target.GetComponent<BasicCharacterController>().climbing && !target.GetComponent<BasicCharacterController>().usingShovel && !target.GetComponent<BasicCharacterController>().ridingMecha && target.GetComponent<BasicCharacterController>().shurikensThrow == 0 && !target.GetComponent<BasicCharacterController>().fishing && !PlayerInfo.cutscene && !PseudoSingleton<LevelController>.instance.playerInvencible && !PseudoSingleton<LevelController>.instance.duringBoss && !IngameInputPopupManager.instance.AtLeastOneActive() && !RaquelBody.escapeCutscene && (PseudoSingleton<GymMinigame>.instance == null || !PseudoSingleton<GymMinigame>.instance.duringMinigame) && !PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[target.GetComponent<BasicCharacterController>().myInfo.playerNum].followingPlayer)
		{
			// Player 0 shows the p1 prompt and hides p2, and player 1 does the reverse, so at most
			// one prompt is shown.
			if (target.GetComponent<PlayerInfo>().playerNum == 0)
			{
				ShowSpecificPlayerInputHUD(PseudoSingleton<PetInteractionHUD>.instance.p1PetHud, PseudoSingleton<PetInteractionHUD>.instance.p2PetHud);
			}
			if (target.GetComponent<PlayerInfo>().playerNum == 1)
			{
				ShowSpecificPlayerInputHUD(PseudoSingleton<PetInteractionHUD>.instance.p2PetHud, PseudoSingleton<PetInteractionHUD>.instance.p1PetHud);
			}
		}
		else
		{
			DeactivateHUD();
		}
		GetInput(0);
		GetInput(1);
	}

	/// <summary>
	/// Re-activation waits more than 1 s after the last DeactivateHUD: a prompt hidden at 10.0 s
	/// shows again only after 11.0 s, while negative hunger or sleep skips the wait. Each call
	/// moves the prompt 0.5 units lower than the sprite so it tracks the companion.
	/// </summary>
	public void ShowSpecificPlayerInputHUD(GameObject hudToActivate, GameObject hudToDeactivate)
	{
		if (!hudToActivate.gameObject.activeInHierarchy && (myEmotionController.hunger < 0 || myEmotionController.sleep < 0 || Time.time - lastTimeAway > 1f))
		{
			hudToActivate.SetActive(true);
		}
		hudToActivate.transform.position = myAnimator.mySpriteRenderer.transform.position - Vector3.up * 0.5f;
		if (hudToDeactivate.activeInHierarchy)
		{
			hudToDeactivate.SetActive(false);
		}
	}

	/// <summary>
	/// Stamps lastTimeAway on every call, even if both prompts are already hidden, so the 1 s delay
	/// counts from the last frame on which the prompt was blocked.
	/// </summary>
	public void DeactivateHUD()
	{
		lastTimeAway = Time.time;
		if (PseudoSingleton<PetInteractionHUD>.instance.p1PetHud.gameObject.activeInHierarchy)
		{
			PseudoSingleton<PetInteractionHUD>.instance.p1PetHud.gameObject.SetActive(false);
		}
		if (PseudoSingleton<PetInteractionHUD>.instance.p2PetHud.gameObject.activeInHierarchy)
		{
			PseudoSingleton<PetInteractionHUD>.instance.p2PetHud.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Order matters: HUD and input come first, then SetHeightDelta, then steering, collision and
	/// finally integration of delta into the transform. Steering is skipped while attacking or
	/// eating, so the delta set by the coroutines is left alone.
	/// </summary>
	private void Update()
	{
		// Grounded running-away leaves movement to the Move component, so all follow logic and
		// position writes are skipped.
		if (runAwayFromPlayer && myPhysics.grounded)
		{
			return;
		}
		// The jump tweens move the transform during a hole jump, so Update returns before writing
		// a position.
		if (duringHoleJump)
		{
			DeactivateHUD();
			return;
		}
		if (Time.timeScale == 0f)
		{
			DeactivateHUD();
			return;
		}
		if (!PlayerInfo.cutscene)
		{
			ShowInputHUD();
		}
		else
		{
			DeactivateHUD();
		}
		myPhysics.SetHeightDelta();
		myPosition = myTransform.position;
		// Reset every frame; JumpOverWall may clear it further down.
		detectCollisions = true;
		if (!attacking && !prepareAttack && !eating)
		{
			if (target != null)
			{
				// Follows only when farther than 2.25 units, but a target on layer 12 is pursued
				// at any distance; when close, the companion just faces the target.
				if (Vector3.Distance(base.transform.position, target.transform.position) > 2.25f || target.gameObject.layer == 12)
				{
					FacePoint(target.transform.position);
					axis = facingDirection * speed;
					frontWall = null;
					// Casts 2 units ahead, half a unit above the companion's height; an
					// ElevatedGround hit becomes frontWall for the jump checks below.
					frontWallHit = PseudoSingleton<Helpers>.instance.WorldRaycast(base.transform.position, axis.normalized, myPhysics.globalHeight + 0.5f, 2f, true, null, largeCreature);
					if (frontWallHit.collider != null)
					{
						frontWall = frontWallHit.collider.GetComponent<ElevatedGround>();
					}
					// A layer 10 target farther than 20 units triggers an unforced teleport, which
					// takes effect only while the sprite is off-screen and no hole jump happened
					// in the last 0.5 s.
					if (Vector3.Distance(base.transform.position, target.transform.position) > 20f && target.gameObject.layer == 10)
					{
						TeleportToTarget();
					}
					// A hazard 1.5 units ahead while grounded stops the companion and tries a hole
					// jump; the rest of the frame is skipped so the normal move can't carry it in.
					if (PseudoSingleton<Helpers>.instance.OverlapHoleOrWater(base.transform.position + axis.normalized * 1.5f, 0.1f, true, largeCreature) && HaventJumpedRecently() && myPhysics.grounded)
					{
						myPhysics.delta = Vector3.zero;
						JumpOverHole();
						return;
					}
					// Jumps up when the target stands more than 0.75 higher on higher ground and
					// is within 3 units or a wall is ahead; with no wall hit, the target's own
					// platform is used as the jump goal.
					if (target.globalHeight > myPhysics.globalHeight + 0.75f && target.currentGroundHeight > myPhysics.currentGroundHeight && (Vector3.Distance(base.transform.position, target.transform.position) < 3f || frontWall != null))
					{
						if (frontWall != null)
						{
							JumpOverWall(frontWall);
						}
						else if (target.currentElevatedGround != null)
						{
							JumpOverWall(target.currentElevatedGround);
						}
					}
					// More than 5 units from the target, any wall ahead is tried as well;
					// JumpOverWall itself rejects walls that are not above the companion's ground.
					if (Vector3.Distance(base.transform.position, target.transform.position) > 5f && frontWall != null)
					{
						JumpOverWall(frontWall);
					}
				}
				else
				{
					FacePoint(target.transform.position);
					axis = Vector3.zero;
				}
			}
			else
			{
				axis = Vector3.zero;
			}
			if (tired)
			{
				axis *= 0.5f;
			}
			// Within 2.25 units of a layer 10 target, delta shrinks by 20% each frame before the
			// MoveTowards step, braking faster than acceleration alone; for example, delta 5
			// becomes 4 first.
			if (target != null && target.gameObject.layer == 10 && Vector3.Distance(base.transform.position, target.transform.position) < 2.25f)
			{
				myPhysics.delta *= 0.8f;
			}
			myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, axis, acceleration * Time.deltaTime);
		}
		if (detectCollisions)
		{
			DetectCollision();
		}
		// Move.movement only receives non-zero deltas, so it keeps its last value while the
		// companion stands still.
		if (myPhysics.delta != Vector3.zero)
		{
			myMovementScript.movement = myPhysics.delta;
		}
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	/// <summary>
	/// Returns true once more than 0.5 s have passed since the last hole jump ended.
	/// </summary>
	public bool HaventJumpedRecently()
	{
		return Time.time - lastHoleJumpTime > 0.5f;
	}

	/// <summary>
	/// Restarts the coroutine, so repeated calls run the 2.5 s meal from the latest call instead of
	/// overlapping.
	/// </summary>
	public void Eat()
	{
		StopCoroutine("EatCoroutine");
		StartCoroutine("EatCoroutine");
	}

	/// <summary>
	/// Stops motion and sets eating for 2.5 s of game time, which blocks steering, attacks and
	/// interaction and selects the Eat animation; dogID 4 uses the catEat sound.
	/// </summary>
	private IEnumerator EatCoroutine()
	{
		myPhysics.delta = Vector3.zero;
		eating = true;
		if (myEmotionController.dogID == 4)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.catEat, 1.3f);
		}
		else
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dogEat, 1.3f);
		}
		yield return gameTime.WaitForSeconds(2.5);
		eating = false;
	}

	/// <summary>
	/// Checks landing spots along the facing line from 3.5 units outward in 1-unit steps below
	/// maxJumpDistance, and starts a jump to the first spot that isn't a hole or water. With
	/// maxJumpDistance 8 it tries 3.5, 4.5, 5.5, 6.5 and 7.5. If all are hazards nothing starts,
	/// and Update can try again on a later frame.
	/// </summary>
	public void JumpOverHole()
	{
		FacePoint(target.transform.position);
		axis = facingDirection * speed;
		for (float jumpDistance = 3.5f; jumpDistance < maxJumpDistance; jumpDistance += 1f)
		{
			if (!PseudoSingleton<Helpers>.instance.OverlapHoleOrWater(base.transform.position + axis.normalized * jumpDistance, 0.1f, true, largeCreature) && !duringHoleJump)
			{
				StartCoroutine(JumpingHoleAnimation(PseudoSingleton<Helpers>.instance.HighestGroundHeight(base.transform.position + axis.normalized * jumpDistance, 0.1f, largeCreature), base.transform.position + axis.normalized * jumpDistance, jumpDistance, PseudoSingleton<Helpers>.instance.HighestGround(base.transform.position + axis.normalized * jumpDistance, 0.1f, largeCreature)));
				break;
			}
		}
	}

	/// <summary>
	/// Moves the root in a straight line to the landing point and the ground object to the landing
	/// height, while the sprite rises for half the duration and then drops. The jump is abandoned
	/// if the landing ground is a hazard or lies more than 5 units above or below.
	/// </summary>
	private IEnumerator JumpingHoleAnimation(float groundHeight, Vector3 targetPosition, float distance, ElevatedGround targetGround)
	{
		if (targetGround != null && (targetGround.hole || targetGround.deepWater || targetGround.lava))
		{
			yield break;
		}
		if (Mathf.Abs(myPhysics.globalHeight - groundHeight) > 5f)
		{
			yield break;
		}
		myPhysics.delta = axis.normalized * 9f * Time.deltaTime;
		duringHoleJump = true;
		// Duration grows with distance at 12.6 units per second and is cut by 20% beyond 10 units;
		// 5.5 units gives about 0.44 s, and 12 units gives 12 / 12.6 × 0.8 ≈ 0.76 s.
		float jumpDuration = distance / 12.599999f;
		float arcHeight = 2f;
		if (distance > 10f)
		{
			jumpDuration *= 0.8f;
		}
		// Arc height by distance: under 4.5 gives 0.5, under 7 gives 1, under 10 gives 2, and
		// anything else gives 3.
		if (distance < 4.5f)
		{
			arcHeight = 0.5f;
		}
		else if (distance < 7f)
		{
			arcHeight = 1f;
		}
		else if (distance < 10f)
		{
			arcHeight = 2f;
		}
		else
		{
			arcHeight = 3f;
		}
		// Parenting to the landing ground puts the move tween in that ground's local space, so the
		// landing point follows the ground if it moves.
		if (targetGround != null)
		{
			base.transform.parent = targetGround.transform;
		}
		else
		{
			base.transform.parent = null;
		}
		myPhysics.currentElevatedGround = targetGround;
		// Converts the world landing point into local coordinates by briefly moving there, reading
		// localPosition and restoring the start, all within the same frame.
		Vector3 localPosition = base.transform.localPosition;
		base.transform.position = targetPosition;
		Vector3 localTarget = base.transform.localPosition;
		base.transform.localPosition = localPosition;
		PlayJumpSound();
		// Level or downward jumps peak arcHeight above the current sprite height; upward jumps
		// peak arcHeight above the landing height.
		if (myPhysics.globalHeight >= groundHeight)
		{
			myPhysics.objectSprite.transform.DOLocalMoveY(myPhysics.objectSprite.transform.localPosition.y + arcHeight, jumpDuration * 0.5f).SetEase(Ease.OutSine);
		}
		else
		{
			myPhysics.objectSprite.transform.DOLocalMoveY(groundHeight + arcHeight, jumpDuration * 0.5f).SetEase(Ease.OutSine);
		}
		myPhysics.groundObject.transform.DOLocalMoveY(groundHeight, jumpDuration).SetEase(Ease.Linear);
		myPhysics.transform.DOLocalMove(localTarget, jumpDuration).SetEase(Ease.Linear);
		// The sign of heightDelta makes BasicAnimationCoroutine choose Jump while rising and Fall
		// while descending.
		myPhysics.heightDelta = Time.deltaTime;
		yield return gameTime.WaitForSeconds(jumpDuration * 0.5f);
		myPhysics.objectSprite.transform.DOLocalMoveY(groundHeight, jumpDuration * 0.5f).SetEase(Ease.InSine);
		myPhysics.heightDelta = 0f - Time.deltaTime;
		yield return gameTime.WaitForSeconds(jumpDuration * 0.5f);
		yield return null;
		myPhysics.heightDelta = 0f;
		myPhysics.height = 0f;
		myTransform.localPosition = localTarget;
		myPhysics.currentElevatedGround = targetGround;
		myPhysics.delta = Vector3.zero;
		duringHoleJump = false;
		lastHoleJumpTime = Time.time;
		yield return null;
		// Reapplies the landing ground and zero height if physics changed them during the extra
		// frame.
		if (myPhysics.currentElevatedGround != targetGround)
		{
			myPhysics.currentElevatedGround = targetGround;
			myPhysics.height = 0f;
			myPhysics.heightDelta = 0f;
		}
		if (LevelController.playerInteractedWithScene)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dogLanding);
		}
		// Picks a new target right away, because AttackCycle skips FindBestTarget while
		// duringHoleJump is set.
		target = FindBestTarget();
	}

	/// <summary>
	/// Launches the companion upward when the wall top is above its ground, the wall is not a
	/// slope, large creatures are not excluded, the companion is grounded, more than 3 s have
	/// passed since scene load and no hole jump happened in the last 0.5 s. The step height sets
	/// heightDelta: under 1.5 gives 14, under 2.5 gives 19, under 4.5 gives 24 and under 7 gives
	/// 28, so a 2-unit step gets 19. Steps from 7 to 10 do nothing.
	/// </summary>
	public void JumpOverWall(ElevatedGround targetWall)
	{
		if (!(gameTime.timeSinceSceneLoad < 3f) && !(myPhysics.currentGroundHeight >= targetWall.GetGlobalGroundPosition()) && !targetWall.slope && (!targetWall.ignoredByLargeMonsters || !largeCreature) && myPhysics.grounded && HaventJumpedRecently())
		{
			if (Mathf.Abs(targetWall.GetGlobalGroundPosition() - myPhysics.currentGroundHeight) < 1.5f)
			{
				// Marks the scene as interacted with, so this jump sound and later sounds are not
				// muted.
				LevelController.playerInteractedWithScene = true;
				PlayJumpSound();
				myPhysics.heightDelta = 14f;
			}
			else if (Mathf.Abs(targetWall.GetGlobalGroundPosition() - myPhysics.currentGroundHeight) < 2.5f)
			{
				LevelController.playerInteractedWithScene = true;
				PlayJumpSound();
				myPhysics.heightDelta = 19f;
			}
			else if (Mathf.Abs(targetWall.GetGlobalGroundPosition() - myPhysics.currentGroundHeight) < 4.5f)
			{
				LevelController.playerInteractedWithScene = true;
				PlayJumpSound();
				myPhysics.heightDelta = 24f;
			}
			else if (Mathf.Abs(targetWall.GetGlobalGroundPosition() - myPhysics.currentGroundHeight) < 7f)
			{
				LevelController.playerInteractedWithScene = true;
				PlayJumpSound();
				myPhysics.heightDelta = 28f;
			}
			else if (Mathf.Abs(targetWall.GetGlobalGroundPosition() - myPhysics.currentGroundHeight) > 10f)
			{
				// The wall is too high to jump: beyond 5 units from the target, collision is
				// skipped this frame, and beyond 12 units from a layer 10 target a teleport is
				// attempted.
				if (Vector3.Distance(base.transform.position, target.transform.position) > 5f)
				{
					detectCollisions = false;
				}
				if (Vector3.Distance(base.transform.position, target.transform.position) > 12f && target.gameObject.layer == 10)
				{
					TeleportToTarget();
				}
			}
		}
	}

	/// <summary>
	/// Unforced calls do nothing within 0.5 s of a hole jump or while the sprite is visible. Forced
	/// calls first retarget the nearest player. A layer 10 target puts the companion at that
	/// player's safe position, 3 units above the safe height. Other targets not over a hole or deep
	/// water put it 2 units above the target. The blink restarts in every case that passes the
	/// first check.
	/// </summary>
	public void TeleportToTarget(bool force = false)
	{
		if (!force && !HaventJumpedRecently())
		{
		}
		else
		{
			if (force)
			{
				target = PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position).myCharacter.myPhysics;
			}
			else if (myAnimator.mySpriteRenderer.isVisible)
			{
				return;
			}
			if (target.gameObject.layer == 10)
			{
				myPhysics.delta = Vector3.zero;
				myPhysics.heightDelta = 5f;
				myPosition = target.GetComponent<BasicCharacterController>().safePosition;
				base.transform.position = myPosition;
				myPhysics.currentElevatedGround = null;
				myPhysics.height = target.GetComponent<BasicCharacterController>().safeHeight + 3f;
				myPhysics.SetSpritesAtHeight();
			}
			else if (target.currentElevatedGround == null || (!target.currentElevatedGround.hole && !target.currentElevatedGround.deepWater))
			{
				myPhysics.delta = Vector3.zero;
				myPhysics.heightDelta = 5f;
				myPosition = target.transform.position;
				myPhysics.height = target.height + 2f;
				myPhysics.currentElevatedGround = target.currentElevatedGround;
				myPhysics.SetSpritesAtHeight();
			}
			StopCoroutine("RespawnAnimation");
			StartCoroutine("RespawnAnimation");
		}
	}

	/// <summary>
	/// Blinks the sprite 30 times, off and on for 0.025 s each, about 1.5 s of game time, and ends
	/// visible.
	/// </summary>
	public IEnumerator RespawnAnimation()
	{
		for (int i = 0; i < 30; i++)
		{
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.025f);
			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(0.025f);
		}
	}

	/// <summary>
	/// Saves delta, then resolves collisions through TopdownPhysics against layer 8.
	/// </summary>
	public virtual void DetectCollision()
	{
		deltaBeforeCollision = myPhysics.delta;
		myPhysics.BasicCollision(myPhysics.myCollider, 8, false, false, true, true, false, false);
	}

	/// <summary>
	/// Flips the sprite when the point lies to the left; a point with the same x faces right, and a
	/// point at the same position gives a zero direction.
	/// </summary>
	public virtual void FacePoint(Vector3 target)
	{
		facingDirection = target - myTransform.position;
		facingDirection = facingDirection.normalized;
		if (facingDirection.x < 0f)
		{
			myAnimator.mySpriteRenderer.flipX = true;
		}
		else
		{
			myAnimator.mySpriteRenderer.flipX = false;
		}
	}

	/// <summary>
	/// Waits 0.4 s and runs CheckRegion once, then loops: it resets rotation, retargets and
	/// restarts the animations unless a hole jump is under way, and refreshes speed. It attacks a
	/// layer 12 target within attackRange unless tired, eating or in a cutscene. Yielding
	/// AttackCoroutine holds the loop until the whole attack ends.
	/// </summary>
	public IEnumerator AttackCycle()
	{
		yield return gameTime.WaitForSeconds(0.4f);
		CheckRegion();
		while (true)
		{
			base.transform.eulerAngles = Vector3.zero;
			if (!duringHoleJump)
			{
				target = FindBestTarget();
				if (basicAnimations != null)
				{
					StopCoroutine(basicAnimations);
				}
				basicAnimations = StartCoroutine(BasicAnimationCoroutine());
			}
			SetSpeed();
			yield return gameTime.WaitForSeconds(0.25);
			if (!tired && !eating && !DuringCutscene() && target != null && target.gameObject.layer == 12 && Vector3.Distance(base.transform.position, target.transform.position) < attackRange)
			{
				yield return AttackCoroutine();
			}
			if (runAwayFromPlayer && myPhysics.grounded)
			{
				RunAwayFromPlayer();
			}
			yield return null;
		}
	}

	/// <summary>
	/// Stops every coroutine on this component, including AttackCycle and the animation loop, and
	/// gives Move a velocity of the current speed toward originalPosition while playing Walk.
	/// </summary>
	public void RunAwayFromPlayer()
	{
		StopAllCoroutines();
		myAnimator.PlayAnimationLoop("Walk");
		GetComponent<Move>().enabled = true;
		Vector3 normalized = (originalPosition - base.transform.position).normalized;
		FacePoint(base.transform.position + normalized);
		GetComponent<Move>().movement = normalized * speed;
	}

	/// <summary>
	/// A layer 12 target sets runSpeed. A player target then gets run, spinner or walk speed to
	/// match the player's state. Any other target keeps the previous speed.
	/// </summary>
	public void SetSpeed()
	{
		if (target != null && target.gameObject.layer == 12)
		{
			speed = runSpeed;
		}
		if (!(target != null) || !(target.GetComponent<BasicCharacterController>() != null))
		{
			return;
		}
		if (target.GetComponent<BasicCharacterController>().running)
		{
			speed = runSpeed;
		}
		else if (target.GetComponent<BasicCharacterController>().ridingSpinner)
		{
			speed = spinnerSpeed;
		}
		else
		{
			speed = walkSpeed;
		}
	}

	/// <summary>
	/// Growl pitch depends on dogID: 3 gives 1.25, 5 gives 1.35 and all others give 1.
	/// </summary>
	public void DogPreAttackSound()
	{
		float pitch = 1f;
		if (myEmotionController.dogID == 3)
		{
			pitch = 1.25f;
		}
		if (myEmotionController.dogID == 5)
		{
			pitch = 1.35f;
		}
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dogGrowl, 1.2f, pitch);
	}

	public void DogAttackSound()
	{
		float volume = 0.8f;
		// Random.Range(0, 4) returns 0 one time in four, so about one lunge in four barks.
		if (Random.Range(0, 4) != 0)
		{
			return;
		}
		if (myEmotionController.dogID == 0)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shibaBark, volume);
		}
		if (myEmotionController.dogID == 1)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.stBernardBark, volume);
		}
		if (myEmotionController.dogID == 2)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dobermanBark, volume * 1.3f);
		}
		if (myEmotionController.dogID == 3)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.poodleBark, volume);
		}
		if (myEmotionController.dogID == 4)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.catAttack, volume);
		}
	}

	/// <summary>
	/// Two phases: a wind-up pushes the companion back from the target at prepareAttackSpeed and
	/// eases delta to zero over prepareAttackTime. A lunge then goes toward the target's current
	/// position at attackSpeed with an attackHeight hop and the hitbox enabled. A target lost
	/// before either phase ends the attack with both flags cleared.
	/// </summary>
	private IEnumerator AttackCoroutine()
	{
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		if (target == null)
		{
			prepareAttack = false;
			attacking = false;
			yield break;
		}
		Vector3 normalized = (target.transform.position - base.transform.position).normalized;
		myPhysics.delta = -normalized * prepareAttackSpeed;
		FacePoint(target.transform.position);
		deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3Wrapper x)
		{
			myPhysics.delta = x;
		}, Vector3.zero, prepareAttackTime).SetEase(Ease.OutSine);
		prepareAttack = true;
		DogPreAttackSound();
		yield return gameTime.WaitForSeconds(prepareAttackTime);
		prepareAttack = false;
		attacking = true;
		if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("DogChip", 0) > 0 || PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("DogChip", 1) > 0)
		{
			// Damage becomes originalAttack × 1.25 × the total DogChips on both players, e.g. 10
			// base damage with 2 chips gives (int)25 = 25. Without the chip the original damage
			// is used.
			myAttackCollider.GetComponent<Atributes>().damage = (int)(originalAttack * 1.25f * (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("DogChip", 0) + PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("DogChip", 1)));
		}
		else
		{
			myAttackCollider.GetComponent<Atributes>().damage = originalAttack;
		}
		// The target can become null during the wind-up.
		if (target == null)
		{
			prepareAttack = false;
			attacking = false;
			yield break;
		}
		normalized = (target.transform.position - base.transform.position).normalized;
		FacePoint(target.transform.position);
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		myPhysics.delta = normalized.normalized * attackSpeed;
		myPhysics.heightDelta = attackHeight;
		PlayJumpSound();
		myAttackCollider.enabled = true;
		DogAttackSound();
		// Height is checked only after this pause, so the loop below doesn't stop on the height of
		// 0 from before the hop.
		yield return gameTime.WaitForSeconds(0.1f);
		while (myPhysics.height != 0f)
		{
			yield return null;
		}
		if (LevelController.playerInteractedWithScene)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dogLanding);
		}
		myPhysics.delta = Vector3.zero;
		attacking = false;
		// The hitbox stays active for 0.1 s after landing.
		yield return gameTime.WaitForSeconds(0.1f);
		myAttackCollider.enabled = false;
	}

	/// <summary>
	/// A running DarkMonsterCraterCutscene death cutscene counts as no cutscene, so targeting and
	/// attacks go on; otherwise this returns PlayerInfo.cutscene.
	/// </summary>
	public bool DuringCutscene()
	{
		if (PseudoSingleton<DarkMonsterCraterCutscene>.instance != null && PseudoSingleton<DarkMonsterCraterCutscene>.instance.deathCutscene)
		{
			return false;
		}
		if (PlayerInfo.cutscene)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks the nearest live, active enemy from enemiesActivatingMusic that is strictly within 20
	/// units. Enemies are considered only with no gym minigame, when not tired, more than 3 s after
	/// scene load and outside cutscenes. Enemies at 25 and 12 units pick the one at 12; at exactly
	/// 20 none is picked. Otherwise the nearest player's physics is returned.
	/// </summary>
	public SortingObject FindBestTarget()
	{
		if (PseudoSingleton<GymMinigame>.instance == null && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic != null && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0 && !tired && !(gameTime.timeSinceSceneLoad <= 3f) && !DuringCutscene())
		{
			nearestEnemy = null;
			nearestEnemyDistance = 20f;
			foreach (EnemyController item in PseudoSingleton<LevelController>.instance.enemiesActivatingMusic)
			{
				if (Vector3.Distance(item.transform.position, base.transform.position) < nearestEnemyDistance && !item.dead && item.gameObject.activeInHierarchy)
				{
					nearestEnemyDistance = Vector3.Distance(item.transform.position, base.transform.position);
					nearestEnemy = item;
				}
			}
			if (nearestEnemy == null)
			{
				return PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position).myCharacter.myPhysics;
			}
			return nearestEnemy.myPhysics;
		}
		return PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position).myCharacter.myPhysics;
	}

	/// <summary>
	/// Every 0.075 s this picks one animation in priority order: Eat, PrepareAttack, Attack, Fall
	/// for negative heightDelta, Jump for positive, Walk when moving, else Idle. It restarts the
	/// animation only when the choice changes.
	/// </summary>
	public virtual IEnumerator BasicAnimationCoroutine()
	{
		while (true)
		{
			if (eating)
			{
				currentAnimation = "Eat";
			}
			else if (prepareAttack)
			{
				currentAnimation = "PrepareAttack";
			}
			else if (attacking)
			{
				currentAnimation = "Attack";
			}
			else if (myPhysics.heightDelta < 0f)
			{
				currentAnimation = "Fall";
			}
			else if (myPhysics.heightDelta > 0f)
			{
				currentAnimation = "Jump";
			}
			else if (myPhysics.delta != Vector3.zero)
			{
				currentAnimation = "Walk";
			}
			else
			{
				currentAnimation = "Idle";
			}
			if (lastAnimation != currentAnimation)
			{
				lastAnimation = currentAnimation;
				myAnimator.PlayAnimationLoop(currentAnimation);
			}
			yield return gameTime.WaitForSeconds(0.075f);
		}
	}
}
