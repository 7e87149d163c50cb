/*
 * Runs a boss plant that stays at ground height and, while its flower is closed, keeps warning of
 * and then firing three vine arms aimed at the player. The pause between attacks gets shorter as
 * the triple head's timesInsidePlant grows. Killing the plant does not remove it: the death
 * coroutine opens the flower, turns off its platform collider, activates the triple head and
 * lights both torches, then refills its life and clears its dead flags. CloseFlower undoes this
 * and restarts the attack cycle. The flowerClosed flag is checked by every coroutine to drop an
 * attack or stop shaking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using DG.Tweening;

public class BuddhaPlant : EnemyController
{
	public Color deadColor;
	public BudhaController myBuddhaController;
	public Transform flowerArmParent;
	public Transform flowerArmParent2;
	public Transform flowerArmParent3;
	public bool flowerClosed;
	[EventRef]
	public string flowerSound;
	[EventRef]
	public string vinePreAttackSound;
	[EventRef]
	public string vineAttackSound;
	public GameObject myPlatform;
	public GameObject plantBulbWarning;
	public bool dontAttackBehaviour;

	/// <summary>
	/// Puts the plant on the ground with no elevated surface. Both coroutines are started by string
	/// name so that StopCoroutine with the same name can halt them later. flowerClosed is set first
	/// so the first attack is not skipped.
	/// </summary>
	public override void OnEnable()
	{
		GetDependencies();
		spriteRotationAxis.enabled = false;
		myPhysics.currentElevatedGround = null;
		myPhysics.height = 0;
		myPhysics.SetSpritesAtHeight();
		flowerClosed = true;
		StartCoroutine("DelayedOnEnable");
		StartCoroutine("PlantArmAttackCycle");
	}

	/// <summary>
	/// Once unparented after half a second, the platform stays in place while the plant's
	/// localPosition is shaken.
	/// </summary>
	public override IEnumerator DelayedOnEnable()
	{
		yield return gameTime.WaitForSeconds(0.5f);
		myPlatform.gameObject.SetActive(true);
		myPlatform.GetComponent<BoxCollider2D>().enabled = true;
		myPlatform.transform.parent = null;
	}

	/// <summary>
	/// Endless loop that ends only through StopCoroutine in DeathAnimation. The delay depends on
	/// timesInsidePlant: 0 gives 6 s, 1 gives 2.75 s, and 2 or more gives 2 s. After each attack,
	/// unlit torches are lit only when enemiesActivatingMusic is empty.
	/// </summary>
	public IEnumerator PlantArmAttackCycle()
	{
		while (true)
		{
			Debug.Log("PlantArmCycle");
			if (myBuddhaController.budhaTripleHead.timesInsidePlant >= 2)
			{
				yield return gameTime.WaitForSeconds(2);
			}
			else if (myBuddhaController.budhaTripleHead.timesInsidePlant == 1)
			{
				yield return gameTime.WaitForSeconds(2.75f);
			}
			else
			{
				yield return gameTime.WaitForSeconds(6);
			}
			yield return PlantArmAttack();
			if (LevelController.instance.enemiesActivatingMusic.Count == 0)
			{
				if (!myBuddhaController.torch1.lit)
				{
					myBuddhaController.torch1.SetTorchLit(true);
				}
				if (!myBuddhaController.torch2.lit)
				{
					myBuddhaController.torch2.SetTorchLit(true);
				}
			}
			// PlantArmAttack can return early with the shake still running, so it is stopped here
			// and the offset is cleared.
			StopCoroutine("FlowerShake");
			transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Checks flowerClosed at three points, so an attack already under way is dropped once the
	/// flower opens. The order is 0.7 s of shaking, then the warning, then 0.7 s more, then the
	/// centre arm, and 0.2 s later the two side arms.
	/// </summary>
	IEnumerator PlantArmAttack()
	{
		if (flowerClosed == false)
		{
			yield break;
		}
		StartCoroutine("FlowerShake");
		yield return gameTime.WaitForSeconds(0.7f);
		if (flowerClosed == false)
		{
			yield break;
		}
		plantBulbWarning.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.7f);
		// The direction is read only once, so all three arms share the same base aim even if the
		// player moves during the 0.2 s gap.
		Vector3 playerDir = GetPlayerDirection().normalized;
		ActivateArmFlower(flowerArmParent, playerDir, 0);
		yield return gameTime.WaitForSeconds(0.2f);
		ActivateArmFlower(flowerArmParent2, playerDir, 45);
		ActivateArmFlower(flowerArmParent3, playerDir, -45);
		AudioController.Play(vinePreAttackSound);
		AudioController.Play(vineAttackSound);
		yield return gameTime.WaitForSeconds(0.5f);
		StopCoroutine("FlowerShake");
		transform.localPosition = Vector3.zero;
		if (flowerClosed == false)
		{
			yield break;
		}
		// Reached only if the flower stayed closed through the whole attack.
		myAnimator.mySpriteRenderer.color = Color.white;
	}

	/// <summary>
	/// Atan2 gives the player's angle and 90° is added to it. For example, a player straight to the
	/// right (1,0) gives 0 + 90 = 90°, and the +45 arm gets 135°. Turning the arm off and back on
	/// makes Unity run its disable and enable callbacks again after its children are hidden.
	/// </summary>
	public void ActivateArmFlower(Transform targetArm, Vector3 playerDir, float additionalAngle)
	{
		targetArm.eulerAngles = new Vector3(0, 0, Mathf.Atan2(playerDir.y, playerDir.x) * Mathf.Rad2Deg + 90);
		targetArm.eulerAngles += Vector3.forward * additionalAngle;
		Helpers.DisableAllChild(targetArm);
		targetArm.gameObject.SetActive(false);
		targetArm.gameObject.SetActive(true);
	}

	/// <summary>
	/// Because of the do-while, at least one cycle runs. The x offset swaps between +0.1 and -0.1
	/// every 0.05 s. The last offset remains afterwards, so callers reset localPosition.
	/// </summary>
	IEnumerator FlowerShake()
	{
		do
		{
			transform.localPosition = Vector3.right * 0.1f;
			yield return gameTime.WaitForSeconds(0.05f);
			transform.localPosition = Vector3.right * -0.1f;
			yield return gameTime.WaitForSeconds(0.05f);

		} while (flowerClosed == true);
	}

	/// <summary>
	/// Left empty, so the base implementation does not run for this enemy.
	/// </summary>
	public override void ClearSpriteRotation()
	{

	}

	public override void Start()
	{
		base.Start();
		deflectPlayerAttacks = false;
		basicIdleAnimation = "";
		basicJumpingAnimation = "";
		prepareJumpAnimation = "";
		landingAnimation = "";
	}

	/// <summary>
	/// Plays only the hit sound and the special-status check, without calling the base version.
	/// </summary>
	public override void GotHit(Atributes hitObject)
		{
		GotHitSound(hitObject);
		CheckSpecialStatus(hitObject);
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{

	}

	public override void Clashed(Atributes hitObject)
	{

	}

	/// <summary>
	/// flowerClosed is set false so that any attack in progress stops at its next check. After 4 s
	/// the flower opens and control passes to the triple head. Two seconds later the hitbox is
	/// hidden, life is refilled and the dead flags are cleared, so CloseFlower can bring the plant
	/// back alive.
	/// </summary>
	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		StopCoroutine("PlantArmAttackCycle");
		StopCoroutine("FlowerShake");
		transform.localPosition = Vector3.zero;
		flowerClosed = false;
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		DeparentBurnParticles();
		yield return gameTime.WaitForSeconds(4);
		myAnimator.mySpriteRenderer.DOColor(deadColor, 1);
		myAnimator.PlayAnimationOnce("OpenFlower");
		AudioController.Play(flowerSound);
		myPlatform.GetComponent<BoxCollider2D>().enabled = false;
		myBuddhaController.ActivateBuddhaHead();
		if (!myBuddhaController.torch1.lit)
		{
			myBuddhaController.torch1.SetTorchLit(true);
		}
		if (!myBuddhaController.torch2.lit)
		{
			myBuddhaController.torch2.SetTorchLit(true);
		}
		yield return gameTime.WaitForSeconds(2);
		myHitBox.gameObject.SetActive(false);
		myHitBox.myAtributes.life = myHitBox.myAtributes.totalLife;
		dead = false;
		gotHit = false;
		myHitBox.dead = false;
	}

	/// <summary>
	/// Undoes the opened state: turns the hitbox and platform back on, starts the hand spawn,
	/// unlights the torches and restarts the attack cycle.
	/// </summary>
	public void CloseFlower()
	{
		AudioController.Play(flowerSound);
		myHitBox.gameObject.SetActive(true);
		myPlatform.GetComponent<BoxCollider2D>().enabled = true;
		myAnimator.PlayAnimationOnce("CloseFlower");
		myAnimator.mySpriteRenderer.DOColor(Color.white, 1);
		myBuddhaController.SpawnHands();
		flowerClosed = true;
		if (myBuddhaController.torch1.lit)
		{
			myBuddhaController.torch1.SetTorchUnlit(true);
		}
		if (myBuddhaController.torch2.lit)
		{
			myBuddhaController.torch2.SetTorchUnlit(true);
		}
		Debug.Log("Flower closed");
		StartCoroutine("PlantArmAttackCycle");
	}
	/// <summary>
	/// Draws the plant on the Ground layer at order -2. SetDefault restores the Default layer at
	/// order 0 and hides the triple head.
	/// </summary>
	public void SetOnGround()
	{
		this.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Ground";
		this.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = -2;
	}

	public void SetDefault()
	{
		this.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Default";
		this.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 0;
		myBuddhaController.DeactivateBuddhaHead();
	}
}
