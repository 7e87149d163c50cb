/*
 * Builds the contacts list and runs the kill-target flow. On Start it clones npcButtonPrefab once
 * for each listed NPC and chains the clones for up/down navigation under the return button.
 * EnableKillMode turns on killMode, which ContactButton.OnClick checks. A chosen name is stored in
 * lastNpcName and a confirmation popup is opened; ConfirmedKill then passes that name to the
 * GrimReaperNPC instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;

public class ContactsPopup : MonoBehaviour
{
	/// <summary>
	/// ContactButton reads these two sprites to draw its affinity hearts.
	/// </summary>
	public Sprite heartFullSprite;
	public Sprite heartEmptySprite;
	public GameObject npcButtonPrefab;
	public GameObject returnButton;
	public GameObject killTitle;
	public bool killMode;
	public string lastNpcName;
	void Start (){
		GenerateNPCButtons();
	}
	public void EnableKillMode (){
		killMode = true;
		killTitle.gameObject.SetActive(true);
	}
	public  void ConfirmKillOn (string npcName){
		// lastNpcName holds the target until ConfirmedKill runs. The confirmation popup receives
		// this object and the name "ConfirmedKill".
		lastNpcName = npcName;
		PopupManager.instance.ConfirmationPopup(this.gameObject,"ConfirmedKill",TranslationSystem.FindTerm("Terms","AreYouSure"),false,false);
	}
	public void ConfirmedKill (){
		// Without a GrimReaperNPC instance, confirming does nothing and no popup is closed.
		if (GrimReaperNPC.instance != null){
			GrimReaperNPC.instance.KillNPC(lastNpcName);
			PopupManager.instance.ClosePopup();
			PopupManager.instance.ClosePopup();
		}
	}
	public bool isTalkingWithGrimReaperNPC() {
		if (GrimReaperNPC.instance != null && GrimReaperNPC.instance.confirmedKill) {
			return true;
		}else{
			return false;
		}
	}
	public void GenerateNPCButtons (){
		GameObject previousButton = null;
		foreach (NPCData nd in Helpers.instance.GetPlayerData().npcData){
			// An NPC is listed if it has been met and is not flagged dontShowOnList. GrimReaperNPC
			// is left out only when all three hold: a confirmed kill is in progress with the
			// reaper, the entry is the reaper itself, and the player data holds "KilledNPC".
			if (nd.met && (!Helpers.instance.GetNPCObject(nd.npcName).dontShowOnList) && ((!isTalkingWithGrimReaperNPC() || nd.npcName != "GrimReaperNPC" || !Helpers.instance.GetPlayerData().dataStrings.Contains("KilledNPC")))){
				// Clones sit under the prefab's own parent. They are shown only after they are set
				// up.
				GameObject npcObj = Instantiate(npcButtonPrefab,npcButtonPrefab.transform.parent);
				npcObj.gameObject.name = nd.npcName;
				npcObj.GetComponent<ContactButton>().SetNPC(nd.npcName);
				npcObj.GetComponent<TButtonNavigation>().reafirmNeighboors = true;
				// For example, with NPCs A and B, the return button points right and down to A,
				// A's up points to the return button, A's down points to B, and B's up points to
				// A. The last button's onDown is not set here.
				if (previousButton == null)
				{
					returnButton.GetComponent<TButtonNavigation>().onRight = npcObj;
					returnButton.GetComponent<TButtonNavigation>().onDown = npcObj;
					npcObj.GetComponent<TButtonNavigation>().onUp = returnButton;
				}else{
					previousButton.GetComponent<TButtonNavigation>().onDown = npcObj;
					npcObj.GetComponent<TButtonNavigation>().onUp = previousButton;
				}
				npcObj.GetComponent<TButtonNavigation>().onLeft = returnButton;
				npcObj.gameObject.SetActive(true);
				previousButton = npcObj;
			}
		}
	}
}
