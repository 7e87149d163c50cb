/*
 * Handles a click on a blueprint: when a crafting popup is open, it checks the player's inventory
 * against this blueprint's recipe and then either fills that popup with the recipe or shows a
 * not-enough-materials message.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlueprintButton : MonoBehaviour
{

    public BlueprintsPopup myBlueprintsPopup;

    public void OnClick()
    {
        bool canConsume = false;
        foreach(PopupObject myPopup in PopupManager.instance.currentPopups)
        {
            if (myPopup.GetComponent<CraftingPopup>() != null)
            {
                canConsume = true;
            }
        }
        // Without an open CraftingPopup the click does nothing.
        if (!canConsume)
        {
            return;
        }

        // The recipe is looked up by this GameObject's name, and its four lines are flattened into
        // one list of material indices, where 0 marks an empty slot.
        CraftingRecipe myRecipe = Helpers.instance.GetItemObject(this.gameObject.name).myRecipe;

        List<int> materials = new List<int>();
        materials.AddRange(myRecipe.line1);
        materials.AddRange(myRecipe.line2);
        materials.AddRange(myRecipe.line3);
        materials.AddRange(myRecipe.line4);

        bool materialsOK = true;

        foreach (int itemIndex in materials)
        {
            if (itemIndex != 0)
            {
                Debug.Log("This item needs " + materials.FindAll(s => s.Equals(itemIndex)).Count + " " + Helpers.instance.GetMaterial(itemIndex).itemName);
                Debug.Log("you have " + Helpers.instance.PlayerHaveItem(Helpers.instance.GetMaterial(itemIndex).itemName));
                // Each index needs as many items as it appears in the list. Example: indices 3, 3
                // and 5 need two of material 3; holding one fails the check and stops the loop.
                if (Helpers.instance.PlayerHaveItem(Helpers.instance.GetMaterial(itemIndex).itemName) < materials.FindAll(s => s.Equals(itemIndex)).Count)
                {
                    materialsOK = false;
                    break;
                }
            }
        }

        if (materialsOK)
        {
            // Only the first crafting popup found is filled.
            foreach (PopupObject myPopup in PopupManager.instance.currentPopups)
            {
                if (myPopup.GetComponent<CraftingPopup>() != null)
                {
                    myPopup.GetComponent<CraftingPopup>().FillUsingThisRecipe(Helpers.instance.GetItemObject(this.gameObject.name).myRecipe);
                    return;
                }
            }
        }
        else
        {
            Debug.Log("Not enough materials!!");
            // On failure the recipe text is replaced with the translated message and moved, the
            // popup is marked as showing an error, and the fail animation and negative sound play.
            myBlueprintsPopup.recipeText.text = TranslationSystem.FindTerm("Terms", "NotEnoughMaterials");
            myBlueprintsPopup.recipeText.originalText = "";
            myBlueprintsPopup.recipeText.ApplyText(true);

            myBlueprintsPopup.recipeText.GetComponent<RectTransform>().anchoredPosition = new Vector3(-84.3f, -70f, 1);
            myBlueprintsPopup.showedErrorMessage = true;
            myBlueprintsPopup.FailAnimation();
            AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
        }
    }
}
