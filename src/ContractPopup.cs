/*
 * Shows a scrollable contract image in the current language and records whether the player accepts
 * it. Start picks the language's sprite, sizes the image to it and places it at the top. Each
 * Update, stick or mouse-wheel input sets a scroll speed that fades out quickly. The content is
 * kept between the top and the point where its bottom meets the mask's bottom, and an arrow is
 * hidden at whichever end has been reached. Agree and Disagree both mark the info as seen and
 * store the choice before closing the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ContractPopup : MonoBehaviour
{	
	public RectTransform maskRect;
	public Image maskImage;
	public RectTransform contractRect;
	public Image contractImage;
	public Image topArrow;
	public Image bottomArrow;
	/// <summary>
	/// Signed scroll speed factor: positive moves the contract up (reading further down), negative
	/// moves it back; 0 means still.
	/// </summary>
	float contractDirection;
	public float contractSpeed;
	public Sprite englishContract;
	public Sprite portugueseContract;
	public Sprite spanishContract;
	public Sprite germanContract;
	public Sprite frenchContract;
	public Sprite chineseContract;
	public Sprite koreanContract;
	public Sprite japaneseContract;
	public void Start (){
		
		// A language missing from this list keeps the sprite already on the image.
		if (GlobalGameData.instance.currentData.language == Languages.English){
			contractImage.sprite = englishContract;
		}
		if (GlobalGameData.instance.currentData.language == Languages.Portuguese){
			contractImage.sprite = portugueseContract;
		}
		if (GlobalGameData.instance.currentData.language == Languages.Spanish){
			contractImage.sprite = spanishContract;
		}
		if (GlobalGameData.instance.currentData.language == Languages.German){
			contractImage.sprite = germanContract;
		}
		if (GlobalGameData.instance.currentData.language == Languages.French){
			contractImage.sprite = frenchContract;
		}
		if (GlobalGameData.instance.currentData.language == Languages.Chinese){
			contractImage.sprite = chineseContract;
		}
		if (GlobalGameData.instance.currentData.language == Languages.Korean){
			contractImage.sprite = koreanContract;
		}
		if (GlobalGameData.instance.currentData.language == Languages.Japanese){
			contractImage.sprite = japaneseContract;
		}
		// The native size sets contractRect.sizeDelta, which Update uses for the lower scroll
		// limit.
		contractImage.SetNativeSize();
		contractRect.anchoredPosition = Vector2.zero;
	}
	public void Update (){
		// The speed fades by 50 per second, so a value of 1 reaches 0 in 0.02 s. It keeps moving
		// only while input is held or the wheel keeps turning.
		contractDirection = Mathf.MoveTowards(contractDirection,0,Time.unscaledDeltaTime * 50);
		if (GlobalInputManager.instance.inputData.GetInputProfile(0).VerticalAxisInterface() < -0.5f || Input.mouseScrollDelta.y < 0) {
			contractDirection = 1;
		}
		if (GlobalInputManager.instance.inputData.GetInputProfile(0).VerticalAxisInterface() > 0.5f || Input.mouseScrollDelta.y > 0){
			contractDirection = -1;
		}
		if (Input.mouseScrollDelta.y != 0){
			// Wheel input triples the speed, so one notch sets ±3, which fades out in about 0.06
			// s.
			contractDirection *= 3;
		}
		// At or above the top, scrolling further up is cancelled and the content eases back to
		// zero at 5 units per second.
		if (contractRect.anchoredPosition.y <= 0){
			if (topArrow.enabled){
				topArrow.enabled = false;
			}
			if (contractDirection < 0){
				contractDirection = 0;
			}
			contractRect.anchoredPosition = Vector2.MoveTowards(contractRect.anchoredPosition,Vector3.zero,5 * Time.unscaledDeltaTime);
		}else{
			if (!topArrow.enabled){
				topArrow.enabled = true;
			}
		}
		// The lower limit is the contract height minus the mask height. For example, 1000 − 300
		// gives a largest y of 700.
		if (contractRect.anchoredPosition.y >= contractRect.sizeDelta.y - maskRect.sizeDelta.y){
			if (bottomArrow.enabled){
				bottomArrow.enabled = false;
			}
			if (contractDirection > 0){
				contractDirection = 0;
			}
			contractRect.anchoredPosition = Vector2.MoveTowards(contractRect.anchoredPosition,Vector2.up * (contractRect.sizeDelta.y - maskRect.sizeDelta.y),5 * Time.unscaledDeltaTime);
		}else{
			if (!bottomArrow.enabled){
				bottomArrow.enabled = true;
			}
		}
		// Movement uses unscaled time, so it still scrolls while the game's time scale is 0.
		if (contractDirection != 0){
			contractRect.anchoredPosition += Vector2.up * contractDirection * contractSpeed * Time.unscaledDeltaTime;
		}
	}
	public void Agree (){
		GlobalGameData.instance.currentData.seenGamesightInfo = true;
		GlobalGameData.instance.currentData.acceptedGamesight = true;
		// Choices are written to disk at once only from the title screen or in the main
		// story.
		if (SceneManager.GetActiveScene().name == "TitleScreen" || Helpers.instance.GetPlayerData().gameType == GameType.MainStory){
			GlobalGameData.instance.SaveData();
		}
		PopupManager.instance.ClosePopup();
	}
	/// <summary>
	/// Same steps as Agree, but stores a refusal.
	/// </summary>
	public void Disagree (){
		GlobalGameData.instance.currentData.seenGamesightInfo = true;
		GlobalGameData.instance.currentData.acceptedGamesight = false;
		if (SceneManager.GetActiveScene().name == "TitleScreen" || Helpers.instance.GetPlayerData().gameType == GameType.MainStory){
			GlobalGameData.instance.SaveData();
		}
		PopupManager.instance.ClosePopup();
	}
}
