/*
 * Drives the menu button that opens the contacts popup. Each time it is enabled, it checks the
 * player data for at least one met NPC and the "FinishedFirstPart" flag. If either is missing, the
 * button is greyed out and marked inactive; otherwise it shows the translated "Contacts" label.
 * OnClick opens the popup only for an active, usable button and otherwise plays the negative menu
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ContactsButton : MonoBehaviour
{
	public FText myText;
	/// <summary>
	/// Once GreyOutButton sets this, OnClick refuses to open the popup.
	/// </summary>
	public bool buttonInactive;
	public GameObject contactsPopup;
	public void OnEnable (){//initialize button (check if it meets contition or not)
		bool found = false;
		foreach (NPCData nd in Helpers.instance.GetPlayerData().npcData){//search for any NPC that was met
			if (nd.met){
				found = true;
			}
		}
		// Both rules must hold: at least one NPC met and the first part of the story finished.
		if (!found || !Helpers.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart")){
			//didnt find, set button as deactivated
			GreyOutButton();
			return;
		}
		myText.text = TranslationSystem.FindTerm("Terms","Contacts");
		myText.originalText = "";
		myText.ApplyText(true,true,"",true);
	}
	/// <summary>
	/// Turns off the navigation's default colour so the dark, translucent normal colour stays. It
	/// shows a grey "?" label and darkens every direct child that has an Image.
	/// </summary>
	public void GreyOutButton(){
		buttonInactive = true;
		GetComponent<TButtonNavigation>().useDefaultNormalColor = false;
		GetComponent<TButtonNavigation>().normalColor = new Color(0,0,0,0.8f);
		GetComponent<Image>().color = GetComponent<TButtonNavigation>().normalColor;
		myText.text = "[gray]?";
		myText.originalText = "";
		myText.ApplyText(true,true,"",true);
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).GetComponent<Image>() != null)
			{
				transform.GetChild(i).GetComponent<Image>().color = new Color (0.15f,0.15f,0.15f);
			}
		}
	}
	public void OnClick (){
		// activeInHierarchy also blocks clicks while a parent object is hidden.
		if (this.gameObject.activeInHierarchy && !buttonInactive){
			PopupManager.instance.AddPopup(contactsPopup, this.gameObject);
		}else{
			AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
		}
	}
}
