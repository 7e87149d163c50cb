/*
 * Shows the PC controls page when the controller popup opens and saves settings once it closes on
 * the title screen. OnEnable subscribes ClosedPopup to PopupManager's close event, and ClosedPopup
 * unsubscribes itself, so it runs once for each time the popup is enabled. Saves share the
 * OptionsPopup.lastOptionsSave timestamp, so a save is skipped if the last close was less than a
 * second ago.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ControllerPopupPlatforms : MonoBehaviour
{
	public GameObject switchScreen;
	public GameObject pcScreen;
	public GameObject singleJoycon;
	public GameObject doubleJoycon;
	public GameObject joyconR;
	public GameObject joyconL;
	public GameObject xboxScreen;
	public GameObject ps4Screen;
	public void OnEnable (){
		PopupManager.instance.popupClosedDelegate +=  ClosedPopup;
		pcScreen.gameObject.SetActive(true);
	}
	public void ClosedPopup (){
		PopupManager.instance.popupClosedDelegate -=  ClosedPopup;
		if (SceneManager.GetActiveScene().name == "TitleScreen"){
			// The timestamp is updated even when the save is skipped. For example, closes at 10.0,
			// 10.5 and 11.2 save only at 10.0, because each later close is within a second of the
			// one before it.
			if (Time.unscaledTime > OptionsPopup.lastOptionsSave + 1f){
			GlobalGameData.instance.SaveData();
			}
			OptionsPopup.lastOptionsSave = Time.unscaledTime;
		}
	}
}
