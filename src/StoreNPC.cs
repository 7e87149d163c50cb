/*
 * An NPC whose interaction starts its Dialogue coroutine and that can swap the dialogue for a shop
 * popup.
 */
using System.Collections;
using UnityEngine;

public class StoreNPC : NPCCharacter
{
	public int shopPortraitAddedXPosition;

	public static GameObject instance;

	[HideInInspector]
	public bool dontFlipShopPortrait;

	public GameObject shopPopupPrefab;

	public virtual void Interaction(PlayerInfo currentChar)
	{
		// Records which player is interacting, then starts the Dialogue coroutine by name with
		// "1".
		TButtonNavigation.myPlayer = currentChar.playerNum;
		StartCoroutine("Dialogue", "1");
	}

	public virtual IEnumerator OpenShopWindow()
	{
		PseudoSingleton<PopupManager>.instance.ClosePopup();
		StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// After one frame, UnpauseGame is hooked to the popup-closed delegate and the shop is
		// added. The new shop is taken to be the last entry in currentPopups, and
		// dontFlipShopPortrait is negated for the flip argument.
		yield return null;
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate += UnpauseGame;
		PseudoSingleton<PopupManager>.instance.AddPopup(shopPopupPrefab, base.gameObject);
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<ShopPopup>().GenerateShopWindow(npcName, !dontFlipShopPortrait, shopPortraitAddedXPosition);
	}
}
