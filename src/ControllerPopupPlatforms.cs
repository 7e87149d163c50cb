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
		// The handler removes itself when this popup closes; each enable adds one subscription.
		PopupManager.instance.popupClosedDelegate +=  ClosedPopup;
		pcScreen.gameObject.SetActive(true);
	}
	public void ClosedPopup (){
		// The detect window closing leaves this popup open: it waits for its own close.
		if (PopupManager.instance.currentPopups.Contains(GetComponent<PopupObject>())) return;
		PopupManager.instance.popupClosedDelegate -=  ClosedPopup;
		if (SceneManager.GetActiveScene().name == "TitleScreen"){
			// Skips saving if options were saved less than one second ago, yet still stamps the
			// time.
			if (Time.unscaledTime > OptionsPopup.lastOptionsSave + 1f){
			GlobalGameData.instance.SaveData();
			}
			OptionsPopup.lastOptionsSave = Time.unscaledTime;
		}
	}
}
