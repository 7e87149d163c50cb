/*
 * Fills one row of the contacts list for a single NPC and handles its selection and clicks. SetNPC
 * writes the name, remaining time, location and affinity hearts from Helpers data, or a greyed
 * UNSIGHTED state once the NPC's time has run out, then places and sets up the portrait. Clicks go
 * back to the owning ContactsPopup: in kill mode they ask it to confirm a kill, and while a cheat
 * popup is open they zero the NPC's remaining hours and redraw the row. The other methods read
 * thisNPCName, which SetNPC sets, so SetNPC must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactButton : MonoBehaviour
{
	public ContactsPopup myContactsPopup;
	public FText npcName;
	public FText remainingTime;
	public FText location;
	public Transform heartsParent;
	public SpriteAnimations myAnimations;
	public Image myImage;
	/// <summary>
	/// Set by SetNPC and read by every other method to look the NPC up again.
	/// </summary>
	public string thisNPCName;
	public void SetNPC (string currentNPCName){
		thisNPCName = currentNPCName;
		// GrimReaperNPC never takes the greyed branch, whatever its remaining time.
		if (Helpers.instance.GetRemainingNPCTime(currentNPCName) <= 0 && currentNPCName != "GrimReaperNPC"){
			npcName.text = "[lightgray]" + TranslationSystem.FindTerm("NPCNames",currentNPCName);
			remainingTime.text = "[lightgray] UNSIGHTED";
			remainingTime.originalText = "";
			myAnimations.GetComponent<Image>().color = Color.black;
			transform.GetChild(1).GetComponent<Image>().color = Color.grey;
			// Both labels are moved to y = 0 so they sit centred once hearts and location are
			// hidden.
			remainingTime.GetComponent<RectTransform>().anchoredPosition = new Vector2(remainingTime.GetComponent<RectTransform>().anchoredPosition.x,0);
			npcName.GetComponent<RectTransform>().anchoredPosition = new Vector2(npcName.GetComponent<RectTransform>().anchoredPosition.x,0);
			heartsParent.gameObject.SetActive(false);
			location.gameObject.SetActive(false);
			remainingTime.gameObject.SetActive(false);
			remainingTime.gameObject.SetActive(true);
		}else{
			//everything seems fine.. just set stuff
			npcName.text = TranslationSystem.FindTerm("NPCNames",currentNPCName);
			remainingTime.text = Helpers.instance.GetNPCTimeString(currentNPCName);
			if (currentNPCName == "IrisNPC")
			{
				// IrisNPC's location is always the room the player is in, not a stored value.
				location.text = TranslationSystem.FindTerm("RoomNames", MapManager.instance.playerRoom.sceneName);
			}else{
				if (!string.IsNullOrEmpty(Helpers.instance.GetNPCData(currentNPCName).location))
				{
					location.text = TranslationSystem.FindTerm("RoomNames", Helpers.instance.GetNPCData(currentNPCName).location);
				}else{
					// An empty stored location shows as "???" rather than a failed term lookup.
					location.text = "???";
				}
			}
			// The first affinity hearts get the full sprite and the rest get the empty one. For
			// example, affinity 3 with five heart children gives three full and two empty. An
			// affinity of zero or less leaves all of them empty.
			for (int i = 0; i < heartsParent.childCount; i++)
			{
				if (i < Helpers.instance.GetNPCData(currentNPCName).affinity)
				{
					heartsParent.GetChild(i).GetComponent<Image>().sprite = myContactsPopup.heartFullSprite;
				}else{
					heartsParent.GetChild(i).GetComponent<Image>().sprite = myContactsPopup.heartEmptySprite;
				}
			}
			// This runs after the hearts are filled, so hidden hearts still hold the right
			// sprites.
			if (Helpers.instance.GetNPCObject(currentNPCName).dontShowHearts){
				heartsParent.gameObject.SetActive(false);
			}
		}

		SetCustomImagePosition();

		// Shows the first idle frame and hands the whole idle set to the "Idle" animation;
		// idleSprites must not be empty.
		myImage.sprite = Helpers.instance.GetNPCObject(currentNPCName).idleSprites[0];
		myAnimations.GetAnimation("Idle").sprites = Helpers.instance.GetNPCObject(currentNPCName).idleSprites;
		// Sizes the image to the sprite so that the offsets from SetCustomImagePosition line up.
		myImage.SetNativeSize();
	}
	/// <summary>
	/// Sets per-NPC portrait offsets by name; NPCs not listed keep the prefab position. The entries
	/// that set localScale to (-1,1,1) mirror the portrait horizontally.
	/// </summary>
	public void SetCustomImagePosition(){
		if (thisNPCName == "VanaNPC"){
			myImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(20,-9);
		}
		if (thisNPCName == "ElisaNPC"){
			myImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(18,-7);
		}		
		if (thisNPCName == "IrisNPC"){
			myImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(18,2);
		}		
		if (thisNPCName == "ClaraNPC"){
			myImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(19.5f,-6);
			myImage.GetComponent<RectTransform>().localScale = new Vector3(-1,1,1);
		}		
		if (thisNPCName == "GrandmaNPC"){
			myImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(21.5f,-15f);
			myImage.GetComponent<RectTransform>().localScale = new Vector3(-1,1,1);
		}		
		if (thisNPCName == "WeaponShopNPC"){
			myImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(23.5f,-8);
			myImage.GetComponent<RectTransform>().localScale = new Vector3(-1,1,1);
		}						
		if (thisNPCName == "GrimReaperNPC"){
			// This offset is relative, unlike the others, so each call lowers the portrait by
			// another 8 units.
			myImage.GetComponent<RectTransform>().anchoredPosition += Vector2.up * -8; 
		}				
		if (thisNPCName == "HarpieNPC"){
			myImage.GetComponent<RectTransform>().anchoredPosition += Vector2.up * -8; 
		}				
		if (thisNPCName == "GabiNPC"){
			myImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(22f, -18f); 
		}				
	}
	/// <summary>
	/// The portrait animates only while the row is selected.
	/// </summary>
	public void OnSelect (){
		myAnimations.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle",true);
	}
	public void OnDeselect (){
		myAnimations.GetComponent<SpriteAnimator>().StopAllAnimations();
		// Stopping leaves whatever frame was showing, so the first idle frame is put back.
		myImage.sprite = Helpers.instance.GetNPCObject(thisNPCName).idleSprites[0];
	}
	/// <summary>
	/// Cases are checked in order. A non-reaper NPC in kill mode with time left goes straight to
	/// confirmation. Any NPC with no time left (other than GrimReaperNPC) gets the negative sound.
	/// Because of those two early returns, the final kill-mode branch is reached only by
	/// GrimReaperNPC.
	/// </summary>
	public void OnClick (){
		if (thisNPCName != "GrimReaperNPC"){
			if (myContactsPopup.killMode && Helpers.instance.GetRemainingNPCTime(thisNPCName) > 0){
				myContactsPopup.ConfirmKillOn(thisNPCName);
				return;
			}
			if (IsCheatMode()){
				// The cheat zeroes the NPC's hours, except that IrisNPC keeps 1 hour once the
				// player data holds "Iris". SetNPC then redraws the row in its new state.
				Helpers.instance.GetNPCData(thisNPCName).remainingHours = 0;
				if (thisNPCName == "IrisNPC" && Helpers.instance.GetPlayerData().dataStrings.Contains ("Iris")){
					Helpers.instance.GetNPCData(thisNPCName).remainingHours = 1;
				}
				SetNPC(thisNPCName);
			}
		}
		if (Helpers.instance.GetRemainingNPCTime(thisNPCName) <= 0 && thisNPCName != "GrimReaperNPC"){
			AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
			return;
		}		
		if (myContactsPopup.killMode){
			myContactsPopup.ConfirmKillOn(thisNPCName);
		}
	}
	/// <summary>
	/// Unity names instantiated prefab copies "Name(Clone)", so this finds an open instance of the
	/// CheatPopup prefab among the current popups. It logs on every call.
	/// </summary>
	public bool IsCheatMode (){
		foreach (PopupObject go in PopupManager.instance.currentPopups){
			if (go.gameObject.name == "CheatPopup(Clone)"){
				Debug.Log ("I'm in cheat mode");
				return true;
			}
		}
		Debug.Log ("I'm NOOOOT in cheat mode");
		return false;
	}
}
