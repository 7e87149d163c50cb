/*
 * Turns the player's 2D collisions into game reactions. These include counting contacts on layer
 * 24, moving the player out of a pushable block they ended up inside, stopping an axe lunge on
 * contact, and deciding whether an enemy contact hurts. For layers 12, 18 and 19, TouchedObject
 * runs a long chain of early returns covering cutscene, pause, invulnerability, mecha, hookshot,
 * parry, guard and axe cases. Only after all of them does it subtract damage, spawn effects and
 * call the controller's GotHit. Parries and guards leave that chain early and hand off to the hit
 * box's GotParried or Clashed and to DefendedEnemyAttack.
 */
using UnityEngine;
using DG.Tweening;

public class BasicCharacterCollider : MonoBehaviour {

	/// <summary>
	/// Holds the state flags that gate every reaction here; it is dereferenced without null checks,
	/// so it must be assigned before any collision arrives.
	/// </summary>
	public BasicCharacterController myController;
	private bool fallingIntoHole = false;
	/// <summary>
	/// Static, so it is shared by all instances: it counts perfect parries since the player last
	/// took damage here, and reaching 30 adds the "Parry" achievement.
	/// </summary>
	public static int parriesWithoutHit = 0;
	private float lastTouchTime;
	/// <summary>
	/// Reassigned on each layer 14 or hostile contact, so it only describes the collision currently
	/// being handled.
	/// </summary>
	private EnemyHitBox currentEnemyHitBox;
	/// <summary>
	/// Time.time of the last perfect parry; any damage arriving within 0.1 s after it is ignored.
	/// </summary>
	public float lastTimePerfectParry;
	private static bool bigLastBlood;

	/// <summary>
	/// Increments the controller's counter for layer 24 contacts; it stays balanced only because
	/// OnCollisionExit2D decrements it for the same layer.
	/// </summary>
	void OnCollisionEnter2D(Collision2D hit){
		TouchedObject(hit);
		if (hit.gameObject.layer == 24){
			myController.vinesNearby ++;
		}
	}

	/// <summary>
	/// Re-runs the touch logic on every physics step of a contact, so a hit that was blocked by a
	/// timer or flag can still land once that window ends.
	/// </summary>
	void OnCollisionStay2D(Collision2D hit){
		TouchedObject(hit);
	}

	void OnCollisionExit2D(Collision2D hit){
		if (hit.gameObject.layer == 24){
			myController.vinesNearby --;
		}
	}

