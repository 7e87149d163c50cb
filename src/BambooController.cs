/*
 * Handles a bamboo stalk that can be cut. On start it takes the next sprite from a rotation shared
 * by all stalks and matches its height data to any elevated ground beneath it. A collision from
 * any attack except a small bullet, filtered by attacker state and optionally by height overlap,
 * calls GotHit. GotHit picks a direction-based cut animation different from the previous one, adds
 * hit feedback, disables the collider and may drop a material when a player did the cut. After 0.3
 * seconds SetOnGround moves the stalk onto the Ground sorting layer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Rendering;
using System.Collections.Generic;

public class BambooController : MonoBehaviour 
{
	public Sprite[] bambooInitialSprite;
	public SpriteAnimator myAnimator;
	/// <summary>
	/// Static, so every stalk shares this index: with three sprites, stalks started in order get
	/// sprites 0, 1, 2, 0 and so on.
	/// </summary>
	private static int bambooSpriteId;
	public BoxCollider2D myCollider;
	public bool checkHeight;
	/// <summary>
	/// Also static, so two stalks cut one after another avoid playing the same animation back to
	/// back.
	/// </summary>
	private static string lastAnimationChosen;
	public GameObject materialPrefab;
	public AxisDirections fixedAnimationDirection = AxisDirections.MIDDLE;

	void Start () 
	{
		myAnimator.mySpriteRenderer.sprite = bambooInitialSprite[bambooSpriteId];
		bambooSpriteId ++;
		if(bambooSpriteId >= bambooInitialSprite.Length)
		{
			bambooSpriteId = 0;
		}
			
		GetComponent<SortingObject>().CheckCurrentGround(false, false, false, false, false);

		// On elevated ground the stalk's own height is set to that ground's global position, with
		// a fixed Zsize of 2.
		if(GetComponent<SortingObject>().currentElevatedGround != null)
		{
			GetComponent<ElevatedGround>().height = GetComponent<SortingObject>().currentElevatedGround.GetGlobalGroundPosition();
			GetComponent<ElevatedGround>().Zsize = 2f;
		}
	}
	public void OnCollisionEnter2D(UnityEngine.Collision2D hit) 
	{
		if(hit.transform.GetComponent<Atributes>() != null && !(hit.transform.GetComponent<Atributes>().myType == HitObjectType.SmallBullet))
		{
			// The hit is credited to the owner when there is one, so a projectile counts as its
			// shooter for the checks below.
			Transform realAttacker = hit.transform.GetComponent<Atributes>().transform;

			if(hit.transform.GetComponent<Atributes>().myOwner != null)
			{
				realAttacker = hit.transform.GetComponent<Atributes>().myOwner.transform;
			}
			// An enemy cuts the stalk only while its attacking flag is set.
			if(realAttacker.GetComponent<EnemyController>() != null && !realAttacker.GetComponent<EnemyController>().attacking)
			{
				return;
			}
			// With checkHeight on, an attacker that has a SortingObject must overlap the stalk in
			// height, or the hit is ignored.
			if(realAttacker.GetComponent<SortingObject>() != null && checkHeight)
			{
				if(!PseudoSingleton<Helpers>.instance.HeightIntersect(realAttacker.GetComponent<SortingObject>(), GetComponent<SortingObject>()))
				{
					return;
				}
			}

			GotHit(realAttacker);
		}
	}	

	public void GotHit(Transform targetTransform)
	{
		// Layer 10 objects that have a PlayerInfo get a short rumble, and the same layer check
		// further down gates the item drops.
		if(targetTransform.gameObject.layer == 10)
		{
			if(targetTransform.GetComponent<PlayerInfo>() != null)
			{
				PseudoSingleton<GlobalInputManager>.instance.NormalVibration(targetTransform.GetComponent<PlayerInfo>().playerNum, 0.08f);
			}
		}
		List<string> animationListComplete = new List<string>();
				
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitByBullet, 0.3f, 1);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.bambooCutSound, 1.4f, 0.9f + (Random.value*0.3f));

		Vector3 collisionDirection = transform.position - targetTransform.position;
		// x is taken as an absolute value, so the direction always lands on the right side or
		// straight up or down, which is why only those five directions have animation lists. A hit
		// from the left is shown by flipping the sprite further down.
		AxisDirections currentHitDirection = Helpers.Get8AxisDirection(new Vector3(Mathf.Abs(collisionDirection.x), collisionDirection.y, 0));

		// A set fixedAnimationDirection replaces the measured direction for both the animation
		// choice and the flip.
		if(fixedAnimationDirection != AxisDirections.MIDDLE)
		{
			currentHitDirection = PseudoSingleton<Helpers>.instance.LeftToRightAxisDirection(fixedAnimationDirection);

			collisionDirection = Helpers.AxisDirectionToVector3(fixedAnimationDirection);
		}

		if(currentHitDirection == AxisDirections.DOWN)
		{
			animationListComplete.Add("BambooCutDown");
			animationListComplete.Add("BambooCutDown2");
			animationListComplete.Add("BambooCutDown3");
			animationListComplete.Add("BambooCutDownRight");
			animationListComplete.Add("BambooCutDownRight2");
		}
		if(currentHitDirection == AxisDirections.DOWN_RIGHT)
		{
			animationListComplete.Add("BambooCutDownRight");
			animationListComplete.Add("BambooCutDownRight2");
		}
		if(currentHitDirection == AxisDirections.RIGHT)
		{
			animationListComplete.Add("BambooCutRight");
			animationListComplete.Add("BambooCutRight2");
			animationListComplete.Add("BambooCutRight3");
			animationListComplete.Add("BambooCutRight4");
		}
		if(currentHitDirection == AxisDirections.UP_RIGHT)
		{
			animationListComplete.Add("BambooCutUpRight");
			animationListComplete.Add("BambooCutUpRight2");
			animationListComplete.Add("BambooCutUpRight3");
		}
		if(currentHitDirection == AxisDirections.UP)
		{
			animationListComplete.Add("BambooCutUp");
			animationListComplete.Add("BambooCutUp2");
			animationListComplete.Add("BambooCutUp3");
		}
			
		// Up to 100 random picks look for a name other than the last one played. With two
		// candidates each pick repeats with a chance of one in two. If all 100 picks repeat,
		// lastAnimationChosen keeps its value and the same animation plays again.
		for(int i = 0; i < 100; i++)
		{
			int selectedId = Random.Range(0, animationListComplete.Count);
			if(animationListComplete[selectedId] != lastAnimationChosen)
			{
				lastAnimationChosen = animationListComplete[selectedId];
				break;
			}
		}

		if(collisionDirection.x < 0)
		{
			myAnimator.SetFlipX(true);
		}
		StartCoroutine(myAnimator.PlayGenericAnimation(myAnimator.GetAnimationSheet(lastAnimationChosen), 0.075f));
		// A 0.075-second time stop and a camera shake go with the cut, and the animation's frame
		// time is the same 0.075 seconds.
		PseudoSingleton<gameTime>.instance.TimeStop(0.075f);
		PseudoSingleton<CameraSystem>.instance.startShake(5, 5, false);
		// The collider is turned off so the stalk reacts to only one hit.
		myCollider.enabled = false;

		if(targetTransform.gameObject.layer == 10)
		{
			// The berry is rolled first, at 1 in 25, and only in the main story. If that roll
			// fails, a branch gets a 1 in 15 roll.
			if(Random.Range(0, 25) == 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
			{
				if(materialPrefab != null)
				{
					GameObject newMaterial = Instantiate(materialPrefab);
					newMaterial.GetComponent<TopdownPhysics>().CopyOtherObject(GetComponent<SortingObject>(), false);
					newMaterial.GetComponent<MaterialCollectable>().itemName = "PetBerry";
				}
			}
			else if(Random.Range(0, 15) == 0)
			{
				if(materialPrefab != null)
				{
					GameObject newMaterial = Instantiate(materialPrefab);
					newMaterial.GetComponent<TopdownPhysics>().CopyOtherObject(GetComponent<SortingObject>(), false);
					newMaterial.GetComponent<MaterialCollectable>().itemName = "WoodenBranch";
				}
			}
		}

		StartCoroutine("SetOnGroundCoroutine");
	}		

	/// <summary>
	/// Delays the ground switch by 0.3 seconds, so the cut animation starts before the stalk
	/// changes sorting layer.
	/// </summary>
	IEnumerator SetOnGroundCoroutine()
	{
		yield return gameTime.WaitForSeconds(0.3f);

		SetOnGround();
	}

	public void SetOnGround()
	{
		// The SortingObject copies its own values with the second argument true and then redraws
		// its sprites at that height. The sorting group then moves to the Ground layer.
		GetComponent<SortingObject>().CopyOtherObject(GetComponent<SortingObject>(), true);
		GetComponent<SortingObject>().SetSpritesAtHeight();
		GetComponent<SortingGroup>().sortingLayerName = "Ground";

		// In a flipped room the sprite's current horizontal flip is inverted once more.
		if(PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			myAnimator.SetFlipX(!myAnimator.mySpriteRenderer.flipX);
		}
	}
}
