/*
 * Drives an enemy that approaches, circles, dashes at and jump-attacks the nearest player, looping
 * forever in AttackCycle. Update applies whatever velocity is in myPhysics.delta. The followPlayer
 * flag decides who writes that velocity. When it is true, Update steers toward the nearest player
 * every frame. The coroutines set it false before they drive delta themselves. Hit, parry and
 * death overrides launch the sprite with heightDelta and spin it through spriteRotationAxis, and
 * Landing undoes the spin and stops any trail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PantherEnemy : EnemyController {

	/// <summary>
	/// Passed as the last flag to every DashCoroutine and AttackCoroutine call in AttackCycle.
	/// </summary>
	public bool playTrail = false;
	/// <summary>
	/// When true, each pass of the AttackCycle loop skips the CheckForWalls step.
	/// </summary>
	public bool dontCheckForWalls = false;
	/// <summary>
	/// Passed as the final argument of the AttackCoroutine jump attack.
	/// </summary>
	public float attackJumpHeight = 15;
	/// <summary>
	/// Set after the first randomized pause and never reset in this class, so the pause happens
	/// only on the first run of AttackCycle.
	/// </summary>
	bool alreadyWaited = false;
	/// <summary>
	/// Holds the delta written in the current circling step. After the frame yield it is compared
	/// with delta; a mismatch means something else changed delta, and the circling direction flips.
	/// </summary>
	Vector3 previousDelta;

	[FMODUnity.EventRef]
	public string basicSpiderVoice;

	public override void OnEnable () {
		base.OnEnable ();
		// Clears any tilt or spin left over from a parry or death launch, so the sprite starts
		// upright.
		deflectPlayerAttacks = false;
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;
		// Started by name, so it can also be stopped with the same string.
		StartCoroutine ("AttackCycle");
	}
	public override void PlayIdleEnemyVoice(){
		base.PlayIdleEnemyVoice();
		// The panther's own voice plays after whatever the base idle voice does.
		AudioController.Play(basicSpiderVoice);
	}

	//Initialize
	public override void Start () {
		base.Start ();
		basicIdleAnimation = "Idle";
		basicMovementAnimation = "Walking";
		basicJumpingAnimation = "Jumping";
		prepareJumpAnimation = "";	
		landingAnimation = "Idle";
		walkDurationWhenSearchingForPlayer = 0.75f;
		//Cache Variables
		basicJumpSpeed = speed;
		playerSearchSpeed = speed;
		//Set at ground
		myPhysics.CheckCurrentGround(true,true,false,false,false);
		myPhysics.SetSpritesAtHeight ();
	}
	void Update () {
		//Height Control
		myPhysics.SetHeightDelta(false);
		myPosition = myTransform.position;
		//Foloow player
		if(followPlayer){
			// Steering is suppressed while hit, stunned or dead, so knockback velocity set
			// elsewhere is not overwritten.
			if(!gotHit && !myHitBox.stunned && !dead){
				if(nearestPlayer == null){
					// With no player to chase, the enemy stands still instead of keeping its old
					// velocity.
					myPhysics.delta = Vector3.zero;
				}else{
					FaceNearestPlayer();
					// For example, facing (1,0,0) with speed 4 gives delta (4,0,0), or 4 units per
					// second to the right.
					myPhysics.delta = facingDirection*speed;
				}
			}

		}
		// Collision handling runs after steering picks delta and before the position step.
		DetectCollision (true, dead, (!gotHit),false);
		//Move
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	//Attackcycle
	public override IEnumerator AttackCycle () {
		//Set Initial Condition
		followPlayer = false;
		PlayIdleAnimation();
		yield return SearchingForPlayer();
		// The first pause lasts 0.5 seconds plus Random.value, so 0.5 to 1.5 seconds, which
		// staggers panthers enabled at the same moment.
		if(!alreadyWaited){
			followPlayer = false;
			myPhysics.delta = Vector3.zero;
			//Wait a little
			myAnimator.PlayAnimationLoop("Idle");
			yield return gameTime.WaitForSeconds(0.5f);
			yield return gameTime.WaitForSeconds(Random.value);
			alreadyWaited = true;
		}
		myAnimator.PlayAnimationLoop("Walking");

		// Each pass: face the player, check for walls, search, then try close dash, circle, close
		// dash, jump attack and dash, waiting out cutscenes between steps.
		while (true) {

			//Search Closest Player if are not following one
			FaceNearestPlayer();
			followPlayer = false;
			if(!dontCheckForWalls){
				yield return CheckForWalls(false);
			}
			yield return SearchingForPlayer();
			// Nothing proceeds while a cutscene is active; the check repeats every 0.2 seconds.
			while(PlayerInfo.cutscene){
				yield return gameTime.WaitForSeconds(0.2f);
			}
			//Follow Player
			followPlayer = true;
			myAnimator.PlayAnimationLoop("Walking");
			// A player closer than 3 units triggers a dash straight away, before any circling.
			if(GetPlayerDistance() < 3){
				yield return StartCoroutine(DashCoroutine(true,-20,0.4f,0.1f,playTrail));
				myAnimator.PlayAnimationLoop("Walking");
			}
			
			// During a cutscene, following is paused for each 0.2 second wait and restored
			// afterwards, so followPlayer is true again when the loop exits.
			while(PlayerInfo.cutscene){
				if(followPlayer){
					
					followPlayer = false;
					yield return gameTime.WaitForSeconds(0.2f);
					followPlayer = true;
				}else{
					yield return gameTime.WaitForSeconds(0.2f);
				}
			}

			//Circle Player if not so close
			if(GetPlayerDistance() > 5){
				yield return CirclePlayer();
			}else{
				yield return gameTime.WaitForSeconds(0.2f);
			}
			// After circling, a second, tighter dash check at 2.5 units.
			if(GetPlayerDistance() < 2.5f){
				yield return StartCoroutine(DashCoroutine(true,-20,0.4f,0.1f,playTrail));
				myAnimator.PlayAnimationLoop("Walking");
			}
			
			while(PlayerInfo.cutscene){
				if(followPlayer){
					
					followPlayer = false;
					yield return gameTime.WaitForSeconds(0.2f);
					followPlayer = true;
				}else{
					yield return gameTime.WaitForSeconds(0.2f);
				}
			}

			// The jump attack needs a living player within 10 units. The nearest player's physics
			// is captured at the moment of the call.
			if(PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 10){
				yield return StartCoroutine(AttackCoroutine(GetNearestPlayer().myCharacter.myPhysics,15,
					0.3f,0.1f,true,29,0.75f,0.35f,0.15f,1,playTrail,attackJumpHeight));
			}
			
			while(PlayerInfo.cutscene){
				if(followPlayer){
					
					followPlayer = false;
					yield return gameTime.WaitForSeconds(0.2f);
					followPlayer = true;
				}else{
					yield return gameTime.WaitForSeconds(0.2f);
				}
			}
			
			// After the attack, a player still within 4 units gets one more dash.
			if(GetPlayerDistance() < 4){
				yield return StartCoroutine(DashCoroutine(true,-20,0.4f,0.1f,playTrail));
			}

			while(PlayerInfo.cutscene){
				yield return gameTime.WaitForSeconds(0.2f);
			}

			followPlayer = true;
			myAnimator.PlayAnimationLoop("Walking");
			// A short extra wait when the player is far, before the loop starts over.
			if(GetPlayerDistance() > 5){
				yield return gameTime.WaitForSeconds(0.15f);
			}
		}
	}
	/// <summary>
	/// Circles the nearest player for at most 1 second of game time, or until within 1 unit.
	/// Random.Range(0,2) returns 0 or 1, so each direction has an even chance.
	/// </summary>
	IEnumerator CirclePlayer () {
		//Set initial condition
		followPlayer = false;
		//Store the player before the coroutine is started
		int circleDirection = 1;
		if(Random.Range(0,2) == 1){
			circleDirection = -1;
		}
		// The target is fixed here, so circling keeps orbiting this player even if another becomes
		// nearer.
		TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
		FacePoint (currentPlayer.transform.position);
		// Kills any running delta tween so it cannot overwrite the circling velocity.
		if(deltaTween != null){
			deltaTween.Kill();
		}
		myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position,currentPlayer.GetCharacterGroundPosition(),circleDirection);
		myAnimator.PlayAnimationLoop("Walking");
		GetPlayerDirection ();
		for(float circleTime = 1; circleTime > 0 && GetPlayerDistance() > 1; circleTime-=gameTime.deltaTime){
			GetPlayerDirection ();
			myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position,currentPlayer.GetCharacterGroundPosition(),circleDirection);
			// Each frame the sideways direction is recomputed from the current positions and
			// rescaled to speed, so the orbit bends as both actors move.
			myPhysics.delta = myPhysics.delta.normalized*speed;
			previousDelta = myPhysics.delta;
			FacePoint(myTransform.position+myPhysics.delta);
			yield return null;
			// If delta changed during the frame, for example through collision, the orbit reverses
			// direction.
			if(myPhysics.delta != previousDelta){
				circleDirection*=-1;
			}
		}
		
		// Velocity is cleared on exit, so the next step of the cycle starts from rest.
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation ();
	}

	//Got Hit
	public override void GotHit(Atributes hitObject){
		//Dog can not hit me
		if(hitObject.isDog){
			GotHitSound(hitObject);
			return;
		}
		// The spin speed is set before the bullet check, so a blocked small bullet still sets it.
		spriteRotationAxis.speed = 1400;
		// Small bullets are ignored while attacking, apart from the sound.
		if(hitObject.myType == HitObjectType.SmallBullet && attacking) {
			GotHitSound(hitObject);
			return;
		}
		base.GotHit (hitObject);
	}
	public override void GotHitBounceBack (Atributes hitObject) {
		if(hitObject.isDog){
			return;
		}
		// The tween is killed before the small-bullet check, so even an ignored bullet cancels a
		// running tween.
		if(deltaTween != null){
			deltaTween.Kill();
		}
		if(hitObject.myType == HitObjectType.SmallBullet && attacking) return;
		if (currentTrail != null) {
			currentTrail.Stop(myPhysics);
		}
		base.GotHitBounceBack (hitObject);
	}
	public override void Clashed(Atributes hitObject) {
		// Stops Update's steering so the base clash response is not overwritten next frame.
		followPlayer = false;
		base.Clashed(hitObject);
	}
	public override IEnumerator DeathAnimation(Atributes hitObject){
		if(deltaTween != null){
			deltaTween.Kill();
		}
		myAnimator.PlayAnimationLoop("GotHit");
		if(hitObject.myType == HitObjectType.DestructableObject){
			// Death knockback always has speed 10, with the direction chosen by hit type. A
			// destructable object pushes along its own velocity, and a character pushes along its
			// facing. An explosion or any other hit pushes away from the owner. For example, an
			// explosion at (0,0) with the panther at (3,4) gives delta (6,8).
			myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized*10;
		}else if(hitObject.myType == HitObjectType.Explosion){
			myPhysics.delta = (myPhysics.transform.position-hitObject.myOwner.transform.position).normalized*10;
		}else if(hitObject.myOwner.GetComponent<BasicCharacterController>() != null){
			myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized*10;
		}else{
			myPhysics.delta = (myPhysics.transform.position-hitObject.myOwner.transform.position).normalized*10;
		}
		if (currentTrail != null) {
			currentTrail.Stop(myPhysics);
		}
		// Any earlier trail is stopped first, so only one gray trail follows the spinning sprite.
		currentTrail = TrailController.trailPool.activateObject (true).GetComponent<TrailController> ().Play (spriteRotationAxis.transform, 1, Color.gray, 0.33f, 0, myPhysics, -1);
		// Launches the body upward and enables the spin, then waits frame by frame until
		// heightDelta reads exactly 0.
		myPhysics.heightDelta = 15;
		spriteRotationAxis.enabled = true;
		while(myPhysics.heightDelta != 0){
			yield return null;
		}
		// Blood, corpse and final removal happen only after the launch has come back to 0.
		BloodFXPool.instance.ApplyBlood(myPhysics,Lists.instance.enemyBloodColor);
		if (currentTrail != null) {
			currentTrail.Stop(myPhysics);
		}
		SetCorpse (false);
		myHitBox.Morte (false, true);
	}
	public override void GotParried(BasicCharacterCollider hitObject){
		base.GotParried(hitObject);
		// A parry launches lower than death (10 against 15) and spins slower than a hit (500
		// against 1400).
		myPhysics.heightDelta = 10;
		spriteRotationAxis.enabled = true;
		spriteRotationAxis.speed = 500;
	}
	public override void Landing(float value){
		if (currentTrail != null) {
			currentTrail.Stop(myPhysics);
		}
		// Landing ends every launch: the trail stops and the sprite is returned upright before
		// base landing logic runs.
		spriteRotationAxis.enabled = false;
		spriteRotationAxis.transform.localEulerAngles = Vector3.zero;
		base.Landing (value);
	}
}
