/*
 * Checkbox that loads the saved fullscreen flag on Start; on click it applies its state to the
 * screen and settings, saving only in main-story games.
 */
using UnityEngine;

public class FullscreenButton : CheckboxButton
{
	public void Start()
	{
		check = GlobalGameData.instance.currentData.fullscreen;
		UpdateButtonSprite();
	}

	public override void OnClick()
	{
		base.OnClick();
		Screen.fullScreen = check;
		GlobalGameData.instance.currentData.fullscreen = check;
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
		{
			GlobalGameData.instance.SaveData();
		}
	}
}
