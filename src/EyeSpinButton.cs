/*
 * Acts as a hit target. Each accepted hit plays a sound, sends "EyeButtonHit" to the receivers and
 * plays a spin animation that slows down and stops. OnEnable and OnDisable subscribe GotHitBy to
 * the hit box and add or remove this object among the level's auto-aim targets. Shuriken and
 * small-bullet hits are limited to one per half second. A button flagged for the quest fills
 * "ShurikenMaster" progress up to two entries.
 */
using System;
using System.Collections;
using FMODUnity;
using UnityEngine;

public class EyeSpinButton : MonoBehaviour
{
	public void OnEnable()
	{
		this.myEnemyHitBox.transform.GetComponent<Atributes>().immuneToDog = true;
		this.myEnemyHitBox.hitDelegate += this.GotHitBy;
		// The Contains check stops a second enable from adding a duplicate target.
		if (!PseudoSingleton<LevelController>.instance.autoAimTargets.Contains(base.GetComponent<SortingObject>()))
		{
			PseudoSingleton<LevelController>.instance.autoAimTargets.Add(base.GetComponent<SortingObject>());
		}
	}

	private void Start()
	{
		base.GetComponent<SortingObject>().CheckCurrentGround(this.placeAtHighestGround, true, false, false, false);
		base.GetComponent<SortingObject>().SetSpritesAtHeight();
		// In the area "SuburbsRails", the hit box becomes 2 by 2 units and is raised by half a
		// unit.
		if (PseudoSingleton<MapManager>.instance.playerRoom.areaName == "SuburbsRails")
		{
			this.myEnemyHitBox.GetComponent<BoxCollider2D>().size = Vector3.one * 2f;
			this.myEnemyHitBox.GetComponent<BoxCollider2D>().offset = Vector3.up * 0.5f;
		}
	}

	public void OnDisable()
	{
		this.myEnemyHitBox.hitDelegate -= this.GotHitBy;
		PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(base.GetComponent<SortingObject>());
	}

	public void GotHitBy(Atributes hitObject)
	{
		Debug.Log("Interaction = tru");
		LevelController.playerInteractedWithScene = true;
		if (hitObject.meleeWeaponClass == MeleeWeaponClass.Shuriken || hitObject.myType == HitObjectType.SmallBullet)
		{
			// Hits at 1.0 s and 1.3 s: the second is ignored. A hit at 1.6 s is accepted. Only
			// these hit types read or update the time, so other hits always pass.
			if (Time.time - this.lastShurikenHitTime < 0.5f)
			{
				return;
			}
			if (hitObject.meleeWeaponClass == MeleeWeaponClass.Shuriken && this.returnShurikenImmediataly && hitObject.myOwner.GetComponent<ShurikenController>() != null)
			{
				hitObject.myOwner.GetComponent<ShurikenController>().throwTime = 0f;
			}
			this.lastShurikenHitTime = Time.time;
		}
		AudioController.Play(this.mySoundEffect, 1f, 1f);
		foreach (GameObject receiver in this.messageRecievers)
		{
			if (receiver != null)
			{
				receiver.SendMessage("EyeButtonHit", SendMessageOptions.DontRequireReceiver);
			}
		}
		if (this.tutorialArrow != null)
		{
			this.tutorialArrow.gameObject.SetActive(false);
		}
		// Restarting the coroutine restarts the spin from its starting delay.
		base.StopAllCoroutines();
		base.StartCoroutine("SpriteAnimation");
		if (this.shurikenQuestButton && PseudoSingleton<Helpers>.instance.GetQuestData("ShurikenMaster") != null && PseudoSingleton<Helpers>.instance.GetQuestData("ShurikenMaster").playerProgress.Count < 2)
		{
			// Adds true entries until the list holds two, then queues one completed-objective
			// popup.
			while (PseudoSingleton<Helpers>.instance.GetQuestData("ShurikenMaster").playerProgress.Count < 2)
			{
				PseudoSingleton<Helpers>.instance.GetQuestData("ShurikenMaster").playerProgress.Add(true);
			}
			PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add(new NewQuestPopupRowItem("ShurikenMaster", QuestPopupType.ObjectiveCompleted, 1));
		}
	}

	private IEnumerator SpriteAnimation()
	{
		// Each frame, the delay is raised to the power 0.98. Values below 1 grow this way, e.g.
		// 0.0166 becomes about 0.018. Delays under 0.02 wait a single frame.
		float spriteTime = this.startingTimeToWait;
		int step = 0;
		for (;;)
		{
			step++;
			// step is increased before use, so the first sprite shown is index 1, and it wraps
			// back to 0.
			if (step >= this.spinAnimation.Length)
			{
				step = 0;
			}
			this.mySprite.sprite = this.spinAnimation[step];
			spriteTime = Mathf.Pow(spriteTime, 0.98f);
			if (spriteTime < 0.02f)
			{
				yield return null;
			}
			else
			{
				yield return gameTime.WaitForSeconds(spriteTime);
			}
			// From the default start, the delay passes 0.14 after about 37 frames. The loop then
			// ends only on sprite 0, so the eye rests on the first sprite.
			if (spriteTime > 0.14f && step == 0)
			{
				break;
			}
		}
		yield break;
	}

	public EnemyHitBox myEnemyHitBox;

	public Atributes myAtributes;

	public SpriteRenderer mySprite;

	public GameObject[] messageRecievers;

	public bool placeAtHighestGround = true;

	public Sprite[] spinAnimation;

	public float startingTimeToWait = 0.0166f;

	[EventRef]
	public string mySoundEffect;

	public GameObject tutorialArrow;

	public bool returnShurikenImmediataly;

	public float lastShurikenHitTime;

	public bool shurikenQuestButton;
}
