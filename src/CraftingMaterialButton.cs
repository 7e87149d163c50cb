/*
 * Drives one slot in a crafting material list, showing an item's icon on child 0 and the player's
 * count on child 2, or an eraser icon instead. InitiateButton reads the held count, IncreaseQuanty
 * and DecreaseQuanty change it locally, and each redraws through ShowQuanty. Clicking passes the
 * slot's itemName to the crafting popup as its selection.
 */
using UnityEngine;

public class CraftingMaterialButton : MonoBehaviour
{
	public string itemName;
	public int quanty;

	public Sprite eraserButton;

    public void InitiateButton(string materialName)
    {
		gameObject.SetActive(true);

		gameObject.name = materialName;
		itemName = materialName;

		transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled = true;
		transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Helpers.instance.GetItemObject(materialName).itemMenuIcon;
		transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().SetNativeSize();


		quanty = Helpers.instance.PlayerHaveItem(materialName);
		ShowQuanty();
    }

	public void InitiateEraserButton()
	{
		gameObject.SetActive(true);

		gameObject.name = "Eraser";

		transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().enabled = true;
		transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = eraserButton;
		transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().SetNativeSize();

		// The eraser slot leaves quanty unchanged and does not redraw the count text.
		itemName = "Eraser";
	}

	public void ShowQuanty()
	{
		transform.GetChild(2).GetComponent< FText>().fontID = 3;
		transform.GetChild(2).GetComponent<FText>().originalText = "";
		// For example, a count of 3 shows "x3" on a white icon, while 0 shows "x0" on a grey one.
		transform.GetChild(2).GetComponent<FText>().text = "x" + quanty.ToString();
		transform.GetChild(2).GetComponent<FText>().ApplyText(true, true, "", true);

		if(quanty == 0)
		{
			transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.grey;
		}
		else
		{
			transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.white;
		}
		
	}

	public void IncreaseQuanty()
	{
		quanty += 1;
		ShowQuanty();
	}

	public void DecreaseQuanty()
	{
		quanty -= 1;
		ShowQuanty();
	}

	public void OnClick()
	{
		// An eraser slot passes "Eraser" as the selected item.
		CraftingPopup.instance.selectedItem = itemName;
		CraftingPopup.instance.HighlightSelectedMaterial();
	}
}
