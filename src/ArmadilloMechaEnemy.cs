/*
 * Drives an enemy through an endless cycle of repositioning jumps, a charged rolling dash and a
 * burst of aimed projectiles. Update moves the body by the physics delta each frame. Unless
 * dontUpdateAngle is set, it also turns currentAngle and currentProjectileAngle toward the nearest
 * player. The roll direction, warnings, particles and projectile aim all read those two angles.
 * AttackCycle and the helper coroutines are started and stopped by name string, so StopAllStatus
 * and the attack routines must use matching names. The hitbox switches between a tall standing
 * shape and a short rolling shape around jumps and rolls.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ArmadilloMechaEnemy : EnemyController {
	/// <summary>
	/// Aim sprites chosen by dividing the full circle into equal sectors of currentAngle; see
	/// SetAimSprite.
	/// </summary>
	public Sprite[] spriteList;
	/// <summary>
	/// RollingAnimation cycles frames 0 to 3, so each set it picks needs at least four frames.
	/// </summary>
	public DirectionalSpriteAnimation[] rollingAnimation;
	[FMODUnity.EventRef]
	public string landing;
	[FMODUnity.EventRef]
	public string jumping;
	[FMODUnity.EventRef]
	public string armadilloFireCharge;
	[FMODUnity.EventRef]
	public string armadilloRollCharge;
	[FMODUnity.EventRef]
	public string armadilloRollStart;
	[FMODUnity.EventRef]
	public string armadilloRollFinish;
	[FMODUnity.EventRef]
	public string armadilloRollLoop;

	/// <summary>
	/// Looping roll sound, stopped when a roll ends and on parry, clash, disable and death.
	/// </summary>
	private FMOD.Studio.EventInstance armadilloRollSoundInstance;

	/// <summary>
	/// Delta saved in Update before collision detection; RollKnockback reverses it.
	/// </summary>
	private Vector3 prevDelta;

	private Vector3 targetJumpPoint;


	/// <summary>
	/// Angles are in degrees, wrapped back into 0..360 after each change. The projectile angle is
	/// measured from 2.5 units above this enemy to 0.5 units above the player.
	/// </summary>
	private float targetProjectileAngle = 0;
	private float currentProjectileAngle = 0;

	private float currentAngle = 0;
	private float targetAngle = 0;
	private float rotationDirection = 1;
	/// <summary>
	/// Degrees per second passed to MoveTowardsAngle; the attacks set it very high for one update
	/// to snap straight to the target.
	/// </summary>
	public float rotationChangeSpeed = 120;
	private float lastPlayerDistance = 0;
	private float lastTimeRotationChangeHappened = 0;
	public ParticleSystem rollParticles;
	public Transform rollWarning;

	[FMODUnity.EventRef]
	public string preFireSound;

	/// <summary>
	/// When true, Update skips UpdateCurrentAngle, which freezes both aim and roll direction.
	/// </summary>
	private bool dontUpdateAngle = false;

	/// <summary>
	/// Seconds the roll keeps moving, measured with Time.time.
	/// </summary>
	public float rollAttackDuration = 1.5f;
	public Transform fireWarning;


	public override void OnEnable ()
	{
		base.OnEnable();
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;
		// StopAllStatus below clears warnings, particles and named helper coroutines left over
		// from an earlier activation.
		StartCoroutine("AttackCycle");
		StopAllStatus();
		myHitBox.pullPlayer = true;
		ChangeColliderToDefault();

	}

	/// <summary>
	/// Standing box: height 3 centred 1 unit up, so it spans -0.5 to 2.5. The rolling box (height
	/// 2, centred 0.5 up) spans -0.5 to 1.5, so both shapes keep the same bottom edge.
	/// </summary>
	public void ChangeColliderToDefault(){
		myHitBox.GetComponent<BoxCollider2D>().size = new Vector2(2.5f, 3f);
		myHitBox.GetComponent<BoxCollider2D>().offset = new Vector2(0, 1);
	}

	public void ChangeColliderToRoll(){
		myHitBox.GetComponent<BoxCollider2D>().size = new Vector2(2.5f, 2f);
		myHitBox.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.5f);
	}

	/// <summary>
	/// Halts animator coroutines and the named helpers, and hides both warnings. It also detaches
	/// the roll particles, which Update then places in world space every frame.
	/// </summary>
	public override void StopAllStatus(){
		Debug.Log("Parou td nao sobrou nadinha dentro do armadillo");
		myAnimator.StopAllCoroutines();
		myAnimator.StopAllAnimations();
		base.StopAllStatus();
		rollWarning.gameObject.SetActive(false);
		followPlayer = false;
		StopCoroutine("RollingAnimation");
		StopCoroutine("LookAtPlayerCoroutine");
		StopCoroutine("RollWarning");
		fireWarning.gameObject.SetActive(false);
		rollParticles.Stop();
		rollParticles.transform.parent = null;
	}

	public override void Start ()
	{
		base.Start();
		deflectPlayerAttacks = false;
		myPhysics.CheckCurrentGround(true, true, false, false, false);
		myPhysics.SetSpritesAtHeight();
		// Animation names and jump speed that the inherited jump and idle logic reads.
		basicIdleAnimation = "Idle";
		basicMovementAnimation = "Jump";
		prepareJumpAnimation = "BeginJump";
		basicJumpingAnimation = "Jump";
		landingAnimation = "EndJump";
		basicJumpSpeed = 30;
	}

	/// <summary>
	/// The order matters here. prevDelta is saved before DetectCollision can change delta, and
	/// position is advanced by delta only afterwards. The move is scaled by gameTime.deltaTime and
	/// written back to the transform once.
	/// </summary>
	void Update(){
		myPhysics.SetHeightDelta( false );

		myPosition = myTransform.position;
		if(!dontUpdateAngle){
			UpdateCurrentAngle();
		}
		prevDelta = myPhysics.delta;
		DetectCollision( true, dead || attacking, !gotHit );

		myPosition += myPhysics.delta * gameTime.deltaTime;
		// Keeps the particles 0.2 units behind the current facing direction.
		rollParticles.transform.position = transform.position - GetCurrentDirectionVector() * 0.2f;
		myTransform.position = myPosition;
	}

	/// <summary>
	/// Opens with a random wait of up to one second, then Jump(11). During a cutscene it polls
	/// every 0.5 s. Each round runs Jump(4), a roll and a 0.6 s pause. If the raycast away from the
	/// player hits a collider, it jumps 10 units toward the player. The round ends with Jump(8), a
	/// volley and a 0.3 s pause.
	/// </summary>
	public override IEnumerator AttackCycle(){
		dontUpdateAngle = false;
		myAnimator.PlayAnimationOnce("Idle");
		myPhysics.delta = Vector3.zero;
		yield return gameTime.WaitForSeconds(Random.value);
		yield return Jump( 11 );
		while( true ){
			if(PlayerInfo.cutscene){
				yield return gameTime.WaitForSeconds(0.5f);
				continue;
			}
			yield return Jump( 4 );
			yield return RollAttack();
			yield return gameTime.WaitForSeconds(600f/1000);
			if(PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, -GetPlayerDirection(), myPhysics.globalHeight, 8).collider != null){
				FaceNearestPlayer();
				targetJumpPoint = myTransform.position + GetPlayerDirection() * 10;
				if(ValidJumpPoint(targetJumpPoint)){
						yield return JumpTowards(GetPlayerDirection(), 16, 14, true, false, true, false);
				}
			}
			yield return Jump( 8 );
			yield return FireAttack();
			yield return gameTime.WaitForSeconds(300f/1000);
		}
	}


	public override void PlayJumpSound(){
		AudioController.Play(jumping);
	}

	public override void PlayLandingSound(){
		AudioController.Play(landing);
	}


	/// <summary>
	/// Beyond 11 units it jumps 9.75 units toward the player. Closer than nearestPossiblePos it
	/// jumps 9.75 units away, but only if the player is mostly level (|direction.y| &lt; 0.4) or
	/// nearer than 5. Example with Jump(8): distance 6 and direction.y 0.6 gives no jump. Each jump
	/// needs ValidJumpPoint, and the collider is restored even when the jump is skipped.
	/// </summary>
	public IEnumerator Jump( float nearestPossiblePos = 4 ){
		FaceNearestPlayer( );
		if(GetPlayerDistance() > 11){
			ChangeColliderToRoll();

			targetJumpPoint = myTransform.position + GetPlayerDirection() * 9.75f;
			if(ValidJumpPoint(targetJumpPoint)){
					yield return JumpTowards(GetPlayerDirection(), 15, 14, true, false, true, false);
			}
			ChangeColliderToDefault();
			followPlayer = false;
			yield return gameTime.WaitForSeconds(250f/1000);
		}

		else if(GetPlayerDistance() < nearestPossiblePos){
			if(Mathf.Abs(GetPlayerDirection().y) < 0.4f || GetPlayerDistance() < 5){
				ChangeColliderToRoll();
				targetJumpPoint = myTransform.position - GetPlayerDirection() * 9.75f;
				if(ValidJumpPoint(targetJumpPoint)){
					yield return JumpTowards(-GetPlayerDirection(), 15, 11, true, false, true, false);
				}
				ChangeColliderToDefault();
				followPlayer = false;
				yield return gameTime.WaitForSeconds(250f/1000);
			}
		}
		// Snaps the body angle so the next aim starts facing the player.
		currentAngle = targetAngle;
	}

	/// <summary>
	/// Sparks appear only for solid walls, not holes, lava or deep water. The body angle flips 180
	/// degrees, e.g. 270 becomes 450 and wraps to 90. Reversing both delta and prevDelta keeps the
	/// bounce in the next Update.
	/// </summary>
	public void RollKnockback(){
		if(myPhysics.currentWall != null && !myPhysics.currentWall.hole && !myPhysics.currentWall.lava && !myPhysics.currentWall.deepWater){
			ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.7f, true).transform.position = myAnimator.mySpriteRenderer.transform.position + myPhysics.delta.normalized + Vector3.up * 1.2f;
		}
		currentAngle += 180;
		if(currentAngle < 0){
			currentAngle = 360 + currentAngle;
		} else if(currentAngle > 360){
			currentAngle -= 360;
		}
		myPhysics.delta = prevDelta = prevDelta * -1;

	}

	/// <summary>
	/// Example with 8 sprites: each sector is 45 degrees, so 100 degrees gives index floor(2.22) =
	/// 2. The clamp maps exactly 360 (index 8) to the last sprite.
	/// </summary>
	public void SetAimSprite(){
		float spriteIntervals = 360f / spriteList.Length;
		myAnimator.mySpriteRenderer.sprite = spriteList[ Mathf.Clamp( Mathf.FloorToInt( currentAngle / spriteIntervals), 0, spriteList.Length - 1 ) ];
	}

	/// <summary>
	/// Uses Time.deltaTime, not gameTime. The single add or subtract assumes the angle left 0..360
	/// by less than one full turn.
	/// </summary>
	public void UpdateCurrentAngle(){
		targetAngle = PseudoSingleton<Helpers>.instance.GetAngle( GetNearestPlayer().transform.position, transform.position );
		//offset original = 0.5f
		targetProjectileAngle = PseudoSingleton<Helpers>.instance.GetAngle( GetNearestPlayer().transform.position + Vector3.up * 0.5f, transform.position + Vector3.up * 2.5f );

		currentAngle = Mathf.MoveTowardsAngle( currentAngle, targetAngle, Time.deltaTime * rotationChangeSpeed );
		if(currentAngle < 0){
			currentAngle = 360 + currentAngle;
		} else if(currentAngle > 360){
			currentAngle -= 360;
		}
		currentProjectileAngle = Mathf.MoveTowardsAngle( currentProjectileAngle, targetProjectileAngle, Time.deltaTime * rotationChangeSpeed );
		if(currentProjectileAngle < 0){
			currentProjectileAngle = 360 + currentProjectileAngle;
		} else if(currentProjectileAngle > 360){
			currentProjectileAngle -= 360;
		}
	}

	/// <summary>
	/// Simplifies to (sin a, -cos a): 0 degrees points down (0,-1), 90 points right (1,0) and 180
	/// points up.
	/// </summary>
	public Vector3 GetCurrentDirectionVector(){
		return -(Vector3.right * Mathf.Cos( (currentAngle + 90) * Mathf.Deg2Rad ) + Vector3.up * Mathf.Sin( (currentAngle + 90) * Mathf.Deg2Rad ));
	}
	public Vector3 GetCurrentProjectileDirectionVector(){
		return -(Vector3.right * Mathf.Cos( (currentProjectileAngle + 90) * Mathf.Deg2Rad ) + Vector3.up * Mathf.Sin( (currentProjectileAngle + 90) * Mathf.Deg2Rad ));
	}

	/// <summary>
	/// Snaps the aim, waits one frame, then gives up if another attack started within 0.4 s.
	/// Otherwise it snaps again and shows the warning. It plays the charge animation and four 0.1 s
	/// red flashes, updating the flip each time. Then it rolls at 1.2 times speed for
	/// rollAttackDuration and restores the standing state.
	/// </summary>
	public IEnumerator RollAttack(){
		rotationChangeSpeed = 99999;
		UpdateCurrentAngle();
		if(GetCurrentDirectionVector().x < 0){
			myAnimator.SetFlipX( true );
		}
		else{
			myAnimator.SetFlipX( false );
		}
		yield return null;

		// lastAttackTime is shared with FireAttack, which also waits on this 0.4 s gap.
		if(Time.time - lastAttackTime < 0.4f){
			yield break;
		}
		lastAttackTime = Time.time;
		rotationChangeSpeed = 99999;
		UpdateCurrentAngle();
		if(GetCurrentDirectionVector().x < 0){
			myAnimator.SetFlipX( true );
		}
		else{
			myAnimator.SetFlipX( false );
		}
		AudioController.Play(armadilloRollCharge);


		StartCoroutine("RollWarning");
		Debug.Log("Prepare attack animation start");
		myAnimator.StopAllAnimations();
		yield return myAnimator.PlayAnimation("PrepareAttack1", 1, 0, 1f, false, false);
		for(int i = 0; i < 4; i ++){
			myAnimator.mySpriteRenderer.color = Color.red;
			yield return gameTime.WaitForSeconds(50f/1000);
			myAnimator.mySpriteRenderer.color = Color.white;
			yield return gameTime.WaitForSeconds(50f/1000);
			if(GetCurrentDirectionVector().x < 0){
				myAnimator.SetFlipX( true );
			}
			else{
				myAnimator.SetFlipX( false );
			}
		}
		attacking = true;
		followPlayer = true;
		myHitBox.clashable = true;
		ChangeColliderToRoll();
		// The roll velocity is fixed here; only RollKnockback changes it during the roll.
		myPhysics.delta = GetCurrentDirectionVector() * speed * 1.2f;


		AudioController.Play(armadilloRollStart);
		yield return myAnimator.PlayAnimation("Attack1", 1, 0, 1f, false, false);
		// The loop sound starts only while a player is alive, and is stopped if none remains
		// mid-roll.
		if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer() != null)
			armadilloRollSoundInstance = AudioController.Play(armadilloRollLoop);
		myAnimator.StopAllAnimations();
		rollParticles.Play();
		StartCoroutine("RollingAnimation");
		float endingTime = Time.time + rollAttackDuration;
		while(Time.time < endingTime){
			yield return null;
			if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer()  == null){
				armadilloRollSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			}
		}
		armadilloRollSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		AudioController.Play(armadilloRollFinish);
		ChangeColliderToDefault();
		myPhysics.delta = Vector3.zero;
		attacking = false;
		followPlayer = false;
		myHitBox.clashable = false;
		StopCoroutine("RollingAnimation");
		rollParticles.Stop();
		yield return myAnimator.PlayAnimation("AttackEnd", 1, 0, 1f, false, false);
		
	}
	/// <summary>
	/// Detached from the enemy so it stays at the roll's starting point. It points along
	/// currentAngle for 0.4 s or until this enemy is hit.
	/// </summary>
	private IEnumerator RollWarning(){
		rollWarning.gameObject.SetActive(true);
		rollWarning.transform.parent = null;
		rollWarning.transform.position = transform.position;
		float startingTime = Time.time;

		while(!gotHit && Time.time - startingTime < 0.4f){
			rollWarning.eulerAngles = Vector3.forward * (currentAngle - 90);
			yield return null;
		}
		rollWarning.gameObject.SetActive(false);
	}

	/// <summary>
	/// Every 0.03 s it picks a frame from the 8-way direction of the current delta. X is mirrored
	/// through the flip and made positive, so only right-facing sets are read.
	/// </summary>
	private IEnumerator RollingAnimation(){
		myAnimator.StopAllAnimations();
		int rollIndex = 0;
		while(true){
			yield return gameTime.WaitForSeconds(0.03f);

			Vector3 direction = myPhysics.delta.normalized;
			if(direction.x < 0){
				myAnimator.SetFlipX( true );
			}
			else{
				myAnimator.SetFlipX( false );
			}
			direction.x = Mathf.Abs(direction.x);
			myAnimator.mySpriteRenderer.sprite = PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(rollingAnimation, Helpers.Get8AxisDirection(direction)).frames[rollIndex];
			rollIndex ++;
			if(rollIndex >= 4){
				rollIndex = 0;
			}
		}
	}

	/// <summary>
	/// Snaps both angles, then tracks at 220 degrees per second while the aim sprite follows. It
	/// waits out the shared 0.4 s attack gap in 0.5 s polls, then gives 0.5 s of warning and three
	/// flashes with sounds. Ten shots follow 50 ms apart at 140 degrees per second, so the volley
	/// sweeps after a moving player for about 0.5 s.
	/// </summary>
	private IEnumerator FireAttack(){

		rotationChangeSpeed = 9999999;
		UpdateCurrentAngle();
		rotationChangeSpeed = 220f;


		StartCoroutine("LookAtPlayerCoroutine");
		yield return gameTime.WaitForSeconds(300f/1000);
		AudioController.Play(armadilloFireCharge);
		while(Time.time - lastAttackTime < 0.4f){
			yield return gameTime.WaitForSeconds(0.5f);
		}
		StartCoroutine("FireWarning");
		yield return gameTime.WaitForSeconds(0.5f);
		for(int i = 0; i < 3; i ++){
			myAnimator.mySpriteRenderer.color = Color.red;
			yield return gameTime.WaitForSeconds(55f/1000);
			myAnimator.mySpriteRenderer.color = Color.white;
			yield return gameTime.WaitForSeconds(55f/1000);
			AudioController.Play(preFireSound);
		}

		rotationChangeSpeed = 140f;
		StopCoroutine("FireWarning");
		fireWarning.gameObject.SetActive(false);
		for(int i = 0; i < 10; i ++){
			FireProjectiles();
			myAnimator.mySpriteRenderer.color = Color.red;
			yield return gameTime.WaitForSeconds(25f/1000);
			myAnimator.mySpriteRenderer.color = Color.white;
			yield return gameTime.WaitForSeconds(25f/1000);
		}

		yield return gameTime.WaitForSeconds(300f/1000);
		StopCoroutine("LookAtPlayerCoroutine");
		PlayIdleAnimation();
		FaceNearestPlayer();
	}

	/// <summary>
	/// The pooled projectile is raised 0.75 in sort height and 1.75 world units, then pushed 0.2
	/// along the aim. It moves at 20 units per second and its child sprite is rotated to match. It
	/// is removed from the ricochet lists before Move is enabled and is activated last.
	/// </summary>
	public void FireProjectiles(){
		SortingObject projectileObject = ObjectPoolManager.instance.ActivateSortingObjectPool("EnemyProjectile", false, myPhysics);
		projectileObject.height += 0.75f;

		projectileObject.GetComponent<SortingObject>().SetSpritesAtHeight();
		projectileObject.transform.position += Vector3.up * 1.75f;



		Vector3 bulletDirection = GetCurrentProjectileDirectionVector();
		projectileObject.transform.position += bulletDirection * 0.2f;
		projectileObject.GetComponent<Move>().movement = bulletDirection.normalized * 20;
		PlayerMeleeAttackCollider.RemoveFromRicochetLists(projectileObject);
		projectileObject.GetComponent<Move>().enabled = true;

		projectileObject.objectSprite.GetChild( 0 ).eulerAngles = Mathf.Atan2( bulletDirection.y, bulletDirection.x ) * Mathf.Rad2Deg * Vector3.forward;

		projectileObject.gameObject.SetActive(true);
		// Smoke starts 2.5 above the body height, the same origin the projectile angle uses.
		SpawnBulletSmokes(bulletDirection, transform.position, myPhysics.height + 2.5f);
	}

	/// <summary>
	/// Runs until stopped by name; FireAttack stops it and hides the arrow before the volley.
	/// </summary>
	private IEnumerator FireWarning(){
		dontUpdateAngle = false;
		fireWarning.gameObject.SetActive(true);
		while(true){
			fireWarning.eulerAngles = Vector3.forward * (currentProjectileAngle - 90);
			yield return null;
		}
	}

	/// <summary>
	/// The flip is cleared because the aim sprites cover the full circle themselves.
	/// </summary>
	private IEnumerator LookAtPlayerCoroutine(){
		dontUpdateAngle = false;

		myAnimator.SetFlipX( false );

		while(true){
			SetAimSprite();
			yield return null;
		}
	}

	/// <summary>
	/// facingDirection is taken from the roll direction before base.GotParried runs. heightDelta 12
	/// is assigned after it, so it replaces any vertical value set there.
	/// </summary>
	public override void GotParried( BasicCharacterCollider hitObject ){
		ChangeColliderToDefault();
		armadilloRollSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		dontUpdateAngle = false;
		facingDirection = GetCurrentDirectionVector().normalized;
		followPlayer = false;
		base.GotParried( hitObject );
		myPhysics.heightDelta = 12;
	}

	public override void Clashed( Atributes hitObject ){
		armadilloRollSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		facingDirection = GetCurrentDirectionVector().normalized;
		followPlayer = false;
		base.Clashed( hitObject );
		myPhysics.heightDelta = 12;
	}

	/// <summary>
	/// Dead enemies ignore hits. The hit sound and CheckSpecialStatus always run, but base damage
	/// handling runs only while stunned or frozen.
	/// </summary>
	public override void GotHit(Atributes hitObject){
		if(dead)
			return;
		GotHitSound(hitObject);
		if(myHitBox.stunned || frozen){
			base.GotHit( hitObject );
		}
		CheckSpecialStatus( hitObject );
	}

	/// <summary>
	/// Bounce-back, and stopping any active trail, happen only while stunned or frozen.
	/// </summary>
	public override void GotHitBounceBack(Atributes hitObject){
		if(myHitBox.stunned || frozen){
			base.GotHitBounceBack(hitObject);
			if(currentTrail != null){
				currentTrail.Stop(myPhysics, false);
			}
		}
	}

	public override void OnDisable ()
	{
		armadilloRollSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		base.OnDisable();
	}

	/// <summary>
	/// Knockback of 10 follows the hit type. Bullets push along their movement and destructible
	/// objects along their delta. Explosions push away from the source, and characters along their
	/// facing. Anything else pushes away from the owner.
	/// </summary>
	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		armadilloRollSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		if(deltaTween != null){
			deltaTween.Kill();
		}

		myAnimator.PlayAnimationOnce("AttackFail");
		if(hitObject.myType == HitObjectType.SmallBullet){
			myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement.normalized * 10;
		}else if(hitObject.myType == HitObjectType.DestructableObject){
			myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10;
		}else if(hitObject.myType == HitObjectType.Explosion){
			myPhysics.delta = ( ( myPhysics.transform.position - hitObject.myOwner.transform.position) ).normalized * 10;
		}
		else if(hitObject.myOwner.GetComponent<BasicCharacterController>() != null){
			myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10;
		}
		else{
			myPhysics.delta = ( ( myPhysics.transform.position - hitObject.myOwner.transform.position) ).normalized * 10;
		}
		myPhysics.heightDelta = 15;
		// Waits for the launch of 15 to land, which is when heightDelta reaches exactly zero.
		while(myPhysics.heightDelta != 0){
			yield return null;
		}
		PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor, false);
		myAnimator.PlayAnimationLoop("Stunned");
		myPhysics.delta = Vector3.zero;
		// Nine 0.1 s blink cycles, about 0.9 s in all. Each spawns an explosion at a random point
		// in the hitbox, lifted by the global height.
		for(int i = 0; i < 9; i ++){
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(50f/1000);
			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(50f/1000);
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>()) + Vector3.up * myPhysics.globalHeight;
		}
		SetCorpse( false );

		myHitBox.Morte( false );
	}
}
