/*
 * A material slot in the crafting popup that toggles on each click. An empty slot (materialIndex
 * 0) takes the popup's selected item if it is still available, shows its icon and lowers the
 * popup's count for it. A filled slot hands the item back to the count and clears itself. Both
 * changes reset the popup's usedBlueprint flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingTableButton : MonoBehaviour {

	public int materialIndex;
	public string materialName;

	public void OnClick() {
		if (materialIndex == 0) {
			if (string.IsNullOrEmpty(CraftingPopup.instance.selectedItem)) {
				return;
			}
			if (CraftingPopup.instance.ItemAvailable(CraftingPopup.instance.selectedItem)) {
				materialName = CraftingPopup.instance.selectedItem;

				transform.GetChild (0).GetComponent<Image> ().enabled = true;
				transform.GetChild (0).GetComponent<Image> ().sprite = Helpers.instance.GetItemObject (CraftingPopup.instance.selectedItem).itemMenuIcon;
				transform.GetChild (0).GetComponent<Image> ().SetNativeSize ();
				materialIndex = Helpers.instance.GetMaterialIndex (CraftingPopup.instance.selectedItem);
				CraftingPopup.instance.usedBlueprint = false;
				CraftingPopup.instance.DecreaseItem(materialName);
				return;
			}
		} else {
			if (materialName != "") {
				CraftingPopup.instance.usedBlueprint = false;
				CraftingPopup.instance.IncreaseItem(materialName);
			}
			materialIndex = 0;
			materialName = "";
			transform.GetChild (0).GetComponent<Image> ().enabled = false;
		}

	}
    
}
