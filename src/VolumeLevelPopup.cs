/*
 * Volume popup for either music or sound effects. SetMusicVolumeType or SetSoundVolumeType sets
 * the title, the mode and the marker icon position, and one of them must come before SetVolumeTo,
 * because isMusic decides which setting changes. SetVolumeTo moves the icon, stores the level in
 * global settings, passes it to the music controller, plays feedback and refreshes the label.
 * While a level controller exists, opening the popup stops the pause menu snapshot and closing it
 * restarts it. Closing also saves settings in main story games.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class VolumeLevelPopup : MonoBehaviour
{
	public FText title;
	
	public FText volumeLevelText;
	
	public RectTransform icon;
	
	private bool playerCanAddInput;
	
	private float lastInputTime;
	
	public GameObject leftArrow;
	
	public GameObject rightArrow;
	
	public bool isMusic;
	
	public bool windowGenerated;

	private bool validMovement;
	
	private bool canConfirm;
	
	public void SetSoundVolumeType()
	{
		this.title.text = TranslationSystem.FindTerm("Terms", "SFX", false);
		this.title.originalText = "";
		this.title.ApplyText(true, true, "", true);
		this.isMusic = false;
		this.ShowVolumeText();
		// Each volume step is 10 units along x, so a volume of 7 puts the icon at x = 70.
		this.icon.anchoredPosition = Vector2.right * PseudoSingleton<GlobalGameData>.instance.currentData.sfxVolume * 10f;
		this.windowGenerated = true;
	}
	
	public void SetMusicVolumeType()
	{
		this.title.text = TranslationSystem.FindTerm("Terms", "Music", false);
		this.title.originalText = "";
		this.title.ApplyText(true, true, "", true);
		this.isMusic = true;
		this.ShowVolumeText();
		this.icon.anchoredPosition = Vector2.right * PseudoSingleton<GlobalGameData>.instance.currentData.musicVolume * 10f;
		this.windowGenerated = true;
	}
	
	public void ShowVolumeText()
	{
		// Zero delay shows the label at once instead of typing it out.
		this.volumeLevelText.timeBetweenChars = 0f;
		if (this.isMusic)
		{
			this.volumeLevelText.text = "Volume: " + PseudoSingleton<GlobalGameData>.instance.currentData.musicVolume.ToString();
		}
		else
		{
			this.volumeLevelText.text = "Volume: " + PseudoSingleton<GlobalGameData>.instance.currentData.sfxVolume.ToString();
		}
		this.volumeLevelText.originalText = "";
		this.volumeLevelText.ApplyText(true, true, "", true);
	}
	
	public void SetVolumeTo(int volume)
	{
		// Only x changes; the icon keeps its current y.
		this.icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(volume * 10, this.icon.anchoredPosition.y);
		if (this.isMusic)
		{
			// The level is read back from the icon: x = 70 times 0.1 rounds to 7, so a whole-step
			// input is stored unchanged.
			PseudoSingleton<GlobalGameData>.instance.currentData.musicVolume = Mathf.RoundToInt(this.icon.anchoredPosition.x * 0.1f);
			PseudoSingleton<FmodMusicController>.instance.SetMusicVolume(PseudoSingleton<GlobalGameData>.instance.currentData.musicVolume);
		}
		else
		{
			PseudoSingleton<GlobalGameData>.instance.currentData.sfxVolume = Mathf.RoundToInt(this.icon.anchoredPosition.x * 0.1f);
			PseudoSingleton<FmodMusicController>.instance.SetSFXVolume(PseudoSingleton<GlobalGameData>.instance.currentData.sfxVolume);
		}
		// Only sound-effect mode plays a test sound at the new level; the menu select sound plays
		// in both modes.
		if (!this.isMusic)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.sfxVolumeTest, 1f, 1f);
		}
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuSelect, 1f, 1f);
		this.ShowVolumeText();
	}
	
	public void OnEnable()
	{
		if (PseudoSingleton<LevelController>.instance != null && PseudoSingleton<LevelController>.instance != null)
		{
			PausePopup.instance.snapshotEvent.stop(STOP_MODE.ALLOWFADEOUT);
		}
	}
	
	public void OnDisable()
	{
		if (PseudoSingleton<LevelController>.instance != null && PseudoSingleton<LevelController>.instance != null)
		{
			PausePopup.instance.snapshotEvent.start();
		}
		// Only main story games save the settings when the popup closes.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
		{
			PseudoSingleton<GlobalGameData>.instance.SaveData();
		}
	}
}
