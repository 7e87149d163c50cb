/*
 * Manages a dig spot whose used state persists in the player data strings under "DigHole" + object
 * name + current room scene name. Start restores an already dug hole to its open, non-colliding
 * state. SaveHole records the dig and tracks rare-treasure and shop-hole progress. MaterialJump
 * and its coroutine pop the found item out of the hole. MaterialGetAnimation then flashes and
 * shrinks it, and finally DeactivateMaterial hides it.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DigHole : MonoBehaviour
{
	public void Start()
	{
		if (this.rareHole)
		{
			// A rare hole shows no sprite until it is dug.
			this.mySpriteRenderer.sprite = null;
		}
		if (this.HoleUsed())
		{
			base.GetComponent<BoxCollider2D>().enabled = false;
			// This runs after the rare-hole check, so a used rare hole still shows the open
			// sprite.
			this.mySpriteRenderer.sprite = this.openSprite;
		}
	}

	public void SaveHole()
	{
		// The HoleUsed guard makes repeated calls do nothing, so counters and achievements advance
		// once per hole.
		if (!this.HoleUsed())
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DigHole" + base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
			// This branch uses the active scene name, while the hole key uses the player room's
			// scene name. In the CavesShop scene, the first dig records Hole1 and every later dig
			// records Hole2.
			if (SceneManager.GetActiveScene().name == "CavesShop")
			{
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CavesShopHole1"))
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CavesShopHole2");
				}
				else
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CavesShopHole1");
				}
			}
			if (this.rareHole)
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("RareTreasure" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
				PseudoSingleton<Helpers>.instance.GetPlayerData().numberOfRareTreasuresDig++;
				// The check is at least 10, so the 10th rare dig and every one after it requests
				// the RareDigger achievement.
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().numberOfRareTreasuresDig >= 10)
				{
					PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("RareDigger");
				}
			}
		}
	}

	public bool HoleUsed()
	{
		return PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DigHole" + base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
	}

	public void MaterialJump(string itemName)
	{
		Debug.Log("Material jump");
		this.mySpriteRenderer.sprite = this.openSprite;
		// Killing running tweens and restoring the default material and white colour undo any
		// flash or shrink left over from an earlier MaterialGetAnimation.
		this.materialTransform.DOKill(false);
		this.materialTransform.GetComponent<SpriteRenderer>().material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		this.materialTransform.GetComponent<SpriteRenderer>().color = Color.white;
		PseudoSingleton<Helpers>.instance.ApplyItemSprite(this.materialTransform.GetComponent<SpriteRenderer>(), itemName);
		this.materialTransform.transform.position = base.transform.position;
		base.StartCoroutine("MaterialJumpCoroutine");
		if (this.tutorialArrow != null)
		{
			this.tutorialArrow.gameObject.SetActive(false);
		}
	}

	private IEnumerator MaterialJumpCoroutine()
	{
		Debug.Log("Na corrotina");
		yield return gameTime.WaitForSeconds(0.2f);
		Debug.Log("Ativou");
		this.materialTransform.gameObject.SetActive(true);
		// After a 0.2 second delay, the item rises 2.5 units over 0.5 seconds with an overshoot
		// ease.
		this.materialTransform.transform.DOMove(base.transform.position + Vector3.up * 2.5f, 0.5f, false).SetEase(Ease.OutBack);
		// Starting at 719 degrees about z and rotating to 0 with FastBeyond360 makes the item spin
		// about two full turns while it rises.
		this.materialTransform.eulerAngles = Vector3.forward * 719f;
		this.materialTransform.DORotate(Vector3.zero, 0.5f, RotateMode.FastBeyond360).SetEase(Ease.OutSine);
		yield break;
	}

	public void MaterialGetAnimation()
	{
		this.materialTransform.GetComponent<SpriteRenderer>().color = Color.white;
		this.materialTransform.GetComponent<SpriteRenderer>().material = PseudoSingleton<Lists>.instance.flashMaterial;
		// The item shrinks to zero over 0.3 seconds and is hidden only when the tween completes.
		this.materialTransform.transform.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate
		{
			this.DeactivateMaterial();
		});
	}

	public void DeactivateMaterial()
	{
		// The first child's scale is reset to one before hiding.
		this.materialTransform.GetChild(0).transform.localScale = Vector3.one;
		this.materialTransform.gameObject.SetActive(false);
	}

	public bool rareHole;

	public SpriteRenderer mySpriteRenderer;

	public Sprite openSprite;

	public Transform materialTransform;

	public GameObject tutorialArrow;
}
