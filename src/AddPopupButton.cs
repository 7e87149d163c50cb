/*
 * Opens a popup from a button, or refuses with a negative menu sound when the button is blocked.
 */
using UnityEngine;

public class AddPopupButton : MonoBehaviour
{
	public GameObject prefab;

	public bool onlyOnMainStory;

	public bool mapButton;

	public void OnClick()
	{
		// A map button is blocked while the player is in the room whose scene is FlashbackRoom; a
		// main-story-only button is blocked in any other game type.
		if (mapButton && PseudoSingleton<MapManager>.instance.playerRoom != null && PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "FlashbackRoom")
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
		}
		else if (onlyOnMainStory && PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
		}
		else if (base.gameObject.activeInHierarchy)
		{
			PseudoSingleton<PopupManager>.instance.AddPopup(prefab, base.gameObject);
		}
	}
}