	/// <summary>
	/// Checks candidate spots a fixed distance from the block: behind its motion, then up, down,
	/// right and left. Every spot whose highest ground equals the player's height overwrites the
	/// position, so the last match wins. For example, if both up and left match, the player ends up
	/// on the left.
	/// </summary>
	public void RemovePlayerFromBlock(PushableObject block,GameObject hitObject){

		// While guarding or parrying, the player is never moved.
		if (myController.beginGuarding || myController.guarding || myController.parryActive) return;

		if (hitObject.name == "SpecialIceTrigger"){
			// Acts only when the player's height lies at or above the block's height value and
			// below its global ground position, meaning the player is inside the block's vertical
			// span.
			if (myController.myPhysics.globalHeight < block.GetComponent<ElevatedGround>().GetGlobalGroundPosition() && myController.myPhysics.globalHeight >= block.GetComponent<ElevatedGround>().height){
				if (!block.onlyPushableByMecha){
					// Skipped for a still block, because a zero delta has no direction to step
					// back along.
					if (block.delta != Vector3.zero && PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (-block.delta.normalized * 2.3f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (-block.delta.normalized * 2.3f);
					}
					if (PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (Vector3.up * 2.3f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (Vector3.up * 2.3f);
					}
					if (PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (Vector3.down * 2.3f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (Vector3.down * 2.3f);
					}
					if (PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (Vector3.right * 2.3f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (Vector3.right * 2.3f);
					}
					if (PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (Vector3.left * 2.3f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (Vector3.left * 2.3f);
					}
				}else{
					// Blocks only a mecha can push use a larger 3.5 offset instead of 2.3, with
					// the same order of checks.
					if (block.delta != Vector3.zero && PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (-block.delta.normalized * 3.5f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (-block.delta.normalized * 3.5f);
					}
					if (PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (Vector3.up * 3.5f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (Vector3.up * 3.5f);
					}
					if (PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (Vector3.down * 3.5f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (Vector3.down * 3.5f);
					}
					if (PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (Vector3.right * 3.5f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (Vector3.right * 3.5f);
					}
					if (PseudoSingleton<Helpers>.instance.HighestGroundHeight(block.transform.position + (Vector3.left * 3.5f),false) == myController.myPhysics.globalHeight){
						myController.transform.position = block.transform.position + (Vector3.left * 3.5f);
					}
				}
			}
		}
	}

	public void TouchedObject(Collision2D hit){

		// Relocation applies only on layer 9 objects whose parent has a PushableObject, and never
		// while teleporting.
		if (hit.gameObject.layer == 9 && !myController.teleporting){
			if (hit.gameObject.transform.parent != null && hit.gameObject.transform.parent.GetComponent<PushableObject>() != null){
				RemovePlayerFromBlock(hit.gameObject.transform.parent.GetComponent<PushableObject>(),hit.gameObject);
			}
		}

		if (hit.gameObject.layer == 14){
			currentEnemyHitBox = hit.gameObject.GetComponent<EnemyHitBox>();
			// An axe lunge that touches an owned enemy hit box ends there: the movement tween is
			// killed without completing and delta is zeroed, so the player stops at the point of
			// contact.
			if (currentEnemyHitBox != null && currentEnemyHitBox.myAtributes != null && currentEnemyHitBox.myAtributes.myOwner != null &&
				myController.meeleAttacking && PseudoSingleton<Helpers>.instance.GetWeaponObject(myController.myInfo.GetHoldWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe
				 && myController.deltaTween != null && myController.deltaTween.IsPlaying() && !myController.bouncingBack){
				DG.Tweening.TweenExtensions.Kill(myController.deltaTween,false);
				myController.myPhysics.delta = Vector3.zero;
			}
		}

		if (hit.gameObject.layer == 12 || hit.gameObject.layer == 18 || hit.gameObject.layer == 19){
			// Each early return here ignores the contact entirely: no damage, and the parry streak
			// is not reset.
			if (PlayerInfo.cutscene) return;
			if (gameTime.paused) return;
			
			if (myController.dead) return;
			if (myController.gotHit) return;
			if (PseudoSingleton<LevelController>.instance.playerInvencible) return;
			if (myController.endingFishing || myController.endingShovel) return;
			if (myController.fallingIntoHole) return;
			if (myController.teleporting) return;
			
			// While in the mecha, the mecha takes the hit instead of the player. Owners marked
			// mechaIsImmune are skipped. Non-layer-19 hit boxes with a controller count only while
			// that controller is attacking and not flagged willNotDamageMecha.
			if (myController.ridingMecha){

				if (hit.transform.GetComponent<Atributes>() != null && hit.transform.GetComponent<Atributes>().mechaIsImmune) return;

				if (hit.gameObject.layer != 19 && hit.gameObject.GetComponent<EnemyHitBox>() != null && hit.gameObject.GetComponent<EnemyHitBox>().myController != null){
					if (!hit.gameObject.GetComponent<EnemyHitBox>().myController.attacking || hit.gameObject.GetComponent<EnemyHitBox>().willNotDamageMecha){
						return;
					} 
				}

				myController.currentMecha.GotHit();
				return;
			}

			currentEnemyHitBox = hit.gameObject.GetComponent<EnemyHitBox>();

			// While hookshot climbing, or riding the spinner in the air, plain attribute colliders
			// are ignored unless their owner is a BulletRaycaster.
			if (myController.hookshotClimbing && currentEnemyHitBox == null && hit.gameObject.GetComponent<Atributes>() != null && 
				hit.gameObject.GetComponent<Atributes>().myOwner != null && hit.gameObject.GetComponent<Atributes>().myOwner.GetComponent<BulletRaycaster>() == null){
				return;
			}

			if (myController.ridingSpinner && !myController.myPhysics.grounded && currentEnemyHitBox == null && hit.gameObject.GetComponent<Atributes>() != null && 
				hit.gameObject.GetComponent<Atributes>().myOwner != null && hit.gameObject.GetComponent<Atributes>().myOwner.GetComponent<BulletRaycaster>() == null){
				return;
			}

			if (myController.parryActive && currentEnemyHitBox != null && currentEnemyHitBox.clashable && !currentEnemyHitBox.immuneToParry && !myController.gotHit){

				// Repeat Stay contacts from the same hit box count as a single parry.
				if (myController.lastParryHitBox == currentEnemyHitBox) return;

				myController.lastParryHitBox = currentEnemyHitBox;

				myController.FillStamina(9999f);
				myController.staminaDrained = false;
				myController.justDidAPerfectParry = true;
				myController.usingShovel = false;
			
				// The text is raised by the player's height plus 1.35 times Zsize, placing it
				// above the head.
				PseudoSingleton<InGameTextController>.instance.ShowText("PERFECT!",transform.position + Vector3.up * (myController.myPhysics.globalHeight + myController.myPhysics.Zsize * 1.35f),1f,ColorNames.Green, 0, 1, true, ColorNames.White, 1f, ColorNames.Black);

				if (PseudoSingleton<GymMinigame>.instance != null){
					PseudoSingleton<GymMinigame>.instance.EnemyParry();
				}

				parriesWithoutHit ++;

				if (parriesWithoutHit >= 30){
					PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Parry");
				}
				lastTimePerfectParry = Time.time;

				currentEnemyHitBox.GotParried(this);
				return;
			}

			// Guarding against a clashable hit box applies the bounce or stamina cost and reports
			// the clash using the melee collider's Atributes.
			if (myController.guarding || myController.beginGuarding){
				if (currentEnemyHitBox != null && currentEnemyHitBox.clashable){
					DefendedEnemyAttack(hit);
					currentEnemyHitBox.Clashed(myController.meeleAttackCollider.GetComponent<Atributes>());
					return;
				}
			}

			// While parrying or guarding, layer 19 contacts go to the melee attack collider's
			// collision handler instead of hurting the player.
			if (myController.parryActive || myController.guarding || myController.beginGuarding){
				if (hit.gameObject.layer == 19 || hit.gameObject.layer == 11){
					myController.meeleAttackCollider.GetComponent<PlayerMeleeAttackCollider>().OnCollisionEnter2D(hit);
					return;
				}
			}

			// Invulnerability windows: a dash protects unless stamina is drained while grounded,
			// and hits are ignored for 0.2 s after a jump attack ends or an attack fails.
			if (myController.gotHit || myController.invencible || 
				(myController.dashing && (!myController.staminaDrained || !myController.myPhysics.grounded)) || 
				myController.hookshotMovement || myController.spinAttacking || Time.time - myController.jumpAttackingFinishTime < 0.2f || myController.jumpAttacking) return;

			if (Time.time - myController.lastAttackFailTime < 0.2f) return;

			if (myController.parryActive && currentEnemyHitBox != null && currentEnemyHitBox.myAtributes != null && currentEnemyHitBox.myAtributes.myOwner != null){
				if (currentEnemyHitBox.myAtributes.myOwner.GetComponent<EnemyController>() != null || currentEnemyHitBox.myAtributes.myOwner.GetComponent<CrabBossClaw>() != null) return;
			}

			// An axe swing into a hit box whose controller is not attacking ignores
			// FinalBoss2Controller owners. It bounces off owners that have no controller, and
			// stops the lunge against ground-level owners (height 0).
			if (myController.meeleAttacking && PseudoSingleton<Helpers>.instance.GetWeaponObject(myController.myInfo.GetHoldWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe && currentEnemyHitBox != null){
				if (currentEnemyHitBox.myController == null || !currentEnemyHitBox.myController.attacking){

					if (currentEnemyHitBox.myController == null && currentEnemyHitBox.myAtributes.myOwner != null && 
						currentEnemyHitBox.myAtributes.myOwner.GetComponent<FinalBoss2Controller>()){
						return;
					}

					if (currentEnemyHitBox.myController == null && currentEnemyHitBox.myAtributes.myOwner != null){
						myController.AttackBounceBack(currentEnemyHitBox.myAtributes.myOwner,20,0.3f);
						return;
					}

					if (currentEnemyHitBox != null && currentEnemyHitBox.myAtributes.myOwner != null && currentEnemyHitBox.myAtributes.myOwner.height == 0 && 
					myController.deltaTween != null && myController.deltaTween.IsPlaying() && !myController.bouncingBack){
						DG.Tweening.TweenExtensions.Kill(myController.deltaTween,false);
						myController.myPhysics.delta = Vector3.zero;
						return;
					}
				}
			}
			
			if (PseudoSingleton<Helpers>.instance.GetWeaponObject(myController.myInfo.GetHoldWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe && currentEnemyHitBox != null && currentEnemyHitBox.myController != null 
				&& myController.meeleAttacking){
				if (currentEnemyHitBox.myController.GetComponent<SpiderEnemy>() != null || currentEnemyHitBox.myController.GetComponent<BubbleHeadEnemy>() != null) return;
			}
			
			// A hit box with a controller hurts only while that controller is attacking and is not
			// hooked, hit, dead, stunned, defending or out of life.
			if (currentEnemyHitBox != null){
				if (currentEnemyHitBox.myController != null){
					if (currentEnemyHitBox.myController.stuckOnHookshot) return;
					if (currentEnemyHitBox.myAtributes.life <= 0) return;
					if (currentEnemyHitBox.stunned) return;
					if (currentEnemyHitBox.defending) return;
					if (!currentEnemyHitBox.myController.attacking) return;
				}
				if (currentEnemyHitBox.myController != null){
					if (currentEnemyHitBox.myController.gotHit || currentEnemyHitBox.myController.dead) return;
				}
			}
			
			Atributes atributes = hit.gameObject.GetComponent<Atributes>();
			
			if (atributes == null){
				return;
			}

			if (myController.meeleAttacking && PseudoSingleton<Helpers>.instance.GetWeaponObject(myController.myInfo.GetHoldWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe && hit.gameObject.layer == 19){
				SortingObject sortingObject2 = null;
				if (hit.gameObject.GetComponent<Atributes>() != null){
					sortingObject2 = hit.gameObject.GetComponent<Atributes>().myOwner;
				}else{
					sortingObject2 = hit.transform.parent.GetComponent<SortingObject>();
				}

				if (sortingObject2 != null && sortingObject2.GetComponent<BulletRaycaster>() != null && sortingObject2.GetComponent<BulletRaycaster>().ricochetBulletPool != null){
					return;
				}
			}

			if (Time.time - lastTimePerfectParry < 0.1f){
				return;
			}

			// A contact whose owner does not overlap the player in height does no damage.
			if (atributes.myOwner != null && !PseudoSingleton<Helpers>.instance.HeightIntersect(myController.myPhysics,atributes.myOwner)){
				return;
			}
			
			int atributeToGet = 4;
			
			if (hit.gameObject.GetComponent<Atributes>() != null){
				atributeToGet = hit.gameObject.GetComponent<Atributes>().damage;
			}
			
			// A damage value of zero is a harmless contact and ends here, before any shake, blood
			// or effects.
			if (atributeToGet == 0) return;
			
			PseudoSingleton<CameraSystem>.instance.startShake(19,8,false);
			bigLastBlood = !bigLastBlood;
			myController.myBlood = PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myController.myPhysics,PseudoSingleton<Lists>.instance.playerBloodColor,true,false,true);

			// Damage adjustments: combat assist subtracts 1 only above 1, Hard adds 1, and
			// negatives become 0. For example, 3 after chips with assist on Hard goes 3→2→3; 1
			// with assist stays 1.
			atributeToGet = myController.myInfo.ApplyChipAndCogsToDamage(atributeToGet);
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist && atributeToGet > 1){
				atributeToGet --;
			}

			if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard){
				atributeToGet ++;
			}

			if (atributeToGet < 0){
				atributeToGet = 0;
			}

			myController.myInfo.currentLife -= atributeToGet;
			
			// Taking damage resets the parry streak and sets the final-boss hit flag.
			parriesWithoutHit = 0;
			
			RaquelFinalBossTrigger.gotHitDuringFinalBoss = true;

			if (PseudoSingleton<LifeBarsManager>.instance != null){
				PseudoSingleton<LifeBarsManager>.instance.lifeBarList[myController.myInfo.playerNum].UpdateBar();
			}

			// The hit effect is placed halfway between the hit object and a point one unit above
			// the player's feet.
			ObjectPoolManager.instance.ActivatePoolObject("PlayerHit",Vector3.one,true).transform.position = (hit.transform.position + (myController.GetCharacterFootPosition() + Vector3.up)) * 0.5f;

			if (currentEnemyHitBox != null && currentEnemyHitBox.myController != null){
				currentEnemyHitBox.myController.ActivateCameraAnchor();
			}
			
			CheckForSpecialStatus(hit.gameObject.GetComponent<Atributes>());
			
			PseudoSingleton<LowHealthEffect>.instance.HitEffect();
			
			// Prefers the attacking owner's transform, so later reactions point at the enemy
			// rather than at its collider.
			myController.lastHitObject = hit.gameObject.transform;
			if (hit.gameObject.GetComponent<Atributes>() != null && hit.gameObject.GetComponent<Atributes>().myOwner != null){
				myController.lastHitObject = hit.gameObject.GetComponent<Atributes>().myOwner.transform;
			}

			myController.GotHit(atributeToGet,true);
			
		}
		
	}
	
	/// <summary>
	/// A frozen player is unfrozen with a small particle and no status rolls. Otherwise fire and
	/// electric are rolled independently as 0–99 against each chance, so 30 means 30% and both can
	/// apply on one hit.
	/// </summary>
	public void CheckForSpecialStatus(Atributes enemyAtributes){

		if (myController.freeze){
			ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller",Vector3.one,true).transform.position = transform.position + Vector3.up * myController.myPhysics.globalHeight;
			myController.Unfreeze();
			return;
		}

		int randomChance = UnityEngine.Random.Range(0,100);
		
		if (UnityEngine.Random.Range(0,100) < enemyAtributes.firePossibility){
			myController.Burn();
		} 

		if (UnityEngine.Random.Range(0,100) < enemyAtributes.eletricPossibility){
			myController.Thunder();
		} 

	}
	
	/// <summary>
	/// Expects Atributes on the hit object. Layer 12 always fails the attack with a bounce. Other
	/// layers cost 6 stamina: if that drains it, the bounce fails harder, otherwise it is an
	/// ordinary bounce.
	/// </summary>
	public void DefendedEnemyAttack(Collision2D hit){
		
		if (hit.gameObject.layer == 12){
			myController.AttackFailBounceBack(hit.gameObject.GetComponent<Atributes>().myOwner,0.5f,20,true,true);
		}else{
			myController.DrainStamina(6);
			if (myController.staminaDrained){
				myController.AttackFailBounceBack(hit.gameObject.GetComponent<Atributes>().myOwner,1f,4,true);
			}else{
				myController.AttackBounceBack(hit.gameObject.GetComponent<Atributes>().myOwner,10f,0.3f);
			}
		}
		
		
	}
	
}
