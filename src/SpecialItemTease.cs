/*
 * Displays an item behind a glass sprite and lets the player take it only when myNPC is inactive
 * or has no remaining hours. Start shows the item's menu icon and polls once per second until the
 * player owns it, then hides everything through GotTheItem. Interaction runs MapTerminalCoroutine,
 * which shows a sleep message, plays the NPC's tease dialogue or offers a confirmation popup
 * answered through StoleItem.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SpecialItemTease : MonoBehaviour
{
	public NPCCharacter myNPC;

	public string itemName;

	public SpriteRenderer itemSprite;

	public GameObject glassSprite;

	public GameObject interactionTrigger;

	public bool itemWasStolen;

	public IEnumerator Start()
	{
		itemSprite.sprite = PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemMenuIcon;
		while (true)
		{
			if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemName) > 0)
			{
				GotTheItem();
				yield break;
			}
			yield return gameTime.WaitForSeconds(1.0);
		}
	}

	/// <summary>
	/// Called both by the polling loop in Start and after the item is taken; once the trigger is
	/// inactive it cannot start another interaction.
	/// </summary>
	public void GotTheItem()
	{
		glassSprite.gameObject.SetActive(false);
		itemSprite.gameObject.SetActive(false);
		interactionTrigger.gameObject.SetActive(false);
	}

	public void Interaction(PlayerInfo targetPlayer)
	{
		targetPlayer.myCharacter.nearNPC = false;
		StartCoroutine("MapTerminalCoroutine");
		// Moved 355 units up so it cannot fire again while the sequence runs; MapTerminalCoroutine
		// moves it back by the same amount at its end.
		interactionTrigger.transform.position += Vector3.up * 355f;
	}

	private IEnumerator MapTerminalCoroutine()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1f;
		PortraitType portraitType = PortraitType.RightPortrait;
		if (myNPC.lookingRight)
		{
			portraitType = PortraitType.LeftPortrait;
		}
		// If the player already owns the item, nothing is shown and the coroutine goes straight to
		// the shared exit below.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemName) == 0)
		{
			if (myNPC.gameObject.activeInHierarchy && PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).remainingHours > 0)
			{
				// A sleeping Olga or Vana gets a popup message instead of dialogue, and each loop
				// waits until every popup is closed.
				if ((myNPC.GetComponent<OlgaNPC>() != null && myNPC.GetComponent<OlgaNPC>().sleeping) || (myNPC.GetComponent<VanaNPC>() != null && myNPC.GetComponent<VanaNPC>().sleeping))
				{
					if (myNPC.GetComponent<OlgaNPC>() != null)
					{
						PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "PortableCraftingInteraction"), true);
						do
						{
							yield return null;
						}
						while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0);
					}
					if (myNPC.GetComponent<VanaNPC>() != null)
					{
						PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "DoctorsGunInteraction"), true);
						do
						{
							yield return null;
						}
						while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0);
					}
				}
				else
				{
					myNPC.duringInteraction = true;
					myNPC.FacePlayer();
					// Recomputed after FacePlayer so the portrait side matches the NPC's facing
					// when the dialogue opens.
					portraitType = PortraitType.RightPortrait;
					if (myNPC.lookingRight)
					{
						portraitType = PortraitType.LeftPortrait;
					}
					PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
					PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15f), 0.5f).SetEase(Ease.InOutSine);
					// This wait matches the 0.5 s camera tween above, whose -15 z offset keeps the
					// camera in front of the NPC before ClampPosition bounds it.
					yield return gameTime.WaitForSeconds(0.5);
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "SpecialItemTease", base.gameObject, portraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait, false, "", 0));
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
					myNPC.duringInteraction = false;
				}
			}
			else
			{
				// Reset so that only a call to StoleItem, whose name is passed to the confirmation
				// popup, grants the item.
				itemWasStolen = false;
				PseudoSingleton<PopupManager>.instance.ConfirmationPopup(base.gameObject, "StoleItem", TranslationSystem.FindTerm("Terms", "TakeThisItem"));
				while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
				{
					yield return null;
				}
				if (itemWasStolen)
				{
					string newItemText = PseudoSingleton<Helpers>.instance.GetNewItemText(itemName);
					AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
					PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, newItemText);
					PseudoSingleton<Helpers>.instance.AddPlayerItem(itemName, 1);
					while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
					{
						yield return null;
					}
					GotTheItem();
				}
			}
		}
		// Reached on every path, so the camera and cutscene mode are released even where no camera
		// move was started.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		yield return gameTime.WaitForSeconds(0.1f);
		interactionTrigger.transform.position -= Vector3.up * 355f;
	}

	public void StoleItem()
	{
		itemWasStolen = true;
	}
}
