/*
 * Drives a 2D character's sprites from the state of its BasicCharacterController. A looping
 * coroutine ticks every few hundredths of a second. On each tick it picks a full-body or leg sheet
 * and, when needed, an upper-body sheet, a gun arm, hair, dust puffs, footprints and a footstep
 * sound. Facing left is drawn by flipping the sprite, so direction lookups mostly see a direction
 * whose x has been made non-negative. One-shot animations stop every coroutine on this component,
 * including the loop, and restart the loop afterwards when asked to. The loop advances the shared
 * frame indices after drawing, and SetSprite and SetUpperBodySprite wrap or clamp them against
 * whichever sheet is drawn next.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Expects a BasicCharacterController on the same GameObject, which OnEnable fetches with
/// GetComponent and every method then reads through myController.
/// </summary>
public class BasicCharacterAnimations : MonoBehaviour
{
	/// <summary>
	/// The cached-reference block runs only on the first enable, while upperBodyTransform is still
	/// null. Every enable rebuilds the jump sheet table and creates a new footstep sound instance,
	/// which OnDisable releases.
	/// </summary>
	public virtual void OnEnable()
	{
		if (this.upperBodyTransform == null)
		{
			this.myController = base.GetComponent<BasicCharacterController>();
			this.upperBodyTransform = this.myUpperBodyAnimator.transform;
			// A fixed offset of 0.1625 up. SetHookshotArm adds it to the upper body position each
			// time it places the arm pivot.
			this.armPivotOriginalPos = Vector3.up * 0.1625f;
			// Moves armPivot up one level in the hierarchy. The null guard keeps this from running
			// again on a later enable, which would move it up one more level each time.
			this.armPivot.parent = this.armPivot.parent.parent;
			// Takes the arm renderer's first child as the hookshot tip, so that child order in the
			// prefab must hold.
			this.hookshotTip = this.armRenderer.transform.GetChild(0);
			this.hookshotTipAnimator = this.hookshotTip.GetComponent<SpriteAnimator>();
			this.hookshotTipAnimator.mySpriteRenderer.enabled = true;
			// Records the sprite's resting local position. The loop and every one-shot animation
			// restore it before they play.
			this.originalSpritePos = this.myAnimator.mySpriteRenderer.transform.localPosition;
		}
		// Footprints are drawn only while Time.time is earlier than footprintTime or the character
		// is on ice, so setting it to now ends any footprint window that was still open.
		this.footprintTime = Time.time;
		// Holds only up, right, down and the two right diagonals. The after-jump branch makes x
		// non-negative before looking a direction up here, and flipX covers the left side.
		this.rolling = new DirectionalSpriteAnimation[5];
		this.rolling[0] = new DirectionalSpriteAnimation();
		this.rolling[0].direction = AxisDirections.UP;
		this.rolling[0].frames = this.myAnimator.GetAnimationSheet("JumpUP");
		this.rolling[1] = new DirectionalSpriteAnimation();
		this.rolling[1].direction = AxisDirections.RIGHT;
		this.rolling[1].frames = this.myAnimator.GetAnimationSheet("JumpRIGHT");
		this.rolling[2] = new DirectionalSpriteAnimation();
		this.rolling[2].direction = AxisDirections.DOWN;
		this.rolling[2].frames = this.myAnimator.GetAnimationSheet("JumpDOWN");
		this.rolling[3] = new DirectionalSpriteAnimation();
		this.rolling[3].direction = AxisDirections.DOWN_RIGHT;
		this.rolling[3].frames = this.myAnimator.GetAnimationSheet("JumpDOWN_RIGHT");
		this.rolling[4] = new DirectionalSpriteAnimation();
		this.rolling[4].direction = AxisDirections.UP_RIGHT;
		this.rolling[4].frames = this.myAnimator.GetAnimationSheet("JumpUP_RIGHT");
		// A new instance is made on each enable and is paired with release() in OnDisable.
		this.footstepSoundEvent = FMODUnity.RuntimeManager.CreateInstance(this.footstepSounds);
		// Started by name, like every restart of BasicAnimations, so StopAllCoroutines also halts
		// the loop and this delay.
		base.StartCoroutine("DelayedOnEnable");
	}

	public void Start()
	{
		this.FindReplacePools();
	}

	/// <summary>
	/// Replaces the assigned footprintPool with the first pool in ObjectPoolManager whose
	/// GameObject has the same name, so footprints come from the shared pool. If no name matches,
	/// the assigned pool stays. footprintPool must be assigned, because its name is the lookup key.
	/// </summary>
	public void FindReplacePools()
	{
		foreach (ObjectPool objectPool in ObjectPoolManager.instance.myPools)
		{
			if (objectPool.gameObject.name == this.footprintPool.gameObject.name)
			{
				this.footprintPool = objectPool;
				break;
			}
		}
	}

	private void OnDisable()
	{
		// Pairs with the CreateInstance call in OnEnable, so each enable/disable cycle frees its
		// own instance.
		this.footstepSoundEvent.release();
	}

	/// <summary>
	/// Waits one frame, then starts the main loop.
	/// </summary>
	public IEnumerator DelayedOnEnable()
	{
		yield return null;
		base.StartCoroutine("BasicAnimations");
		yield break;
	}

	/// <summary>
	/// Runs until StopAllCoroutines is called or the component is disabled. Each tick resets the
	/// frame time to 0.075 s, lets SetMovementSprite draw and possibly change that time, then
	/// advances currentSpriteIndex and waits.
	/// </summary>
	private IEnumerator BasicAnimations()
	{
		this.myAnimator.mySpriteRenderer.transform.localPosition = this.originalSpritePos;
		for (;;)
		{
			// This is a first guess at the direction. SetMovementSprite replaces it with a
			// mirrored direction when facing left.
			this.movementVector = Helpers.Get8AxisDirection(this.myController.myDirection);
			// Hair is hidden here unless the character is gun-attacking or holding an object, the
			// two states that call ApplyHairPosition to turn it back on.
			if (!this.myController.attacking || this.myController.myInfo.GetCurrentWeaponClass() != EquipmentClass.Gun)
			{
				if (!this.myController.holdingObject && this.myDynamicHair.gameObject.activeSelf)
				{
					this.myDynamicHair.gameObject.SetActive(false);
				}
			}
			// Reset on every tick, so a faster rate chosen last tick for jetpack (0.05), spinner
			// (0.02), running (0.051) or walking (0.0625) does not carry over to a different
			// state.
			this.basicAnimationTime = 0.075f;
			this.SetMovementSprite();
			if (this.upperBodyAnimationPlaying)
			{
				this.SetUpperBodyPositionWhenAnimating();
			}
			// The increment happens after drawing. SetSprite wraps the index against the current
			// sheet's length, so a switch to a shorter sheet can start partway into it or at frame
			// 0.
			this.currentSpriteIndex++;
			// After a jump, frames run at 60% of the tick time; at the default 0.075 s that is a
			// 0.045 s wait.
			if (this.myController.afterJump)
			{
				yield return gameTime.WaitForSeconds(this.basicAnimationTime * 0.6f);
			}
			else
			{
				yield return gameTime.WaitForSeconds(this.basicAnimationTime);
			}
		}
		yield break;
	}

	/// <summary>
	/// Used while a one-shot upper-body animation plays. Around a fixed z of -0.5, it sets height
	/// by motion: 0.15 standing still, 0.25 moving straight down, 0.3 otherwise. It then adds a
	/// 5-tick bob and applies tired and horizontal overrides.
	/// </summary>
	public void SetUpperBodyPositionWhenAnimating()
	{
		if (this.myController.myPhysics.delta == Vector3.zero)
		{
			this.upperBodyTransform.localPosition = Vector3.forward * -0.5f + Vector3.up * 0.15f;
			return;
		}
		if (this.myController.myPhysics.delta.normalized == Vector3.down)
		{
			this.upperBodyTransform.localPosition = Vector3.forward * -0.5f + Vector3.up * 0.25f;
		}
		else
		{
			this.upperBodyTransform.localPosition = Vector3.forward * -0.5f + Vector3.up * 0.3f;
		}
		// Ticks 3 and 4 of each five-tick cycle add 0.06. For example, moving up on tick 3 gives y
		// = 0.3 + 0.06 = 0.36.
		if (this.upperBodyFrameCounter == 3 || this.upperBodyFrameCounter == 4)
		{
			this.upperBodyTransform.localPosition += Vector3.up * 0.06f;
		}
		// Cycles the counter 0 to 4. It does not advance while the character stands still, because
		// of the early return above.
		this.upperBodyFrameCounter++;
		if (this.upperBodyFrameCounter == 5)
		{
			this.upperBodyFrameCounter = 0;
		}
		// Lowers the body by 0.15 and returns before the horizontal override. Moving right while
		// drained on tick 4 gives 0.3 + 0.06 - 0.15 = 0.21.
		if (this.myController.staminaDrained || this.CharacterSlowWalkingDuringHealOrReload())
		{
			this.upperBodyTransform.localPosition -= Vector3.up * 0.15f;
			return;
		}
		// Normalized deltas are compared exactly, so only purely horizontal motion matches. The
		// whole position is replaced here, which drops this tick's bob.
		if (this.myController.myPhysics.delta.normalized == Vector3.right || this.myController.myPhysics.delta.normalized == Vector3.left)
		{
			this.upperBodyTransform.localPosition = Vector3.forward * -0.5f + Vector3.up * 0.25f;
		}
	}

	/// <summary>
	/// True only while healing: either reloading too with slowWalkDuringReload set, or not
	/// reloading with slowWalkDuringHeal set. Reloading without healing never counts.
	/// </summary>
	public bool CharacterSlowWalkingDuringHealOrReload()
	{
		return (this.myController.duringReload && this.myController.healing && this.myController.slowWalkDuringReload) || (this.myController.healing && !this.myController.duringReload && this.myController.slowWalkDuringHeal);
	}

	/// <summary>
	/// Shows the gun arm and hookshot tip only while the character gun-attacks with no pushable
	/// object and is not melee attacking, dashing, jumping, hit or holding anything. Renderers are
	/// switched only when their state changes.
	/// </summary>
	public void CheckArm()
	{
		if (this.myController.myPhysics.currentPushableObject == null && this.myController.attacking && this.myController.myInfo.GetCurrentWeaponClass() == EquipmentClass.Gun && !this.myController.meeleAttacking && !this.myController.dashing && !this.myController.jumping && !this.myController.gotHit && !this.myController.holdingObject)
		{
			if (!this.armRenderer.mySpriteRenderer.enabled)
			{
				// 9999 goes past any arm sheet, so SetHookshotArm clamps it to the last frame the
				// next time it draws.
				this.armSpriteIndex = 9999;
				this.armRenderer.mySpriteRenderer.enabled = true;
				this.hookshotTipAnimator.mySpriteRenderer.enabled = true;
				if (this.hookshotEquipped)
				{
					this.hookshotTipAnimator.gameObject.SetActive(true);
					return;
				}
			}
		}
		else if (this.armRenderer.mySpriteRenderer.enabled)
		{
			this.armSpriteIndex = 9999;
			this.armRenderer.mySpriteRenderer.enabled = false;
			this.hookshotTipAnimator.mySpriteRenderer.enabled = false;
			if (this.hookshotEquipped)
			{
				this.hookshotTipAnimator.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each tick's decision tree. Branch order sets priority: melee charge, jetpack, spinner,
	/// climbing, then the ground states. Every branch that returns early skips the footstep and
	/// strafe handling at the end.
	/// </summary>
	public void SetMovementSprite()
	{
		// When the direction's x is exactly 0, both flip and visualMovementVector keep their
		// values from the last tick.
		if (this.myController.myDirection.x < 0f)
		{
			if (!this.myAnimator.mySpriteRenderer.flipX)
			{
				this.myAnimator.mySpriteRenderer.flipX = true;
			}
			this.visualMovementVector = this.myController.myDirection;
			// Mirrors x before mapping to 8 axes, so (-1, 1) becomes (1, 1) and the up-right sheet
			// is drawn flipped.
			this.visualMovementVector.x = this.visualMovementVector.x * -1f;
			this.movementVector = Helpers.Get8AxisDirection(this.visualMovementVector);
		}
		else if (this.myController.myDirection.x > 0f)
		{
			if (this.myAnimator.mySpriteRenderer.flipX)
			{
				this.myAnimator.mySpriteRenderer.flipX = false;
			}
			this.visualMovementVector = this.myController.myDirection;
		}
		// On a wall whose normal points left, the sprite is flipped no matter which way the input
		// points.
		if (this.myController.hookshotClimbing && this.myController.hookshottedWallNormal == Vector2.left)
		{
			this.myAnimator.mySpriteRenderer.flipX = true;
		}
		else if (this.myController.attacking && this.myController.climbing)
		{
			this.myAnimator.mySpriteRenderer.flipX = false;
		}
		// Whether the character is moving is judged by the physics delta, not by input, so being
		// pushed while charging shows the walk sheet.
		if (this.myController.meleeCharging)
		{
			if (this.myController.myPhysics.delta == Vector3.zero)
			{
				if (this.myController.chargingWithAxe)
				{
					this.SetSprite(this.axeChargeIdle);
					return;
				}
				this.SetSprite(this.swordChargeIdle);
				return;
			}
			else
			{
				if (this.myController.chargingWithAxe)
				{
					this.SetSprite(this.axeChargeWalk);
					return;
				}
				this.SetSprite(this.swordChargeWalk);
				return;
			}
		}
		else if (this.myController.usingJetpack)
		{
			// Jetpack and spinner both hide the upper body and its reflection, then draw a
			// full-body sheet by direction at a faster frame time.
			this.myUpperBodyAnimations.gameObject.SetActive(false);
			this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
			this.SetSprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.jetpack, this.movementVector).frames);
			this.basicAnimationTime = 0.05f;
			return;
		}
		else if (this.myController.ridingSpinner)
		{
			this.myUpperBodyAnimations.gameObject.SetActive(false);
			this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
			this.SetSprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.spinner, this.movementVector).frames);
			this.basicAnimationTime = 0.02f;
			return;
		}
		else if (this.myController.climbing)
		{
			this.myUpperBodyAnimations.gameObject.SetActive(false);
			this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
			// While climbing and attacking, the aim direction has its x made non-negative for the
			// upper-body lookup. visualMovementVector is then set back to the raw fire direction,
			// so SetHookshotArm can flip the arm for a left aim.
			if (this.myController.attacking)
			{
				this.visualMovementVector = this.myController.fireDirection;
				if (this.visualMovementVector.x < 0f)
				{
					this.visualMovementVector.x = -this.visualMovementVector.x;
				}
				this.upperBodyMovementVector = Helpers.Get8AxisDirection(this.visualMovementVector);
				this.visualMovementVector = this.myController.fireDirection;
				this.upperBodyTransform.localPosition = Vector3.zero;
				this.armRenderer.mySpriteRenderer.enabled = true;
				this.SetHookshotArm(Vector3.zero);
				this.SetClimbingAttackSprite();
				return;
			}
			this.hookshotTipAnimator.gameObject.SetActive(false);
			this.armRenderer.mySpriteRenderer.enabled = false;
			// Climbing movement is checked in order: sideways physics motion, then rising, then
			// falling. Only if none applies does it choose an idle pose.
			if (this.myController.myPhysics.delta != Vector3.zero)
			{
				this.SetSprite(this.climbingSideways);
				return;
			}
			if (this.myController.myPhysics.heightDelta > 0f)
			{
				this.SetSprite(this.climbingUp);
				return;
			}
			if (this.myController.myPhysics.heightDelta < 0f)
			{
				// Steps back 2 and the loop adds 1, a net -1 per tick, so climbing down plays
				// climbingUp in reverse. For example, index 5 draws frame 3, the loop makes it 4,
				// and the next tick draws frame 2.
				this.currentSpriteIndex -= 2;
				this.SetSprite(this.climbingUp);
				return;
			}
			// With a hookshot, the idle pose depends on the wall normal. The left normal reuses
			// the right-facing sheet with the sprite flipped.
			if (this.myController.hookshotClimbing)
			{
				if (this.myController.hookshottedWallNormal == Vector2.down)
				{
					this.SetSprite(this.climbingIdleDownHookshot);
				}
				if (this.myController.hookshottedWallNormal == Vector2.right)
				{
					this.myAnimator.SetFlipX(false);
					this.SetSprite(this.climbingIdleRight);
				}
				if (this.myController.hookshottedWallNormal == Vector2.left)
				{
					this.myAnimator.SetFlipX(true);
					this.SetSprite(this.climbingIdleRight);
				}
				if (this.myController.hookshottedWallNormal == Vector2.up)
				{
					this.SetSprite(this.climbingIdleUp);
					return;
				}
			}
			else
			{
				this.SetSprite(this.climbingIdle);
			}
			return;
		}
		else
		{
			// Ground states. CheckArm runs first, so the arm renderer's state is current before
			// the tests below read it.
			this.CheckArm();
			if (this.myController.myPhysics != null && !this.myController.holdingObject && !this.myController.carryingRaquel)
			{
				// Counts as falling when heightDelta drops below -2 or the jetpack was just left.
				// This also requires more than 0.25 s since level load, no dash, not having just
				// left the spinner, and height above 0.3. SetJumpingAnimation stops this loop.
				if ((this.myController.myPhysics.heightDelta < -2f || this.myController.justLeftJetpack) && Time.timeSinceLevelLoad > 0.25f && !this.myController.dashing && !this.myController.justLeftSpinner && this.myController.myPhysics.height > 0.3f)
				{
					this.SetJumpingAnimation();
					return;
				}
				if (this.myController.myPhysics.currentPushableObject != null)
				{
					this.SetPushingAnimation();
					return;
				}
			}
			// Cleared each tick and set again only when gun fire and movement point in exactly
			// opposite 8-axis directions.
			this.firingInReverse = false;
			// Compares 8-axis unit vectors. Moving left while firing right gives (-1,0,0) ==
			// (1,0,0) * -1, so reverse firing applies. Strafing is excluded.
			if (!this.PlayerStrifing() && this.myController.attacking && this.myController.myInfo.GetCurrentWeaponClass() == EquipmentClass.Gun && this.myController.myPhysics.delta != Vector3.zero && Helpers.AxisDirectionToVector3(Helpers.Get8AxisDirection(this.myController.myPhysics.delta)) == Helpers.AxisDirectionToVector3(Helpers.Get8AxisDirection(this.myController.fireDirection)) * -1f)
			{
				// Minus 2 plus the loop's plus 1 plays the sheet backwards. The backward-run
				// branch below adds the 2 back, so that sheet plays forwards.
				this.currentSpriteIndex -= 2;
				this.visualMovementVector = this.myController.fireDirection;
				this.visualMovementVector.x = Mathf.Abs(this.myController.fireDirection.x);
				this.movementVector = Helpers.Get8AxisDirection(this.visualMovementVector);
				if (this.myController.fireDirection.x < 0f && !this.myAnimator.mySpriteRenderer.flipX)
				{
					this.myAnimator.mySpriteRenderer.flipX = true;
				}
				else if (this.myAnimator.mySpriteRenderer.flipX)
				{
					this.myAnimator.mySpriteRenderer.flipX = false;
				}
				this.firingInReverse = true;
			}
			// A grounded gun attack draws the aiming upper body. In any other state the upper body
			// only copies the legs' flip.
			if (this.myController.attacking && this.myController.myInfo.GetCurrentWeaponClass() == EquipmentClass.Gun && this.myController.myPhysics.grounded)
			{
				if (!this.myUpperBodyAnimations.gameObject.activeSelf)
				{
					this.myUpperBodyAnimations.gameObject.SetActive(true);
					this.myUpperBodyAnimator.myReflex.gameObject.SetActive(true);
				}
				this.SetAttackSprite();
			}
			else
			{
				this.myUpperBodyAnimator.mySpriteRenderer.flipX = this.myAnimator.mySpriteRenderer.flipX;
			}
			// Holding an object puts the upper body at y 0.7 (unless still lifting) and the hair
			// at 0.473. The reflection follows the body, and the lifting sheet is chosen by
			// direction.
			if (this.myController.holdingObject)
			{
				if (!this.myController.liftingObject)
				{
					this.CalculateUpperBodyPositionWhenMoving(Vector3.right * 0f + Vector3.up * 0.7f + Vector3.forward * -0.5f);
				}
				this.ApplyHairPosition(0.473f);
				this.myUpperBodyAnimator.myReflexTransform.localPosition = this.upperBodyTransform.localPosition;
				this.SetUpperBodySprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.liftingAnimation, this.movementVector).frames, false);
			}
			// Treated as idle when there is no physics delta, on ice with no input, while bouncing
			// back, or while airborne holding or carrying something.
			if (this.myController.myPhysics.delta == Vector3.zero || (this.myController.ice && this.myController.axis == Vector3.zero) || this.myController.bouncingBack || ((this.myController.holdingObject || this.myController.carryingRaquel) && !this.myController.myPhysics.grounded))
			{
				// Wall pushing needs height 0, a current wall, and input exactly opposite the wall
				// normal. A normal of (1,0,0) matches an axis of (-1,0,0).
				if (!this.myController.holdingObject && !this.upperBodyAnimationPlaying && this.myController.myPhysics.height == 0f && this.myController.myPhysics.currentWall != null && this.myController.axis == -this.myController.myPhysics.currentWallNormal && !this.myController.carryingRaquel && !this.myController.holdingObject)
				{
					this.PushingAgainstWallAnimation();
					return;
				}
				// By operator precedence this reads (not gun-attacking and not holding) or
				// airborne. The upper body is still left visible while a one-shot upper-body
				// animation plays.
				if ((!this.myController.attacking || this.myController.myInfo.GetCurrentWeaponClass() != EquipmentClass.Gun) && !this.myController.holdingObject || !this.myController.myPhysics.grounded)
				{
					if (this.myUpperBodyAnimations.gameObject.activeSelf && !this.upperBodyAnimationPlaying)
					{
						this.myUpperBodyAnimations.gameObject.SetActive(false);
						this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
					}
				}
				// Idle with a visible upper body: unless healing or holding, the controller's
				// myDirection is overwritten with the fire direction, so the idle legs face where
				// the character aims.
				if ((this.myController.attacking && this.myController.myInfo.GetCurrentWeaponClass() == EquipmentClass.Gun) || this.myController.holdingObject || this.upperBodyAnimationPlaying)
				{
					if (!this.myUpperBodyAnimations.gameObject.activeSelf)
					{
						this.myUpperBodyAnimations.gameObject.SetActive(true);
						this.myUpperBodyAnimator.myReflex.gameObject.SetActive(true);
					}
					if (!this.myController.healing && !this.myController.holdingObject)
					{
						// This writes to controller state, not only to visuals. Later reads of
						// myDirection in this tick and elsewhere see the aim direction.
						this.myController.myDirection = this.myController.fireDirection;
					}
					this.visualMovementVector = this.myController.myDirection;
					this.visualMovementVector.x = Mathf.Abs(this.visualMovementVector.x);
					this.SetSprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.legIdle, Helpers.Get8AxisDirection(this.visualMovementVector)).frames);
					if (this.myController.myDirection.x < 0f)
					{
						if (!this.myAnimator.mySpriteRenderer.flipX)
						{
							this.myAnimator.mySpriteRenderer.flipX = true;
						}
					}
					else if (this.myAnimator.mySpriteRenderer.flipX)
					{
						this.myAnimator.mySpriteRenderer.flipX = false;
					}
				}
				else if (this.myController.carryingRaquel)
				{
					this.SetSprite(PseudoSingleton<Helpers>.instance.GetUpOrDownAnimation(this.carryingRaquelIdle, this.movementVector).frames);
				}
				else if (this.myController.staminaDrained || this.myController.deathRisk || this.myController.myInfo.LowLife())
				{
					this.SetSprite(this.tiredIdle);
				}
				else
				{
					this.SetSprite(PseudoSingleton<Helpers>.instance.GetUpOrDownAnimation(this.fullIdle, this.movementVector).frames);
				}
			}
			else
			{
				// The tired walk needs drained stamina or death risk, and no gun attack, held
				// object, healing or carrying.
				if ((this.myController.staminaDrained || this.myController.deathRisk) && (!this.myController.attacking || this.myController.myInfo.GetCurrentWeaponClass() != EquipmentClass.Gun) && !this.myController.holdingObject && !this.myController.healing && !this.myController.carryingRaquel)
				{
					if (this.myUpperBodyAnimations.gameObject.activeSelf && !this.upperBodyAnimationPlaying)
					{
						this.myUpperBodyAnimations.gameObject.SetActive(false);
						this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
					}
					this.SetSprite(this.tiredWalking);
				}
				else if (this.myController.afterJump && !this.armRenderer.mySpriteRenderer.enabled && !this.myController.carryingRaquel && !this.myController.holdingObject)
				{
					if (this.myUpperBodyAnimations.gameObject.activeSelf)
					{
						this.myUpperBodyAnimations.gameObject.SetActive(false);
						this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
					}
					this.visualMovementVector = this.myController.myDirection;
					this.visualMovementVector.x = Mathf.Abs(this.visualMovementVector.x);
					this.SetSprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.rolling, Helpers.Get8AxisDirection(this.visualMovementVector)).frames);
				}
				else
				{
					if (!this.myUpperBodyAnimations.gameObject.activeSelf)
					{
						this.myUpperBodyAnimations.gameObject.SetActive(true);
						this.myUpperBodyAnimator.myReflex.gameObject.SetActive(true);
					}
					// The backward run needs a mostly horizontal aim, |fireDirection.y| < 0.38. A
					// steeper aim while reverse firing falls through to the other leg sheets.
					if (this.firingInReverse && Mathf.Abs(this.myController.fireDirection.y) < 0.38f && !this.myController.staminaDrained && !this.PlayerStrifing())
					{
						this.currentSpriteIndex += 2;
						this.SetSprite(this.legRunBackwards);
					}
					else if (this.myController.myPhysics.climbingStairs)
					{
						this.SetSprite(this.climbingLegs);
					}
					else if (this.myController.myPhysics.climbingDownStairs)
					{
						this.SetSprite(this.climbingDownLegs);
					}
					else if (this.myController.staminaDrained || this.myController.deathRisk)
					{
						this.SetSprite(this.tiredLegs);
					}
					else if (this.CharacterSlowWalkingDuringHealOrReload())
					{
						this.SetSprite(this.tiredLegs);
					}
					else
					{
						if (this.PlayerStrifing())
						{
							// Cancels the increment that SetUpperBodySprite makes on each tick, so
							// the upper-body frame holds still while strafing.
							this.currentUpperBodySpriteIndex--;
							// For any non-vertical strafe, flip is toggled so the strafe legs face
							// away from their motion.
							if (this.movementVector != AxisDirections.UP && this.movementVector != AxisDirections.DOWN)
							{
								this.myAnimator.mySpriteRenderer.flipX = !this.myAnimator.mySpriteRenderer.flipX;
							}
							this.SetSprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.legStrife, this.movementVector).frames);
						}
						else
						{
							this.SetSprite(this.GetLegDirection());
						}
						// Run and walk frame times override the 0.075 s default. Tired and
						// slow-walk legs keep that default.
						if (this.myController.running)
						{
							this.basicAnimationTime = 0.051f;
						}
						else
						{
							this.basicAnimationTime = 0.0625f;
						}
					}
					// Without a gun attack or a held object, the upper body uses the running
					// sheets, placed by CalculateUpperBodyPositionWhenMoving around z -0.5.
					if (!this.myController.attacking || this.myController.myInfo.GetCurrentWeaponClass() != EquipmentClass.Gun)
					{
						if (!this.myController.holdingObject)
						{
							this.CalculateUpperBodyPositionWhenMoving(Vector3.forward * -0.5f);
							this.myUpperBodyAnimator.myReflexTransform.localPosition = Vector3.forward * -0.5f;
							if (this.myController.carryingRaquel)
							{
								this.SetUpperBodySprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.carryingRaquelBodyRun, this.movementVector).frames, false);
							}
							else
							{
								this.SetUpperBodySprite(this.GetUpperBodyDirection(), false);
							}
						}
					}
				}
				// Footsteps, dust and footprints advance only on ticks that move and are not right
				// after a jump.
				if (!this.myController.afterJump)
				{
					this.FootstepFunction(false);
				}
			}
			if (this.PlayerStrifing())
			{
				// On stairs the strafe branch above is not reached, so this toggle is the only
				// strafe flip applied there.
				if (this.myController.myPhysics.climbingDownStairs || this.myController.myPhysics.climbingStairs)
				{
					this.myAnimator.mySpriteRenderer.flipX = !this.myAnimator.mySpriteRenderer.flipX;
				}
			}
			return;
		}
	}

	/// <summary>
	/// When semiDiagonal1 is filled, the mirrored heading is split into 22.5° sectors. The leg
	/// sheets have only five entries, so neighbouring sectors share one: index 0 near 90°, 1 near
	/// 45°, 2 near 0°, 3 near 315°, 4 near 270°.
	/// </summary>
	public Sprite[] GetLegDirection()
	{
		if (this.semiDiagonal1 != null && this.semiDiagonal1.Length != 0)
		{
			// Converts the heading from radians to degrees. Negative angles
			// are then moved into 0..360, and the left half is mirrored onto the right half
			// because left-facing uses flipX. For example, 135° becomes 45° and 225° becomes 315°.
			// After this, angle lies in 0..90 or 270..360.
			float angle = Mathf.Atan2(this.myController.myDirection.y, this.myController.myDirection.x) * Mathf.Rad2Deg;
			if (angle < 0f)
			{
				angle = 360f + angle;
			}
			if (angle > 90f && angle <= 180f)
			{
				angle = 90f - angle + 90f;
			}
			else if (angle > 180f && angle <= 270f)
			{
				angle = 270f - angle + 270f;
			}
			// Worked example: direction (-1, -0.2) gives atan2 of -168.69°, which becomes 191.31°,
			// then is mirrored to 348.69°. That falls in the 326.25 to 348.75 band and selects
			// legRun[2].
			if (angle > 258.75f && angle <= 281.25f)
			{
				return this.legRun[4].frames;
			}
			if (angle > 281.25f && angle <= 303.75f)
			{
				return this.legRun[3].frames;
			}
			if (angle > 303.75f && angle <= 326.25f)
			{
				return this.legRun[3].frames;
			}
			if (angle > 326.25f && angle <= 348.75f)
			{
				return this.legRun[2].frames;
			}
			if (angle > 348.75f || angle <= 11.25f)
			{
				return this.legRun[2].frames;
			}
			if (angle > 11.25f && angle <= 33.75f)
			{
				return this.legRun[2].frames;
			}
			if (angle > 33.75f && angle <= 56.25f)
			{
				return this.legRun[1].frames;
			}
			if (angle > 56.25f && angle <= 78.75f)
			{
				return this.legRun[1].frames;
			}
			if (angle > 78.75f && angle <= 101.25f)
			{
				return this.legRun[0].frames;
			}
		}
		// Used when semiDiagonal1 is null or empty. It falls back to the 8-axis movementVector.
		return PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.legRun, this.movementVector).frames;
	}

	/// <summary>
	/// Uses the same sectors as GetLegDirection, but puts the four semiDiagonal sheets in the odd
	/// sectors, giving nine distinct upper-body sheets from up, through right, to down. For
	/// example, 22° selects semiDiagonal2. Only semiDiagonal1 is checked; the other three are used
	/// as they are.
	/// </summary>
	public Sprite[] GetUpperBodyDirection()
	{
		if (this.semiDiagonal1 != null && this.semiDiagonal1.Length != 0)
		{
			float angle = Mathf.Atan2(this.myController.myDirection.y, this.myController.myDirection.x) * Mathf.Rad2Deg;
			if (angle < 0f)
			{
				angle = 360f + angle;
			}
			if (angle > 90f && angle <= 180f)
			{
				angle = 90f - angle + 90f;
			}
			else if (angle > 180f && angle <= 270f)
			{
				angle = 270f - angle + 270f;
			}
			if (angle > 258.75f && angle <= 281.25f)
			{
				return this.bodyRun[4].frames;
			}
			if (angle > 281.25f && angle <= 303.75f)
			{
				return this.semiDiagonal4;
			}
			if (angle > 303.75f && angle <= 326.25f)
			{
				return this.bodyRun[3].frames;
			}
			if (angle > 326.25f && angle <= 348.75f)
			{
				return this.semiDiagonal3;
			}
			if (angle > 348.75f || angle <= 11.25f)
			{
				return this.bodyRun[2].frames;
			}
			if (angle > 11.25f && angle <= 33.75f)
			{
				return this.semiDiagonal2;
			}
			if (angle > 33.75f && angle <= 56.25f)
			{
				return this.bodyRun[1].frames;
			}
			if (angle > 56.25f && angle <= 78.75f)
			{
				return this.semiDiagonal1;
			}
			if (angle > 78.75f && angle <= 101.25f)
			{
				return this.bodyRun[0].frames;
			}
		}
		return PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.bodyRun, this.movementVector).frames;
	}

	public bool PlayerStrifing()
	{
		// True only with zero wind and input exactly opposite the physics motion in 8 axes. For
		// example, input right while the delta points left.
		return PseudoSingleton<LevelController>.instance.windStrength == 0f && Helpers.AxisDirectionToVector3(Helpers.Get8AxisDirection(this.myController.axis)) == -Helpers.AxisDirectionToVector3(Helpers.Get8AxisDirection(this.myController.myPhysics.delta));
	}

	/// <summary>
	/// Spawns a pooled afterimage of the player while running, dashing, jumping or hookshot-moving.
	/// The timer advances even on intervals with no spawn.
	/// </summary>
	public void SpriteTrail()
	{
		if (this.myController.meeleAttacking || this.myController.bouncingBack || this.myController.gotHit || this.myController.pullingEnemyWithHookshot || this.myController.ridingSpinner)
		{
			return;
		}
		if (this.myController.usingJetpack)
		{
			return;
		}
		if (Time.time > this.nextTrailTime)
		{
			// Counts each elapsed trail interval. This is its only write.
			this.runVibrationDetection++;
			if (this.myController.running || this.myController.dashing || this.myController.jumping || this.myController.hookshotMovement)
			{
				GameObject trail = PseudoSingleton<LevelController>.instance.playerSpriteTrail.activateObject(false);
				trail.GetComponent<SortingObject>().CopyOtherObject(this.myController.myPhysics, false);
				trail.GetComponent<PlayerSpriteTrail>().ApplySprite(this.myController);
				trail.gameObject.SetActive(true);
			}
			// Hookshot and dash use a 0.05 s interval and everything else 0.1 s. Drained stamina
			// forces 0.1 s even while dashing.
			if (this.myController.hookshotMovement)
			{
				this.nextTrailTime = Time.time + 0.05f;
			}
			else if (this.myController.dashing)
			{
				this.nextTrailTime = Time.time + 0.05f;
			}
			else
			{
				this.nextTrailTime = Time.time + 0.1f;
			}
			if (this.myController.staminaDrained)
			{
				this.nextTrailTime = Time.time + 0.1f;
			}
		}
	}

	/// <summary>
	/// Calls PlayAnimation with resetAfter false, so the basic loop stays stopped until
	/// ResetAnimations or another call restarts it.
	/// </summary>
	public void SetJumpingAnimation()
	{
		base.StopAllCoroutines();
		this.myUpperBodyAnimations.gameObject.SetActive(false);
		this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
		this.PlayAnimation("StartFalling", 1, 0, 1f, false, false);
	}

	/// <summary>
	/// Clears the controller's attacking flag. The sheet is chosen from the last push direction,
	/// with x made non-negative and snapped to 4 axes. The left side relies on the flip already set
	/// earlier this tick.
	/// </summary>
	public void SetPushingAnimation()
	{
		this.myController.attacking = false;
		this.visualMovementVector = this.myController.myPhysics.currentPushableObject.myPushablePhysics.lastPushDirection;
		if (this.visualMovementVector.x < 0f)
		{
			this.visualMovementVector.x = this.visualMovementVector.x * -1f;
		}
		this.myUpperBodyAnimations.gameObject.SetActive(false);
		this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
		this.movementVector = PseudoSingleton<Helpers>.instance.Get4AxisDirection(this.visualMovementVector);
		this.SetSprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.pushingAnimation, this.movementVector).frames);
		// True halves the footstep sound rate while pushing.
		this.FootstepFunction(true);
	}

	/// <summary>
	/// Works like SetPushingAnimation but takes its direction from the input axis, because a wall
	/// has no push direction.
	/// </summary>
	public void PushingAgainstWallAnimation()
	{
		this.myController.attacking = false;
		this.visualMovementVector = this.myController.axis;
		if (this.visualMovementVector.x < 0f)
		{
			this.visualMovementVector.x = this.visualMovementVector.x * -1f;
		}
		this.myUpperBodyAnimations.gameObject.SetActive(false);
		this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
		this.movementVector = PseudoSingleton<Helpers>.instance.Get4AxisDirection(this.visualMovementVector);
		this.SetSprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.pushingAnimation, this.movementVector).frames);
		this.FootstepFunction(true);
	}

	/// <summary>
	/// footstepId counts every call, even in the air. On the grounded moving path it cycles through
	/// ids 1 to 6: dust on 1 and 3, dust on 4 when running, and a reset to 0 on 6. Sound and
	/// footprints are keyed off the same id.
	/// </summary>
	public void FootstepFunction(bool slowSound = false)
	{
		this.footstepId++;
		if (!this.myController.myPhysics.grounded)
		{
			return;
		}
		// A visualEffects value of 1 skips all dust. That path never resets the id, so it keeps
		// rising and the modulo tests below still space out sounds and prints.
		if (PseudoSingleton<GlobalGraphicsSettings>.instance.visualEffects != 1)
		{
			if (this.PlayerStrifing())
			{
				// While strafing, the controller's running flag is forced off, and a puff spawns
				// one unit behind the facing direction on every call.
				this.myController.running = false;
				ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, this.myController.myPhysics, true, true).myTransform.position += -this.myController.myDirection.normalized * 1f;
			}
			else if (this.myController.myPhysics.delta != Vector3.zero)
			{
				if (this.footstepId == 1)
				{
					ObjectPoolManager.instance.smallSmokePool1.activateSortingObject(true, this.myController.myPhysics, true, true).myTransform.position += -this.myController.myDirection.normalized * 0.125f;
				}
				else if (this.footstepId == 3)
				{
					ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, this.myController.myPhysics, true, true).myTransform.position += -this.myController.myDirection.normalized * 0.125f;
				}
				else if (this.myController.running && this.footstepId == 4)
				{
					ObjectPoolManager.instance.smallSmokePool1.activateSortingObject(true, this.myController.myPhysics, true, true).myTransform.position += -this.myController.myDirection.normalized * 0.125f;
				}
				else if (this.footstepId > 5)
				{
					this.footstepId = 0;
				}
			}
		}
		// The sound plays when the id is a multiple of stepsPerSound. With the cycle above and
		// stepsPerSound 3, that is ids 3 and 0 (the reset value). With stepsPerSound 6 it is only
		// id 0, so footsteps sound half as often when tired, at death risk or pushing.
		int stepsPerSound = 3;
		if (this.myController.staminaDrained || this.myController.deathRisk || slowSound)
		{
			stepsPerSound = 6;
		}
		if (this.footstepId % stepsPerSound == 0)
		{
			this.footstepSoundEvent.start();
		}
		// Prints go down on odd ids only, so at most every other step, and only during the
		// footprint window or on ice.
		if (this.footstepId % 2 != 0 && (Time.time < this.footprintTime || this.myController.ice))
		{
			// On ice after the window has closed, prints turn translucent blue. Inside the window,
			// footprintColor keeps whatever value it already holds.
			if (Time.time > this.footprintTime)
			{
				this.footprintColor = Color.blue;
				this.footprintColor.a = 0.25f;
			}
			if (this.footprintPool != null)
			{
				this.currentFootprint = this.footprintPool.activateSortingObject(true, this.myController.myPhysics, true, false);
				this.currentFootprint.mainSpriteRenderer.sprite = PseudoSingleton<BloodFXPool>.instance.bloodFootprints[UnityEngine.Random.Range(0, PseudoSingleton<BloodFXPool>.instance.bloodFootprints.Length)];
				// Rotates the print to the motion angle minus 90°. Moving right, with a delta of
				// (1,0), gives a z rotation of -90°.
				this.currentFootprint.objectSprite.eulerAngles = Mathf.Atan2(this.myController.myPhysics.delta.normalized.y, this.myController.myPhysics.delta.normalized.x) * Mathf.Rad2Deg * Vector3.forward;
				this.currentFootprint.objectSprite.eulerAngles += Vector3.forward * -90f;
				this.currentFootprint.mainSpriteRenderer.color = this.footprintColor;
				this.currentFootprint.myTransform.position += Vector3.forward * 0.1f;
				// lastFootprintId alternates each print between +0.2 and -0.2 along the
				// perpendicular, so prints fall in left and right pairs.
				this.lastFootprintId++;
				if (this.lastFootprintId % 2 == 0)
				{
					this.currentFootprint.myTransform.position += PseudoSingleton<Helpers>.instance.PerpendicularVector(this.myController.myTransform.position, this.myController.myDirection, 1) * 0.2f;
					return;
				}
				this.currentFootprint.myTransform.position += PseudoSingleton<Helpers>.instance.PerpendicularVector(this.myController.myTransform.position, this.myController.myDirection, 1) * -0.2f;
			}
		}
	}

	/// <summary>
	/// Places the upper body at y 0.8925, z -0.5 plus the walking bob. It then aims the arm and
	/// picks the upper-body aim sheet from the fire direction with x made non-negative. Passing
	/// true makes that sheet stop on its last frame.
	/// </summary>
	public void SetAttackSprite()
	{
		if (!this.myUpperBodyAnimations.gameObject.activeSelf)
		{
			this.myUpperBodyAnimations.gameObject.SetActive(true);
			this.myUpperBodyAnimator.myReflex.gameObject.SetActive(true);
		}
		this.CalculateUpperBodyPositionWhenMoving(Vector3.right * 0f + Vector3.up * 0.8925f + Vector3.forward * -0.5f);
		if (this.firingInReverse && !this.myController.staminaDrained)
		{
			// Adds to upperBodyPosition after ApplyUpperBodyPosition has already mirrored it, so
			// this offset is not mirrored. Firing along (1,0) shifts the body by -0.125 in x.
			this.upperBodyPosition += -this.myController.fireDirection * 0.125f;
			this.upperBodyTransform.localPosition = this.upperBodyPosition;
			this.myUpperBodyAnimator.myReflexTransform.localPosition = this.upperBodyPosition;
		}
		this.visualMovementVector = this.myController.fireDirection;
		// Called while visualMovementVector still holds the raw fire direction, so the arm is
		// flipped for a left aim before x is made non-negative below.
		this.SetHookshotArm(Vector3.zero);
		if (this.visualMovementVector.x < 0f)
		{
			this.visualMovementVector.x = this.visualMovementVector.x * -1f;
			if (!this.myUpperBodyAnimator.mySpriteRenderer.flipX)
			{
				this.myUpperBodyAnimator.mySpriteRenderer.flipX = true;
			}
		}
		else if (this.myUpperBodyAnimator.mySpriteRenderer.flipX)
		{
			this.myUpperBodyAnimator.mySpriteRenderer.flipX = false;
		}
		this.upperBodyMovementVector = Helpers.Get8AxisDirection(this.visualMovementVector);
		this.SetUpperBodySprite(PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(this.bodyAttack, this.upperBodyMovementVector).frames, true);
	}

	/// <summary>
	/// Picks a climbing aim sheet by hookshot wall normal. It turns the fire direction into an
	/// angle measured clockwise from right, so down is 90, left 180 and up 270. The angle is then
	/// rotated so that pointing away from the wall lands near 90, the middle of the sheet's 180°
	/// span.
	/// </summary>
	public void SetClimbingAttackSprite()
	{
		Sprite[] sheet = this.climbingAimingDown;
		if (this.myController.hookshotClimbing)
		{
			sheet = this.climbingHookshotAimingDown;
			if (this.myController.hookshottedWallNormal == Vector2.right)
			{
				sheet = this.climbingHookshotAimingRight;
			}
			if (this.myController.hookshottedWallNormal == Vector2.left)
			{
				sheet = this.climbingHookshotAimingRight;
			}
			if (this.myController.hookshottedWallNormal == Vector2.up)
			{
				sheet = this.climbingHookshotAimingUp;
			}
		}
		float angle = Mathf.Abs(Mathf.Atan2(this.myController.fireDirection.y, this.myController.fireDirection.x) * Mathf.Rad2Deg);
		if (this.myController.fireDirection.y > 0f)
		{
			angle = 360f - angle;
		}
		if (this.myController.hookshotClimbing)
		{
			if (this.myController.hookshottedWallNormal == Vector2.left)
			{
				// Left wall: the result is 270 - angle, so firing left (180) becomes 90.
				angle -= 90f;
				angle = 180f - angle;
			}
			if (this.myController.hookshottedWallNormal == Vector2.up)
			{
				// Up wall: firing straight right, angle 0, maps to 180. Other angles drop by 180,
				// so firing up (270) becomes 90.
				if (angle == 0f)
				{
					angle = 180f;
				}
				else
				{
					angle -= 180f;
				}
			}
			if (this.myController.hookshottedWallNormal == Vector2.right)
			{
				// Right wall: firing right (0) becomes 90, and firing up (270) becomes 0.
				if (angle < 180f)
				{
					angle = 90f + angle;
				}
				else
				{
					angle -= 270f;
				}
			}
		}
		// Each frame covers an equal slice of 180°. With 6 frames each slice is 30°: firing down
		// (90) gives frame 3, and out-of-range angles clamp to frames 0 to 5.
		float sliceAngle = 180f / sheet.Length;
		int frame = Mathf.Clamp(Mathf.FloorToInt(angle / sliceAngle), 0, sheet.Length - 1);
		this.myAnimator.mySpriteRenderer.sprite = sheet[frame];
		this.upperBodyTransform.localPosition = Vector3.up * 0.975f;
		// Without a hookshot, or on a wall with a down normal, the arm pivot gets a hand-set
		// position for frames 0 to 5. Frames beyond 5 leave the pivot where it was.
		if (!this.myController.hookshotClimbing || this.myController.hookshottedWallNormal == Vector2.down)
		{
			this.armRenderer.mySpriteRenderer.sortingOrder = 2;
			if (frame == 0)
			{
				this.armPivot.transform.localPosition = new Vector3(0.095f, 1.263f, 0f);
			}
			if (frame == 1 || frame == 2)
			{
				this.armPivot.transform.localPosition = new Vector3(-0.146f, 1.2f, 0f);
			}
			if (frame == 3)
			{
				this.armPivot.transform.localPosition = new Vector3(-0.196f, 1.2f, 0f);
			}
			if (frame == 4)
			{
				this.armPivot.transform.localPosition = new Vector3(-0.25f, 1.252f, 0f);
			}
			if (frame == 5)
			{
				this.armPivot.transform.localPosition = new Vector3(-0.339f, 1.267f, 0f);
				return;
			}
		}
		else if (this.myController.hookshottedWallNormal == Vector2.right || this.myController.hookshottedWallNormal == Vector2.left)
		{
			// On a side wall, the pivot sits 0.1 toward the wall normal at height 0.9, nudged 0.08
			// along the aim.
			this.armPivot.transform.localPosition = new Vector3(this.myController.hookshottedWallNormal.x * 0.1f, 0.9f, 0f) + this.myController.fireDirection * 0.08f;
			return;
		}
		else
		{
			this.armPivot.transform.localPosition = Vector3.up * 1.1f + this.myController.fireDirection * 0.1f;
		}
	}

	/// <summary>
	/// Starts from the given idle position and adds offsets only when moving without drained
	/// stamina or death risk. With a held object or an attack, each direction adds a lift and every
	/// fourth frame dips. Without them, only stairs shift the body.
	/// </summary>
	public void CalculateUpperBodyPositionWhenMoving(Vector3 idlePosition)
	{
		this.upperBodyPosition = idlePosition;
		if (this.myController.myPhysics.delta != Vector3.zero && !this.myController.staminaDrained && !this.myController.deathRisk)
		{
			if (this.myController.holdingObject || this.myController.attacking)
			{
				if ((this.movementVector == AxisDirections.DOWN || this.movementVector == AxisDirections.UP))
				{
					this.upperBodyPosition.x += 0f;
					this.upperBodyPosition.y += 0.0825f;
				}
				if (this.movementVector == AxisDirections.RIGHT || this.movementVector == AxisDirections.LEFT)
				{
					if (this.myController.myPhysics.climbingStairs && !this.firingInReverse)
					{
						this.upperBodyPosition.x -= 0.075f;
						this.upperBodyPosition.y += 0.23f;
					}
					else if (this.myController.myPhysics.climbingDownStairs && !this.firingInReverse)
					{
						this.upperBodyPosition.x -= 0.07f;
						this.upperBodyPosition.y += 0.24f;
					}
					else
					{
						this.upperBodyPosition.x += 0f;
						this.upperBodyPosition.y += 0.1075f;
					}
				}
				// Holding an object on a down diagonal gets the 0.17 lift but not the 0.07
				// sideways shift.
				if (this.movementVector == AxisDirections.DOWN_RIGHT || this.movementVector == AxisDirections.DOWN_LEFT)
				{
					if (!this.myController.holdingObject)
					{
						this.upperBodyPosition.x += 0.07f;
					}
					this.upperBodyPosition.y += 0.17f;
				}
				if (this.movementVector == AxisDirections.UP_RIGHT || this.movementVector == AxisDirections.UP_LEFT)
				{
					this.upperBodyPosition.x += 0.07f;
					this.upperBodyPosition.y += 0.17f;
				}
				// Worked example: attacking while moving right from y 0.8925. Index 8 gives 0.8925
				// + 0.1075 - 0.065 = 0.935, and index 9 gives 1.0. The held object's sprite moves
				// the opposite way, sitting at base height on dip frames and 0.065 higher
				// otherwise.
				if (this.currentSpriteIndex % 4 == 0)
				{
					this.upperBodyPosition.y -= 0.065f;
					if (this.myController.holdingObject && this.myController.myHoldingObject != null)
					{
						this.myController.myHoldingObject.mySpriteRenderer.transform.localPosition = Vector3.up * this.myController.myHoldingObject.originalSpriteRendererLocalPosition.y;
					}
				}
				else if (this.myController.holdingObject && this.myController.myHoldingObject != null)
				{
					this.myController.myHoldingObject.mySpriteRenderer.transform.localPosition = Vector3.up * (this.myController.myHoldingObject.originalSpriteRendererLocalPosition.y + 0.065f);
				}
			}
			else if (this.myController.myPhysics.climbingStairs)
			{
				this.upperBodyPosition.x -= 0.09f;
				this.upperBodyPosition.y += 0.09f;
			}
			else if (this.myController.myPhysics.climbingDownStairs)
			{
				this.upperBodyPosition.x -= 0.17f;
				this.upperBodyPosition.y += 0f;
			}
		}
		this.ApplyUpperBodyPosition();
	}

	/// <summary>
	/// Changes the upperBodyPosition field itself when flipped, so callers that read it afterwards
	/// see the mirrored x.
	/// </summary>
	public void ApplyUpperBodyPosition()
	{
		if (this.myAnimator.mySpriteRenderer.flipX)
		{
			this.upperBodyPosition.x = this.upperBodyPosition.x * -1f;
		}
		this.upperBodyTransform.localPosition = this.upperBodyPosition;
		this.myUpperBodyAnimator.myReflexTransform.localPosition = this.upperBodyPosition;
	}

	/// <summary>
	/// Turns the hair on and sets its height: 0.473 when holding an object, 0.173 from the arm
	/// code. Hair direction follows physics motion when moving, and otherwise the facing, which is
	/// the fire direction while attacking. Hair is drawn above the body when that facing points up.
	/// </summary>
	public void ApplyHairPosition(float localPositionY)
	{
		// Calls SetDependencies when the hair's transform has not been cached yet.
		if (this.myDynamicHair.myTransform == null)
		{
			this.myDynamicHair.SetDependencies();
		}
		Vector3 b = this.myController.myDirection;
		if (this.myController.attacking)
		{
			b = this.myController.fireDirection;
		}
		if (!this.myDynamicHair.gameObject.activeSelf)
		{
			this.myDynamicHair.gameObject.SetActive(true);
		}
		this.myDynamicHair.myTransform.localPosition = Vector3.up * localPositionY;
		if (this.myController.myPhysics.delta == Vector3.zero)
		{
			this.myDynamicHair.SetDirection(b.normalized, this.myController.staminaDrained);
		}
		else
		{
			this.myDynamicHair.SetDirection(this.myController.myPhysics.delta.normalized, this.myController.staminaDrained);
		}
		if (b.y > 0f)
		{
			this.myDynamicHair.SetAboveBody();
			return;
		}
		this.myDynamicHair.SetBelowBody();
	}

	/// <summary>
	/// Runs only during a non-melee attack. It sets arm depth, flip, sorting and climbing
	/// overrides, picks one of four gun sheet sets, and rotates the pivot toward the aim unless the
	/// hookshot is firing or pulling.
	/// </summary>
	private void SetHookshotArm(Vector3 offset)
	{
		if (!this.myController.attacking || this.myController.meeleAttacking)
		{
			return;
		}
		this.ApplyHairPosition(0.173f);
		this.CheckHookshotTip();
		if (this.visualMovementVector.y < 0f)
		{
			// Aiming down puts the pivot at z -0.5 in front of the body with sorting order 2.
			// Aiming up puts it at +0.5 behind with order -2.
			this.armPivot.localPosition = offset + this.upperBodyTransform.localPosition + this.armPivotOriginalPos + Vector3.forward * -0.5f;
		}
		else
		{
			this.armPivot.localPosition = offset + this.upperBodyTransform.localPosition + this.armPivotOriginalPos + Vector3.forward * 0.5f;
		}
		if (this.visualMovementVector.x < 0f)
		{
			this.armRenderer.myTransform.localPosition = Vector3.right * 0.25f + Vector3.up * -0.125f;
			this.armRenderer.SetFlipY(true);
		}
		else
		{
			this.armRenderer.myTransform.localPosition = Vector3.right * 0.25f + Vector3.up * 0.125f;
			this.armRenderer.SetFlipY(false);
		}
		if (this.visualMovementVector.y < 0f)
		{
			this.armRenderer.mySpriteRenderer.sortingOrder = 2;
		}
		else
		{
			this.armRenderer.mySpriteRenderer.sortingOrder = -2;
		}
		if (this.myController.climbing)
		{
			this.armPivot.localPosition = Vector3.forward * 2f;
			this.armRenderer.myTransform.localPosition = Vector3.zero;
		}
		DirectionalSpriteAnimation[] gunSheets = null;
		if (this.twoHandedGunEquipped)
		{
			gunSheets = this.twoHandedGuns;
			if (this.myController.climbing)
			{
				gunSheets = this.twoHandedGunsClimbing;
			}
		}
		else
		{
			gunSheets = this.singleHandGuns;
			if (this.myController.climbing)
			{
				gunSheets = this.singleHandGunsClimbing;
			}
		}
		// The arm frame advances each call and clamps at the last frame, so the arm plays once and
		// holds. The 9999 set by CheckArm jumps straight to that last frame.
		if (this.armSpriteIndex >= PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(gunSheets, this.upperBodyMovementVector).frames.Length)
		{
			this.armSpriteIndex = PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(gunSheets, this.upperBodyMovementVector).frames.Length - 1;
		}
		this.armRenderer.mySpriteRenderer.sprite = PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(gunSheets, this.upperBodyMovementVector).frames[this.armSpriteIndex];
		this.armSpriteIndex++;
		if (!this.myController.hookshotFiring && !this.myController.hookshotMovement)
		{
			// For example, a fire direction of (0,1) rotates the pivot to 90°.
			float angle = Mathf.Atan2(this.myController.fireDirection.y, this.myController.fireDirection.x) * Mathf.Rad2Deg;
			this.armPivot.eulerAngles = Vector3.forward * angle;
		}
	}

	/// <summary>
	/// Puts the tip 0.4 along the arm at z -5. While climbing it moves to 0.6 and shifts up by 0.15
	/// times the aim's x. Without a hookshot the tip is deactivated.
	/// </summary>
	public void CheckHookshotTip()
	{
		if (this.hookshotEquipped)
		{
			if (!this.hookshotTipAnimator.gameObject.activeInHierarchy)
			{
				this.hookshotTipAnimator.gameObject.SetActive(true);
			}
			this.hookshotTip.localPosition = Vector3.right * 0.4f + Vector3.forward * -5f;
			if (this.myController.climbing)
			{
				this.hookshotTip.localPosition = Vector3.right * 0.6f + Vector3.up * this.visualMovementVector.x * 0.15f + Vector3.forward * -5f;
				return;
			}
		}
		else if (this.hookshotTipAnimator.gameObject.activeInHierarchy)
		{
			this.hookshotTipAnimator.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Wraps the shared index without advancing it: any negative value jumps to the last frame, and
	/// any value at or past the end returns to 0. With 6 frames, -1 draws 5 and 6 draws 0. An empty
	/// sheet cannot be drawn.
	/// </summary>
	private void SetSprite(Sprite[] list)
	{
		if (this.currentSpriteIndex < 0)
		{
			this.currentSpriteIndex = list.Length - 1;
		}
		if (this.currentSpriteIndex >= list.Length)
		{
			this.currentSpriteIndex = 0;
		}
		this.myAnimator.mySpriteRenderer.sprite = list[this.currentSpriteIndex];
		this.myAnimator.ApplyReflex();
	}

	/// <summary>
	/// Skipped entirely while a one-shot upper-body animation plays. When attacking or holding, it
	/// stops on the last frame; otherwise it loops back to 0. The index advances after drawing.
	/// </summary>
	private void SetUpperBodySprite(Sprite[] list, bool attacking = false)
	{
		if (this.upperBodyAnimationPlaying)
		{
			return;
		}
		// Holding without throwing caps the index at 2. Index 5 becomes 2, frame 2 is drawn, the
		// index advances to 3, and the next call resets it, holding frame 2.
		if (this.myController.holdingObject && !this.myController.throwingObject && this.currentUpperBodySpriteIndex >= 2)
		{
			this.currentUpperBodySpriteIndex = 2;
		}
		if (this.currentUpperBodySpriteIndex >= list.Length && (attacking || this.myController.holdingObject))
		{
			this.currentUpperBodySpriteIndex = list.Length - 1;
			this.myUpperBodyAnimator.mySpriteRenderer.sprite = list[list.Length - 1];
		}
		else
		{
			if (this.currentUpperBodySpriteIndex >= list.Length || this.currentUpperBodySpriteIndex < 0)
			{
				this.currentUpperBodySpriteIndex = 0;
			}
			this.myUpperBodyAnimator.mySpriteRenderer.sprite = list[this.currentUpperBodySpriteIndex];
		}
		this.myUpperBodyAnimator.ApplyReflex();
		this.currentUpperBodySpriteIndex++;
	}

	/// <summary>
	/// Returns quietly until OnEnable has cached the tip animator. It then hides the arm, tip and
	/// upper body, and stops the sprite animator and every coroutine here, including the basic
	/// loop.
	/// </summary>
	public void PlayGenericAnimation(Sprite[] spriteSheet, float timeBetweenFrames, int maxLoops = 1, bool timeIndependent = false, bool resetAfter = true)
	{
		if (this.hookshotTipAnimator == null)
		{
			return;
		}
		this.myAnimator.mySpriteRenderer.transform.localPosition = this.originalSpritePos;
		this.armRenderer.mySpriteRenderer.enabled = false;
		this.hookshotTipAnimator.gameObject.SetActive(false);
		this.myUpperBodyAnimations.gameObject.SetActive(false);
		this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
		this.myAnimator.StopAllAnimations();
		base.StopAllCoroutines();
		base.StartCoroutine(this.PlayGenericAnimationCoroutine(spriteSheet, timeBetweenFrames, maxLoops, timeIndependent, resetAfter));
	}

	/// <summary>
	/// Same setup as PlayGenericAnimation, but yields until the sheet finishes, so a calling
	/// coroutine can wait on it.
	/// </summary>
	public IEnumerator PlayGenericAnimationYielder(Sprite[] spriteSheet, float timeBetweenFrames, int maxLoops = 1, bool timeIndependent = false, bool resetAfter = true)
	{
		if (this.hookshotTipAnimator == null)
		{
			yield break;
		}
		this.myAnimator.mySpriteRenderer.transform.localPosition = this.originalSpritePos;
		this.armRenderer.mySpriteRenderer.enabled = false;
		this.hookshotTipAnimator.gameObject.SetActive(false);
		this.myUpperBodyAnimations.gameObject.SetActive(false);
		this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
		this.myAnimator.StopAllAnimations();
		base.StopAllCoroutines();
		yield return base.StartCoroutine(this.PlayGenericAnimationCoroutine(spriteSheet, timeBetweenFrames, maxLoops, timeIndependent, resetAfter));
		yield break;
	}

	private IEnumerator PlayGenericAnimationCoroutine(Sprite[] spriteSheet, float timeBetweenFrames, int maxLoops = 1, bool timeIndependent = false, bool resetAfter = true)
	{
		// Waits for the sprite animator's own coroutine. With resetAfter false, the basic loop
		// stays stopped.
		yield return base.StartCoroutine(this.myAnimator.PlayGenericAnimation(spriteSheet, timeBetweenFrames, maxLoops, timeIndependent, null));
		if (resetAfter)
		{
			base.StartCoroutine("BasicAnimations");
		}
		yield break;
	}

	/// <summary>
	/// Sets upperBodyAnimationPlaying, which makes SetUpperBodySprite skip drawing and makes the
	/// loop call SetUpperBodyPositionWhenAnimating. Nothing here clears the flag. The legs keep
	/// running because the loop restarts at once.
	/// </summary>
	public void PlayUpperBodyAnimation(string animationName, float timeBetweenFrames = 0.075f)
	{
		this.upperBodyAnimationPlaying = true;
		this.myAnimator.mySpriteRenderer.transform.localPosition = this.originalSpritePos;
		this.armRenderer.mySpriteRenderer.enabled = false;
		this.hookshotTipAnimator.gameObject.SetActive(false);
		this.myUpperBodyAnimations.gameObject.SetActive(true);
		this.myUpperBodyAnimator.myReflex.gameObject.SetActive(true);
		this.myUpperBodyAnimator.StopAllAnimations();
		base.StopAllCoroutines();
		// Plays the named sheet together with its name plus "BACK" variant, passing the controller
		// so the animator can choose between them, and hands over the finish event of the entry's
		// nextAnimation.
		base.StartCoroutine(this.myUpperBodyAnimator.PlayFrontOrBackAnimation(this.myAnimations.GetAnimation(animationName).sprites, this.myAnimations.GetAnimation(animationName + "BACK").sprites, this.myController, timeBetweenFrames, 1, false, this.myAnimations.GetAnimation(animationName).nextAnimation.animationFinishEvent));
		base.StartCoroutine("BasicAnimations");
	}

	public void PlayAnimation(string animationName, int maxLoops = 1, int startingFrame = 0, float multiplyTime = 1f, bool timeIndependent = false, bool resetAfter = true)
	{
		if (this.hookshotTipAnimator == null)
		{
			return;
		}
		this.myAnimator.mySpriteRenderer.transform.localPosition = this.originalSpritePos;
		this.armRenderer.mySpriteRenderer.enabled = false;
		if (this.hookshotTipAnimator != null)
		{
			this.hookshotTipAnimator.gameObject.SetActive(false);
		}
		this.myUpperBodyAnimations.gameObject.SetActive(false);
		this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
		this.myAnimator.StopAllAnimations();
		base.StopAllCoroutines();
		base.StartCoroutine(this.PlayAnimationCoroutine(animationName, maxLoops, startingFrame, multiplyTime, timeIndependent, resetAfter));
	}

	private IEnumerator PlayAnimationCoroutine(string animationName, int maxLoops = 1, int startingFrame = 0, float speed = 1f, bool timeIndependent = false, bool resetAfter = true)
	{
		// multiplyTime reaches the animator as speed. With resetAfter false, as
		// SetJumpingAnimation passes, the loop is not restarted.
		yield return base.StartCoroutine(this.myAnimator.PlayAnimation(animationName, maxLoops, startingFrame, speed, timeIndependent, false));
		if (resetAfter)
		{
			base.StartCoroutine("BasicAnimations");
		}
		yield break;
	}

	/// <summary>
	/// Returns to the basic loop. The upper body stays visible while holding an object. Flip is
	/// cleared and the sprite position restored. The loop is restarted only when the GameObject is
	/// active, since a coroutine cannot start on an inactive one.
	/// </summary>
	public void ResetAnimations()
	{
		if (!this.myController.holdingObject)
		{
			this.myUpperBodyAnimations.gameObject.SetActive(false);
			this.myUpperBodyAnimator.myReflex.gameObject.SetActive(false);
		}
		this.myAnimator.mySpriteRenderer.transform.localPosition = this.originalSpritePos;
		this.myAnimator.mySpriteRenderer.flipX = false;
		this.myAnimator.StopAllAnimations();
		base.StopAllCoroutines();
		if (base.gameObject.activeInHierarchy)
		{
			base.StartCoroutine("BasicAnimations");
		}
	}

	public SpriteAnimator myAnimator;

	public SpriteAnimations myAnimations;

	public SpriteAnimator myUpperBodyAnimator;

	public SpriteAnimations myUpperBodyAnimations;

	[HideInInspector]
	public Transform upperBodyTransform;

	[HideInInspector]
	public BasicCharacterController myController;

	/// <summary>
	/// Shared leg frame index: the loop advances it, SetSprite wraps it, and reverse playback moves
	/// it by ±2.
	/// </summary>
	private int currentSpriteIndex;

	[HideInInspector]
	public int currentUpperBodySpriteIndex;

	/// <summary>
	/// Seconds per loop tick. It is reset to 0.075 each tick and overridden per state.
	/// </summary>
	public float basicAnimationTime;

	[HideInInspector]
	public DirectionalSpriteAnimation[] bodyAttack;

	[HideInInspector]
	public DirectionalSpriteAnimation[] bodyRun;

	/// <summary>
	/// When this sheet is filled, both direction pickers switch from 8-axis lookups to 22.5°
	/// sectors.
	/// </summary>
	public Sprite[] semiDiagonal1;

	public Sprite[] semiDiagonal2;

	public Sprite[] semiDiagonal3;

	public Sprite[] semiDiagonal4;

	[HideInInspector]
	public DirectionalSpriteAnimation[] rolling;

	public Sprite[] climbingLegs;

	public Sprite[] climbingDownLegs;

	public Sprite[] tiredIdle;

	public Sprite[] tiredLegs;

	public Sprite[] tiredWalking;

	public DirectionalSpriteAnimation[] legRun;

	public DirectionalSpriteAnimation[] legStrife;

	public Sprite[] legRunBackwards;

	public DirectionalSpriteAnimation[] legIdle;

	public DirectionalSpriteAnimation[] liftingAnimation;

	[HideInInspector]
	public DirectionalSpriteAnimation[] fullIdle;

	public MeeleComboAnimation[] meeleAttacks;

	public DirectionalSpriteAnimation[] pushingAnimation;

	[HideInInspector]
	public Sprite[] guardAnimation1;

	[HideInInspector]
	public Sprite[] guardAnimation2;

	public Sprite freeze;

	public Sprite[] climbingIdle;

	public Sprite[] climbingUp;

	public Sprite[] climbingSideways;

	public Sprite[] climbingTransition;

	public Sprite[] climbingTransitionDown;

	public Sprite[] climbingRest;

	public Sprite[] climbingAimingDown;

	public DirectionalSpriteAnimation[] carryingRaquelBodyRun;

	public DirectionalSpriteAnimation[] carryingRaquelIdle;

	public Sprite[] droppingRaquel1;

	public Sprite[] droppingRaquel2;

	public Sprite[] gettingRaquel;

	public Sprite[] climbingIdleRight;

	public Sprite[] climbingIdleUp;

	public Sprite[] climbingIdleDownHookshot;

	public Sprite[] climbingHookshotAimingDown;

	public Sprite[] climbingHookshotAimingRight;

	public Sprite[] climbingHookshotAimingUp;

	public DirectionalSpriteAnimation[] singleHandGuns;

	public DirectionalSpriteAnimation[] twoHandedGuns;

	public DirectionalSpriteAnimation[] singleHandGunsClimbing;

	public DirectionalSpriteAnimation[] twoHandedGunsClimbing;

	public Sprite[] swordChargeIdle;

	public Sprite[] swordChargeWalk;

	public Sprite[] axeChargeIdle;

	public Sprite[] axeChargeWalk;

	public DirectionalSpriteAnimation[] spinner;

	public DirectionalSpriteAnimation[] jetpack;

	public bool hookshotEquipped;

	public bool twoHandedGunEquipped;

	private Vector3 originalSpritePos;

	private int i;

	/// <summary>
	/// Direction, mirrored to the right side when facing left, used to look up leg and body sheets
	/// during the current tick.
	/// </summary>
	private AxisDirections movementVector;

	/// <summary>
	/// Aim direction with x made non-negative, used for the upper-body attack and gun arm sheets.
	/// </summary>
	private AxisDirections upperBodyMovementVector;

	/// <summary>
	/// Cycles 0 to 4 for the bob in SetUpperBodyPositionWhenAnimating.
	/// </summary>
	private int upperBodyFrameCounter;

	private bool firingInReverse;

	private int runVibrationDetection;

	public float nextTrailTime;

	public Vector3 customVector;

	public ObjectPool footprintPool;

	public Color footprintColor;

	/// <summary>
	/// Footprints are drawn while Time.time is earlier than this value.
	/// </summary>
	public float footprintTime;

	private SortingObject currentFootprint;

	private int lastFootprintId;

	[FMODUnity.EventRef]
	public string footstepSounds;

	public FMOD.Studio.EventInstance footstepSoundEvent;

	/// <summary>
	/// Step counter that drives dust, sound and footprint timing in FootstepFunction.
	/// </summary>
	private int footstepId;

	/// <summary>
	/// Working position for the upper body. ApplyUpperBodyPosition mirrors it in place and copies
	/// it to the body and its reflection.
	/// </summary>
	private Vector3 upperBodyPosition;

	public Transform armPivot;

	public SpriteAnimator armRenderer;

	[HideInInspector]
	public Vector3 armPivotOriginalPos;

	public DynamicHair myDynamicHair;

	/// <summary>
	/// Scratch direction, reused by many methods and starting as right. Several branches make its x
	/// non-negative before a lookup, and SetHookshotArm reads its sign to flip the arm.
	/// </summary>
	private Vector3 visualMovementVector = new Vector3(1f, 0f, 0f);

	[HideInInspector]
	public int armSpriteIndex;

	[HideInInspector]
	public Transform hookshotTip;

	[HideInInspector]
	public SpriteAnimator hookshotTipAnimator;

	/// <summary>
	/// While true, the leg loop leaves the upper body alone and only positions it.
	/// </summary>
	public bool upperBodyAnimationPlaying;
}
