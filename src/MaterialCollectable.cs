/*
 * A dropped item pickup that bounces on landing and then homes in on the nearest player. OnEnable
 * resets motion and starts Movement, which applies the item sprite and runs a bounce loop on
 * TopdownPhysics. Landing on a hole or in deep water ends in FallOnHole instead. ItemCollected
 * starts a one-time collection sequence: it waits until jumpDelta drops to 10 or below, plays
 * effects, records the item through InsertItemData and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class MaterialCollectable : MonoBehaviour {
	[HideInInspector]
	public TopdownPhysics myPhysics;
	public SpriteRenderer debrisRenderer;
	public string itemName;
	public TweenScale spriteScalingEffect;
	public GameObject particleEffect;
	bool collected;
	/// <summary>
	/// Starting bounce height. Each landing shrinks it by a factor of 0.75, so
	/// ItemCollectedCoroutine also reads it as a bounce counter.
	/// </summary>
	public float jumpDelta = 15;
	SortingObject myPlayer;

	public void SetDependencies(){
		myPhysics = GetComponent<TopdownPhysics>();
	}

	public void OnEnable(){
		if(myPhysics == null){
			SetDependencies();
		}
		myPhysics.delta = Vector3.zero;
		StartCoroutine(Movement());
	}

	public void ItemCollected(){
		// The collected flag makes repeat calls do nothing, so the sequence starts once.
		if(collected){return;}
		collected = true;
		StartCoroutine("ItemCollectedCoroutine");
	}

	IEnumerator ItemCollectedCoroutine(){
		// With the default of 15, this waits through two landings (15 to 11.25, then 8.44) before
		// the effects start.
		while(jumpDelta > 10){
			yield return null;
		}
		AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollected,2,1);
		particleEffect.transform.position = myPhysics.objectSprite.transform.position;
		particleEffect.gameObject.SetActive(true);
		spriteScalingEffect.enabled = true;
		debrisRenderer.sharedMaterial = Lists.instance.flashMaterial;
		myPhysics.shadowSprite.transform.DOScale(0, 0.3f);
		yield return gameTime.WaitForSeconds(0.1f);
		InsertItemData();
		yield return gameTime.WaitForSeconds(1);
		Destroy(gameObject);
	}

	public void FallOnHole(){
		if(myPhysics.currentElevatedGround.deepWater){
			GameObject myObject = Instantiate<GameObject>(Lists.instance.waterOrLavaSplosh(myPhysics.currentElevatedGround));
			myObject.GetComponent<SortingObject>().CopyOtherObject(myPhysics);
			myObject.transform.localScale = Vector3.one*0.5f;
		}else{
			AudioController.Play(GlobalGameManager.instance.gameSounds.fallingSound, 0.5f, 1);
			Component myObject = ObjectPoolManager.instance.ActivateSortingObjectPool("ObjectFallAnimation", false, myPhysics);
			myObject.gameObject.SetActive(true);
			myObject.GetComponent<SpriteAnimator>().PlayAnimationOnce("FallDefaultAnimation");
		}
		// Stopping all coroutines also halts the homing loop and any collection sequence still
		// waiting.
		StopAllCoroutines();
		gameObject.SetActive(false);
	}

	public void ApplyItemSprite(){
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		debrisRenderer.sprite = Helpers.instance.GetItemObject(itemName).itemMenuIcon;
	}

	public void InsertItemData(){
		// DarkEssence is already added to the inventory in Movement. Here it only shows the meteor
		// weapon level-up text when CraftedMeteorWeapon is set and MeteorWeaponAtPedestal is not.
		if(itemName != "DarkEssence"){
			GlobalGameData.instance.AddPlayerItem(itemName, 1);
		}else if(Helpers.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon") && !Helpers.instance.GetPlayerData().dataStrings.Contains("MeteorWeaponAtPedestal")){
			if(myPlayer == null){
				myPlayer = Helpers.instance.GetNearestPlayer(transform.position).transform.GetComponent<SortingObject>();
			}
			InGameTextController.instance.ShowText(TranslationSystem.FindTerm("Terms", "MeteorWeaponLevelUp"), myPlayer.transform.position + Vector3.up*(myPlayer.globalHeight + myPlayer.Zsize * 1.35f), 1.5f, ColorNames.White , 0, 1 , true, ColorNames.White, 1, ColorNames.Black);

		}
		if (itemName == "Key") {
			KeyInterface.instance.UpdateBar();
		}
        ItemCollectUI.instance.CollectItem(itemName, 1);
    }

	IEnumerator Movement(){
		// One frame is yielded before the item sprite and name-based effects are applied.
		yield return null;
		ApplyItemSprite();
		// DarkEssence counts as soon as it spawns rather than when it is collected, and it raises
		// the level of each owned meteor weapon by one.
		if(itemName == "DarkEssence"){
			GlobalGameData.instance.AddPlayerItem(itemName, 1);
			if(Helpers.instance.PlayerHaveItem("MeteorBlade") > 0){
				Helpers.instance.GetEquipmentData("MeteorBlade").currentLevel++;
			}
			if(Helpers.instance.PlayerHaveItem("MeteorAxe") > 0){
				Helpers.instance.GetEquipmentData("MeteorAxe").currentLevel++;
			}
		}
		myPhysics.stickToGround = false;

		while(true){
			myPhysics.SetHeightDelta();
			// A heightDelta of 0 is treated as a landing. While jumpDelta exceeds 3, each landing
			// bounces again with 30% of the horizontal speed and 75% of the height. From 15 the
			// bounces are 11.25, 8.44, 6.33, 4.75, 3.56 and 2.67, and the next landing stops the
			// item.
			if(myPhysics.heightDelta == 0){
				if(myPhysics.currentElevatedGround != null){
					// A hole or deep water under the item ends its motion with the fall effect
					// instead of a bounce.
					if(myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater){
						myPhysics.stickToGround = true;
						myPhysics.SetHeightDelta();
						FallOnHole();
						break	;
					}
				}
				if(jumpDelta > 3){
					myPhysics.delta *= 0.3f;
					jumpDelta *= 0.75f;
					myPhysics.heightDelta = jumpDelta;
				}else{
					myPhysics.CheckCurrentGround();
					myPhysics.SetHeightDelta();
					myPhysics.delta = Vector3.zero;
					break;
				}
			}
			yield return null;
		}
		
		float speed = 0;
		// This loop only ends when the object is deactivated or destroyed. Speed grows by 1.5 per
		// second, and the nearest player is stored each frame for the level-up text.
		while(true){
			speed += Time.deltaTime*1.5f;
			Transform nearTarget = Helpers.instance.GetNearestPlayer(transform.position).transform;
			myPlayer = nearTarget.GetComponent<SortingObject>();
			transform.position = Vector3.MoveTowards(transform.position,nearTarget.transform.position,speed);
			yield return null;
		}
	}
}
