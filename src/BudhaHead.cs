/*
 * Runs a spinning head boss in two forms: a single head (tripleHead false) and a larger triple
 * head, which can also be a final-boss variant. OnEnable picks the entry coroutine: StartCharge
 * for single heads, IntroCutscene on the triple head's first appearance, otherwise AttackCycle,
 * which then loops through charge, head-smash, vine-arm and hand-spawn attacks based on life and
 * on state kept by myBudhaController. The attack coroutines only set myPhysics.delta,
 * myPhysics.height and the facing angles; Update integrates delta into position each frame, and
 * SetCorrectHeadSprite turns currentAngle into a sprite index. Static timestamps and flags are
 * shared by every head, so heads take turns attacking and only one spawns the hands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BudhaHead : EnemyController
{
	[HideInInspector]
	public List<SamuraiEnemy> currentShadows = new List<SamuraiEnemy>();
	public bool finalBossVersion;
	public BudhaController myBudhaController;
	public Transform flowerArmParent;
	public Transform flowerArmParent2;
	public Transform flowerArmParent3;
	public Transform flowerArmParent4;
	[FMODUnity.EventRef]
	public string screamSound;
	[FMODUnity.EventRef]
	public string vinePreAttackSound;

	[FMODUnity.EventRef]
	public string vineAttackSound;
	[FMODUnity.EventRef]
	public string bounceSound;
	[FMODUnity.EventRef]
	public string introSpinSound;

	[FMODUnity.EventRef]
	public string spinSound;
	/// <summary>
	/// Created from spinSound on each OnEnable, started at every spin phase, stopped with fade-out,
	/// and released in OnDisable or by SpinSoundInstanceCheck when no player is alive.
	/// </summary>
	FMOD.Studio.EventInstance spinSoundInstance;
	public bool cutscenePlayed;
	public bool animatingHead;
	/// <summary>
	/// Set true after IntroCutscene has done its own scream, so the AttackCycle it starts does not
	/// scream a second time; OnEnable clears it for the triple head.
	/// </summary>
	bool skipHeadScream;
	public GameObject gardenBossCutscene;
	public Sprite frontalFaceSprite;
	public Sprite frontalFaceSpriteMouthOpen;
	public MiniFinalBossController miniFinalBossController;
	/// <summary>
	/// Time.time at enable; FireCoroutine uses it to hold back triple-head shots for 40 seconds.
	/// </summary>
	float timeSpawned;
	/// <summary>
	/// Incremented once per PlantArmAttackCoroutine.
	/// </summary>
	int attackID;
	/// <summary>
	/// headSprites, headSpritesSemiOpen and headSpritesOpen share one sector index from
	/// SetCorrectHeadSprite, so the other two arrays need at least as many entries as this one.
	/// </summary>
	public Sprite[] headSprites;
	public Sprite[] headSpritesSemiOpen;
	public Sprite[] headSpritesOpen;
	/// <summary>
	/// Both angles are in degrees; FacePoint writes targetAngle, SetCorrectHeadSprite eases
	/// currentAngle toward it at 120 degrees per second, and HeadSpin advances both together.
	/// </summary>
	public float currentAngle;
	public float targetAngle;
	public bool lookingAtPlayer;
	Vector3 deltaBeforeHoleCollision;
	/// <summary>
	/// 0, 1 and 2 select headSprites, headSpritesSemiOpen and headSpritesOpen in
	/// SetCorrectHeadSprite; any other value leaves the sprite as it is.
	/// </summary>
	int mouthStatus;
	public bool tripleHead;
	/// <summary>
	/// Counts retreats into the central plant; HideInPlant's life threshold depends on it, and
	/// HandSpawnCoroutine sets the triple head's to 1.
	/// </summary>
	public int timesInsidePlant;
	/// <summary>
	/// Captured in Start; MoveToCenter tweens the head back to it.
	/// </summary>
	Vector3 originalPos;
	/// <summary>
	/// Set by ChargeAttack; until then AttackCycle skips the retreat checks and may still play the
	/// opening scream.
	/// </summary>
	bool firstLoopPassed;
	public GameObject punchWarning;
	public bool gotNearPlayer;
	/// <summary>
	/// Static, so every head shares it; single heads wait until 2.5 seconds have passed since this
	/// and EnemyController.lastAttackTime before smashing or charging.
	/// </summary>
	public static float lastHeadSmashAttackTime;
	public float fireInterval = 2.5f;
	public float bulletSpeed = 10f;
	public Transform circleFire;
	[FMODUnity.EventRef]
	public string handSmashSound;
    /// <summary>
    /// Reset on each OnEnable, while alreadySpawnedHands is reset only in IntroCutscene.
    /// </summary>
    static bool alreadyCalledHandSpawnAnimation;
    public static bool alreadySpawnedHands;
    /// <summary>
    /// Stun state at the moment of the last hit; GotHitBounceBack and DeathAnimation use it to
    /// decide whether to start KickBack.
    /// </summary>
    bool lastHitWasStun;
	static float lastSpawnTime;
	/// <summary>
	/// The one tween driving myPhysics.height; every user kills it before making a new one, so two
	/// tweens never write height at once.
	/// </summary>
	Tween heightTween;
	public GameObject samuraiShadowPrefab;
	public GameObject chargeWarning;
	public Vector3 centralPlantPosition;
    /// <summary>
    /// Degrees per second added to both angles by HeadSpin; HeadSpin resets it to 720 and
    /// IntroCutscene decays it.
    /// </summary>
    public float fireSpinHeadSpeed;
	public float fireSpinBulletInterval;
	public ObjectPool projectilePool;
    /// <summary>
    /// Delta written by CirclePlayer before yielding; if Update's collision changed delta during
    /// the frame, CirclePlayer reverses its circling direction.
    /// </summary>
    private Vector3 previousDelta;
    /// <summary>
    /// Update faces this target only when it is set, and FireCoroutine fires only when it is set.
    /// </summary>
    private TopdownPhysics currentPlayer;
    public GameObject overlay;

    /// <summary>
    /// Restores the taller resting hitbox: 6 x 5.5 centred 2.25 up for the triple head, 3.5 x 4
    /// centred 2 up for a single head.
    /// </summary>
    public void ChangeColliderToDefault ()
	{
		if (tripleHead) {
			myHitBox.GetComponent<BoxCollider2D>().offset = new Vector2 (0f, 2.25f);
			myHitBox.GetComponent<BoxCollider2D>().size = new Vector2 (6f, 5.5f);
		} else {
			myHitBox.GetComponent<BoxCollider2D>().offset = new Vector2 (0f, 2f);
			myHitBox.GetComponent<BoxCollider2D>().size = new Vector2 (3.5f, 4f);
		}
	}

	/// <summary>
	/// Shorter, lower box used while dashing; ChargeAttack swaps back to the default once speed
	/// falls below 5, and GotParried restores it too.
	/// </summary>
	public void ChangeColliderToAttack ()
	{
		if (tripleHead) {
			myHitBox.GetComponent<BoxCollider2D>().offset = new Vector2 (0f, 1.25f);
			myHitBox.GetComponent<BoxCollider2D>().size = new Vector2 (6f, 3.5f);
		} else {
			myHitBox.GetComponent<BoxCollider2D>().offset = new Vector2 (0f, 1.2f);
			myHitBox.GetComponent<BoxCollider2D>().size = new Vector2 (3.5f, 2.4f);
		}
	}

	public override void OnEnable ()
	{
		registerOnDeceasedEnemyList = false;
		dontPlayGotHitWhenStunned = true;
		base.OnEnable ();
		alreadyCalledHandSpawnAnimation = false;
		// Transform rotation is zeroed and disabled; facing is shown by swapping sprites instead.
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;
		timeSpawned = Time.time;
		firstLoopPassed = false;
		currentAngle = 0f;
		targetAngle = 0f;
		DeparentBurnParticles(0f);

		// Single heads and the final-boss version count the cutscene as played; since
		// cutscenePlayed is never cleared here, a triple head that re-enables goes straight to
		// AttackCycle.
		if (finalBossVersion) {
			cutscenePlayed = true;
		}

		if (!tripleHead) {
			cutscenePlayed = true;
			StartCoroutine ("StartCharge");
		} else {
			skipHeadScream = false;
			if (!cutscenePlayed && !finalBossVersion) {
				StartCoroutine ("IntroCutscene");
			} else {
				StartCoroutine ("AttackCycle");
			}
		}
		ChangeColliderToDefault ();

		// A new instance per enable; OnDisable releases it.
		spinSoundInstance = FMODUnity.RuntimeManager.CreateInstance(spinSound);
	}
		
	/// <summary>
	/// Triple-head opening: spin the head, lock players and camera, slow the spin to a stop on the
	/// frontal face, play the mini-boss and garden cutscenes the first time in main story, scream,
	/// then hand control back and begin AttackCycle.
	/// </summary>
	IEnumerator IntroCutscene ()
	{
		FmodMusicController.instance.StopAmbiance (true);
		alreadySpawnedHands = false;
		LevelController.instance.duringBoss = true;
		StartCoroutine ("HeadSpin");
		AudioController.Play (introSpinSound);
		yield return gameTime.WaitForSeconds (0.4f);
		CutsceneController.instance.EnterCutsceneMode ();
		PlayersManager.instance.StopAllPlayers ();
		Time.timeScale = gameTime.instance.defaultTimeScale;
		CameraSystem.instance.scriptedMovement = true;
		Time.timeScale = gameTime.instance.defaultTimeScale;
		CameraSystem.instance.myTransform.DOMove (transform.position + Vector3.up + Vector3.forward * -15f, 0.5f);
		yield return gameTime.WaitForSeconds (0.7f);
		// Waits until the spin is down to 150 degrees per second and the renderer shows
		// frontalFaceSprite; from 720, multiplying by 0.9 every 0.1 s takes 15 ticks to reach
		// about 148.
		while (myAnimator.mySpriteRenderer.sprite != frontalFaceSprite || fireSpinHeadSpeed > 150f) {
			if (fireSpinHeadSpeed > 150f) {
				fireSpinHeadSpeed *= 0.9f;
			}
			yield return gameTime.WaitForSeconds (0.1f);
		}
		StopCoroutine ("HeadSpin");
		this.currentAngle = 0;
		this.targetAngle = 0;

		yield return gameTime.WaitForSeconds (0.2f);

		// The mini-boss cutscene plays only the first time and only in main story; otherwise music
		// starts in quick-start mode after half a second.
		if (!miniFinalBossController.alreadySeen () && Helpers.instance.GetPlayerData ().gameType == GameType.MainStory) {
			CameraSystem.instance.myTransform.DOMove (CameraSystem.instance.myTransform.position + Vector3.up * 3f, 0.5f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds (0.5f);
			yield return miniFinalBossController.MiniBossCutscene ();
			// When the mini-boss cutscene was skipped, the camera returns and music quick-starts
			// without the garden cutscene.
			if (miniFinalBossController.skippedCutscene) {
				CameraSystem.instance.myTransform.DOMove (CameraSystem.instance.myTransform.position - Vector3.up * 3f, 0.5f).SetEase(Ease.InOutSine);
				FmodMusicController.instance.PlayMusic (myBudhaController.bossMusic);
				FmodMusicController.instance.SetMusicParameter ("quickStart", 1);
			} else {
				CameraSystem.instance.myTransform.DOMove (CameraSystem.instance.myTransform.position - Vector3.up * 3f, 0.5f).SetEase(Ease.InOutSine);
				yield return gameTime.WaitForSeconds (0.5f);
				if (FmodMusicController.instance != null)
					FmodMusicController.instance.PlayMusic (myBudhaController.bossMusic);
				yield return CutsceneController.instance.PlayCutscene (gardenBossCutscene, false, true, false, false, true);
			}
		} else {
			yield return gameTime.WaitForSeconds (0.5f);
			FmodMusicController.instance.PlayMusic (myBudhaController.bossMusic);
			FmodMusicController.instance.SetMusicParameter ("quickStart", 1);
		}
		// Camera, cutscene mode and the player flag are restored only after the scream, and
		// skipHeadScream keeps AttackCycle from repeating it.
		yield return HeadScream ();
		CameraSystem.instance.scriptedMovement = false;
		skipHeadScream = true;
		StartCoroutine ("AttackCycle");
		PlayerInfo.cutscene = false;
		CutsceneController.instance.ExitCutsceneMode ();
		cutscenePlayed = true;
	}

	/// <summary>
	/// animatingHead stops SetCorrectHeadSprite from overwriting the open-mouth sprite during the
	/// scream.
	/// </summary>
	IEnumerator HeadScream ()
	{
		animatingHead = true;
		myAnimator.mySpriteRenderer.sprite = frontalFaceSpriteMouthOpen;
		// Forty 0.05 s yoyo loops give a 2 s bob, and an even loop count ends back at the start
		// height.
		myAnimator.mySpriteRenderer.transform.DOLocalMoveY (myAnimator.mySpriteRenderer.transform.localPosition.y + 0.7f, 0.05f).SetLoops(40, LoopType.Yoyo);
		AudioController.Play (screamSound);
		yield return gameTime.WaitForSeconds (2f);
		myAnimator.mySpriteRenderer.sprite = frontalFaceSprite;
		yield return gameTime.WaitForSeconds (0.4f);
		animatingHead = false;
		// Angles are zeroed so sprite selection resumes from angle 0 when animatingHead clears.
		currentAngle = 0f;
		targetAngle = 0f;
	}

	public override void Start ()
	{
		base.Start ();
		// Empty animation names leave the head's look to SetCorrectHeadSprite rather than to named
		// animations.
		basicIdleAnimation = "";
		basicJumpingAnimation = "";
		prepareJumpAnimation = "";
		landingAnimation = "";
		originalPos = transform.position;
		basicJumpSpeed = speed;
		playerSearchSpeed = speed;
		myPhysics.CheckCurrentGround (true, true, false, false, false);
		myPhysics.SetSpritesAtHeight ();
	}

	/// <summary>
	/// Stops the head, starts a scream without waiting for it, then after a second launches four
	/// vine arms at 0, 90, 180 and 270 degrees.
	/// </summary>
	IEnumerator PlantArmAttackCoroutine ()
	{
		yield return gameTime.WaitForSeconds (1);
		myPhysics.delta = Vector3.zero;
		StartCoroutine ("HeadScream");
		yield return gameTime.WaitForSeconds (1f);
		AudioController.Play (vinePreAttackSound);
		ActivateArmFlower (flowerArmParent, 0);
		ActivateArmFlower (flowerArmParent2, 90);
		ActivateArmFlower (flowerArmParent3, 180);
		ActivateArmFlower (flowerArmParent4, 270);
		attackID++;
		AudioController.Play (vineAttackSound);
		yield return gameTime.WaitForSeconds (1.5f);
	}

	/// <summary>
	/// Places the arm one unit from the head along (sin a, cos a), so 0 degrees is up and 90 is
	/// right, lowers it 0.1 and rotates it about z by the same angle.
	/// </summary>
	public void ActivateArmFlower (Transform targetArm, float angle)
	{
		targetArm.position = transform.position + new Vector3 (Mathf.Sin (angle * Mathf.Deg2Rad), Mathf.Cos (angle * Mathf.Deg2Rad), 0f);
		targetArm.position += Vector3.up * -0.1f;
		targetArm.eulerAngles = Vector3.forward * angle;
		Helpers.DisableAllChild (targetArm);
		// Switching off then on re-runs the arm's enable logic even if it was still active from a
		// previous attack.
		targetArm.gameObject.SetActive (false);
		targetArm.gameObject.SetActive (true);
	}

	/// <summary>
	/// Order matters: sprite choice uses this frame's angles, delta is snapshotted before
	/// DetectCollision changes it, and position is moved only after collision has corrected delta.
	/// </summary>
	void Update ()
	{
		myPhysics.SetHeightDelta ();
		myPosition = myTransform.position;
		if (lookingAtPlayer && currentPlayer != null) {
			FacePoint (currentPlayer.transform.position);
		}
		if (!myHitBox.stunned && attacking) {
			facingDirection = myPhysics.delta;
		}

		SetCorrectHeadSprite ();
		deltaBeforeHoleCollision = myPhysics.delta;
		DetectCollision (true, true, true, true);
		if (myPhysics.delta != deltaBeforeCollision) {
			AudioController.Play (bounceSound);
		}
		// When collision fully reversed delta and it has horizontal motion, the vertical part is
		// restored, so (5, 3) turned into (-5, -3) becomes (-5, 3).
		if (myPhysics.delta == -deltaBeforeHoleCollision && myPhysics.delta.x != 0) {
			myPhysics.delta.y = deltaBeforeHoleCollision.y;
		}

		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	/// <summary>
	/// While stunned or during a scripted head animation the sprite stays frozen.
	/// </summary>
	public void SetCorrectHeadSprite ()
	{
		if (animatingHead) {
			return;
		}
		if (!myHitBox.stunned) {
			// The result is wrapped back into 0 to 360 so the sector maths below stays positive.
			currentAngle = Mathf.MoveTowardsAngle (currentAngle, targetAngle, Time.deltaTime * 120f);
			if (currentAngle < 0) {
				currentAngle = 360f + currentAngle;
			}
			if (currentAngle > 360f) {
				currentAngle -= 360f;
			}
			// 360 / Length is integer division, so the sector width is whole degrees (45 for 8
			// sprites); the half-sector offset centres each sprite on its direction, so with 8
			// sprites 350 becomes 12.5 and picks index 0, and 30 becomes 52.5 and picks index 1.
			float angle = 360 / headSprites.Length;
			float correctedAngle = currentAngle + angle * 0.5f;
			if (correctedAngle > 360) {
				correctedAngle -= 360f;
			}
			int cardinalDirection = Mathf.FloorToInt (correctedAngle / angle);
			// A corrected angle of exactly 360 would give index Length, so it wraps to 0.
			if (cardinalDirection >= headSprites.Length) {
				cardinalDirection = 0;
			}
			int sprite = (int)Mathf.Repeat (cardinalDirection, headSprites.Length);
			if (mouthStatus == 0) {
				myAnimator.mySpriteRenderer.sprite = headSprites [sprite];
			}
			if (mouthStatus == 1) {
				myAnimator.mySpriteRenderer.sprite = headSpritesSemiOpen [sprite];
			}
			if (mouthStatus == 2) {
				myAnimator.mySpriteRenderer.sprite = headSpritesOpen [sprite];
			}
			// The reflection copy mirrors whichever sprite was chosen.
			if (myAnimator.myReflex != null) {
				myAnimator.myReflex.sprite = myAnimator.mySpriteRenderer.sprite;
			}
		}
	}

	/// <summary>
	/// Empty override, so the movement helpers that call it play nothing.
	/// </summary>
	public override void PlayIdleAnimation ()
	{

	}

	/// <summary>
	/// Final-boss heads first appear and may vanish again after a parry; a triple head screams
	/// once; then the main loop runs until a retreat ends it with yield break.
	/// </summary>
	public override IEnumerator AttackCycle ()
	{
		Debug.Log ("Started attack cycle");
		myAnimator.StopAllAnimations ();
		lookingAtPlayer = true;
		PlayIdleAnimation();

		if (finalBossVersion) {
			yield return FinalBossAppear ();
			yield return CheckIfNeedsToStop ();
			if (finalBossGotParried && finalBossVersion && !FinalBossController.instance.phaseTwo) {
				yield return FinalBossDisappear ();
			}
		}

		if (!finalBossVersion && tripleHead && !firstLoopPassed && !skipHeadScream) {
			yield return HeadScream ();
		}
		// Hard difficulty and the final boss use a fixed 0.25 s start delay; otherwise a random
		// delay of up to 0.4 s.
		if (finalBossVersion || (Helpers.instance.GetPlayerData ().difficulty == Difficulty.Hard)) {
			yield return gameTime.WaitForSeconds (0.25f);
		} else {
			yield return gameTime.WaitForSeconds (Random.value * 0.4f);
		}

		FaceNearestPlayer ();
		ChangeColliderToDefault ();

		while (true) {
			if (tripleHead) {
				yield return gameTime.WaitForSeconds (0.25f);
				// Retreat check before the charge; firstLoopPassed is false on the first pass, so
				// the head always charges at least once first.
				if (!finalBossVersion && HideInPlant () && firstLoopPassed) {
					timesInsidePlant++;
					yield return MoveToCenter ();
					myBudhaController.centralPlant.CloseFlower ();
					yield break;
				} else {
					// Below 60% life the triple head adds three smashes before each charge.
					if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.6f) {
						yield return gameTime.WaitForSeconds (0.5f);
						yield return HeadSmashAttack ();
						yield return HeadSmashAttack ();
						yield return HeadSmashAttack ();
					}
				}
				yield return CheckIfNeedsToStop ();
				yield return ChargeAttack ();
				firstLoopPassed = true;
				if (!finalBossVersion && HideInPlant () && firstLoopPassed) {
					timesInsidePlant++;
					yield return MoveToCenter ();
					myBudhaController.centralPlant.CloseFlower ();
					yield break;
				}
				yield return gameTime.WaitForSeconds (0.5f);
				yield return HeadSmashAttack ();
				yield return HeadSmashAttack ();
				yield return HeadSmashAttack ();
				// Each retreat bumps timesInsidePlant, returns to the start position, closes the
				// central plant and ends this cycle.
				if (!finalBossVersion && HideInPlant () && firstLoopPassed) {
					timesInsidePlant++;
					yield return MoveToCenter ();
					myBudhaController.centralPlant.CloseFlower ();
					yield break;
				}
				yield return CheckIfNeedsToStop ();
				yield return PlantArmAttackCoroutine ();
				// The final-boss variant adds a second charge and smash set, then disappears
				// unless phase two has begun.
				if (finalBossVersion) {
					yield return gameTime.WaitForSeconds (1f);
					yield return CheckIfNeedsToStop ();
					yield return ChargeAttack ();
					yield return gameTime.WaitForSeconds (0.5f);
					yield return CheckIfNeedsToStop ();
					yield return HeadSmashAttack ();
					yield return HeadSmashAttack ();
					yield return HeadSmashAttack ();
					yield return CheckIfNeedsToStop ();
					if (finalBossVersion) {
						if (!FinalBossController.instance.phaseTwo) {
							yield return FinalBossDisappear ();
						}
					}
				}
			} else {
				// Single heads: once hands are due they pause, spawn them and pause again;
				// otherwise they do the vine attack, and the charge and smash below also wait
				// until hands are not due.
				if (TimeToSpawnNewHands ()) {
					yield return gameTime.WaitForSeconds (2.5f);
					yield return HandSpawnCoroutine ();
					yield return gameTime.WaitForSeconds (3f);
				} else {
					yield return PlantArmAttackCoroutine ();
					// More enemies activating music means longer gaps: over 1 adds 0.5 s, over 3
					// adds a further 2 s.
					if (LevelController.instance.enemiesActivatingMusic.Count > 1) {
						yield return gameTime.WaitForSeconds (0.5f);
					}
					if (LevelController.instance.enemiesActivatingMusic.Count > 3) {
						yield return gameTime.WaitForSeconds (2f);
					}
				}
				if (!TimeToSpawnNewHands ()) {
					yield return ChargeAttack ();
				}
				if (LevelController.instance.enemiesActivatingMusic.Count > 1) {
					yield return gameTime.WaitForSeconds (0.5f);
				}
				if (LevelController.instance.enemiesActivatingMusic.Count > 3) {
					yield return gameTime.WaitForSeconds (2f);
				}
				if (!TimeToSpawnNewHands ()) {
					yield return HeadSmashAttack ();
				}
				myBudhaController.RemainingHeads();
			}
		}
	}
	/// <summary>
	/// Rises while homing on where the nearest player stood at the start, hovers, flashes red,
	/// drops, and on landing fires the turret ring and smoke.
	/// </summary>
	IEnumerator HeadSmashAttack ()
	{
		// Only single heads wait for the shared cooldown; the triple head skips it but still
		// stamps both timestamps, so single heads then wait on it.
		if (!tripleHead) {
			while (Time.time - lastHeadSmashAttackTime < 2.5f || Time.time - EnemyController.lastAttackTime < 2.5f) {
				FaceNearestPlayer ();
				yield return null;
			}
		}
		lastHeadSmashAttackTime = Time.time;
		EnemyController.lastAttackTime = Time.time;

		myPhysics.gravity = 0f;
		StartCoroutine ("HeadSpin");
		StopCoroutine ("SpinSoundInstanceCheck");
		StartCoroutine ("SpinSoundInstanceCheck");
		spinSoundInstance.start();

		// Triple head rises in 0.4 s and approaches at 30; a single head takes 0.75 s and
		// approaches at 20.
		float height = 0.4f;
		float approachSpeed = 30f;
		if (!tripleHead) {
			height = 0.75f;
		}
		if (!tripleHead) {
			approachSpeed = 20f;
		}

		heightTween.Kill();
		heightTween = DOTween.To (() => myPhysics.height, x => myPhysics.height = x, 4f, height).SetEase (Ease.OutBack);
		gotNearPlayer = false;
		Vector3 targetPoint = GetNearestPlayer().transform.position;
		float tweenTime = Time.time;
		while (heightTween.IsPlaying ()) {
			if (!gotNearPlayer) {
				// Delta changes by at most 10 per frame toward the target, and horizontal motion
				// stops once within 0.2 of it.
				myPhysics.delta = Vector3.MoveTowards (myPhysics.delta, (targetPoint - transform.position).normalized * approachSpeed, 10f);
				if (Vector3.Distance (targetPoint, transform.position) < 0.2f) {
					gotNearPlayer = true;
				}
				yield return null;
			} else {
				myPhysics.delta = Vector3.zero;
				yield return null;
			}
			myPhysics.SetSpritesAtHeight ();
		}
		myPhysics.delta = Vector3.zero;
		punchWarning.gameObject.SetActive (false);
		// Toggling restarts the warning; detaching it keeps it at the landing spot instead of
		// following the head.
		punchWarning.gameObject.SetActive (true);
		punchWarning.transform.position = transform.position;
		punchWarning.transform.parent = null;

		tweenTime += 20;

		// Telegraph: 0.2 s, warning sound, 0.2 s, a 0.06 s red flash, then a 0.35 s drop to height
		// 0.
		yield return gameTime.WaitForSeconds (0.2f);
		AudioController.Play (GlobalGameManager.instance.gameSounds.fb2BallWarning, 1, 0.8f);
		yield return gameTime.WaitForSeconds (0.2f);
		myAnimator.mySpriteRenderer.color = Color.red;
		yield return gameTime.WaitForSeconds (0.06f);
		heightTween.Kill();
		heightTween = DOTween.To (() => myPhysics.height, x => myPhysics.height = x, 0, 0.35f).SetEase (Ease.InBack);
		while (heightTween.IsPlaying ()) {
			yield return null;
			myPhysics.SetSpritesAtHeight ();
		}
		myAnimator.mySpriteRenderer.color = Color.white;
		// The hit window is only 0.03 s, on landing.
		attacking = true;
		myHitBox.clashable = true;
		facingDirection = GetPlayerDirection ();
		yield return gameTime.WaitForSeconds (0.03f);
		attacking = false;
		myHitBox.clashable = false;
		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		StopCoroutine ("HeadSpin");
		myAnimator.mySpriteRenderer.color = Color.white;
		FireLaser ();
		CameraSystem.instance.startShake (10, 7, false);
		// Two smoke puffs aim right and left, each shifted 0.2 toward the other.
		DynamicSmokeObject puff1 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>();
		puff1.PlaySmoke (Helpers.Get8AxisDirection (Vector3.right));
		puff1.transform.position += Vector3.left * 0.2f;
		DynamicSmokeObject puff2 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>();
		puff2.PlaySmoke (Helpers.Get8AxisDirection (Vector3.left));
		puff2.transform.position += Vector3.right * 0.2f;
		FaceNearestPlayer ();
		yield return gameTime.WaitForSeconds (0.5f);
		// A single head pauses an extra 0.5 s while more than one head remains.
		if (!tripleHead && myBudhaController.RemainingHeads () > 1) {
			FaceNearestPlayer ();
			yield return gameTime.WaitForSeconds (0.5f);
		}
	}

	/// <summary>
	/// Every child of circleFire with a Turret fires its first pattern from the head's current
	/// global height.
	/// </summary>
	public void FireLaser ()
	{
		
		AudioController.Play (handSmashSound);
		circleFire.gameObject.SetActive (true);
		for (int i = 0; i < circleFire.childCount; i++) {
			if (circleFire.GetChild (i).GetComponent<Turret> () != null) {
				circleFire.GetChild (i).GetComponent<Turret> ().bulletPatterns [0].addedBulletHeight = myPhysics.globalHeight;
				circleFire.GetChild (i).GetComponent<Turret> ().SpawnBullet (circleFire.GetChild (i).GetComponent<Turret> ().bulletPatterns [0]);
			}
		}
	}

	IEnumerator HandSpawnCoroutine ()
	{
		// The static flag lets only one head spawn hands; the hand animation has its own static
		// guard.
		if (alreadySpawnedHands) {
			yield break;
		}
		alreadySpawnedHands = true;
		// Setting the triple head's count to 1 moves its next HideInPlant threshold to 40% life.
		myBudhaController.budhaTripleHead.timesInsidePlant = 1;
		if (!alreadyCalledHandSpawnAnimation) {
			alreadyCalledHandSpawnAnimation = true;
			myBudhaController.SpawnHands ();
		}
		yield return gameTime.WaitForSeconds (0.5f);
		yield return HeadScream ();
		yield return gameTime.WaitForSeconds (0.5f);
	}

	/// <summary>
	/// Hands are never due after they have spawned or with combat assist; otherwise they are due
	/// while fewer than 3 enemies activate music.
	/// </summary>
	public bool TimeToSpawnNewHands ()
	{
		if (alreadySpawnedHands) {
			return false;
		}
		if (Helpers.instance.GetPlayerData ().combatAssist) {
			return false;
		}
		float totalMaxHeads = (float)myBudhaController.budhaHead1.myHitBox.myAtributes.totalLife + (float)myBudhaController.budhaHead2.myHitBox.myAtributes.totalLife + (float)myBudhaController.budhaHead3.myHitBox.myAtributes.totalLife;
		float totalHeads = (float)myBudhaController.budhaHead1.myHitBox.myAtributes.life + (float)myBudhaController.budhaHead2.myHitBox.myAtributes.life + (float)myBudhaController.budhaHead3.myHitBox.myAtributes.life;
		if (LevelController.instance.enemiesActivatingMusic.Count < 3) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// First retreat below 80% of total life, second below 40%; with a count of 2 or more this
	/// returns false. With totalLife 100 and count 0, life 79 returns true.
	/// </summary>
	public bool HideInPlant ()
	{
		if (timesInsidePlant == 0 && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.8) {
			return true;
		}
		if (timesInsidePlant == 1 && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.4) {
			return true;
		}
		return false;
	}

	public override void GotHit (Atributes hitObject)
	{
		// Hits before the cutscene has played are ignored entirely.
		if (!cutscenePlayed) {
			return;
		}
		// Stored so the bounce-back step, which runs later, knows whether this hit landed during a
		// stun.
		if (myHitBox.stunned) {
			lastHitWasStun = true;
		} else {
			lastHitWasStun = false;
		}
		GotHitSound (hitObject);
		CheckSpecialStatus (hitObject);
		if (hitObject.meleeWeaponClass == MeleeWeaponClass.Shuriken) {
			return;
		}
		if (Time.time < timeSpawned + 5f) {
			return;
		}
	}

	public override void GotHitBounceBack (Atributes hitObject)
	{
		if (!cutscenePlayed) {
			return;
		}
		// Small bullets cause no knockback; other hits knock back only when they landed during a
		// stun, cancelling every coroutine including AttackCycle, which KickBack restarts.
		if (hitObject.myType == HitObjectType.SmallBullet) {
			return;
		} else if (lastHitWasStun) {
			spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			StopAllCoroutines ();
			StartCoroutine ("KickBack", hitObject);
		}
	}

	/// <summary>
	/// Gives the base a downward facing when idle, launches the head up with heightDelta 15 against
	/// gravity 60, kills any height tween so it cannot override the launch, and sets the flag
	/// AttackCycle checks.
	/// </summary>
	public override void GotParried(BasicCharacterCollider hitObject)
	{
		Debug.Log("porra pelo amor de deus PARA!");

		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		if (facingDirection == Vector3.zero) {
			facingDirection = Vector3.down;
		}
		base.GotParried (hitObject);
		finalBossGotParried = true;
		myPhysics.gravity = 60;
		heightTween.Kill();
		myPhysics.heightDelta = 15;
		ChangeColliderToDefault ();
	}

	/// <summary>
	/// Pushes the head away from the hitter's owner at 15 and decays 10% every 0.075 s; it drops
	/// below 1 after 26 steps, about 1.9 s, then AttackCycle restarts unless the head is dead.
	/// </summary>
	IEnumerator KickBack (Atributes hitObject)
	{
		StopCoroutine ("SpinSoundInstanceCheck");
		StartCoroutine ("SpinSoundInstanceCheck");
		StartCoroutine ("HeadSpin");
		spinSoundInstance.start();
		myAnimator.StopAllAnimations ();
		Vector3 targetDelta = hitObject.myOwner.transform.position - transform.position;
		targetDelta = -targetDelta.normalized;
		myPhysics.delta = targetDelta * 15;
		while (myPhysics.delta != Vector3.zero) {
			myPhysics.delta *= 0.9f;
			if (myPhysics.delta.magnitude < 1) {
				myPhysics.delta = Vector3.zero;
				break;
			}
			yield return gameTime.WaitForSeconds (0.075f);
		}
		StopCoroutine ("HeadSpin");
		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		if (!dead) {
			StartCoroutine ("AttackCycle");
		}
	}

	/// <summary>
	/// Rises to height 2, shakes the sprite, spawns shadows, records the spawn time, then sinks
	/// back to 0.
	/// </summary>
	IEnumerator SpawnEnemies ()
	{
		myPhysics.gravity = 0f;
		heightTween.Kill();
		heightTween = DOTween.To (() => myPhysics.height, x => myPhysics.height = x, 2f, 0.5f).SetEase (Ease.OutSine);
		while (heightTween.IsPlaying ()) {
			yield return null;
			myPhysics.SetSpritesAtHeight ();
		}
		yield return gameTime.WaitForSeconds (0.25f);
		// The 0.1 pre-offset makes the shake swing between +0.1 and -0.1 around the rest position,
		// and the last line undoes it.
		myPhysics.objectSprite.transform.localPosition += Vector3.right * 0.1f;
		for (int i = 0; i < 8; i++) {
			myPhysics.objectSprite.transform.localPosition -= Vector3.right * 0.2f;
			yield return gameTime.WaitForSeconds (0.035f);
			myPhysics.objectSprite.transform.localPosition += Vector3.right * 0.2f;
			yield return gameTime.WaitForSeconds (0.035f);
		}
		myPhysics.objectSprite.transform.localPosition -= Vector3.right * 0.1f;
		yield return gameTime.WaitForSeconds (0.125f);
		SpawnShadows ();
		lastSpawnTime = Time.time;
		yield return gameTime.WaitForSeconds (1.5f);
		heightTween.Kill();
		heightTween = DOTween.To (() => myPhysics.height, x => myPhysics.height = x, 0, 1f).SetEase (Ease.OutSine);
		while (heightTween.IsPlaying ()) {
			yield return null;
			myPhysics.SetSpritesAtHeight ();
		}
	}

	/// <summary>
	/// Candidates in order: 3 right, 3 left, 1 down, 1 up, then the head's own spot; only flat
	/// ground is used. The count check runs after each attempt, so one attempt is made even if the
	/// list already holds two.
	/// </summary>
	public void SpawnShadows ()
	{
		List<Vector3> possiblePositions = new List<Vector3> ();
		possiblePositions.Add (transform.position + Vector3.right * 3f);
		possiblePositions.Add (transform.position + Vector3.left * 3f);
		possiblePositions.Add (transform.position + Vector3.down * 1f);
		possiblePositions.Add (transform.position + Vector3.up * 1f);
		possiblePositions.Add (transform.position);
		foreach (Vector3 pos in possiblePositions) {
			if (PossiblePoint (pos)) {
				SpawnShadowAt (pos);
			}
			if (currentShadows.Count >= 2) {
				return;
			}
		}
	}

	public bool PossiblePoint (Vector3 position)
	{
		// Only points whose highest ground height is exactly 0 count.
		if (Helpers.instance.HighestGroundHeight (position) == 0) {
			return true;
		}
		return false;
	}

	public void SpawnShadowAt (Vector3 position)
	{
		GameObject shadow = (GameObject)Instantiate (samuraiShadowPrefab);
		shadow.transform.position = position;
		// Shadows start at the head's current height and hold a reference back to it.
		shadow.GetComponent<TopdownPhysics> ().height = GetComponent<TopdownPhysics> ().height;
		shadow.GetComponent<SamuraiEnemy> ().budhaHead = this;
		currentShadows.Add (shadow.GetComponent<SamuraiEnemy> ());
		shadow.gameObject.SetActive (true);
	}

	/// <summary>
	/// Skips a frame, then checks every 0.5 s of unscaled time; if no player is alive it stops and
	/// releases the spin sound. Each user stops it by name before starting it, so only one copy
	/// runs.
	/// </summary>
	IEnumerator SpinSoundInstanceCheck ()
	{
		yield return null;
		while (true) {
			if (PlayersManager.instance.GetFirstAlivePlayer () == null) {
				spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				spinSoundInstance.release();
			}
			yield return gameTime.IndependentWaitSeconds (0.5f);
		}
	}

	/// <summary>
	/// Single-head entry: spin for 0.5 s while coasting, bleed speed by 10% every 0.075 s until
	/// under 1, then face the player and start AttackCycle.
	/// </summary>
	IEnumerator StartCharge()
	{
		lookingAtPlayer = false;
		StopCoroutine ("SpinSoundInstanceCheck");
		StartCoroutine ("SpinSoundInstanceCheck");
		spinSoundInstance.start();
		StartCoroutine ("HeadSpin");
		yield return gameTime.WaitForSeconds (0.5f);
		attacking = false;
		myHitBox.clashable = false;
		ChangeColliderToDefault ();
		while (myPhysics.delta != Vector3.zero) {
			myPhysics.delta *= 0.9f;
			if (myPhysics.delta.magnitude < 1) {
				myPhysics.delta = Vector3.zero;
				break;
			}
			yield return gameTime.WaitForSeconds (0.075f);
		}

		yield return gameTime.WaitForSeconds (0.075f);
		lookingAtPlayer = true;
		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		StopCoroutine ("HeadSpin");
		StartCoroutine ("AttackCycle");
	}

	/// <summary>
	/// Outside phase two, waits for the shared 2.5 s cooldown; then spins 0.75 s, flashes red,
	/// locks the direction to the nearest player, shows a warning arrow and dashes at 29.
	/// </summary>
	IEnumerator ChargeAttack ()
	{
		if (PseudoSingleton<FinalBossController>.instance == null || !PseudoSingleton<FinalBossController>.instance.phaseTwo) {
			while (Time.time - EnemyController.lastAttackTime < 2.5f || Time.time - lastHeadSmashAttackTime < 2.5f) {
				FaceNearestPlayer ();
				yield return null;
			}
			EnemyController.lastAttackTime = Time.time;
		}

		// Set here, so the first charge is what enables the retreat checks in AttackCycle.
		firstLoopPassed = true;
		StartCoroutine ("HeadSpin");
		StopCoroutine ("SpinSoundInstanceCheck");
		StartCoroutine ("SpinSoundInstanceCheck");
		spinSoundInstance.start();
		myPhysics.delta = Vector3.zero;
		yield return gameTime.WaitForSeconds (0.75f);
		myAnimator.mySpriteRenderer.color = Color.red;
		yield return gameTime.WaitForSeconds (0.15f);
		currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
		Vector3 playerDirection = GetPlayerDirection ();
		mouthStatus = 0;
		// The warning arrow is rotated to the dash direction, so a straight-up direction (0, 1)
		// gives 90 degrees.
		float angle = Mathf.Atan2 (playerDirection.y, playerDirection.x) * Mathf.Rad2Deg;
		AudioController.Play (GlobalGameManager.instance.gameSounds.fb2BallWarning, 1, 0.8f);

		chargeWarning.transform.position = transform.position;
		chargeWarning.transform.localEulerAngles = Vector3.forward * angle;
		chargeWarning.transform.parent = null;
		chargeWarning.transform.gameObject.SetActive (true);
		
		yield return gameTime.WaitForSeconds (0.65f);
		myAnimator.mySpriteRenderer.color = Color.white;
		myPhysics.delta = playerDirection * 29;
		attacking = true;
		myHitBox.clashable = true;
		ChangeColliderToAttack ();
		// Full-speed dash lasts 1 s in phase two, 2 s for the triple head and 0.8 s for a single
		// head.
		if (FinalBossController.instance != null && FinalBossController.instance.phaseTwo) {
			yield return gameTime.WaitForSeconds (1f);
		} else {
			if (tripleHead) {
				yield return gameTime.WaitForSeconds (2f);
			} else {
				yield return gameTime.WaitForSeconds (0.8f);
			}
		}
		// Speed drops 20% every 0.05 s: from 29 it goes under 5 after 8 steps, ending the hit
		// window, and under 1 after 16, stopping the head.
		while (myPhysics.delta != Vector3.zero) {
			myPhysics.delta *= 0.8f;
			if (myPhysics.delta.magnitude < 5) {
				attacking = false;
				myHitBox.clashable = false;
				ChangeColliderToDefault ();
			}
			if (myPhysics.delta.magnitude < 1) {
				myPhysics.delta = Vector3.zero;
				break;
			}
			yield return gameTime.WaitForSeconds (0.05f);
		}
		yield return gameTime.WaitForSeconds (0.075f);
		lookingAtPlayer = true;
		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		StopCoroutine ("HeadSpin");
	}

	/// <summary>
	/// Spins while tweening back to originalPos over 1 s, then sets defending; Defended is an empty
	/// override, so defended hits have no effect here.
	/// </summary>
	IEnumerator MoveToCenter ()
	{
		StartCoroutine ("HeadSpin");
		StopCoroutine ("SpinSoundInstanceCheck");
		StartCoroutine ("SpinSoundInstanceCheck");
		spinSoundInstance.start();
		myPhysics.delta = Vector3.zero;
		yield return gameTime.WaitForSeconds (0.5f);
		myTransform.DOMove (originalPos, 1f);
		yield return gameTime.WaitForSeconds (1f);
		DeparentBurnParticles (0f);
		myHitBox.defending = true;
		yield return gameTime.WaitForSeconds (0.5f);
		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}

	public override void Defended (Atributes hitObject)
	{
	}

	/// <summary>
	/// Opens the mouth over 0.2 s, flashes, fires single shots along the facing direction at
	/// fireSpinBulletInterval, then closes the mouth. The loop bound is re-rolled from 50 to 79 on
	/// every check.
	/// </summary>
	IEnumerator FireSpin ()
	{
		StartCoroutine ("HeadSpin");
		StartCoroutine ("HeadSpinMovement");
		yield return gameTime.WaitForSeconds (0.5f);
		mouthStatus = 1;
		yield return gameTime.WaitForSeconds (0.1f);
		mouthStatus = 2;
		yield return gameTime.WaitForSeconds (0.1f);
		yield return gameTime.WaitForSeconds (0.5f);
		myAnimator.mySpriteRenderer.color = Color.red;
		yield return gameTime.WaitForSeconds (0.06f);
		myAnimator.mySpriteRenderer.color = Color.white;

		for (int fireLoops = 0; fireLoops < Random.Range (50, 80); fireLoops++) {
			FireProjectiles (new Vector3[]{ GetFireDirection () });
			yield return gameTime.WaitForSeconds (fireSpinBulletInterval);
		}
		yield return gameTime.WaitForSeconds (0.5f);
		mouthStatus = 2;
		yield return gameTime.WaitForSeconds (0.1f);
		mouthStatus = 1;
		yield return gameTime.WaitForSeconds (0.1f);
		mouthStatus = 0;
		yield return gameTime.WaitForSeconds (0.5f);
		lookingAtPlayer = true;
		StopCoroutine ("HeadSpin");
		StopCoroutine ("HeadSpinMovement");
	}

	/// <summary>
	/// Distance bands: under 4 flee, under 9 circle, over 9 approach.
	/// </summary>
	IEnumerator HeadSpinMovement()
	{
		while (true) {
			if (GetPlayerDistance () < 4) {
				yield return EscapeFromPlayer ();
			} else if (GetPlayerDistance () < 9) {
				yield return CirclePlayer ();
			} else if (GetPlayerDistance () > 9) {
				yield return GoToPlayer ();
			}
		}
	}

	/// <summary>
	/// Speed resets to 720 on every start; both angles move by the same amount so the eased
	/// currentAngle never lags. targetAngle is wrapped here and currentAngle in
	/// SetCorrectHeadSprite. Runs until stopped by name.
	/// </summary>
	IEnumerator HeadSpin()
	{
		fireSpinHeadSpeed = 720;
		lookingAtPlayer = false;
		while (true) {
				currentAngle += Time.deltaTime * fireSpinHeadSpeed;
				targetAngle += Time.deltaTime * fireSpinHeadSpeed;
			if (targetAngle > 360f) {
				targetAngle -= 360f;
			}
			if (targetAngle < 0) {
				targetAngle = 360f + targetAngle;
			}
			yield return null;
		}
	}

	IEnumerator FireLoopCoroutine()
	{
		lookingAtPlayer = true;
		StartCoroutine ("FireCoroutine");
		int fireLoops = 0;
		// Integer Random.Range excludes the top, so 3 to 5 moves for a single head and 14 to 19
		// for the triple head, each move choosing flee, circle or approach.
		int maxLoopTimes = Random.Range (3, 6);
		if (tripleHead) {
			maxLoopTimes = Random.Range (14, 20);
		}
		while (fireLoops < maxLoopTimes) {
			if (tripleHead) {
				if (GetPlayerDistance () < 7f) {
					yield return EscapeFromPlayer ();
				} else if (GetPlayerDistance () < 14f) {
					yield return CirclePlayer ();
				} else if (GetPlayerDistance () > 14f) {
					yield return GoToPlayer ();
				}
			} else {
				if (GetPlayerDistance () < 4f) {
					yield return EscapeFromPlayer ();
				} else if (GetPlayerDistance () < 14f) {
					yield return CirclePlayer ();
				} else if (GetPlayerDistance () > 14f) {
					yield return GoToPlayer ();
				}
			}
			fireLoops++;
		}
		myPhysics.delta = Vector3.zero;
		StopCoroutine ("FireCoroutine");
	}

	public IEnumerator FireCoroutine ()
	{
		// Detaching the pool keeps fired projectiles from moving with the head.
		projectilePool.transform.parent = null;

		while (true) {
			if (currentPlayer != null) {
				// The triple head only fires after 40 s since enable; single heads fire whenever a
				// target is set.
				if (Time.time > timeSpawned + 40f || !tripleHead) {
					mouthStatus = 1;
					yield return gameTime.WaitForSeconds (0.1f);
					mouthStatus = 2;
					yield return gameTime.WaitForSeconds (0.4f);
					myAnimator.mySpriteRenderer.color = Color.red;
					yield return gameTime.WaitForSeconds (0.06f);
					myAnimator.mySpriteRenderer.color = Color.white;
					// Each volley takes about 0.96 s of mouth animation, then waits fireInterval -
					// 0.9, so at the default 2.5 a volley comes about every 2.56 s.
					Vector3[] directions = new Vector3[3];
					float pointedDirection = 360 - currentAngle;
					pointedDirection -= 90f;
					if (pointedDirection < 0f) {
						pointedDirection = 360f + pointedDirection;
					}
					directions [0] = GetFireDirection ();
					// The triple head fires three evenly spaced shots, 120 degrees apart; a single
					// head fires a 35-degree spread around the facing direction.
					if (tripleHead) {
						
						directions [1] = new Vector3 (Mathf.Cos ((pointedDirection - 120f) * Mathf.Deg2Rad), Mathf.Sin ((pointedDirection - 120f) * Mathf.Deg2Rad));
						directions [2] = new Vector3 (Mathf.Cos ((pointedDirection + 120f) * Mathf.Deg2Rad), Mathf.Sin ((pointedDirection + 120f) * Mathf.Deg2Rad));
					} else {
						directions [1] = new Vector3 (Mathf.Cos ((pointedDirection - 35f) * Mathf.Deg2Rad), Mathf.Sin ((pointedDirection - 35f) * Mathf.Deg2Rad));
						directions [2] = new Vector3 (Mathf.Cos ((pointedDirection + 35f) * Mathf.Deg2Rad), Mathf.Sin ((pointedDirection + 35f) * Mathf.Deg2Rad));
					}
					FireProjectiles (directions);
					mouthStatus = 2;
					yield return gameTime.WaitForSeconds (0.3f);
					mouthStatus = 1;
					yield return gameTime.WaitForSeconds (0.1f);
					mouthStatus = 0;
				}
			}
			yield return gameTime.WaitForSeconds (fireInterval - 0.9f);
		}
	}

	/// <summary>
	/// Turns the clockwise sprite angle into a standard math angle: currentAngle 0 gives 270,
	/// pointing (0, -1), and currentAngle 90 gives 180, pointing (-1, 0).
	/// </summary>
	public Vector3 GetFireDirection ()
	{
		float pointedDirection = 360 - currentAngle;
		pointedDirection -= 90f;
		if (pointedDirection < 0f) {
			pointedDirection = 360f + pointedDirection;
		}
		return new Vector3 (Mathf.Cos (Mathf.Deg2Rad * pointedDirection), Mathf.Sin (Mathf.Deg2Rad * pointedDirection));
	}

	/// <summary>
	/// One pooled projectile per direction, moving at bulletSpeed along the normalised direction,
	/// removed from the ricochet lists before activation.
	/// </summary>
	public void FireProjectiles (Vector3[] bulletDirectionList)
	{
		foreach (Vector3 shotDirection in bulletDirectionList) {
			SortingObject projectile = projectilePool.activateSortingObject(false, myPhysics, false, false);
			projectile.GetComponent<Move>().movement = shotDirection.normalized * bulletSpeed;
			PlayerMeleeAttackCollider.RemoveFromRicochetLists (projectile);
			projectile.GetComponent<Move>().enabled = true;
			projectile.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Circles the nearest player for 1 s in a random direction at speed, recomputing the
	/// perpendicular each frame.
	/// </summary>
	IEnumerator CirclePlayer ()
	{
		int circleDirection = 1;
		if (Random.Range (0, 2) == 1) {
			circleDirection = -1;
		}
		currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
		myPhysics.delta = Helpers.instance.PerpendicularVector (myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
		Vector3 playerDir = GetPlayerDirection ();
		for (float circleTime = 1f; circleTime > 0; circleTime -= gameTime.deltaTime) {
			playerDir = GetPlayerDirection ();
				myPhysics.delta = Helpers.instance.PerpendicularVector (myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
			myPhysics.delta = myPhysics.delta.normalized * speed;
			previousDelta = myPhysics.delta;
			yield return null;
			// A change in delta during the frame means Update's collision altered it, so circling
			// reverses.
			if (myPhysics.delta != previousDelta) {
				circleDirection *= -1;
			}
		}
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation ();
	}

	public override void FacePoint (Vector3 target)
	{
		// The angle is mirrored into the clockwise convention that SetCorrectHeadSprite and
		// GetFireDirection use.
		targetAngle = Helpers.instance.GetAngle (target, transform.position);
		targetAngle = 360f - targetAngle;
	}

	IEnumerator GoToPlayer ()
	{
		currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
		// Walks toward the player for up to 0.75 s, stopping early once within 6.
		for (float walkTime = 0.75f; walkTime > 0 && GetPlayerDistance () > 6f; walkTime -= gameTime.deltaTime) {
			Vector3 playerDirection = GetPlayerDirection ();
				myPhysics.delta = playerDirection.normalized * speed;
			yield return null;
		}
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation ();
	}

	IEnumerator EscapeFromPlayer ()
	{
		currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
		// Backs away for up to 0.5 s, stopping early once 15 or more away.
		for (float walkTime = 0.5f; walkTime > 0 && GetPlayerDistance() < 15; walkTime -= gameTime.deltaTime) {
			Vector3 playerDirection = -GetPlayerDirection ();
				myPhysics.delta = playerDirection.normalized * speed;
			yield return null;
		}
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation ();
	}

	public override IEnumerator DeathAnimation (Atributes hitObject)
	{
		if (deltaTween != null) {
			deltaTween.Kill ();
		}

		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		// Single head: mark dead, make the player invincible if it was the last head, knock back
		// if stunned, flash, and if it was the last head and no defeat cutscene has played, run
		// the ending sequence before reporting the loss to myBudhaController.
		if (!tripleHead) {
			dead = true;
			if (myBudhaController.RemainingHeads () == 0) {
				LevelController.instance.playerInvencible = true;
			}
			if (lastHitWasStun) {
				StartCoroutine ("KickBack", hitObject);
			} else {
				myPhysics.delta = Vector3.zero;
			}
			yield return StartCoroutine (HeadFlash ());
			if (myBudhaController.RemainingHeads () == 0 && !myBudhaController.bossDefeatedCutscene) {
				if (FmodMusicController.instance != null) {
					FmodMusicController.instance.SetMusicParameter ("earlyend", 1);
					FmodMusicController.instance.SetMusicParameter ("ending", 1);
				}
				yield return StartCoroutine (HeadFlash ());
				overlay.gameObject.SetActive (true);
				yield return StartCoroutine (HeadFlash ());
				yield return gameTime.WaitForSeconds (2f);
				myBudhaController.DestroyHands ();
				overlay.GetComponent<SpriteRenderer> ().DOColor (new Color (1f, 1f, 1f, 0f), 1f);
				myBudhaController.bossDefeatedCutscene = true;
				myBudhaController.BattleEnded ();
			}
			// The music transition is set once fewer than three heads remain, only in main story
			// outside the final boss.
			if (myBudhaController.RemainingHeads () < 3 && !finalBossVersion && Helpers.instance.GetPlayerData ().gameType == GameType.MainStory) {
				FmodMusicController.instance.SetMusicParameter ("transition", 1);
			}
			myBudhaController.HeadDestroyed (this);
		}
		// Triple head: restart the spin and flash; the final-boss branch keeps flashing
		// indefinitely and never reaches the cleanup below, while the other calls ActivateHeads at
		// its position.
		if (tripleHead) {
			StopCoroutine ("HeadSpin");
			StartCoroutine ("HeadSpin");
			if (finalBossVersion) {
				while (true) {
					yield return StartCoroutine (HeadFlash ());
					waitingToDisappear = true;
				}
			} else {
				yield return StartCoroutine (HeadFlash ());
				myBudhaController.ActivateHeads (transform.position);
			}
		}
		yield return null;
		if (currentTrail != null) {
			currentTrail.Stop (myPhysics, false);
		}
		if (!tripleHead) {
			SetCorpse (false);
		}
		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		myHitBox.Morte ();
	}

	/// <summary>
	/// 15 blinks for a single head, 25 for the triple head, 0.1 s each; every blink cuts speed by
	/// 40% and puts an explosion at a random point in the sprite's box collider.
	/// </summary>
	IEnumerator HeadFlash ()
	{
		int maxExplosions = 15;
		if (tripleHead) {
			maxExplosions = 25;
		}
		for (int i = 0; i < maxExplosions; i++) {
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds (0.05f);
			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds (0.05f);
			myPhysics.delta = myPhysics.delta * 0.6f;
			ObjectPoolManager.instance.ActivatePoolObject ("Explosion", Vector3.one, true).transform.position = Helpers.instance.RandomPointInsideCollider (myAnimator.mySpriteRenderer.GetComponent<BoxCollider2D>());
		}
	}

	public override void Clashed (Atributes hitObject)
	{
		AudioController.Play (GlobalGameManager.instance.gameSounds.swordsClashedSound);
		// A clash reverses the head's velocity.
		myPhysics.delta *= -1;
	}

	public override void OnDisable ()
	{
		// Stops and releases the instance OnEnable created before the base disable runs.
		spinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		spinSoundInstance.release();
		base.OnDisable ();
	}
}
