/*
 * Resolves the player's collisions each frame and runs the spinner's rail-grinding, along with
 * some per-frame status, fire, pause and run input helpers. DetectCollision picks BasicCollision
 * flags from the current state; while riding the spinner, it treats a change in myPhysics.delta
 * after that call as a hit and responds with block destruction, effects and a hit combo.
 * ChangeStatus calls CheckForSpinnerRails while riding, which looks for rails on layer 25, narrows
 * several candidates with RailSelected, and steers through SetRailDirectionFor (snapping with
 * SnapPositionToRail) or leaves through OutOfRail. The rail methods share previousSpinnerRails,
 * spinnerRailsDetected, currentRailDirection, setRailTime and lastHorizontalPosition;
 * previousSpinnerRails is reset to an empty list by CheckIfBeganRidingRail when grinding begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;
using FMOD.Studio;

public partial class BasicCharacterController : MonoBehaviour
{

	/// <summary>
	/// Chooses how this frame's movement is resolved against walls. While riding, contact is
	/// detected by comparing myPhysics.delta with a copy taken before BasicCollision runs; in
	/// topdown mode only the collision flags vary.
	/// </summary>
	public virtual void DetectCollision ()
	{
		if(ridingSpinner == true)
		{
			Vector3 previousTrueDelta = myPhysics.delta;

			Vector3 referencePosition = transform.position;

			if (spinnerGrinding == true)
			{
				myPhysics.BasicCollision (myPhysics.myCollider, 8, true, false, false, false, false, false);

				if (myPhysics.delta != previousTrueDelta)
				{
					DestroyBlockWithSpinner();
					// Walls whose global ground position is zero are passed through while
					// grinding: the old delta is restored, the position is advanced by hand (delta
					// (16,0,0) at deltaTime 0.02 moves 0.32 in x), and the early return skips the
					// running check at the end.
					if (myPhysics.currentWall != null && myPhysics.currentWall.GetGlobalGroundPosition() == 0f)
					{
						myPhysics.delta = previousTrueDelta;
						myPosition += myPhysics.delta * Time.deltaTime;
						return;
					}
				}
			}
			else if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.deepWater && myPhysics.globalHeight < 0.4f)
			{
				myPhysics.BasicCollision (myPhysics.myCollider, 8, true, false, false, false, true, false);

				// Over deep water near the surface, a wall at ground position zero keeps the
				// spinner moving, lifts it to height 1.1 and cancels any downward height speed so
				// it does not sink.
				if (myPhysics.delta != previousTrueDelta && myPhysics.currentWall != null && myPhysics.currentWall.GetGlobalGroundPosition() == 0f)
				{
					myPhysics.delta = previousTrueDelta;
					myPhysics.height = 1.1f;
					if (myPhysics.heightDelta < 0f)
					{
						myPhysics.heightDelta = 0f;
					}
				}
			}
			else
			{
				myPhysics.BasicCollision (myPhysics.myCollider, 8, true, true, false, false, true, false);

				if (myPhysics.currentWall != null)
				{
					// Breakable crates and bamboo are hit without stopping the spinner: delta is
					// restored, so the delta-change check below does not also treat them as a wall
					// hit.
					if(myPhysics.currentWall.GetComponent<HoldableCratePlatform>() != null && myPhysics.currentWall.GetComponent<HoldableCratePlatform>().myCrate.breakable)
					{
						myPhysics.delta = previousTrueDelta;
						PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum,0.08f);
						myPhysics.currentWall.GetComponent<HoldableCratePlatform>().myCrate.StartCoroutine("HitCoroutine");
					}

					if(myPhysics.currentWall.GetComponent<BambooController>() != null)
					{
						myPhysics.delta = previousTrueDelta;
						PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum,0.08f);
						myPhysics.currentWall.GetComponent<BambooController>().GotHit(transform);
					}
				}

				if (myPhysics.currentWall != null)
				{
					Debug.Log(myPhysics.currentWall);
				}

				if (myPhysics.delta != previousTrueDelta)
				{
					DestroyBlockWithSpinner();

					PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum,0.08f);

					GameObject newParticle = ObjectPoolManager.instance.ActivatePoolObject("HitParticleSorting",Vector3.one,false);
					newParticle.transform.position = transform.position + (previousTrueDelta).normalized - Vector3.forward * 1.2f;
					newParticle.transform.GetChild(0).localPosition = Vector3.up * (myPhysics.globalHeight + 1f);
					newParticle.gameObject.SetActive(true);

					AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.spinnerWallHitSound);

					// Hits less than 0.35 s apart build a combo; a slower hit resets it to 0.
					// Traced from a reset: rapid hits 2, 3 and 4 raise it to 3, hit 5 (combo 4)
					// and later drain 20% of total stamina each, and hit 7 (combo 6) ends the
					// ride.
					if(Time.time <= lastSpinnerHitWallTime + 0.35f)
					{
						lastSpinnerHitWallTime = Time.time;
						spinnerHitWallCombo++;

						if(spinnerHitWallCombo > 3)
						{
							DrainStamina(myInfo.totalStamina*0.2f, false);
						}

						if(spinnerHitWallCombo > 5)
						{
							StopRidingSpinner();
						}
					}
					else
					{
						spinnerHitWallCombo = 0;
						lastSpinnerHitWallTime = Time.time;
					}
					Debug.Log("Collision after a delta change");
					// After a wall hit changed the delta, a second pass runs with the last flag
					// set.
					myPhysics.BasicCollision (myPhysics.myCollider, 8, true, false, false, false, false, true);

				}
			}

		}
		else
		{//Topdown mode

			// In strong wind (strength above 300), an extra pass runs when the player pushes
			// against the wind, steers against their own horizontal motion, or is charging,
			// healing or using the shovel. If that pass blocks movement, x drops to 0.5% (10
			// becomes 0.05). y is kept when there is no wall, or when vertical input has the same
			// sign as the wall normal.
			if(PseudoSingleton<LevelController>.instance.windStrength > 300f)
			{
				if(axis.x != 0f && (Mathf.Sign(axis.x) != Mathf.Sign(Helpers.AxisDirectionToVector3(PseudoSingleton<LevelController>.instance.windDirection).x) || Mathf.Sign(myPhysics.delta.x) != Mathf.Sign(axis.x) || staminaChargeEffect || healing || usingShovel))
				{
					Vector3 testDelta = myPhysics.delta;
					
					myPhysics.BasicCollision (myPhysics.myCollider, 8, true, false, true, false, true, false);

					if(myPhysics.delta != testDelta)
					{
						myPhysics.delta.x = testDelta.x * 0.005f;

						if(myPhysics.currentWall == null || (axis.y != 0f && Mathf.Sign(myPhysics.currentWallNormal.y) == Mathf.Sign(axis.y)))
						{
							myPhysics.delta.y = testDelta.y;
						}
					}
				}
			}

			// The two calls differ only in the third flag, which is set during jumps, hits, death,
			// knockback, melee, strafing, or when standing idle on ice.
			if(afterJump || gotHit || dead || bouncingBack || meeleAttacking || (axis == Vector3.zero && ice) || myAnimations.PlayerStrifing())
			{
				myPhysics.BasicCollision (myPhysics.myCollider, 8, true, false, true, false, true, false);//cutOff param
			}
			else
			{
				myPhysics.BasicCollision (myPhysics.myCollider, 8, true, false, false, false, true, false);//cutOff param
			}

		}

		// When Zsize is above 1 and running has stalled or stamina is drained, running stops and
		// the double-tap tracking is cleared so a new run must be started fresh.
		if(myPhysics.Zsize > 1f)
		{
			if(running && (myPhysics.delta == Vector3.zero || staminaDrained))
			{
				lastAxisTap = Vector2.zero;
				running = false;
				lastTapTime = 0;
			}
		}
	}

	/// <summary>
	/// Applies spinner damage to whatever currentWall is. A RockBlock counts only on the third
	/// child (index 2), so fewer than three children is skipped. On the parent, only the first
	/// matching type among ore, acid tube and pillar is hit, with a null source and this player's
	/// info.
	/// </summary>
	public void DestroyBlockWithSpinner ()
	{
		if (myPhysics.currentWall != null)
		{
			if(myPhysics.currentWall.transform.childCount >= 3 && myPhysics.currentWall.transform.GetChild(2).GetComponent<RockBlock>() != null)
			{
				LevelController.playerInteractedWithScene = true;
				myPhysics.currentWall.transform.GetChild(2).GetComponent<RockBlock>().DestroyBlock(false);
			}

			if(myPhysics.currentWall.transform.parent != null)
			{
				if(myPhysics.currentWall.transform.parent.GetComponent<MetalScrapOre>() != null)
				{
					myPhysics.currentWall.transform.parent.GetComponent<MetalScrapOre>().GotHitBy(null, myInfo);
				}
				else if(myPhysics.currentWall.transform.parent.GetComponent<AcidTube>() != null)
				{
					myPhysics.currentWall.transform.parent.GetComponent<AcidTube>().GotHitBy(null, myInfo);
				}
				else if(myPhysics.currentWall.transform.parent.GetComponent<DestructablePillar>() != null)
				{
					myPhysics.currentWall.transform.parent.GetComponent<DestructablePillar>().GotHitBy(null, myInfo);
				}
			}

			if(myPhysics.currentWall.GetComponent<MuseumBossIntro>() != null)
			{
				myPhysics.currentWall.GetComponent<MuseumBossIntro>().GotHit(transform);
			}
		}
	}

	/// <summary>
	/// Per-frame status upkeep. The syringe buff adds 1 per second, and firing is cancelled while
	/// holding or pushing unless the hookshot is active. The spinner is dismounted when stamina
	/// runs out on the ground. Grinding upkeep and the hookshot aim preview follow, and vine
	/// detection always runs last.
	/// </summary>
	public virtual void ChangeStatus ()
	{
		if(PseudoSingleton<Helpers>.instance.PlayerHaveBuff(PlayerBuffTypes.Syringe, myInfo.playerNum))
		{
			PseudoSingleton<LifeBarsManager>.instance.syringeList[myInfo.playerNum].AddSyringeValue(1f*Time.deltaTime, false, false);

		}

		//stop firing with untargeted fire while holding a heavy object
		if (holdingObject == true && attacking == true && hookshotFiring == false && hookshotMovement == false)
		{
			Debug.Log("Parou aqui");
			StopCoroutine ("FireCoroutine");
			attacking = false;
			myAnimations.ResetAnimations ();
		}


		//stop firing with untargeted fire while pushing an object
		if (myPhysics.currentPushableObject != null && attacking == true && hookshotFiring == false && hookshotMovement == false)
		{
			Debug.Log("Parou aqui");
			StopCoroutine ("FireCoroutine");
			attacking = false;
			myAnimations.ResetAnimations ();
		}


		// The jump is triggered before StopRidingSpinner, and the riding flag is then cleared here
		// as well, so the rail check below is skipped this frame.
		if (ridingSpinner == true && staminaDrained == true && spinnerAttacking == false && myPhysics.height == 0f)
		{
			JumpWhileRidingSpinner(true);
			StopRidingSpinner();
			ridingSpinner = false;
		}

		if (ridingSpinner == true)
		{
			CheckForSpinnerRails();
		}
		
		if(spinnerGrinding == true)
		{
			// The shadow is reset to full size under the player only while not moving downward on
			// screen; stamina is topped up by a large amount every grinding frame.
			if(myPhysics.delta.y >= 0f)
			{
				myPhysics.shadowSprite.GetComponent<SpriteRenderer>().enabled = true;
				myPhysics.shadowSprite.localScale = Vector3.one;
				myPhysics.shadowSprite.transform.position = transform.position;
			}
			FillStamina(9999f);
		}

		//Hookshot Preview
		if(myAnimations.hookshotEquipped && attacking && !hookshotMovement && !hookshotFiring && (myPhysics.grounded || climbing))
		{
			SetHookshotAim();
		}
		else
		{
			DeactivateHookshotAim();
		}
		
		VineDetection();//Vine detection
	}

	/// <summary>
	/// Rails are searched only near the ground (globalHeight between -2 and 0.2) and when not
	/// rising, within a 0.25 radius on layer 25. Once a rail is found, delta becomes
	/// currentRailDirection × 16. Diagonal directions such as (1,1) are not normalized, so diagonal
	/// speed is about 22.6.
	/// </summary>
	public void CheckForSpinnerRails ()
	{
		if(myPhysics.globalHeight < 0.2f && myPhysics.globalHeight > -2f && myPhysics.heightDelta <= 0f)
		{
			spinnerRailsDetected = Physics2D.OverlapCircleAll(transform.position, 25f/100f, 1 << 25);
				
			if(spinnerRailsDetected.Length != 0)
			{
				AdjustHeightInSpinnerRail();

				if(spinnerRailsDetected.Length > 1)
				{
					foreach(Collider2D spinnerRail in spinnerRailsDetected)
					{
						// With exactly two rails, every rail is a candidate and RailSelected is
						// skipped; with three or more, RailSelected filters them.
						if(spinnerRailsDetected.Length == 2 || RailSelected(spinnerRail))
						{
							// For 0.2 s after a diagonal rail was picked at a junction of three or
							// more, the method returns early. This leaves delta and direction
							// unchanged for that frame.
							if(Time.time - setRailTime < 0.2f)
							{
								return;
							}

							// Only rails outside the last two remembered ones can be switched to.
							// The first such rail ends the loop; an axis-aligned one also records
							// lastHorizontalPosition, which RailSelected uses for its 3-unit rule.
							if(previousSpinnerRails != null)
							{
								if(!previousSpinnerRails.Contains(spinnerRail))
								{
									SetRailDirectionFor(spinnerRail);
									if(spinnerRail.transform.eulerAngles.z != 0)
									{
										if(spinnerRailsDetected.Length > 2)
										{
											setRailTime = Time.time;
										}
										break;
									}
									else
									{
										lastHorizontalPosition = transform.position;
										break;
									}
								}
							}
						}
					}
				}
				else
				{
					CheckIfBeganRidingRail(spinnerRailsDetected[0]);	
				}

				myPhysics.delta = currentRailDirection * 16f;
				myDirection = currentRailDirection;
			}
			else
			{
				// With no rail found while grinding over a hole, height is held and direction
				// reverses. The flipTime check limits this to one flip per 0.2 s so the bounce is
				// not undone on the next frame.
				if(spinnerGrinding)
				{
					if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.hole)
					{

						AdjustHeightInSpinnerRail();
						if(Time.time - flipTime > 0.2f)
						{
							PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum,0.08f);
							flipTime = Time.time;
							currentRailDirection *= -1f;
							myPhysics.delta *= -1f;
							myDirection *= -1f;
						}
					}
					else
					{
						OutOfRail();
					}
				}
				else
				{
					OutOfRail();
				}
			}
		}
		else
		{
			OutOfRail();
		}
	}

	/// <summary>
	/// Decides whether a detected rail may be taken at a junction. A rail other than the most
	/// recent one is judged by input: axis-aligned rails pass when there is no vertical input or
	/// they lie ahead. Rails behind the horizontal input are refused, and with no vertical input,
	/// rails within 3 units of lastHorizontalPosition are refused. Otherwise a rail above passes
	/// for up or neutral input and one below passes for down input.
	/// </summary>
	public bool RailSelected (Collider2D targetRail)
	{
		if(previousSpinnerRails != null)
		{
			if(previousSpinnerRails.Count > 0)
			{
				if(targetRail != previousSpinnerRails[previousSpinnerRails.Count - 1])
				{
					if(targetRail.transform.eulerAngles.z == 0)
					{
						if((axis.y == 0f) || (axis.x > 0f && targetRail.transform.position.x > transform.position.x) || (axis.x < 0f && targetRail.transform.position.x < transform.position.x))
						{
							Debug.Log("choose horizontal by default");
							return true;
						}
					}

					if(axis.x > 0f)
					{
						if(targetRail.transform.position.x < transform.position.x)//target is behind
						{
							Debug.Log("Couldnt select" + targetRail.gameObject.name);
							return false;
						}
					}
					else if(axis.x < 0f)
					{
						if(targetRail.transform.position.x > transform.position.x)//target is behind
						{
							Debug.Log("Couldnt select" + targetRail.gameObject.name);
							return false;
						}
					}


					if(axis.y == 0f)
					{
						if(Vector3.Distance(transform.position, lastHorizontalPosition) < 3f)
						{
							Debug.Log("Couldnt select" + targetRail.gameObject.name);
							return false;
						}
					}

					if(axis.y < 0f)
					{
						if(targetRail.transform.position.y < transform.position.y)//target is below
						{
							Debug.Log("selected" + targetRail.gameObject.name);
							return true;
						}
					}
					else if(axis.y >= 0f)
					{
						if(targetRail.transform.position.y > transform.position.y)//target is above
						{
							Debug.Log("selected" + targetRail.gameObject.name);
							return true;
						}
					}

					

					Debug.Log("Couldnt select" + targetRail.gameObject.name);
					return false;
				}
			}
		}

		// The most recent rail, or any rail when there is no history, is judged by slope. Angles
		// below 100 (for example 45) count as rising, and others (135, 315) as falling.
		// Combinations not matched fall through to true.
		if(targetRail.transform.eulerAngles.z != 0)
		{

			if (targetRail.transform.eulerAngles.z < 100f && targetRail.transform.eulerAngles.z >= 0)
			{
				//rail is poiting up
				if(myPhysics.delta.x > 0f && axis.x > 0f)//player is going left to right
				{
					if(axis.y >= 0)
					{
						Debug.Log("selected" + targetRail.gameObject.name);
						return true;
					}
					else if(axis.y < 0)
					{
						Debug.Log("Couldnt select" + targetRail.gameObject.name);
						return false;
					}
					
				}
				else if(axis.x < 0f)//player is going right to left
				{
					if(axis.y < 0)
					{
						Debug.Log("selected" + targetRail.gameObject.name);
						return true;
					}
					else if(axis.y > 0)
					{
						Debug.Log("Couldnt select" + targetRail.gameObject.name);
						return false;
					}
				}

			}
			else
			{			
				if(myPhysics.delta.x > 0f && axis.x > 0f)//player is going left to right
				{
					if(axis.y < 0)
					{
						Debug.Log("selected" + targetRail.gameObject.name);
						return true;
					}
					else if(axis.y > 0)
					{
						Debug.Log("Couldnt select" + targetRail.gameObject.name);
						return false;
					}
					
				}
				else if(axis.x < 0f)
				{//player is going right to left
					if(axis.y >= 0)
					{
						Debug.Log("selected" + targetRail.gameObject.name);
						return true;
					}
					else if(axis.y < 0)
					{
						Debug.Log("Couldnt select" + targetRail.gameObject.name);
						return false;
					}
				}

			}
			
		}

		return true;
	}

	/// <summary>
	/// On first contact the grind particles are left at the contact point in world space, the rail
	/// history is reset, and the effects and vibration start. With a single rail this runs every
	/// frame, so the direction is recomputed each time.
	/// </summary>
	public void CheckIfBeganRidingRail (Collider2D currentRail)
	{
		if(!spinnerGrinding)
		{
			grindParticles.transform.position = transform.position;
			grindParticles.transform.parent = null;

			previousSpinnerRails = new List<Collider2D>();

			if(spinnerSparks.isEmitting == false)
			{
				spinnerSparks.Play();
			}

			if(grindParticles.isEmitting == false)
			{
				grindParticles.Play();
			}

			PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum,0.08f);
		}
			
		spinnerGrinding = true;

		SetRailDirectionFor(currentRail);
		spinnerRidingEvent.setParameterValue("grind", 1f);
	}

	/// <summary>
	/// Keeps at most two remembered rails. The oldest is dropped whenever two are held, before the
	/// duplicate check, so setting a remembered rail can leave one entry. It then snaps the
	/// position onto the rail and picks a direction.
	/// </summary>
	public void SetRailDirectionFor (Collider2D currentRail)
	{
		Debug.Log("set rail direction to = " + currentRail.gameObject.name);
		if(previousSpinnerRails.Count == 2)
		{
			previousSpinnerRails.RemoveAt(0);
		}

		if(!previousSpinnerRails.Contains(currentRail))
		{
			previousSpinnerRails.Add(currentRail);
		}

		if (currentRail.transform.eulerAngles.z == 0)
		{
			// Unrotated rails are horizontal or vertical by sprite size. With fewer than two rails
			// detected, the direction follows the sign of delta, and zero counts as left or down.
			// At a junction it heads toward the rail's centre: player x 3 and rail x 5 gives
			// right.
			if(currentRail.GetComponent<SpriteRenderer>().size.x > currentRail.GetComponent<SpriteRenderer>().size.y)//rail is horizontal
			{
				myPosition = new Vector3(transform.position.x, currentRail.transform.position.y, 0);

				if(spinnerRailsDetected == null || spinnerRailsDetected.Length < 2)
				{
					if(myPhysics.delta.x > 0f)
					{
						currentRailDirection = Vector3.right;
					}
					else
					{
						currentRailDirection = Vector3.left;
					}
				}
				else
				{
					if(transform.position.x < currentRail.transform.position.x)
					{
						currentRailDirection = Vector3.right;
					}
					else
					{
						currentRailDirection = Vector3.left;
					}
				}
			}
			else//rail is vertical
			{
				myPosition = new Vector3(currentRail.transform.position.x, transform.position.y, 0);

				if(spinnerRailsDetected == null || spinnerRailsDetected.Length < 2)
				{
					if(myPhysics.delta.y > 0f)
					{
						currentRailDirection = Vector3.up;
					}
					else
					{
						currentRailDirection = Vector3.down;
					}
				}
				else
				{
					if(transform.position.y < currentRail.transform.position.y)
					{
						currentRailDirection = Vector3.up;
					}
					else
					{
						currentRailDirection = Vector3.down;
					}
				}
			}			
		}
		//rail is pointing up
		else if(currentRail.transform.eulerAngles.z < 100f && currentRail.transform.eulerAngles.z >= 0)
		{
			// Rising rails use slope 1. At a junction, a player below the rail's centre goes
			// up-right and one above goes down-left.
			myPosition = SnapPositionToRail(currentRail.transform.position,1f);

			if(spinnerRailsDetected == null || spinnerRailsDetected.Length < 2)
			{
				if(myPhysics.delta.x > 0f || myPhysics.delta.y > 0f)
				{
					currentRailDirection = Vector3.right + Vector3.up;
				}
				else
				{
					currentRailDirection = Vector3.left + Vector3.down;
				}
			}
			else
			{
				if(transform.position.y < currentRail.transform.position.y)
				{
					currentRailDirection = Vector3.right + Vector3.up;
				}
				else
				{
					currentRailDirection = Vector3.left + Vector3.down;
				}
			}
		}
		else
		{
			// Falling rails use slope -1, with the junction test mirrored.
			myPosition = SnapPositionToRail(currentRail.transform.position,-1f);

			if(spinnerRailsDetected == null || spinnerRailsDetected.Length < 2)
			{
				if(myPhysics.delta.x > 0f || myPhysics.delta.y < 0f)
				{
					currentRailDirection = Vector3.right + Vector3.down;
				}
				else
				{
					currentRailDirection = Vector3.left + Vector3.up;
				}
			}
			else
			{
				if(transform.position.y > currentRail.transform.position.y)
				{
					currentRailDirection = Vector3.right + Vector3.down;
				}
				else
				{
					currentRailDirection = Vector3.left + Vector3.up;
				}
			}
		}
	}

	/// <summary>
	/// Projects the player onto the line through railPosition with slope railLineDirection by
	/// intersecting it with the perpendicular through the player. Halving and multiplying by the
	/// slope equals dividing by twice the slope, so only ±1 are valid. Example: rail (0,0), slope
	/// 1, player (2,0) gives intercepts 0 and 2, then x = 1, y = 1.
	/// </summary>
	public Vector3 SnapPositionToRail (Vector3 railPosition, float railLineDirection)
	{
		float p1yintercept = -railLineDirection * railPosition.x + railPosition.y;
		float p2yintercept = railLineDirection * myTransform.position.x + myTransform.position.y;
		float newX = railLineDirection * ((p2yintercept - p1yintercept) * .5f);
		float newY = -railLineDirection * newX + p2yintercept;

		return new Vector3(newX,newY,0f);
	}

	/// <summary>
	/// Effects are stopped only when grinding was active. The sparks coroutine is stopped before it
	/// starts again so only one copy waits. The grinding flag and the FMOD "grind" parameter are
	/// always cleared.
	/// </summary>
	public void OutOfRail ()
	{
		if(spinnerGrinding)
		{
			StopCoroutine("DeactivateSparks");

			StartCoroutine("DeactivateSparks");
			PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum,0.08f);

			if(grindParticles.isEmitting)
			{
				grindParticles.Stop();
			}
		}

		spinnerGrinding = false;
		spinnerRidingEvent.setParameterValue("grind", 0f);
	}
	
	/// <summary>
	/// Polls every 0.1 s until vertical motion is exactly zero, waits another 0.1 s, then stops the
	/// sparks, so they keep going through a jump off the rail.
	/// </summary>
	IEnumerator DeactivateSparks ()
	{
		while (myPhysics.heightDelta != 0f)
		{
			yield return gameTime.WaitForSeconds(0.1f);
		}
		yield return gameTime.WaitForSeconds(0.1f);
		Debug.Log("Stopped");
		
		if(spinnerSparks.isEmitting)
		{
			spinnerSparks.Stop();
		}
	}

	/// <summary>
	/// When within 0.1 of the ground, height is set to the ground level plus 0.1 and vertical speed
	/// to zero. Elevated ground of height 2 and Zsize 1 gives -3 + 0.1 = -2.9.
	/// </summary>
	public void AdjustHeightInSpinnerRail ()
	{
		if (myPhysics.globalHeight <= 0.1f)
		{
			if(myPhysics.currentElevatedGround == null)
			{
				myPhysics.height = 0f;
			}
			else
			{
				myPhysics.height = -(myPhysics.currentElevatedGround.height + myPhysics.currentElevatedGround.Zsize) ;
			}

			myPhysics.height += 0.1f;
			myPhysics.heightDelta = 0f;
		}
	}

	/// <summary>
	/// Runs forever in 0.5 s steps of independent time. It waits out any hookshot activity, then
	/// cancels firing if the analog fire stick is released.
	/// </summary>
	public IEnumerator FireCoroutineFix()
	{
		while(true)
		{
			yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.5));


			while(hookshotFiring || hookshotMovement)
			{
				yield return gameTime.WaitForSeconds(0.1f);
			}
			
			if(!fireAnalogStick.pressed)
			{
				Debug.Log("Parou aqui");
				StopCoroutine ("FireCoroutine");
				attacking = false;
			}
		}
	}

	/// <summary>
	/// On desktop either weapon binding counts; on mobile only a pressed, non-null analog stick.
	/// fireIsPressed is set here but not cleared.
	/// </summary>
	public void CheckIfFireIsHeldDown()
	{
		if(!PseudoSingleton<GlobalGameManager>.instance.mobile)
		{
			if(ButtonSystem.GetKey(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input) || ButtonSystem.GetKey(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input))
			{
				fireIsPressed = true;
				Fire();
			}			
		}
		else if(fireAnalogStick != null && fireAnalogStick.pressed)
		{
			fireIsPressed = true;
			Fire();
		}		
	}

	/// <summary>
	/// Returns false only when run is not a toggle, the analog stick is not used to run, and the
	/// run key is not held.
	/// </summary>
	public bool IsHoldingRunWhenScreenStart()
	{
		if(!PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).runIsToggle && !PseudoSingleton<GlobalInputManager>.instance.PlayerIsUsingAnalogStickToRun(myInfo.playerNum) && !ButtonSystem.GetKey(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).run))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Escape counts as pause when one player is alive, when this player is not on keyboard, or
	/// when no one uses the keyboard, so in mixed multiplayer it is left to the keyboard player.
	/// </summary>
	public void GetMenuInputs()
	{
		if(PlayerInfo.cutscene)
		{
			return;//used for gaining control of the player menu inputs during cutscene
		}
		if(ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).pause) || ((Input.GetKeyDown(KeyCode.Escape) && (PlayerInfo.NumberOfAlivePlayers() == 1 || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType != InputType.Keyboard || PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingKeyboard == false))))
		{
			PausePressed();
		}
		if(ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).map))
		{
			MapPressed();
		}
	}

	/// <summary>
	/// Limited to one smoke every 0.5 s, aimed along the nearest of eight directions of the current
	/// movement.
	/// </summary>
	public void RunSmokes()
	{
		if(Time.time > lastSmokeTime + 0.5f)
		{
			lastSmokeTime = Time.time;
			DynamicSmokeObject newSmoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true,myPhysics).GetComponent<DynamicSmokeObject>();
			newSmoke.PlaySmoke(Helpers.Get8AxisDirection(myPhysics.delta.normalized));
		}
	}

	/// <summary>
	/// A run press or double tap sets delta to 1.5 × speed along the input (speed 6 gives 9) and
	/// resolves collision at once. Running begins only if some movement survives, and
	/// startedRunWithDoubleTap is marked only when a double tap starts a new run.
	/// </summary>
	public void StartRunning(bool doubleTap = false)
	{
		if(doubleTap || ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).run))
		{
			myPhysics.delta = (Vector3)currentInputDetection * speed * 1.5f;

			DetectCollision();
		}
		
		
		
		if(myPhysics.delta != Vector3.zero)
		{
			if(doubleTap || ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).run))
			{
				RunSmokes();
			}

			if(!running && doubleTap)
			{
				startedRunWithDoubleTap = true;
			}
			running = true;
		}
	}
}
