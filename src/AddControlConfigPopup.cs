/*
 * Opens a player configuration popup and tells it whether the player count may change.
 */
using UnityEngine;

public class AddControlConfigPopup : MonoBehaviour
{
	public GameObject prefab;

	public bool canChangeNumberOfPlayers;

	public void OnClick()
	{
		PseudoSingleton<PopupManager>.instance.AddPopup(prefab, base.gameObject);
		// Takes the newest entry of currentPopups as the one just added, so the prefab must carry
		// ConfigurePlayersPopup.
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<ConfigurePlayersPopup>().canChangeNumberOfPlayers = canChangeNumberOfPlayers;
	}
}
