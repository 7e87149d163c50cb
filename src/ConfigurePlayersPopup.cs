/*
 * When the player count is fixed, hides the count button, moves the player grid to its anchor
 * origin and gives focus to the confirm button.
 */
using UnityEngine;

public class ConfigurePlayersPopup : PopupObject
{
	public bool canChangeNumberOfPlayers = false;
	public GameObject numberOfPlayersButton;
	public RectTransform playerGrid;
	public GameObject confirmButton;

	public void Start()
	{
		if(!canChangeNumberOfPlayers)
		{
			numberOfPlayersButton.SetActive(false);
			playerGrid.anchoredPosition = Vector2.zero;
			PseudoSingleton<TEventSystem>.instance.SelectObject(confirmButton);
		}
	}
}
