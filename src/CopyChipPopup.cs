/*
 * Shows one button for each distinct chip the player owns and lets the player pick one to copy,
 * storing the choice in the static chipToCopy. Start clears chipToCopy and builds the buttons.
 * GenerateChipButtons removes duplicate names through GenerateChipList, clones the template button
 * for each chip, and links controller navigation between the buttons and the return button.
 * SelectedItem fills the description panel as the highlight moves. ClickedOnChip either starts a
 * dialogue that refuses the chip or opens a confirmation popup whose callback, ConfirmedChip,
 * writes the chosen name. Chips owned five or more times, or flagged canOnlyHaveOne, get a gray
 * tag and are refused.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CopyChipPopup : MonoBehaviour
{
    public GameObject itemButtonPrefab;
    public FText description;
    public GameObject returnButton;
    /// <summary>
    /// Distinct chip names, in the order each first appears in the player's chip list;
    /// GenerateChipList rebuilds it.
    /// </summary>
    public List<string> currentChips;
    /// <summary>
    /// Static, so the chosen name outlives this popup. It stays empty until ConfirmedChip runs, and
    /// both Start and ClickedOnChip reset it to empty.
    /// </summary>
    public static string chipToCopy;
    /// <summary>
    /// Name of the button the description panel currently shows, so selecting it again skips the
    /// lookups.
    /// </summary>
    private string lastItemName;
    /// <summary>
    /// Button of the last click. ConfirmedChip reads its name, and the refusal dialogues select it
    /// again when they finish.
    /// </summary>
    private GameObject previousClickedButton;
    [HideInInspector]
    public PortraitType myPortraitDirection;
    [HideInInspector]
    public GameObject myPortraitPrefab;
    public RectTransform window;

    public void Start()
    {
        // Reset first because the static value survives from earlier openings of the popup.
        chipToCopy = "";
        GenerateChipButtons();
    }

    public void GenerateChipList()
    {
        // Duplicates are skipped, so a player owning [A, B, A] gets the list [A, B] and one button
        // per name.
        currentChips = new List<string>();

        foreach (PlayerChipData playerChipData in PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips)
        {
            if (!currentChips.Contains(playerChipData.chipName))
            {
                currentChips.Add(playerChipData.chipName);
            }
        }
    }

    /// <summary>
    /// Counts every entry with this exact name, duplicates included: for [A, B, A] the count for A
    /// is 2, and a name not owned gives 0.
    /// </summary>
    public int HowManyChipsPlayerHave(string chipName)
    {
        int returnValue = 0;
        foreach (PlayerChipData playerChipData in PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips)
        {
            if (playerChipData.chipName == chipName)
            {
                returnValue = returnValue + 1;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Clones itemButtonPrefab under the template's own parent and activates each clone after
    /// setup. Child 1 holds the name text, child 2 the icon image and child 3 the count text.
    /// </summary>
    public void GenerateChipButtons()
    {
        GameObject previousItemButton = null;
        int i = 0;
        GenerateChipList();
        foreach (string chipName in currentChips)
        {
            GameObject chipButton = Instantiate(itemButtonPrefab, itemButtonPrefab.transform.parent);

            // The object name is the chip name; SelectedItem and ClickedOnChip read it back to
            // look up the chip.
            chipButton.gameObject.name = chipName;
            chipButton.transform.GetChild(1).GetComponent<FText>().regularTextCantBeBig = true;
            chipButton.transform.GetChild(1).GetComponent<FText>().fontID = 3;

            // Uses the same refusal test as ClickedOnChip (five or more copies, or
            // canOnlyHaveOne). It prefixes the name text with the [gray] tag before the translated
            // name is appended.
            if (HowManyChipsPlayerHave(chipName) >= 5 || PseudoSingleton<Helpers>.instance.GetChipObject(chipName).canOnlyHaveOne)
            {
                chipButton.transform.GetChild(1).GetComponent<FText>().text = "[gray]";
            }

            // Spaces are removed from the chip name to form the translation key, so a name "Big
            // Chip" looks up "BigChip".
            chipButton.transform.GetChild(1).GetComponent<FText>().text += TranslationSystem.FindTerm("ItemNames", chipName.Replace(" ", ""), false);

            if (HowManyChipsPlayerHave(chipName) >= 5 || PseudoSingleton<Helpers>.instance.GetChipObject(chipName).canOnlyHaveOne)
            {
                chipButton.transform.GetChild(3).GetComponent<FText>().text = "[gray]";
            }

            // The count text reads like "x3". ApplyText is called here for the count; the name
            // text is only assigned.
            chipButton.transform.GetChild(3).GetComponent<FText>().text += "x" + HowManyChipsPlayerHave(chipName);
            chipButton.transform.GetChild(3).GetComponent<FText>().ApplyText();
            var textPosition = chipButton.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition;

            // Shifts the name text right to clear wider icons: size 1 sets x to 20, size 2 to 27
            // and size 3 to 32. Any other size keeps the template's x.
            if (PseudoSingleton<Helpers>.instance.GetChipObject(chipName).chipSize == 1)
            {
                textPosition.x = 20;
            }
            if (PseudoSingleton<Helpers>.instance.GetChipObject(chipName).chipSize == 2)
            {
                textPosition.x = 27;
            }
            if (PseudoSingleton<Helpers>.instance.GetChipObject(chipName).chipSize == 3)
            {
                textPosition.x = 32;
            }
            chipButton.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = textPosition;

            chipButton.transform.GetChild(2).GetComponent<Image>().sprite = PseudoSingleton<Helpers>.instance.GetChipObject(chipName).itemMenuIcon;
            chipButton.transform.GetChild(2).GetComponent<Image>().color = PseudoSingleton<Helpers>.instance.GetChipObject(chipName).chipColor;
            // SetNativeSize makes the image match the sprite's pixel size, so icons of different
            // chip sizes keep their own dimensions.
            chipButton.transform.GetChild(2).GetComponent<Image>().SetNativeSize();

            // Unique chips get a glow sized to the chip: single by default, double or triple for
            // sizes 2 and 3. The glow is parented to the icon and centred on it.
            if (PseudoSingleton<Helpers>.instance.GetChipObject(chipName).canOnlyHaveOne)
            {
                GameObject glowToUse = PseudoSingleton<Lists>.instance.singleChipGlow;
                if (PseudoSingleton<Helpers>.instance.GetChipObject(chipName).chipSize == 2)
                {
                    glowToUse = PseudoSingleton<Lists>.instance.doubleChipGlow;
                }
                if (PseudoSingleton<Helpers>.instance.GetChipObject(chipName).chipSize == 3)
                {
                    glowToUse = PseudoSingleton<Lists>.instance.tripleChipGlow;
                }
                GameObject chipGlow = Instantiate(glowToUse, chipButton.transform.GetChild(2).GetComponent<Image>().transform);
                chipGlow.transform.localScale = Vector3.one;
                chipGlow.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                // Multiplying the Color by 1.5 scales all four channels, alpha included, so the
                // glow is brighter than the icon.
                chipGlow.GetComponent<Image>().color = PseudoSingleton<Helpers>.instance.GetChipObject(chipName).chipColor * 1.5f;
            }

            chipButton.GetComponent<TButtonNavigation>().reafirmNeighboors = true;
            // The first button becomes the return button's right and down neighbour and points up
            // to it. Each later button is chained below the one before, so buttons A, B give
            // return→A→B going down and B→A→return going up.
            if (previousItemButton == null)
            {
                returnButton.GetComponent<TButtonNavigation>().onRight = chipButton;
                returnButton.GetComponent<TButtonNavigation>().onDown = chipButton;
                chipButton.GetComponent<TButtonNavigation>().onUp = returnButton;
            }
            else
            {
                previousItemButton.GetComponent<TButtonNavigation>().onDown = chipButton;
                chipButton.GetComponent<TButtonNavigation>().onUp = previousItemButton;
            }
            // Every chip button leads left back to the return button.
            chipButton.GetComponent<TButtonNavigation>().onLeft = returnButton;
            previousItemButton = chipButton;

            chipButton.gameObject.SetActive(true);

            // Sets onRight again for the first button only; i counts the buttons created.
            if (i == 0)
            {
                returnButton.GetComponent<TButtonNavigation>().onRight = chipButton;
            }
            i = i + 1;
        }

    }

    public void SelectedItem(GameObject itemButton)
    {
        // The highlight can report the same button again, and comparing names avoids rebuilding
        // the same text.
        if (lastItemName == itemButton.gameObject.name)
        {
            return;
        }

        lastItemName = itemButton.gameObject.name;

        // originalText gets the translated name. The shown text gets the translated description
        // followed by the chip's addedDescription.
        description.originalText = TranslationSystem.FindTerm("ItemNames", itemButton.name.Replace(" ", ""), false);

        description.text = TranslationSystem.FindTerm("ItemDescriptions", itemButton.name.Replace(" ", ""), false) + " " + PseudoSingleton<Helpers>.instance.GetChipObject(itemButton.name).addedDescription;
        description.ApplyText();
    }

    /// <summary>
    /// Refusals are checked in order, the five-copy limit first and then canOnlyHaveOne. Each
    /// starts its own dialogue coroutine and leaves chipToCopy untouched.
    /// </summary>
    public void ClickedOnChip(GameObject chipButton)
    {
        previousClickedButton = chipButton;
        if (HowManyChipsPlayerHave(chipButton.gameObject.name) >= 5)
        {
            StartCoroutine("ChipMaxCoroutine");
            return;
        }
        else if (PseudoSingleton<Helpers>.instance.GetChipObject(chipButton.gameObject.name).canOnlyHaveOne)
        {
            StartCoroutine("ImpossibleChipCoroutine");
            return;
        }

        // Cleared before asking, so a cancelled confirmation leaves no choice set.
        chipToCopy = "";
        // Names ConfirmedChip as the method to run on this object when the player confirms.
        PseudoSingleton<PopupManager>.instance.ConfirmationPopup(this.gameObject, "ConfirmedChip", TranslationSystem.FindTerm("Terms", "AreYouSure", false));
    }

    public void ConfirmedChip()
    {
        // Reads the button saved by ClickedOnChip, so this runs only after a click that reached
        // the confirmation popup.
        chipToCopy = previousClickedButton.name;
        // Three ClosePopup calls are made back to back, each a separate request to the popup
        // manager.
        PseudoSingleton<PopupManager>.instance.ClosePopup();
        PseudoSingleton<PopupManager>.instance.ClosePopup();
        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }

    /// <summary>
    /// Moves the popup window 600 units up and disables Esc closing and the overlay while the
    /// dialogue runs. It then puts the window back at zero, re-enables both and returns focus to
    /// the refused button. ImpossibleChipCoroutine does the same with the impossibleChip line.
    /// </summary>
    IEnumerator ChipMaxCoroutine()
    {
        PseudoSingleton<TEventSystem>.instance.DeselectCurrentObject();

        window.anchoredPosition = Vector2.up * 600f;

        GetComponent<ClosePopupWithEsc>().enabled = false;
        PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(false);

        // Each dialogue step is awaited in turn, so the box is open before the line plays and the
        // line finishes before the box closes.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HarpieNPC", "maxChips", gameObject, myPortraitDirection, myPortraitPrefab, "Angry", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        window.anchoredPosition = Vector2.up * 0f;

        GetComponent<ClosePopupWithEsc>().enabled = true;
        PseudoSingleton<TEventSystem>.instance.SelectObject(previousClickedButton);
        PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(true);
    }

    IEnumerator ImpossibleChipCoroutine()
    {
        PseudoSingleton<TEventSystem>.instance.DeselectCurrentObject();

        window.anchoredPosition = Vector2.up * 600f;

        GetComponent<ClosePopupWithEsc>().enabled = false;
        PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(false);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HarpieNPC", "impossibleChip", gameObject, myPortraitDirection, myPortraitPrefab, "Angry", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        window.anchoredPosition = Vector2.up * 0f;

        GetComponent<ClosePopupWithEsc>().enabled = true;
        PseudoSingleton<TEventSystem>.instance.SelectObject(previousClickedButton);
        PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(true);
    }
}
