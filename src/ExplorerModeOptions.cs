/*
 * Shows the explorer assist options menu, whose buttons toggle the slow time, easier combat,
 * invincibility and stamina assists in the player data and relabel themselves with On or Off.
 * Opened from a level, it pauses the game and keeps it paused until it is destroyed. When the
 * static showWarningScreen flag is set, it becomes a warning screen instead, with only the slow
 * time option and a confirm button. OnEnable picks the mode before Start builds the labels, so
 * both see the same warningScreenMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExplorerModeOptions : MonoBehaviour
{	
	[SerializeField]
	public FText slowTimeButtonText;

	[SerializeField]
	public FText easierCombatButtonText;

	[SerializeField]
	public FText invincibilityButtonText;

	[SerializeField]
	public FText staminaButtonText;

	[SerializeField]
	public GameObject confirmButton;

	/// <summary>
	/// Cleared on each OnEnable and set only by ClickedOnConfirm, so it tells whether the latest
	/// menu was closed through confirm.
	/// </summary>
	public static bool confirmedExplorerOptions;

	public TButtonNavigation returnButton;

	public RectTransform window;
	public FText title;
	public FText warningMessage1;
	public FText warningMessage2;
	public FText warningMessage3;
	public FText warningMessage4;

	public bool warningScreenMode;
	/// <summary>
	/// A one-shot request: OnEnable copies it into warningScreenMode and clears it, so only the
	/// next menu opened shows the warning layout.
	/// </summary>
	public static bool showWarningScreen;

	public void OnEnable(){
		ExplorerModeOptions.confirmedExplorerOptions = false;
		
		if(ExplorerModeOptions.showWarningScreen){
			this.warningScreenMode = true;
		}
		ExplorerModeOptions.showWarningScreen = false;

		if(!this.warningScreenMode){
			if(PseudoSingleton<LevelController>.instance != null){
				gameTime.pauseGame();
				AudioController.PausePausableSounds();
				base.StartCoroutine("ForcePause");
			}
		}else{
			// The warning layout makes confirm the starting selection, hides three assist buttons
			// and links slow time and confirm directly for up and down navigation, because the
			// hidden buttons no longer sit between them.
			this.returnButton.startSelected = false;
			this.confirmButton.GetComponent<TButtonNavigation>().startSelected = true;
			this.staminaButtonText.transform.parent.gameObject.SetActive(false);
			this.invincibilityButtonText.transform.parent.gameObject.SetActive(false);
			this.easierCombatButtonText.transform.parent.gameObject.SetActive(false);
			this.slowTimeButtonText.transform.parent.GetComponent<TButtonNavigation>().onDown = this.confirmButton;
			this.confirmButton.GetComponent<TButtonNavigation>().onUp = this.slowTimeButtonText.transform.parent.gameObject;
			this.staminaButtonText.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(65f, -42f);
			this.window.sizeDelta = new Vector2(350,this.window.sizeDelta.y);
			this.title.gameObject.SetActive(false);
			this.warningMessage1.gameObject.SetActive(true);
			this.warningMessage2.gameObject.SetActive(true);
			this.warningMessage3.gameObject.SetActive(true);
			this.warningMessage4.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Calls pauseGame again every 0.2 seconds of unscaled time, so the game stays paused while the
	/// menu is open even if something else unpauses it.
	/// </summary>
	private IEnumerator ForcePause()
	{
		for(;;){
			yield return gameTime.IndependentWaitSeconds(0.2f);
			gameTime.pauseGame();
		}
	}
	public void ClickedOnConfirm(){
		ExplorerModeOptions.confirmedExplorerOptions = true;
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}
	public void OnDestroy(){
		// Resumes sounds and time only inside a level, with no other popup still open and outside
		// warning mode, which matches the case in which OnEnable paused.
		if(PseudoSingleton<LevelController>.instance != null && PseudoSingleton<PopupManager>.instance.currentPopups.Count <= 0)
		{	
			if(!warningScreenMode){
				AudioController.UnpausePausableSounds();
				gameTime.unpauseGame();
			}
		}
	}
	public void Start(){
		this.CheckTimeButtonText();
		this.CheckCombatButtonText();
		this.CheckInvincibilityButtonText();
		this.CheckStaminaButtonText();
		// Inside a level, the normal menu closes without confirm, so the confirm button is hidden
		// there.
		if(PseudoSingleton<LevelController>.instance != null && !warningScreenMode){
			this.confirmButton.gameObject.SetActive(false);
		}
		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
	}
	public void DisableTimers(){
		// Called by name from the confirmation popup opened in ClickedOnTime; it flips the time
		// assist, sets difficulty to Easy and closes the menu through confirm.
		PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = !PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist;
		PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Easy;
		ClickedOnConfirm();
	}
	public void ClickedOnTime(){
		if(warningScreenMode){
			PseudoSingleton<PopupManager>.instance.ConfirmationPopup(this.gameObject, "DisableTimers", TranslationSystem.FindTerm("Terms", "SlowTime", false) + "\n" + TranslationSystem.FindTerm("Terms", "AreYouSure", false), false, false, null, true, "");
		}else{
			// Every toggle sets difficulty to Easy, whether the assist was just turned on or off.
			PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = !PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist;
			PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Easy;
			CheckTimeButtonText();
		}
	}
	public void ClickedOnCombat(){
		PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist = !PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist;
		PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Easy;
		CheckCombatButtonText();
	}
	public void ClickedOnInvincibility(){
		PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist = !PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist;
		PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Easy;
		CheckInvincibilityButtonText();
	}
	public void ClickedOnStamina(){
		PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist = !PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist;
		PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Easy;
		CheckStaminaButtonText();
	}
	public void CheckTimeButtonText(){
		// originalText is cleared before the label is rebuilt; in warning mode the label has no On
		// or Off suffix because the button leads to a confirmation rather than showing a state.
		this.slowTimeButtonText.originalText = "";
		this.slowTimeButtonText.text = "[white]" + TranslationSystem.FindTerm("Terms", "SlowTime", false);
		if(!this.warningScreenMode){
			if(PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist){
				this.slowTimeButtonText.text += " - [green]On";
			}else{
				this.slowTimeButtonText.text += " - [gray]Off";
			}
		}
		this.slowTimeButtonText.ApplyText(true, true, "", true);
	}
	public void CheckCombatButtonText(){
		this.easierCombatButtonText.originalText = "";
		this.easierCombatButtonText.text = "[white]" + TranslationSystem.FindTerm("Terms", "EasierCombat", false);
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist){
			this.easierCombatButtonText.text += " - [green]On";
		}else{
			this.easierCombatButtonText.text += " - [gray]Off";
		}
		this.easierCombatButtonText.ApplyText(true, true, "", true);
	}
	public void CheckInvincibilityButtonText(){
		this.invincibilityButtonText.originalText = "";
		this.invincibilityButtonText.text = "[white]" + TranslationSystem.FindTerm("Terms", "Invincibility", false);
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist){
			this.invincibilityButtonText.text += " - [green]On";
		}else{
			this.invincibilityButtonText.text += " - [gray]Off";
		}
		this.invincibilityButtonText.ApplyText(true, true, "", true);
	}
	public void CheckStaminaButtonText(){
		this.staminaButtonText.originalText = "";
		this.staminaButtonText.text = "[white]" + TranslationSystem.FindTerm("Terms", "MoreStamina", false);
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist){
			this.staminaButtonText.text += " - [green]On";
		}else{
			this.staminaButtonText.text += " - [gray]Off";
		}
		this.staminaButtonText.ApplyText(true, true, "", true);
	}
}
