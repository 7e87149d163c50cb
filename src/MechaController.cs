/*
 * Runs a rideable mech that a player boards through Interaction and then drives with their input
 * profile; while playerRiding is true, Update reads buttons and axes, smooths them into
 * myPhysics.delta and moves the transform by it. Dash, cannon fire, hit reactions and the power on
 * and off sequences run as coroutines started by name, so StopCoroutine("DashCoroutine") can
 * cancel a dash from several places. Progress is kept in the player data: the "MechaActivated",
 * "MechaDestroyed" and upgrade strings, plus mechaPosition and mechaRoom, which OnEnable reads to
 * decide where the mech appears. Visuals come from five direction sprite groups, of which one is
 * active at a time, and from head sprites that are swapped for the lights, flash and fire states.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class MechaController : PseudoSingleton<MechaController> {

	/// <summary>
	/// Static, so it is shared by every instance. While true, OnEnable skips the saved room checks,
	/// Interaction powers on instantly, and Update keeps the last axis instead of reading input.
	/// </summary>
	public static bool mechaTransitioningScreens;
	/// <summary>
	/// Gates Update and Interaction. EndRidingMecha clears it, and MechaFlash checks it to decide
	/// whether to eject and damage the rider.
	/// </summary>
	public bool playerRiding;

	/// <summary>
	/// Indexes the input profile read in Update and the PlayersManager.playerObjects entry given to
	/// each fired bullet.
	/// </summary>
	public int playerNum;
	public float speed;
	public float walkAnimationSpeed;
	public float idleAnimationSpeed;


	/// <summary>
	/// Only right-facing groups exist; left-facing poses reuse them, mirrored by setting x = -1 on
	/// rightSprite's parent scale. ActivateSprite keeps exactly one group active.
	/// </summary>
	public GameObject downSprite;
	public GameObject downRightSprite;
	public GameObject rightSprite;
	public GameObject upRightSprite;
	public GameObject upSprite;
	public GameObject[] lights;

	/// <summary>
	/// Head renderers are swapped between the On, Off, Flash and Fire sprites by the light and dash
	/// helpers below.
	/// </summary>
	public SpriteRenderer upHead;
	public SpriteRenderer upRightHead;
	public SpriteRenderer rightHead;
	public SpriteRenderer downRightHead;
	public SpriteRenderer downHead;
	public SpriteRenderer[] armRenderer;
	public SpriteRenderer[] wireRenderer;

    /// <summary>
    /// Assigned in Interaction and stays null until the first ride. Update, Dash and Fire
    /// dereference it without checking, relying on playerRiding being true.
    /// </summary>
    BasicCharacterController myPlayer;

	public Transform[] robotCannons;

	/// <summary>
	/// On every step and each dash frame it is detached from its parent, placed half a unit ahead
	/// of the motion and activated; every use is null-checked, so it is optional.
	/// </summary>
	public GameObject stepDamageCollider;

	public Sprite upHeadFlash;
	public Sprite upRightHeadFlash;
	public Sprite rightHeadFlash;
	public Sprite downRightFlash;
	public Sprite downHeadFlash;

	public Sprite upHeadFire1;
	public Sprite upRightHeadFire1;
	public Sprite rightHeadFire1;
	public Sprite downRightFire1;
	public Sprite downHeadFire1;

	public Sprite upHeadFire2;
	public Sprite upRightHeadFire2;
	public Sprite rightHeadFire2;
	public Sprite downRightFire2;
	public Sprite downHeadFire2;
	
	public Sprite exhaustorOff;
	public SpriteRenderer upHeadExhaustor;

	public Transform stepPosition;

    [FMODUnity.EventRef]
    public string footstepSound;
    [FMODUnity.EventRef]
    public string powerUpSound;
    [FMODUnity.EventRef]
    public string powerDownSound;
    [FMODUnity.EventRef]
    public string idleSound;
    FMOD.Studio.EventInstance idleSoundInstance;

    /// <summary>
    /// Normalized stick input for this frame, zero when nothing is held. Besides driving movement,
    /// it decides whether firing recoils and how far bullets and smoke are offset from the cannon.
    /// </summary>
    public Vector3 axis;

	/// <summary>
	/// delta is the mech's velocity in units per second; Update adds delta * Time.deltaTime to the
	/// position each frame.
	/// </summary>
	public TopdownPhysics myPhysics;

	/// <summary>
	/// Facing, reset to down on enable. It changes only when moving near full speed, when a dash or
	/// shot snaps it, and it decides exit positions and idle animation choices.
	/// </summary>
	Vector3 myDirection;

	/// <summary>
	/// Moved 5000 units up so it can't be reached while riding or during the offline message, then
	/// put back at the mech's position afterwards.
	/// </summary>
	public GameObject myTrigger;

	/// <summary>
	/// Set during TurnOnAnimation and FireBounceBack. While true, input is skipped and the axis is
	/// zeroed, so the scripted motion plays out.
	/// </summary>
	public bool ignoreInputs;

	/// <summary>
	/// Makes the room and persistence checks in OnEnable run only on this instance's first enable.
	/// </summary>
	bool firstEnableCheck = false;

	/// <summary>
	/// Both flags come from the upgrade strings in CheckUpgradeStatus.
	/// </summary>
	bool canFire;
	bool canPush = false;

	public bool dashing;
	public Vector3 dashDirection;
	/// <summary>
	/// The last non-zero axis, so a dash goes in the last held direction even after the stick is
	/// released.
	/// </summary>
	Vector3 lastAxis;

	/// <summary>
	/// True from GotHit until MechaFlash ends. It blocks firing, lengthens the recoil and makes the
	/// exit search try behind the mech first.
	/// </summary>
	public bool gotHit;


	/// <summary>
	/// Time of the last shot, used for Fire's 0.2 second cooldown.
	/// </summary>
	float lastFire;
	public ObjectPool missilePool;

	/// <summary>
	/// Time push was last released; SetPushSettings then forbids pushing for 0.3 seconds.
	/// </summary>
	float lastPushRelease;

	/// <summary>
	/// Name of the clip now playing, or empty after a stop. Comparing it with the new choice avoids
	/// restarting the same clip.
	/// </summary>
	string lastAnimation;
	AxisDirections lastAnimationDirection;
	AxisDirections currentAnimationDirection;

	/// <summary>
	/// lastAnimationSetTime throttles SetAnimation to once per 0.06 seconds. currentAnimationTime
	/// carries the playback time across clip switches, so turning keeps the walk cycle's phase.
	/// </summary>
	float lastAnimationSetTime;
	float currentAnimationTime;
	public Sprite upOn;
	public Sprite upRightOn;
	public Sprite rightOn;
	public Sprite downRightOn;
	public Sprite downOn;
	public Sprite upOff;
	public Sprite upRightOff;
	public Sprite rightOff;
	public Sprite downRightOff;
	public Sprite downOff;

	/// <summary>
	/// Applied to the head renderers while powered on; TurnOffLights puts back the default sprite
	/// material.
	/// </summary>
	public Material robotMaterial;

    /// <summary>
    /// On the first enable, placement follows the save data. During a screen transition the mech
    /// stays where it is; otherwise it is hidden if "MechaDestroyed" is set, shown at mechaPosition
    /// only when mechaRoom is the current room if "MechaActivated" is set, and shown only in
    /// "FactoryMechaRoom" if it was never activated. For example, activated with mechaRoom "A"
    /// while in room "B", it disables itself and returns before the lava subscription starts.
    /// </summary>
    void OnEnable() {
		myDirection = Vector3.down;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory) {
			this.gameObject.SetActive(false);
		}

		if (firstEnableCheck == false) {
			firstEnableCheck = true;

			if (mechaTransitioningScreens) {
				this.gameObject.SetActive(true);
			}

			if (mechaTransitioningScreens == false) {
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaDestroyed") == true) {
					this.gameObject.SetActive(false);
					return;
				}

				if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaActivated") == true) {
					if (PseudoSingleton<Helpers>.instance.GetPlayerData().mechaRoom == PseudoSingleton<MapManager>.instance.playerRoom.sceneName) {
						this.gameObject.SetActive(true);
						this.transform.position = PseudoSingleton<Helpers>.instance.GetPlayerData().mechaPosition;
					} else {
						this.gameObject.SetActive(false);
						return;
					}
				} else {
					if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "FactoryMechaRoom") {
						this.gameObject.SetActive(true);
					} else {
						this.gameObject.SetActive(false);
						return;
					}
				}
			} 
		}
		// The lava subscription is only reached on paths that did not return early.
		StartCoroutine("DelayedOnEnable");
	}

	/// <summary>
	/// Waits one frame before subscribing. If LavaButton.instance is still null at that point, no
	/// handler is added.
	/// </summary>
	IEnumerator DelayedOnEnable() {
		yield return null;

		if (LavaButton.instance != null) {
			LavaButton.instance.lavaChanged += LavaChanged;
		}
	}

	/// <summary>
	/// Unsubscribes only when the event has handlers, matching the subscription made in
	/// DelayedOnEnable.
	/// </summary>
	public void OnDisable() {
		if (LavaButton.instance != null && LavaButton.instance.lavaChanged != null) {
			LavaButton.instance.lavaChanged -= LavaChanged;
		}
	}

	/// <summary>
	/// Any lava change while a player is riding ejects them, then stops all players and leaves the
	/// game in cutscene state.
	/// </summary>
	public void LavaChanged() {
		if (myPlayer != null) {
			if (myPlayer.ridingMecha == true) {
				EndRidingMecha();
				PlayersManager.instance.StopAllPlayers();
				PlayerInfo.cutscene = true;
			}
		}
	}

	public void Start() {
		CheckUpgradeStatus();

		myPhysics.canPushOtherObjects = true;
	}

	/// <summary>
	/// Turns the arm and wire renderers and canPush on or off from "MechaArmUpgrade", and the
	/// cannons and canFire from "MechaCannonUpgrade". It runs again from InsertArm and InsertCannon
	/// so a newly added upgrade takes effect at once.
	/// </summary>
	public void CheckUpgradeStatus() {
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaArmUpgrade") == false) {
			PseudoSingleton<Helpers>.instance.EnableOrDisableRenderer(armRenderer, false);
			PseudoSingleton<Helpers>.instance.EnableOrDisableRenderer(wireRenderer, false);
			canPush = false;
		} else {
			PseudoSingleton<Helpers>.instance.EnableOrDisableRenderer(armRenderer, true);
			PseudoSingleton<Helpers>.instance.EnableOrDisableRenderer(wireRenderer, true);
			canPush = true;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaCannonUpgrade") == false) {
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(robotCannons, false);
			canFire = false;
		} else {
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(robotCannons, true);
			canFire = true;
		}
	}

	/// <summary>
	/// Adds "MechaActivated" once, with no duplicates, and records position and room. OnEnable uses
	/// these the next time the scene loads.
	/// </summary>
	public void SaveMechaPosition() {
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaActivated") == false) {
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MechaActivated");
		}
		PseudoSingleton<Helpers>.instance.GetPlayerData().mechaPosition = this.transform.position;
		PseudoSingleton<Helpers>.instance.GetPlayerData().mechaRoom = MapManager.instance.playerRoom.sceneName;
	}

	/// <summary>
	/// Has four outcomes: ignored while already ridden; cancelled with the trigger restored if the
	/// player is holding something; boarding if lava is on; otherwise the offline dialogue. When
	/// boarding, axis and delta are zeroed so no leftover motion carries into the ride, and
	/// myPlayer is set before Update first uses it. Screen transitions skip the power-up animation
	/// and sounds and light up at once.
	/// </summary>
	public void Interaction(PlayerInfo targetPlayer) {
		if (playerRiding == true) {
			return;
		}

		if (targetPlayer.myCharacter.holdingObject == true) {
			PlayerInfo.cutscene = false;
			myTrigger.GetComponent<InteractionTrigger>().RestoreTrigger();
			return;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn == true) {
			myTrigger.transform.position += Vector3.up * 5000;
			if (mechaTransitioningScreens == false) {
				LevelController.playerInteractedWithScene = true;
			}
			targetPlayer.myCharacter.StartRidingMecha(this);
			if (mechaTransitioningScreens == false) {
				PlayerInfo.cutscene = false;
			}
			axis = Vector3.zero;
			myPhysics.delta = Vector3.zero;
			myPlayer = targetPlayer.myCharacter;
			if (mechaTransitioningScreens == false) {
				StartCoroutine("TurnOnAnimation");
				AudioController.Play(idleSound);
				AudioController.Play(powerUpSound);
			} else {
				TurnOnLights();
				PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(lights, true);
			}
			// Puts time scale back to its default.
			Time.timeScale = gameTime.instance.defaultTimeScale;
			SaveMechaPosition();
		} else {
			StartCoroutine("LavaOffMessage");
		}
	}

	/// <summary>
	/// Hides the trigger, runs a blocking dialogue in cutscene mode and releases the camera. The
	/// trigger comes back only after a further 0.3 second wait.
	/// </summary>
	IEnumerator LavaOffMessage() {
		myTrigger.transform.position += Vector3.up * 5000;

		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		Time.timeScale = gameTime.instance.defaultTimeScale;
		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "MechaOffline", gameObject));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode();

		yield return gameTime.WaitForSeconds(0.3f);

		myTrigger.transform.position = this.transform.position;
	}

	/// <summary>
	/// Cancels any dash first. If the exit search returns Vector3.zero, it plays a refusal sound
	/// and returns, so the rider stays aboard. Otherwise it places the player, saves the position,
	/// powers down, and starts TurnOffAnimation, which restores the trigger 0.5 seconds later.
	/// </summary>
	public void EndRidingMecha() {
		dashing = false;
		StopCoroutine("DashCoroutine");
		Time.timeScale = gameTime.instance.defaultTimeScale;

		Vector3 exitPlayerPosition = Vector3.zero; 
		exitPlayerPosition = FindExitPlayerPos();
		if (exitPlayerPosition == Vector3.zero) {
			AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
			return;
		}
		myPlayer.transform.position = exitPlayerPosition;

		LevelController.playerInteractedWithScene = true;
		myPlayer.EndRidingMecha();
		SaveMechaPosition();
		PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(lights, false);
		TurnOffLights();
		playerRiding = false;
		AudioController.Stop(idleSound);
		AudioController.Play(powerDownSound);
		StartCoroutine("TurnOffAnimation");
	}

	/// <summary>
	/// Tries candidate spots in order and takes the first whose ground height is 0 and that lies
	/// inside the camera. When hit, that is 1 unit behind the facing; then 2.5 ahead, 3 right, 3
	/// left and 2 down. The last fallback is not checked. Example: at (10,5) facing right and not
	/// hit, it tries (12.5,5), then (13,5), (7,5) and (10,3), and falls back to (11,4.25).
	/// </summary>
	public Vector3 FindExitPlayerPos() {
		if (gotHit == true && (Helpers.instance.HighestGroundHeight(this.transform.position - myDirection.normalized * 1, 0.01f) == 0 && CameraSystem.instance.PositionInsideCamera(this.transform.position - myDirection.normalized * 1) == true)) {
			return this.transform.position - myDirection.normalized * 1;
		} else if ((Helpers.instance.HighestGroundHeight(this.transform.position + myDirection.normalized * 2.5f, 0.01f) == 0 && CameraSystem.instance.PositionInsideCamera(this.transform.position + myDirection.normalized * 2.5f) == true)) {
			return this.transform.position + myDirection.normalized * 2.5f;
		} else if ((Helpers.instance.HighestGroundHeight(this.transform.position + Vector3.right * 3, 0.01f) == 0 && CameraSystem.instance.PositionInsideCamera(this.transform.position + Vector3.right * 3) == true)) {
			return this.transform.position + Vector3.right * 3;
		} else if ((Helpers.instance.HighestGroundHeight(this.transform.position - Vector3.right * 3, 0.01f) == 0 && CameraSystem.instance.PositionInsideCamera(this.transform.position - Vector3.right * 3) == true)) {
			return this.transform.position - Vector3.right * 3;
		} else if ((Helpers.instance.HighestGroundHeight(this.transform.position - Vector3.up * 2, 0.01f) == 0 && CameraSystem.instance.PositionInsideCamera(this.transform.position - Vector3.up * 2) == true)) {
			return this.transform.position - Vector3.up * 2;
		} else {
			return this.transform.position + new Vector3(myDirection.x, -0.75f);
		}
	}

	public void Dash() {
		StartCoroutine("DashCoroutine");
	}

	/// <summary>
	/// Windup: three 0.05 second flash steps, about 0.15 seconds, with delta held at zero. Burst:
	/// delta is forced to dashDirection * 23 for 0.2 seconds of Time.time, roughly 4.6 units, with
	/// fire sprites alternating every wait and smoke every fourth wait. Update leaves delta alone
	/// while dashing, so only this loop drives it. The loop ends early if delta is found zeroed or
	/// a cutscene starts.
	/// </summary>
	IEnumerator DashCoroutine() {
		dashing = true;
		if (lastAxis != Vector3.zero) {
			myDirection = lastAxis.normalized;
		}
		dashDirection = myDirection;
		myPhysics.delta = Vector3.zero;
		AudioController.Play(GlobalGameManager.instance.gameSounds.mechaChargeDash, 0.75f, 0.8f + Random.value * 0.2f);
		SetFlashOn();
		yield return gameTime.WaitForSeconds(0.05f);
		SetFlashOff();
		yield return gameTime.WaitForSeconds(0.05f);
		SetFlashOn();
		yield return gameTime.WaitForSeconds(0.05f);
		GlobalInputManager.instance.NormalVibration(myPlayer.myInfo.playerNum, 0.08f);
		AudioController.Play(GlobalGameManager.instance.gameSounds.mechaDash1, 1.5f, 0.8f + Random.value * 0.2f);
		AudioController.Play(GlobalGameManager.instance.gameSounds.mechaDash2, 1.3f, 0.8f);
		DashSmoke();
		if (stepDamageCollider != null) {
			stepDamageCollider.transform.parent = null;
			// delta is zero during the windup, and normalizing zero gives zero, so the collider
			// first appears at the mech's centre.
			stepDamageCollider.transform.position = this.transform.position + myPhysics.delta.normalized * 0.5f;
			stepDamageCollider.gameObject.SetActive(true);
		}
		bool staminaDrained = false;
		float startingTime = Time.time;
		int smokeCount = 0;
		int frameCount = 0;
		while (Time.time < startingTime + 0.2f) {
			myPhysics.delta = dashDirection * 23;
			if (frameCount % 2 == 0) {
				SetFire1();
			} else {
				SetFire2();
			}
			if (stepDamageCollider != null) {
				stepDamageCollider.transform.position = this.transform.position + myPhysics.delta.normalized * 0.5f;
				if (stepDamageCollider.gameObject.activeInHierarchy == false) {
					stepDamageCollider.gameObject.SetActive(true);
				}
			}
			yield return gameTime.WaitForSeconds(0.015f);
			frameCount++;
			smokeCount++;
			if (smokeCount == 4) {
				DashSmoke();
				smokeCount = 0;
			}
			if (myPhysics.delta == Vector3.zero || PlayerInfo.cutscene == true) {
				break;
			}
			// Stamina is drained once, for 6, and only if the loop survives its first wait.
			if (staminaDrained == false) {
				staminaDrained = true;
				myPlayer.DrainStamina(6);
			}
		}
		SetFlashOff();
		DashSmoke();
		myPhysics.delta = Vector3.zero;
		dashing = false;
	}

	/// <summary>
	/// Spawns smoke 1.3 units behind the current motion, oriented by the 8-way dash direction. It
	/// does nothing while stationary, which is why the final call in DashCoroutine comes before
	/// delta is zeroed.
	/// </summary>
	public void DashSmoke() {
		if (myPhysics.delta != Vector3.zero) {
			GameObject targetDynamicSmoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).gameObject;
			targetDynamicSmoke.transform.position += myPhysics.delta.normalized * -1.3f;
			targetDynamicSmoke.GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(dashDirection.normalized), 0, 1);
		}
	}

	/// <summary>
	/// Runs in this order each frame: stamina recharge, ground check, input, velocity smoothing,
	/// stamina slowdown, facing, animation, collision, then moving the position.
	/// </summary>
	void Update () {
		if (playerRiding == false) {
			return;
		}

        if (playerRiding == true && myPlayer != null) {
            myPlayer.StaminaRecharge();
        }

		myPhysics.CheckCurrentGround();

		if (ignoreInputs == false && PlayerInfo.cutscene == false && mechaTransitioningScreens == false && gameTime.paused == false){
			// Interact dismounts, unless near an NPC or mid-dash.
			if (myPlayer.nearNPC == false && ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData.GetInputProfile(playerNum).interact) && dashing == false) {
				EndRidingMecha();
			}

			if (ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData.GetInputProfile(playerNum).dash) || ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData.GetInputProfile(playerNum).run)) {
				if (dashing == false && myPlayer.staminaDrained == false) {
					Dash();
				}
			}

			if (gotHit == false && dashing == false && canFire == true) {
				if (ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData.GetInputProfile(playerNum).weapon0Input) || ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData.GetInputProfile(playerNum).weapon1Input)){
					Fire();
				}
			}

			// Normalizing keeps diagonals no faster than straight input: (1,1) becomes about
			// (0.707,0.707).
			axis.x = GlobalInputManager.instance.inputData.GetInputProfile(playerNum).HorizontalAxis();
			axis.y = GlobalInputManager.instance.inputData.GetInputProfile(playerNum).VerticalAxis();
			axis = axis.normalized;
			if (axis != Vector3.zero) {
				lastAxis = axis;
			}

			SetPushSettings();

		} else {
			// During screen transitions the axis is kept, so the mech keeps walking in its last
			// direction.
			if (mechaTransitioningScreens == false) {
				axis = Vector3.zero;
			}
		}

		if (dashing == false) {
			// Accelerates at up to 99 units per second squared; at 60 fps delta moves about 1.65
			// per frame toward axis * speed. Recoil velocity from FireBounceBack decays by the
			// same rule, because axis is zero then.
			myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, axis * (speed), (99) * Time.deltaTime);
		}
		// Halving after MoveTowards every frame makes delta settle where d = 0.5 * (d + 99 * dt),
		// that is d = 99 * dt, about 1.65 at 60 fps, whatever speed is.
		if (myPlayer.staminaDrained == true && gotHit == false && dashing == false) {
			myPhysics.delta *= 0.5f;
		}

		// Facing follows movement only near full speed with input held, so decelerating or being
		// pushed back doesn't turn the mech.
		if (myPhysics.delta.magnitude > speed * 0.9f && axis != Vector3.zero) {
			myDirection = myPhysics.delta.normalized;
		}

		// Skipped while inputs are ignored, so the turn-on pose and the recoil aren't overwritten,
		// unless a screen transition is in progress.
		if (ignoreInputs == false || mechaTransitioningScreens == true) {
			SetAnimation();
		}

		myPhysics.BasicCollision(myPhysics.myCollider, 8);
		this.transform.position += myPhysics.delta * Time.deltaTime;
	}

	/// <summary>
	/// Ignored while already hit, while the rider is invincible, or while dashing. Otherwise it
	/// shakes the camera and starts recoil and the flash sequence, and MechaFlash does the ejecting
	/// and damage.
	/// </summary>
	public void GotHit() {
		if (gotHit == true || myPlayer.invencible == true || dashing == true) {
			return;
		}
		gotHit = true;
		CameraSystem.instance.startShake(7, 3);
		StartCoroutine("FireBounceBack");
		StartCoroutine("MechaFlash");
		dashing = false;
		StopCoroutine("DashCoroutine");
		AudioController.Play(GlobalGameManager.instance.gameSounds.playerMassiveHit);
	}
	/// <summary>
	/// Cycles red, white, black, white every 0.05 seconds with no end, until it is stopped. The
	/// active group is fetched again each step because facing can change in between.
	/// </summary>
	IEnumerator MechaDead() {
		dashing = false;
		StopCoroutine("DashCoroutine");
		while(true) {
			Transform currentSpritesParent = GetCurrentSpritesParent();
			PaintAllSprites(Color.red, currentSpritesParent);
			yield return gameTime.WaitForSeconds(0.05f);
			currentSpritesParent = GetCurrentSpritesParent();
			PaintAllSprites(Color.white, currentSpritesParent);
			yield return gameTime.WaitForSeconds(0.05f);
			currentSpritesParent = GetCurrentSpritesParent();
			PaintAllSprites(Color.black, currentSpritesParent);
			yield return gameTime.WaitForSeconds(0.05f);
			currentSpritesParent = GetCurrentSpritesParent();
			PaintAllSprites(Color.white, currentSpritesParent);
			yield return gameTime.WaitForSeconds(0.05f);
		}
	}
	/// <summary>
	/// Runs five 0.2 second colour cycles, about one second in all. After the first cycle a rider
	/// is ejected (gotHit is still true, so the exit search tries behind first) and loses 2 life,
	/// adjusted by ApplyChipAndCogsToDamage. At the end all five groups are repainted white, so
	/// inactive ones aren't left tinted, and gotHit is cleared.
	/// </summary>
	IEnumerator MechaFlash() {
		LowHealthEffect.instance.HitEffect();
		for(int i = 0; i < 5; i++) {
			Transform currentSpritesParent = GetCurrentSpritesParent();
			PaintAllSprites(Color.red, currentSpritesParent);
			yield return gameTime.WaitForSeconds(0.05f);
			currentSpritesParent = GetCurrentSpritesParent();
			PaintAllSprites(Color.white, currentSpritesParent);
			yield return gameTime.WaitForSeconds(0.05f);
			currentSpritesParent = GetCurrentSpritesParent();
			PaintAllSprites(Color.black, currentSpritesParent);
			yield return gameTime.WaitForSeconds(0.05f);
			currentSpritesParent = GetCurrentSpritesParent();
			PaintAllSprites(Color.white, currentSpritesParent);
			yield return gameTime.WaitForSeconds(0.05f);
			if (playerRiding == true) {
				EndRidingMecha();
				myPlayer.myDirection = myDirection;
				int damage = 2;
				damage = myPlayer.myInfo.ApplyChipAndCogsToDamage(damage);
				myPlayer.myInfo.currentLife -= damage;
				if (LifeBarsManager.instance != null) {
					LifeBarsManager.instance.lifeBarList[myPlayer.myInfo.playerNum].UpdateBar();
				}
				myPlayer.GotHit(2);
			}
		}
		PaintAllSprites(Color.white, upSprite.transform);
		PaintAllSprites(Color.white, downSprite.transform);
		PaintAllSprites(Color.white, rightSprite.transform);
		PaintAllSprites(Color.white, upRightSprite.transform);
		PaintAllSprites(Color.white, downRightSprite.transform);
		gotHit = false;
	}
	/// <summary>
	/// Returns the last active group in the order up, right, down, up-right, down-right, or null if
	/// none is active.
	/// </summary>
	public Transform GetCurrentSpritesParent() {
	    Transform currentSpritesParent = null;
		if (upSprite.gameObject.activeInHierarchy == true) {
			currentSpritesParent = upSprite.transform;
		}
		if (rightSprite.gameObject.activeInHierarchy == true) {
			currentSpritesParent = rightSprite.transform;
		}
		if (downSprite.gameObject.activeInHierarchy == true) {
			currentSpritesParent = downSprite.transform;
		} 
		if (upRightSprite.gameObject.activeInHierarchy == true) {
			currentSpritesParent = upRightSprite.transform;
		}
		if (downRightSprite.gameObject.activeInHierarchy == true) {
			currentSpritesParent = downRightSprite.transform;
		}
		return currentSpritesParent;
	}
    /// <summary>
    /// Tints only direct children. Painting white gives children with sortingOrder below -6 grey
    /// (216,216,216) instead of pure white.
    /// </summary>
    public void PaintAllSprites(Color targetColor, Transform currentTransform) {
        for (int i = 0; i < currentTransform.childCount; i++) {
            SpriteRenderer thisSprite = currentTransform.GetChild(i).GetComponent<SpriteRenderer>();
            if (thisSprite != null) {
                if (thisSprite.sortingOrder < -6 && targetColor == Color.white) {
                    thisSprite.color = new Color32(216, 216, 216, 255);
                } else {
                    thisSprite.color = targetColor;
                }
            }
        }
    }
    /// <summary>
    /// Has a 0.2 second cooldown and is refused while stamina is drained; each shot drains 4. The
    /// aim snaps to the visible sprite group, is mirrored when the facing was left, then is snapped
    /// to 8 directions. Diagonals are flattened: up-right (0.707,0.707) has y set to 0.45 and
    /// renormalizes to about (0.844,0.537), and down-right becomes about (0.827,-0.562).
    /// </summary>
    public void Fire() {
		if (Time.time - lastFire < 0.2f || myPlayer.staminaDrained == true) {
			return;
		}
		myPlayer.DrainStamina(4);
		lastFire = Time.time;
		GlobalInputManager.instance.NormalVibration(myPlayer.myInfo.playerNum, 0.08f);
		CameraSystem.instance.startShake(7, 3);
		// Read before myDirection is overwritten, because the sprite groups themselves only
		// describe right-facing poses.
		bool flip = myDirection.x < 0;
		if (upSprite.gameObject.activeInHierarchy) {
			myDirection = Vector3.up;
		} 
		if (downSprite.gameObject.activeInHierarchy) {
			myDirection = Vector3.down;
		}
		if (rightSprite.gameObject.activeInHierarchy) {
			myDirection = Vector3.right;
		}
		if (upRightSprite.gameObject.activeInHierarchy) {
			myDirection = Vector3.up + Vector3.right;
		}
		if (downRightSprite.gameObject.activeInHierarchy) {
			myDirection = Vector3.down + Vector3.right;
		}
		if (flip) {
			myDirection.x = -myDirection.x;
		}
		myDirection = Helpers.AxisDirectionToVector3(Helpers.Get8AxisDirection(myDirection)).normalized;

		if (Helpers.Get8AxisDirection(myDirection) == AxisDirections.UP_RIGHT || Helpers.Get8AxisDirection(myDirection) == AxisDirections.UP_LEFT) {
			myDirection.y = 0.45f;
			myDirection = myDirection.normalized;
		}
		if (Helpers.Get8AxisDirection(myDirection) == AxisDirections.DOWN_RIGHT || Helpers.Get8AxisDirection(myDirection) == AxisDirections.DOWN_LEFT) {
			myDirection.y = -0.48f;
			myDirection = myDirection.normalized;
		}

		// Each active cannon restarts its pulse to 1.2 and back over 0.3 seconds, gets a smoke
		// puff 3.5 below it, pulled back 0.25 when standing or pushed forward 0.8 when moving, and
		// fires one missile.
		foreach (Transform currentCannon in robotCannons) {
			if (currentCannon.gameObject.activeInHierarchy == false) {
				continue;
			}
			currentCannon.transform.DOKill();
			currentCannon.transform.localScale = Vector3.one;
			currentCannon.DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
			GameObject currentSmoke = ObjectPoolManager.instance.ActivatePoolObject("GunFireSmokes", Vector3.zero);
			currentSmoke.transform.parent = this.transform.parent;
			if (axis == Vector3.zero) {
				currentSmoke.transform.position = currentCannon.transform.position + Vector3.down * 3.5f - myDirection.normalized * (0.25f);
			} else {
				currentSmoke.transform.position = currentCannon.transform.position + Vector3.down * 3.5f + myDirection.normalized * (0.8f);
			}
			currentSmoke.transform.position += Vector3.forward * -3;
			currentSmoke.transform.GetChild(0).transform.localPosition = Vector3.up * (3.5f);
			currentSmoke.transform.GetChild(0).eulerAngles = (Mathf.Atan2(myDirection.x, myDirection.y) * Mathf.Rad2Deg - 90) * Vector3.right;
			currentSmoke.transform.GetChild(0).eulerAngles += Vector3.up * 90;
			currentSmoke.gameObject.SetActive(true);
			InstantiateBullet(missilePool, myDirection, 25, currentCannon);
		}
		// Recoil happens only when firing from a standstill.
		if (axis == Vector3.zero) {
			StartCoroutine("FireBounceBack");
		}
	}
	/// <summary>
	/// Pushes the mech back at 15 units per second against its facing with input locked for 0.1
	/// seconds, or 0.3 seconds when hit, then stops it dead.
	/// </summary>
	IEnumerator FireBounceBack() {
		ignoreInputs = true;

		myPhysics.delta = -myDirection * 15;

		yield return gameTime.WaitForSeconds(0.1f);
		if (gotHit) {
			yield return gameTime.WaitForSeconds(0.2f);
		}
		ignoreInputs = false;
		myPhysics.delta = Vector3.zero;
	}
	/// <summary>
	/// cannon is dereferenced to place the bullet, so callers must pass one. The bullet sits 3.2
	/// above the mech's height and 3.5 below the cannon, 1 unit back when standing or 2 forward
	/// when moving. Its sprite is rotated by atan2(y, x), it moves at direction * bulletSpeed, and
	/// it is activated only after every attribute has been set.
	/// </summary>
	public void InstantiateBullet(ObjectPool pool, Vector3 currentBulletDirection, float bulletSpeed = 25, Transform cannon = null) {
		SortingObject currentBullet = pool.activateSortingObject(false, myPhysics, false, false);
		currentBullet.height = myPhysics.height + 3.2f;
		if (axis == Vector3.zero) {
			currentBullet.transform.position = cannon.transform.position - Vector3.up * (3.5f) - myDirection.normalized * (1f);
		} else {
			currentBullet.transform.position = cannon.transform.position - Vector3.up * (3.5f) + myDirection.normalized * (2f);
		}
		currentBullet.objectSprite.GetChild(0).eulerAngles = Mathf.Atan2(currentBulletDirection.y, currentBulletDirection.x) * Mathf.Rad2Deg * Vector3.forward;
		currentBullet.GetComponent<Move>().movement = (currentBulletDirection * bulletSpeed);
		currentBullet.SetSpritesAtHeight();
		currentBullet.GetComponent<Move>().enabled = true;
		PlayerMeleeAttackCollider.RemoveFromRicochetLists(currentBullet);
		currentBullet.GetComponent<BulletRaycaster>().myAtributes.damage = 999;
		currentBullet.GetComponent<BulletRaycaster>().myAtributes.freezePossibility = 0;
		currentBullet.GetComponent<BulletRaycaster>().myAtributes.firePossibility = 80;
		currentBullet.GetComponent<BulletRaycaster>().myAtributes.eletricPossibility = 0;
		currentBullet.GetComponent<BulletRaycaster>().myPlayer = PlayersManager.instance.playerObjects[playerNum];
		currentBullet.gameObject.SetActive(true);
	}

	/// <summary>
	/// Pushing is off without the arm upgrade and during the 0.3 second lockout. With input and an
	/// object being pushed, it stays on only while the 8-way input matches the 4-way direction the
	/// object was last pushed. For example, holding up-right against an object pushed right is a
	/// mismatch, which releases the push and starts the lockout. With no object yet, diagonal input
	/// can't start a push.
	/// </summary>
	public void SetPushSettings() {
		if (canPush == false) {
			myPhysics.canPushOtherObjects = false;
			return;
		}

		if (Time.time - lastPushRelease < 0.3f) {
			myPhysics.canPushOtherObjects = false;
			return;
		}
		myPhysics.canPushOtherObjects = false;
		if (axis != Vector3.zero) {
			if (myPhysics.currentPushableObject != null) {
				myPhysics.canPushOtherObjects = true;
				if (Helpers.Get8AxisDirection(axis) != Helpers.instance.Get4AxisDirection(myPhysics.currentPushableObject.myPushablePhysics.lastPushDirection.normalized)) {
					lastPushRelease = Time.time;
					myPhysics.canPushOtherObjects = false;
					return;
				}
			} else {
				if (Helpers.instance.isDiagonal(axis) == true) {
					myPhysics.canPushOtherObjects = false;
					return;
				}

				myPhysics.canPushOtherObjects = true;
			}
		}
	}

	/// <summary>
	/// Picks the direction group and clip from the absolute x of the velocity, or of dashDirection
	/// while dashing, and mirrors by the sign of x. For example, delta (-5,3) selects the up-right
	/// group mirrored to face up-left. Diagonal branches are checked first, and each component
	/// needs a magnitude above 0.2.
	/// </summary>
	public void SetAnimation() {
		if (Time.time - lastAnimationSetTime < 0.06f && dashing == false) {
			return;
		}
		lastAnimationSetTime = Time.time;

		string currentAnimation = "";
		Vector3 current3AxisMovement = myPhysics.delta;
		Vector3 currentDirection = myDirection;
		currentDirection.x = Mathf.Abs(currentDirection.x);
		current3AxisMovement.x = Mathf.Abs(current3AxisMovement.x);
		if (axis != Vector3.zero && dashing == false){
			if (myPhysics.delta.x < 0) {
				rightSprite.transform.parent.localScale = new Vector3(-1, 1, 1);
			} else {
				rightSprite.transform.parent.localScale = new Vector3(1, 1, 1);
			}
		}
		if (dashing == true) {
			currentDirection = dashDirection;
			current3AxisMovement = dashDirection;
			currentDirection.x = Mathf.Abs(currentDirection.x);
			current3AxisMovement.x = Mathf.Abs(current3AxisMovement.x);
			if (dashDirection.x < 0) {
				rightSprite.transform.parent.localScale = new Vector3(-1, 1, 1);
			} else {
				rightSprite.transform.parent.localScale = new Vector3(1, 1, 1);
			}
		}
		if (current3AxisMovement.x > 0.2f && current3AxisMovement.y > 0.2f) {
			ActivateSprite(upRightSprite);
			currentAnimation = "MechaWalkUpRight";
			if (dashing == true) {
				currentAnimation = "MechaUpRightOff";
			}
			currentAnimationDirection = AxisDirections.UP_RIGHT;
		} else if (current3AxisMovement.x > 0.2f && current3AxisMovement.y < -0.2f) {
			ActivateSprite(downRightSprite);
			currentAnimation = "MechaWalkDownRight";
			if (dashing == true) {
				currentAnimation = "MechaDownRightOff";
			}
			currentAnimationDirection = AxisDirections.DOWN_RIGHT;
		} else if (current3AxisMovement.x > 0.2f) {
			ActivateSprite(rightSprite);
			currentAnimation = "MechaWalkRight";
			if (dashing == true) {
				currentAnimation = "MechaRightOff";
			}
			currentAnimationDirection = AxisDirections.RIGHT;
		} else if (current3AxisMovement.y < -0.2f) {
			ActivateSprite(downSprite);
			currentAnimation = "MechaWalkDown";
			if (dashing == true) {
				currentAnimation = "MechaDownOff";
			}
			currentAnimationDirection = AxisDirections.DOWN;
		} else if (current3AxisMovement.y > 0.2f) {
			ActivateSprite(upSprite);
			currentAnimation = "MechaWalkUp";
			if (dashing == true) {
				currentAnimation = "MechaUpOff";
			}
			currentAnimationDirection = AxisDirections.UP;
		}
		// On a clip switch the old clip's time is carried over. While dashing, the matching Off
		// clip is frozen on its last frame instead of walking.
		if (string.IsNullOrEmpty(currentAnimation) == false && lastAnimation != currentAnimation) {
			if (lastAnimation != currentAnimation) {
				if (GetComponent<Animation>()[lastAnimation] != null) {
					if (GetComponent<Animation>().isPlaying == true) {
						currentAnimationTime = GetComponent<Animation>()[lastAnimation].time;
					}
				}
			}
			lastAnimation = currentAnimation;
			GetComponent<Animation>().Play(currentAnimation);
			GetComponent<Animation>()[currentAnimation].time = currentAnimationTime;
			GetComponent<Animation>()[currentAnimation].speed = walkAnimationSpeed;
			if (dashing == true) {
				GetComponent<Animation>()[currentAnimation].speed = 0;
				GetComponent<Animation>()[currentAnimation].time = GetComponent<Animation>()[currentAnimation].length;
			} else {
				GetComponent<Animation>()[currentAnimation].speed = walkAnimationSpeed;
			}
		} else {
			// When stopped, the clip is frozen and lastAnimation cleared, so the next movement
			// replays a clip from the saved time.
			if (myPhysics.delta == Vector3.zero && string.IsNullOrEmpty(lastAnimation) == false) {
				currentAnimationTime = GetComponent<Animation>()[lastAnimation].time;
				GetComponent<Animation>()[lastAnimation].speed = 0;
				lastAnimation = "";
			}
		}
	}

	/// <summary>
	/// Deactivates the other four groups before activating the target, leaving exactly one visible.
	/// </summary>
	public void ActivateSprite(GameObject targetSprite) {
		if (targetSprite != downSprite) {
			downSprite.gameObject.SetActive(false);
		} 
		if (targetSprite != rightSprite) {
			rightSprite.gameObject.SetActive(false);
		}
		if (targetSprite != downRightSprite) {
			downRightSprite.gameObject.SetActive(false);
		} 
		if (targetSprite != upSprite) {
			upSprite.gameObject.SetActive(false);
		}
		if (targetSprite != upRightSprite) {
			upRightSprite.gameObject.SetActive(false);
		}
		targetSprite.gameObject.SetActive(true);
	}

	/// <summary>
	/// Only acts while input is held. It puts eight smoke puffs in a ring around stepPosition (±1
	/// sideways, ±0.75 vertically, and four at ±0.8, ±0.6), shakes the camera, plays the footstep
	/// and places the damage collider.
	/// </summary>
	public void Step() {
		if (axis != Vector3.zero) {
			ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, false).transform.position = stepPosition.position + Vector3.right + Vector3.forward * 3;
			ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, false).transform.position = stepPosition.position + Vector3.left + Vector3.forward * 3;
			ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, false).transform.position = stepPosition.position + Vector3.up * 0.75f + Vector3.forward * 3;
			ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, false).transform.position = stepPosition.position + Vector3.down * 0.75f + Vector3.forward * 3;
			ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, false).transform.position = stepPosition.position + Vector3.up * 0.6f + Vector3.right * 0.8f + Vector3.forward * 3;
			ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, false).transform.position = stepPosition.position + Vector3.down * 0.6f + Vector3.right * 0.8f + Vector3.forward * 3;
			ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, false).transform.position = stepPosition.position + Vector3.up * 0.6f + Vector3.left * 0.8f + Vector3.forward * 3;
			ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, false).transform.position = stepPosition.position + Vector3.down * 0.6f + Vector3.left * 0.8f + Vector3.forward * 3;
			CameraSystem.instance.startShake(5, 3);
			AudioController.Play(footstepSound);
			if (stepDamageCollider != null) {
				stepDamageCollider.transform.parent = null;
				stepDamageCollider.transform.position = this.transform.position + myPhysics.delta.normalized * 0.5f;
				stepDamageCollider.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Chooses the Off clip from the facing, falling back to up, cross-fades over 0.3 seconds and
	/// stops after 0.5. It then returns the trigger so the mech can be boarded again.
	/// </summary>
	IEnumerator TurnOffAnimation() {

		Vector3 currentDirection = myDirection;
		currentDirection.x = Mathf.Abs(currentDirection.x);

		if (myDirection.x < 0) {
			rightSprite.transform.parent.localScale = new Vector3(-1, 1, 1);
		} else {
			rightSprite.transform.parent.localScale = new Vector3(1, 1, 1);
		}

		string currentAnimation = "";
		if (currentDirection.x > 0.2f && currentDirection.y > 0.2f) {
			ActivateSprite(upRightSprite);
			currentAnimation = "MechaUpRightOff";
			currentAnimationDirection = AxisDirections.UP_RIGHT;
		} else if (currentDirection.x > 0.2f && currentDirection.y < -0.2f) {
			ActivateSprite(downRightSprite);
			currentAnimation = "MechaDownRightOff";
			currentAnimationDirection = AxisDirections.DOWN_RIGHT;
		} else if (currentDirection.x > 0.2f) {
			ActivateSprite(rightSprite);
			currentAnimation = "MechaRightOff";
			currentAnimationDirection = AxisDirections.RIGHT;
		} else if (currentDirection.y < -0.2f) {
			ActivateSprite(downSprite);
			currentAnimation = "MechaDownOff";
			currentAnimationDirection = AxisDirections.DOWN;
		} else {
			ActivateSprite(upSprite);
			currentAnimation = "MechaUpOff";
			currentAnimationDirection = AxisDirections.UP;
		}
		GetComponent<Animation>().CrossFade(currentAnimation, 0.3f);

		yield return gameTime.WaitForSeconds(0.5f);

		GetComponent<Animation>().Stop();

		myTrigger.transform.position = this.transform.position;
	}

	/// <summary>
	/// Locks input while the On clip plays from the facing, falling back to down. The lights blink
	/// four times at 0.1 seconds each and stay on after a further 0.05, about 0.45 seconds in all.
	/// lastAnimation is cleared so the first walk afterwards starts a fresh clip.
	/// </summary>
	IEnumerator TurnOnAnimation() {

		ignoreInputs = true;

		Vector3 currentDirection = myDirection;
		currentDirection.x = Mathf.Abs(currentDirection.x);

		if (myDirection.x < 0) {
			rightSprite.transform.parent.localScale = new Vector3(-1, 1, 1);
		} else {
			rightSprite.transform.parent.localScale = new Vector3(1, 1, 1);
		}

		string currentAnimation = "";
		if (currentDirection.x > 0.2f && currentDirection.y > 0.2f) {
			ActivateSprite(upRightSprite);
			currentAnimation = "MechaUpRightOn";
			currentAnimationDirection = AxisDirections.UP_RIGHT;
		} else if (currentDirection.x > 0.2f && currentDirection.y < -0.2f) {
			ActivateSprite(downRightSprite);
			currentAnimation = "MechaDownRightOn";
			currentAnimationDirection = AxisDirections.DOWN_RIGHT;
		} else if (currentDirection.x > 0.2f) {
			ActivateSprite(rightSprite);
			currentAnimation = "MechaRightOn";
			currentAnimationDirection = AxisDirections.RIGHT;
		} else if (currentDirection.y > 0.2f) {
			ActivateSprite(upSprite);
			currentAnimation = "MechaUpOn";
			currentAnimationDirection = AxisDirections.UP;
		} else {
			ActivateSprite(downSprite);
			currentAnimation = "MechaDownOn";
			currentAnimationDirection = AxisDirections.DOWN;
		}
		GetComponent<Animation>().Play(currentAnimation);

		TurnOnLights();

		for(int i = 0; i < 4; i++) {
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(lights, true);
			yield return gameTime.WaitForSeconds(0.05f);
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(lights, false);
			yield return gameTime.WaitForSeconds(0.05f);
		}
		yield return gameTime.WaitForSeconds(0.05f);
		PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(lights, true);

		ignoreInputs = false;

		currentAnimation = "";

		lastAnimation = "";
	}

	public void TurnOnLights() {
		upHead.sprite = upOn;
		upRightHead.sprite = upRightOn;
		rightHead.sprite = rightOn;
		downRightHead.sprite = downRightOn;
		downHead.sprite = downOn;

		upHead.material = robotMaterial;
		upRightHead.material = robotMaterial;
		rightHead.material = robotMaterial;
		downRightHead.material = robotMaterial;
		downHead.material = robotMaterial;

		upHeadExhaustor.sprite = exhaustorOff;
	}

	public void TurnOffLights() {
		upHead.sprite = upOff;
		upRightHead.sprite = upRightOff;
		rightHead.sprite = rightOff;
		downRightHead.sprite = downRightOff;
		downHead.sprite = downOff;

		upHead.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		upRightHead.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		rightHead.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		downRightHead.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		downHead.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;

		upHeadExhaustor.sprite = exhaustorOff;
	}

	/// <summary>
	/// Leaves upHead's sprite unchanged; the up-facing flash goes to the exhaustor renderer
	/// instead.
	/// </summary>
	public void SetFlashOn() {
		upRightHead.sprite = upRightHeadFlash;
		rightHead.sprite = rightHeadFlash;
		downRightHead.sprite = downRightFlash;
		downHead.sprite = downHeadFlash;
		upHeadExhaustor.sprite = upHeadFlash;
	}

	public void SetFlashOff() {
		upHead.sprite = upOn;
		upRightHead.sprite = upRightOn;
		rightHead.sprite = rightOn;
		downRightHead.sprite = downRightOn;
		downHead.sprite = downOn;
		upHeadExhaustor.sprite = exhaustorOff;
	}

	/// <summary>
	/// SetFire1 and SetFire2 are alternated each dash step to animate the burst.
	/// </summary>
	public void SetFire1() {
		upRightHead.sprite = upRightHeadFire1;
		rightHead.sprite = rightHeadFire1;
		downRightHead.sprite = downRightFire1;
		downHead.sprite = downHeadFire1;
		upHeadExhaustor.sprite = upHeadFire1;
		upHeadExhaustor.sortingOrder = 10;
	}

	public void SetFire2() {
		upRightHead.sprite = upRightHeadFire2;
		rightHead.sprite = rightHeadFire2;
		downRightHead.sprite = downRightFire2;
		downHead.sprite = downHeadFire2;
		upHeadExhaustor.sprite = upHeadFire2;
		upHeadExhaustor.sortingOrder = 10;
	}
	/// <summary>
	/// CheckUpgradeStatus must run first so the cannons are active before their pop-in. Each cannon
	/// then scales from 0 to 1 over 0.4 seconds with the flash material, then returns to the
	/// default material.
	/// </summary>
	public void InsertCannon() {
		CheckUpgradeStatus();
		StartCoroutine("InsertCannonCoroutine");
	}
	IEnumerator InsertCannonCoroutine() {
		foreach (Transform currentCannon in robotCannons) {
			currentCannon.GetComponent<SpriteRenderer>().material = PseudoSingleton<Lists>.instance.flashMaterial;
			currentCannon.transform.localScale = Vector3.zero;
			currentCannon.transform.DOScale(Vector3.one, 0.4f);
		}
		yield return gameTime.WaitForSeconds(0.4f);
		foreach (Transform currentCannon in robotCannons) {
			currentCannon.GetComponent<SpriteRenderer>().material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		}
	}

	/// <summary>
	/// Same sequence as InsertCannon, but the pop-in covers only the arm renderers; the wires are
	/// just enabled.
	/// </summary>
	public void InsertArm() {
		CheckUpgradeStatus();
		StartCoroutine("InsertArmCoroutine");
	}
	IEnumerator InsertArmCoroutine() {
		foreach (SpriteRenderer currentRenderer in armRenderer) {
			currentRenderer.material = PseudoSingleton<Lists>.instance.flashMaterial;
			currentRenderer.transform.localScale = Vector3.zero;
			currentRenderer.transform.DOScale(Vector3.one, 0.4f);
		}
		yield return gameTime.WaitForSeconds(0.4f);
		foreach (SpriteRenderer currentRenderer in armRenderer) {
			currentRenderer.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		}
	}
}
