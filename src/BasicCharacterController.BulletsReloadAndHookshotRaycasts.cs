/*
 * Fires pooled projectiles for the player and runs the reload flags, wall push-out and hookshot
 * targeting. The Instantiate methods store each new shot in currentProjectile, and
 * MoveCurrentProjectileToPerpendicularPosition and CheckForDoubleBarrel then act on that field, so
 * a double-barrel call must come right after the first shot. PressedReload starts a reload through
 * ReloadAnimation, and ReloadAnimationEnded or CancelReload clear the reload flags. Hookshot
 * targeting runs in a fixed order. CastHookshotRaycast keeps the nearest valid wall hit in
 * currentWallHit and shortestRayDistance, then filters it with CheckIfWallhitIsInfinityWall, and
 * CastEnemyRaycast may replace it with a closer enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using FMOD.Studio;

public partial class BasicCharacterController : MonoBehaviour {

	/// <summary>
	/// Expects currentProjectile to be the shot just fired. That shot is pushed 0.3 units to one
	/// side, a second shot is spawned and pushed 0.3 units to the other side, so the pair ends 0.6
	/// apart. The second shot uses fixed speeds of 10 or 40, not the caller's speed.
	/// </summary>
	public void CheckForDoubleBarrel(ObjectPool targetBulletPool, Vector3 bulletDirection, bool grenade=false) {
		if (Helpers.instance.NumberOfChipsEquipped("DoubleBarrelChip", myInfo.playerNum) > 0) {
			MoveCurrentProjectileToPerpendicularPosition(1);
			if (grenade) {
				InstantiateGranade(targetBulletPool, bulletDirection, 10f);
			} else {
				InstantiateBullet(targetBulletPool, bulletDirection, 40f);
			}
			MoveCurrentProjectileToPerpendicularPosition(-1);
		}
	}

	/// <summary>
	/// The sideways offset follows fireDirection, not the direction the projectile was fired with.
	/// The sign of direction picks the side, and the step is always 0.3 units.
	/// </summary>
	public void MoveCurrentProjectileToPerpendicularPosition(int direction=1) {
		currentProjectile.transform.position += Helpers.instance.PerpendicularVector(currentProjectile.transform.position, currentProjectile.transform.position + fireDirection, direction) * 0.3f;
	}

	/// <summary>
	/// The grenade spawns 1.1 above the player's height and one direction step ahead of the player.
	/// It inherits the speed of an ice platform the player stands on, plus part of the player's own
	/// movement delta. It is only activated after all its fields are set.
	/// </summary>
	public void InstantiateGranade(ObjectPool pool, Vector3 currentBulletDirection, float bulletSpeed = 10f, bool iceGranade = false) {
		currentProjectile = pool.activateSortingObject(false, myPhysics, false, false);
		currentProjectile.height = myPhysics.height + 1.1f;
		currentProjectile.SetSpritesAtHeight();
		currentProjectile.myTransform.position += currentBulletDirection;
		Vector3 currentPlatformSpeed = Vector3.zero;
		if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.GetComponent<IcePlatformMovement>() != null) {
			currentPlatformSpeed = myPhysics.currentElevatedGround.GetComponent<IcePlatformMovement>().speed;
		}
		// The carried-over movement is half of myPhysics.delta while running and a quarter
		// otherwise.
		if (running) {
			currentPlatformSpeed += myPhysics.delta * 0.5f;
		} else {
			currentPlatformSpeed += myPhysics.delta * 0.25f;
		}
		currentProjectile.GetComponent<GranadeController>().ApplyMovement(14f, currentBulletDirection * bulletSpeed, currentPlatformSpeed);
		currentProjectile.GetComponent<GranadeController>().damage = myInfo.CalculatePlayerDamage(Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()));
		currentProjectile.GetComponent<GranadeController>().myPlayer = myInfo;
		currentProjectile.GetComponent<GranadeController>().iceGranade = iceGranade;
		currentProjectile.gameObject.SetActive(true);
	}

	/// <summary>
	/// Pooled objects are reused, so every per-shot setting (tint, flags, sound, status chances) is
	/// rewritten here rather than assumed. The object is activated before its final position
	/// offsets are applied.
	/// </summary>
	public void InstantiateBullet(ObjectPool pool, Vector3 currentBulletDirection, float bulletSpeed=40f, bool iceFlame = false) {
		currentProjectile = pool.activateSortingObject(false, myPhysics, false, false);
		// The flame sprite tween is recoloured on each spawn: white to bluish for ice flames,
		// yellow to red otherwise.
		if (pool == flamePool) {
			if (iceFlame) {
				currentProjectile.GetComponent<BulletRaycaster>().iceFlame = true;
				currentProjectile.objectSprite.GetChild(0).GetComponent<TweenColor>().from = Color.white;
				currentProjectile.objectSprite.GetChild(0).GetComponent<TweenColor>().to = new Color(0.4f, 0.4f, 1f);
			} else {
				currentProjectile.GetComponent<BulletRaycaster>().iceFlame = false;
				currentProjectile.objectSprite.GetChild(0).GetComponent<TweenColor>().from = Color.yellow;
				currentProjectile.objectSprite.GetChild(0).GetComponent<TweenColor>().to = Color.red;
			}
		}
		currentProjectile.height = myPhysics.height + 1.1f;
		// Turns the sprite to face the direction of travel. For example, direction (0,1) gives
		// Atan2(1,0) = 90 degrees about Z.
		currentProjectile.objectSprite.GetChild(0).eulerAngles = Mathf.Atan2(currentBulletDirection.y, currentBulletDirection.x) * Mathf.Rad2Deg * Vector3.forward;
		currentProjectile.GetComponent<Move>().movement = currentBulletDirection * bulletSpeed;
		currentProjectile.SetSpritesAtHeight();
		currentProjectile.GetComponent<Move>().enabled = true;
		// Drops the reused projectile from the ricochet lists so it does not keep state from its
		// last use.
		PlayerMeleeAttackCollider.RemoveFromRicochetLists(currentProjectile);
		WeaponObject equippedWeapon = Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon());
		// Only blaster1Pool and flamePool shots have their sound event chosen here. For blaster
		// shots, the held weapon's itemName picks the event.
		if (pool == blaster1Pool) {
			if (equippedWeapon.itemName == "DoctorsGun") {
				currentProjectile.GetComponent<AudioPlay>().myEvent = GlobalGameManager.instance.gameSounds.doctorsGun;
			} else if (equippedWeapon.itemName == "Shotgun") {
				currentProjectile.GetComponent<AudioPlay>().myEvent = GlobalGameManager.instance.gameSounds.shotgunFire;
			} else {
				currentProjectile.GetComponent<AudioPlay>().myEvent = GlobalGameManager.instance.gameSounds.defaultBlasterSound;
			}
		}
		if (pool == flamePool) {
			if (iceFlame) {
				currentProjectile.GetComponent<AudioPlay>().myEvent = GlobalGameManager.instance.gameSounds.iceThrower;
			} else {
				currentProjectile.GetComponent<AudioPlay>().myEvent = GlobalGameManager.instance.gameSounds.flameThrower;
			}
		}
		currentProjectile.GetComponent<BulletRaycaster>().myAtributes.damage = myInfo.CalculatePlayerDamage(equippedWeapon);
		currentProjectile.GetComponent<BulletRaycaster>().myAtributes.freezePossibility = equippedWeapon.freezePossibility;
		currentProjectile.GetComponent<BulletRaycaster>().myAtributes.firePossibility = equippedWeapon.firePossibility;
		currentProjectile.GetComponent<BulletRaycaster>().myAtributes.eletricPossibility = equippedWeapon.eletricPossibility;
		// GlitchChip adds 15 to each of the three status chances on top of the weapon's own
		// values.
		if (Helpers.instance.NumberOfChipsEquipped("GlitchChip", myInfo.playerNum) > 0) {
			currentProjectile.GetComponent<BulletRaycaster>().myAtributes.freezePossibility += 15;
			currentProjectile.GetComponent<BulletRaycaster>().myAtributes.firePossibility += 15;
			currentProjectile.GetComponent<BulletRaycaster>().myAtributes.eletricPossibility += 15;
		}
		currentProjectile.GetComponent<BulletRaycaster>().myPlayer = myInfo;
		currentProjectile.gameObject.SetActive(true);
		// When the player stands on movable elevated ground and is not climbing, the shot starts
		// one extra direction step ahead. Flames get another half step.
		if (!climbing && myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.movableGround) {
			currentProjectile.myTransform.position += currentBulletDirection;
		}
		if (pool == flamePool) {
			currentProjectile.myTransform.position += currentBulletDirection*0.5f;
		}
		// Limits projectile sounds to one per 0.075 unscaled seconds. Shots spawned together, such
		// as a double-barrel pair, play a single sound.
		if (Time.unscaledTime > lastProjectileSound + 0.075f) {
			currentProjectile.GetComponent<AudioPlay>().enabled = true;
			lastProjectileSound = Time.unscaledTime;
		}
	}

	/// <summary>
	/// The first press starts a reload only if CanFire(false, false) passes and the player is not
	/// healing. While reloadPressed stays true, a later press counts as the timed combo press
	/// instead.
	/// </summary>
	public void PressedReload() {
		if (!reloadPressed) {
			if (!CanFire(false, false)) {
				return;
			}
			if (healing) {
				return;
			}
			reloadPressed = true;
			ReloadAnimation();
		}
		else {
			//Pressed Reload during combo!
			ReloadPressedCombo();
		}
	}

	/// <summary>
	/// Does the same as ReloadPressedCombo but is public: it tells the HUD reload bar a press
	/// happened and re-arms reloadPressed.
	/// </summary>
	public void ReloadPressedCutscene () {
		LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].ReloadBarPressed();
		reloadPressed = false;
	}

	/// <summary>
	/// A reload knocks the player off a spinner first, then stops all statuses. It then sets
	/// reloadPressed, healing and duringReload together. The sound instance is kept so
	/// PerfectReloadAnimation can change it and CancelReload can stop it.
	/// </summary>
	public void ReloadAnimation() {
		if (ridingSpinner) {
			JumpWhileRidingSpinner(true);
			StopRidingSpinner();
			StopAllStatus(true, true, true, true);
			justLeftSpinner = true;
		} else {
			StopAllStatus(true, true, true, true);
		}
		myAnimations.hookshotEquipped = false;
		attacking = false;
		reloadPressed = true;
		healing = true;
		duringReload = true;
		myAnimations.PlayUpperBodyAnimation("NormalReload", 0.075f);
		reloadSoundInstance = AudioController.Play(GlobalGameManager.instance.gameSounds.playerReloadSound, 1f, 1f);
		LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].ReloadBarAppear();
	}

	/// <summary>
	/// Switches the running reload sound to its perfect variant through the FMOD parameter and
	/// plays the perfect animation. duringReload is not changed, so ReloadAnimationEnded is still
	/// what closes the reload.
	/// </summary>
	public void PerfectReloadAnimation () {
		GlobalInputManager.instance.NormalVibration(myInfo.playerNum, 0.08f);
		reloadSoundInstance.setParameterValue("perfectReload", 1);
		healing = true;
		myAnimations.PlayUpperBodyAnimation("PerfectReload", 0.075f);
		myAnimations.hookshotEquipped = false;
		attacking = false;
	}

	/// <summary>
	/// Clears every flag ReloadAnimation set and releases the upper-body animation lock so other
	/// upper-body animations can play.
	/// </summary>
	public void ReloadAnimationEnded() {
		myAnimations.upperBodyAnimationPlaying = false;
		reloadPressed = false;
		healing = false;
		duringReload = false;
		StopAllStatus(true, true, true, true);
	}

	/// <summary>
	/// Clearing reloadPressed means only one combo press is counted per reload.
	/// </summary>
	void ReloadPressedCombo() {
		LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].ReloadBarPressed();
		reloadPressed = false;
	}

	/// <summary>
	/// Stops the reload sound at once and clears the reload flags. It does not reset
	/// upperBodyAnimationPlaying.
	/// </summary>
	void CancelReload() {
		reloadSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].ReloadBarCancelled();
		reloadPressed = false;
		healing = false;
		duringReload = false;
	}
		
	/// <summary>
	/// Runs up to five passes. Each pass steps 0.1 away from whichever probe side is inside a wall,
	/// so the total push is at most 0.5 per axis. A positive correction means the plus-side probe
	/// is embedded, so the player moves toward minus.
	/// </summary>
	public void CheckIfPlayerInsideWall() {
		for (int i = 0; i < 5; i++) {
			Vector3 correction = PlayerColliderInsideWall();
			if (correction.x > 0) {
				Debug.Log("Moved");
				transform.position -= Vector3.right * 0.1f;
			}
			if (correction.x < 0) {
				Debug.Log("Moved");
				transform.position += Vector3.right * 0.1f;
			}
			if (correction.y > 0) {
				Debug.Log("Moved");
				transform.position -= Vector3.up * 0.1f;
			}
			if (correction.y < 0) {
				Debug.Log("Moved");
				transform.position += Vector3.up * 0.1f;
			}
		}
	}

	/// <summary>
	/// Probes 0.4 left and right and 0.3 up and down from the centre. The right and up probes are
	/// checked first, so if both sides of an axis are embedded that axis reports +1.
	/// </summary>
	public Vector3 PlayerColliderInsideWall() {
		Vector3 correction = Vector3.zero;
		if (myPhysics.PointInsideWall(myTransform.position + Vector3.right*0.4f)) {
			correction.x = 1f;
		}
		else if(myPhysics.PointInsideWall(myTransform.position - Vector3.right*0.4f)) {
			correction.x = -1f;
		}
		if (myPhysics.PointInsideWall(myTransform.position + Vector3.up*0.3f)) {
			correction.y = 1f;
		}
		else if (myPhysics.PointInsideWall(myTransform.position - Vector3.up*0.3f)) {
			correction.y = -1f;
		}
		return correction;
	}

	/// <summary>
	/// Checks the stored safe position at its stored height.
	/// </summary>
	public bool SafePositionInsideWall() {
		if (myPhysics.PointInsideWall(safePosition, safeHeight)) {
			return true;
		}
		return false;
	}

	public bool CenterPointInsideWall() {
		if (myPhysics.PointInsideWall(myTransform.position)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only when all four probe points are inside a wall, meaning the player is fully
	/// embedded.
	/// </summary>
	public bool AllPointsInsideWall() {
		if (myPhysics.PointInsideWall(myTransform.position +  Vector3.right*0.4f) &&
		    myPhysics.PointInsideWall(myTransform.position - Vector3.right*0.4f) &&
		    myPhysics.PointInsideWall(myTransform.position + Vector3.up*0.3f) &&
		    myPhysics.PointInsideWall(myTransform.position - Vector3.up*0.3f)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns Rotate components on or off on the hit object's parent, grandparent and
	/// great-grandparent. The hit object itself is not checked.
	/// </summary>
	public void ManageWallHitRotation(RaycastHit2D wallHit, bool status) {
		Debug.Log(wallHit.transform.name);
		if (wallHit.transform.parent != null) {
			if (wallHit.transform.parent.GetComponent<Rotate>() != null) {
				wallHit.transform.parent.GetComponent<Rotate>().enabled = status;
			}
			if (wallHit.transform.parent.parent != null) {
				if (wallHit.transform.parent.parent.GetComponent<Rotate>() != null) {
					wallHit.transform.parent.parent.GetComponent<Rotate>().enabled = status;
				}
				if (wallHit.transform.parent.parent.parent != null 
					&& wallHit.transform.parent.parent.parent.GetComponent<Rotate>() != null) {
					wallHit.transform.parent.parent.parent.GetComponent<Rotate>().enabled = status;
				}
			}
		}
	}

	/// <summary>
	/// Plays the click at 80% of the animation time, for example 0.4 s into a 0.5 s animation,
	/// using game time.
	/// </summary>
	IEnumerator HookshotClickSound(float animationTime) {
		yield return gameTime.WaitForSeconds(0.8f * animationTime);
		AudioController.Play(GlobalGameManager.instance.gameSounds.hookshotClick, 1f, 1f);
	}

	/// <summary>
	/// Reads enemyToBeReactivated after the 0.3 s wait, so it acts on whatever enemy the field
	/// holds at that moment. Enemies that were hit or died meanwhile are skipped.
	/// </summary>
	IEnumerator ReactivateEnemy() {
		yield return gameTime.WaitForSeconds(0.3f);
		if (!enemyToBeReactivated.gotHit && !enemyToBeReactivated.dead) { 
			enemyToBeReactivated.OnEnable();
		}
	}

	/// <summary>
	/// Casts three parallel rays along fireDirection at the player's height plus one: one from the
	/// centre and one at each side offset. A hit must have a collider, a face that is not ignored
	/// and a hook point with room. It must also either meet the face at more than 80 degrees or lie
	/// beyond 8 units, must not start inside the collider (fraction 0) and must be on camera.
	/// </summary>
	public void CastHookshotRaycast() {
		float rayLenght = 30f;
		// Set debug to a nonzero value to draw the rays and log their distances.
		int debug = 0;
		currentEnemyHitBox = null;
		float sideDistance = 0.5f;
		// Side rays sit 0.5 units out, or 0.75 in SuburbsRails and the factory exterior.
		if (MapManager.instance.playerRoom.areaName == "SuburbsRails" || iAmAtFactoryExterior) {
			sideDistance = 0.75f;
		}
		float cameraVerificationTolerance = 1f;
		// Hookshot2 accepts hook points further outside the camera view: tolerance 1.75 instead of
		// 1.
		if (myInfo.GetHoldWeapon() == "Hookshot2") {
			cameraVerificationTolerance = 1.75f;
		}
		Vector3 rayOrigin = transform.position;
		if (debug != 0) {
			Debug.DrawRay(rayOrigin, fireDirection);
			Debug.DrawRay(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, 1)*sideDistance, fireDirection);
			Debug.DrawRay(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, -1)*sideDistance, fireDirection);
		}
		tempWallHit1 = Helpers.instance.WorldRaycast(rayOrigin, fireDirection, myPhysics.globalHeight + 1f, rayLenght, false, null, false, false, true, true);
		tempWallHit2 = Helpers.instance.WorldRaycast(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, 1)*sideDistance, fireDirection, myPhysics.globalHeight + 1f, rayLenght, false, null, false, false, true, true);
		tempWallHit3 = Helpers.instance.WorldRaycast(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, -1)*sideDistance, fireDirection, myPhysics.globalHeight + 1f, rayLenght, false, null, false, false, true, true);
		if (debug != 0) {
			Debug.Log("Current Rays = ");
			Debug.Log(tempWallHit1.distance);
			Debug.Log(tempWallHit2.distance);
			Debug.Log(tempWallHit3.distance);
		}
		// The sentinel value and the empty RaycastHit2D mean "no target" when no ray qualifies.
		shortestRayDistance = 99999f;
		currentWallHit = new RaycastHit2D();
		if (tempWallHit1.distance < shortestRayDistance && tempWallHit1.collider != null && HookshotNotBeingIgnored(tempWallHit1) && HookpointNotBlockedByWall(tempWallHit1)) {
			if (Vector2.Angle(fireDirection, tempWallHit1.normal) > 80f || tempWallHit1.distance > 8f) {
				if (tempWallHit1.fraction != 0 && PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(tempWallHit1.point + Vector2.up * (myPhysics.globalHeight + 1f),cameraVerificationTolerance)) {
					// The centre hit is stored 2 units shorter than it is, so a side ray must be
					// more than 2 units closer to win. For example, a centre hit at 10 stores 8: a
					// side hit at 9 loses and one at 7.5 wins.
					shortestRayDistance = tempWallHit1.distance - 2f; 
					currentWallHit = tempWallHit1;
				}
			}
		}
		if (tempWallHit2.distance < shortestRayDistance && tempWallHit2.collider != null && HookshotNotBeingIgnored(tempWallHit2) && HookpointNotBlockedByWall(tempWallHit2)) {
			if (Vector2.Angle(fireDirection, tempWallHit2.normal) > 80f || tempWallHit2.distance > 8f) {
				if (tempWallHit2.fraction != 0 && PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(tempWallHit2.point + Vector2.up * (myPhysics.globalHeight + 1f), cameraVerificationTolerance)) {
					shortestRayDistance = tempWallHit2.distance;
					currentWallHit = tempWallHit2;
				}
			}
		}
		if (tempWallHit3.distance < shortestRayDistance && tempWallHit3.collider != null && HookshotNotBeingIgnored(tempWallHit3) && HookpointNotBlockedByWall(tempWallHit3)) {
			if (Vector2.Angle(fireDirection, tempWallHit3.normal) > 80f || tempWallHit3.distance > 8f) {
				if (tempWallHit3.fraction != 0 && PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(tempWallHit3.point + Vector2.up * (myPhysics.globalHeight + 1), cameraVerificationTolerance)) {
					shortestRayDistance = tempWallHit3.distance;
					currentWallHit = tempWallHit3;
				}
			}
		}
		// Must run before CastEnemyRaycast, because it may clear currentWallHit.
		CheckIfWallhitIsInfinityWall();
		if (debug != 0) {
			Debug.Log("Nearest = " + currentWallHit.distance);
			Debug.Log("Angle = " + Vector2.Angle(fireDirection, currentWallHit.normal));
		}
		CastEnemyRaycast();
	}

	/// <summary>
	/// Probes 0.75 and 1.1 units out from the hit along its normal. If elevated ground there spans
	/// from the player's height up to height plus one, there is no room to land, so the method
	/// returns false. For example, globalHeight 2 against ground at height 0 with Zsize 4: 0 &lt;=
	/// 2 and 4 &gt;= 3, so blocked. A hit with no collider counts as not blocked.
	/// </summary>
	public bool HookpointNotBlockedByWall(RaycastHit2D ray) {
		if (ray.collider != null) {
			foreach (Collider2D colliderInHookPoint in Physics2D.OverlapPointAll(ray.point + ray.normal * 0.75f)) {
				if (colliderInHookPoint.GetComponent<ElevatedGround>() != null) {
					if (colliderInHookPoint.GetComponent<ElevatedGround>().height <= myPhysics.globalHeight &&
						colliderInHookPoint.GetComponent<ElevatedGround>().Zsize + colliderInHookPoint.GetComponent<ElevatedGround>().height >= myPhysics.globalHeight + 1f) {
						return false;
					}
				}
			}
		}
		if (ray.collider != null) {
			foreach (Collider2D colliderInHookPoint in Physics2D.OverlapPointAll(ray.point + ray.normal * 1.1f)) {
				if (colliderInHookPoint.GetComponent<ElevatedGround>() != null) {
					if (colliderInHookPoint.GetComponent<ElevatedGround>().height <= myPhysics.globalHeight &&
						colliderInHookPoint.GetComponent<ElevatedGround>().Zsize + colliderInHookPoint.GetComponent<ElevatedGround>().height >= myPhysics.globalHeight + 1) {
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Casts five enemy rays: centre, plus or minus 1 and plus or minus 0.5, raised one unit unless
	/// climbing. These rays skip the angle and fraction checks and need the hit strictly inside the
	/// camera, tolerance 0. Because the comparisons use strict less-than, an earlier ray keeps a
	/// tie.
	/// </summary>
	public void CastEnemyRaycast() {
		float rayLenght = 30f;
		int debug = 0;
		currentEnemyHitBox = null;
		float sideDistance = 1f;
		Vector3 rayOrigin = transform.position + Vector3.up;
		if (climbing) {
			rayOrigin = transform.position;
		}
		// Gives enemies a 2.1 margin over the stored wall distance. A centre wall hit at 10
		// (stored as 8) lets enemies win below 10.1, and a side wall hit at 9 lets them win below
		// 11.1. With no wall hit the limit stays near the 99999 sentinel.
		shortestRayDistance += 2.1f;
		if (debug != 0) {
			Debug.DrawRay(rayOrigin, fireDirection);
			Debug.DrawRay(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, 1) * sideDistance, fireDirection);
			Debug.DrawRay(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, -1) * sideDistance, fireDirection);
			Debug.DrawRay(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, 1) * sideDistance * 0.5f, fireDirection);
			Debug.DrawRay(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, -1) * sideDistance *0.5f, fireDirection);
		}
		tempEnemyHit1 = Helpers.instance.WorldRaycast(rayOrigin, fireDirection, myPhysics.globalHeight + 1f, rayLenght, false, null, false, true, true, false);
		tempEnemyHit2 = Helpers.instance.WorldRaycast(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, 1) * sideDistance, fireDirection, myPhysics.globalHeight + 1f, rayLenght, false, null, false, true, true, true);
		tempEnemyHit3 = Helpers.instance.WorldRaycast(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, -1) * sideDistance, fireDirection, myPhysics.globalHeight + 1f, rayLenght, false, null, false, true, true, true);
		tempEnemyHit4 = Helpers.instance.WorldRaycast(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, 1) * sideDistance*0.5f, fireDirection, myPhysics.globalHeight + 1f, rayLenght, false, null, false, true, true, true);
		tempEnemyHit5 = Helpers.instance.WorldRaycast(rayOrigin + Helpers.instance.PerpendicularVector(rayOrigin, rayOrigin + fireDirection, -1) * sideDistance*0.5f, fireDirection, myPhysics.globalHeight + 1f, rayLenght, false, null, false, true, true, true);

		if (tempEnemyHit1.distance < shortestRayDistance && tempEnemyHit1.collider != null && HookpointNotBlockedByWall(tempEnemyHit1) &&  PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(tempEnemyHit1.point + Vector2.up * (myPhysics.globalHeight + 1f), 0f) && IsAnEnemyHittableByHookshot(tempEnemyHit1)) {
			currentWallHit = tempEnemyHit1;
			shortestRayDistance = tempEnemyHit1.distance;
		}
		if (tempEnemyHit2.distance < shortestRayDistance && tempEnemyHit2.collider != null && HookpointNotBlockedByWall(tempEnemyHit2) && PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(tempEnemyHit2.point + Vector2.up * (myPhysics.globalHeight + 1f), 0f) && IsAnEnemyHittableByHookshot(tempEnemyHit2)) {
			currentWallHit = tempEnemyHit2;
			shortestRayDistance = tempEnemyHit2.distance;
		}
		if (tempEnemyHit3.distance < shortestRayDistance && tempEnemyHit3.collider != null && HookpointNotBlockedByWall(tempEnemyHit3) && PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(tempEnemyHit3.point + Vector2.up * (myPhysics.globalHeight + 1f), 0f) && IsAnEnemyHittableByHookshot(tempEnemyHit3)) {
			currentWallHit = tempEnemyHit3;
			shortestRayDistance = tempEnemyHit3.distance;
		}
		if (tempEnemyHit4.distance < shortestRayDistance && tempEnemyHit4.collider != null && HookpointNotBlockedByWall(tempEnemyHit4) &&  PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(tempEnemyHit4.point + Vector2.up * (myPhysics.globalHeight + 1f), 0f) && IsAnEnemyHittableByHookshot(tempEnemyHit4)) {
			currentWallHit = tempEnemyHit4;
			shortestRayDistance = tempEnemyHit4.distance;
		}
		if (tempEnemyHit5.distance < shortestRayDistance && tempEnemyHit5.collider != null && HookpointNotBlockedByWall(tempEnemyHit5) &&  PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(tempEnemyHit5.point + Vector2.up * (myPhysics.globalHeight + 1f), 0f) && IsAnEnemyHittableByHookshot(tempEnemyHit5)) {
			currentWallHit = tempEnemyHit5;
			shortestRayDistance = tempEnemyHit5.distance;
		}
		// Whichever hit won, wall or enemy, becomes the enemy target if it carries an EnemyHitBox
		// that does not ignore the hookshot. An enemy target clears the elevated-ground reference.
		if (currentWallHit.transform != null) {
			currentEnemyHitBox = currentWallHit.transform.GetComponent<EnemyHitBox>();
			if (currentEnemyHitBox != null && currentEnemyHitBox.ignoreHookshot) {
				currentEnemyHitBox = null;
			}
			if (currentEnemyHitBox != null) {
				currentWallHitElevatedGround = null;
			}
		}
	}

	public bool IsAnEnemyHittableByHookshot(RaycastHit2D raycastHit) {
		if (raycastHit.transform != null && raycastHit.transform.GetComponent<EnemyHitBox>() != null && raycastHit.transform.GetComponent<EnemyHitBox>().ignoreHookshot) {
			return false;
		}
		if (Vector3.Distance(raycastHit.transform.position, transform.position) < 2f) {
			return false;
		}
		if (raycastHit.transform.parent != null && raycastHit.transform.parent.GetComponent<HoldableObject>() != null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// A face is ignored when the 8-axis direction of the hit normal appears in the ground's
	/// ignoreHookshotFaces list. A null list ignores nothing.
	/// </summary>
	public bool HookshotNotBeingIgnored(RaycastHit2D raycastHit) {
		if (raycastHit.transform != null && raycastHit.transform.GetComponent<ElevatedGround>() != null && raycastHit.transform.GetComponent<ElevatedGround>().ignoreHookshotFaces != null) {
			if (raycastHit.transform.GetComponent<ElevatedGround>().ignoreHookshotFaces.Contains(Helpers.Get8AxisDirection(raycastHit.normal))) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// For infinity walls with a generator, the hit is discarded in three cases: the player is
	/// above sizeZ, the player is above 1.75 and the hit is an upward-facing face, or for side
	/// faces, the player's height plus one exceeds the sprite top minus the hit's y. For example,
	/// top 10, hit y 8 and globalHeight 2 gives 3 &gt; 2, so it is discarded.
	/// </summary>
	public void CheckIfWallhitIsInfinityWall() {
		if (currentWallHit.transform != null && currentWallHit.transform.GetComponent<ElevatedGroundGenerator>() != null && currentWallHit.transform.GetComponent<ElevatedGround>().infinityWall) {
			currentWallHitElevatedGroundGenerator = currentWallHit.transform.GetComponent<ElevatedGroundGenerator>();
			currentWallHitElevatedGround = currentWallHit.transform.GetComponent<ElevatedGround>();
			if (myPhysics.globalHeight > currentWallHitElevatedGroundGenerator.sizeZ) {
				currentWallHit = new RaycastHit2D();
			}
			if (myPhysics.globalHeight > 1.75f && currentWallHit.normal == Vector2.up) {
				currentWallHit = new RaycastHit2D();
			}
			if (currentWallHit.normal == Vector2.right || currentWallHit.normal == Vector2.left) {
				if (myPhysics.globalHeight + 1f > currentWallHitElevatedGroundGenerator.groundSprite.bounds.max.y - currentWallHit.point.y) {
					currentWallHit = new RaycastHit2D();
				}
			}
		}
		// Any hit still left records its ElevatedGround. An ignoreHookshotAfter of 0 disables the
		// height cutoff; otherwise hits are dropped once the player is higher than it.
		if (currentWallHit.transform != null) {
			currentWallHitElevatedGround = currentWallHit.transform.GetComponent<ElevatedGround>();
			if (currentWallHitElevatedGround != null && currentWallHitElevatedGround.ignoreHookshotAfter < myPhysics.globalHeight && currentWallHitElevatedGround.ignoreHookshotAfter != 0) {
				currentWallHit = new RaycastHit2D();
			}
		}
	}
}
