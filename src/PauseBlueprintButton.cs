/*
 * Pause-menu button that chooses crafting or blueprints depending on whether the player has at
 * least one PortableCrafting item. Start shows the matching label and icon. OnClick opens the
 * matching popup, checking the item again at click time.
 */
using UnityEngine;
public class PauseBlueprintButton : MonoBehaviour {
	public GameObject blueprintsPopup;
	public GameObject craftingPopup;
	public FText blueprintText, craftText;
	public GameObject blueprintIcon, craftIcon;
	public void Start () {
		if(Helpers.instance.PlayerHaveItem("PortableCrafting") > 0){ 
			craftText.gameObject.SetActive(true);
			craftIcon.gameObject.SetActive(true);
		}else{
			blueprintIcon.gameObject.SetActive(true);
			blueprintText.gameObject.SetActive(true);
		}
	}
	public void OnClick () {
		if(Helpers.instance.PlayerHaveItem("PortableCrafting") > 0){ 
			PopupManager.instance.AddPopup(craftingPopup, gameObject);
		}else{
			PopupManager.instance.AddPopup(blueprintsPopup, gameObject);
		}
	}
}
