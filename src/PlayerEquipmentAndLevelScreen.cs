/*
 * Shows one player's equipped sword and gun on an equipment screen. OnEnable stores the static
 * instance. It picks the player index: TButtonNavigation.myPlayer when two players are set,
 * otherwise 0. It passes that index to CharacterCloseupEquipments and fills the sword and gun
 * labels from weapon slots 0 and 1 of that player's equip data. SetCorrectEquipmentLabels needs a
 * label parent whose children are the name text (0), the icon image (1) and the stats text (2).
 * SelectedEquipButton records the chosen slot in EquipmentPopup statics.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PlayerEquipmentAndLevelScreen : MonoBehaviour
{
    public static PlayerEquipmentAndLevelScreen instance;
    public int playerNum;
    public Transform swordLabel;
    public Transform gunLabel;
    public FText weapon0;
    public FText weapon1;
    public FText playerText;

    public void OnEnable()
    {
        instance = this;
        // The heading only shows in two-player mode. For index 1 it reads the translated Player
        // term plus " 2".
        if ((PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2))
        {
            this.playerNum = TButtonNavigation.myPlayer;
            this.playerText.gameObject.SetActive(true);
            playerText.maxCaracters = 9999;
            playerText.text = (TranslationSystem.FindTerm("Terms", "Player") + (" " + (this.playerNum + 1).ToString()));
            playerText.ApplyText(true, true, "");
        }
        else
        {
            this.playerNum = 0;
            this.playerText.gameObject.SetActive(false);
        }
        // The index is set before UpdateEquipment so the closeup shows the same player as this
        // screen.
        CharacterCloseupEquipments.playerNum = this.playerNum;
        if ((CharacterCloseupEquipments.instance != null))
        {
            CharacterCloseupEquipments.instance.UpdateEquipment();
        }
        weapon0.text = "[sword]";
        weapon0.targetPlayerButton = playerNum;
        weapon0.ApplyText(true, false, "");
        weapon1.text = "[gun]";
        weapon1.targetPlayerButton = playerNum;
        weapon1.ApplyText(true, false, "");
        this.SetCorrectEquipmentLabels(this.swordLabel, PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[this.playerNum].weapons[0], EquipmentClass.Melee);
        this.SetCorrectEquipmentLabels(this.gunLabel, PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[this.playerNum].weapons[1], EquipmentClass.Gun);
        // Slot 1 is passed before slot 0. If each call moves its weapon to the top, the sword from
        // slot 0 ends above the gun.
        PseudoSingleton<Helpers>.instance.PutWeaponAtTopOfTheList(PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[this.playerNum].weapons[1]);
        PseudoSingleton<Helpers>.instance.PutWeaponAtTopOfTheList(PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[this.playerNum].weapons[0]);
    }


    public void SetCorrectEquipmentLabels(Transform labelParent, string equipmentName, EquipmentClass equipClass, bool isPlayerItem = true)
    {
        if ((equipClass == EquipmentClass.Armor))
        {
            // The translation key is the item name with spaces removed. For example, "Long Sword"
            // looks up LongSword under ItemNames.
            labelParent.transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("ItemNames", equipmentName.Replace(" ", ""));
            labelParent.transform.GetChild(0).GetComponent<FText>().text = labelParent.transform.GetChild(0).GetComponent<FText>().text + PseudoSingleton<Helpers>.instance.GetEquipmentData(equipmentName).UpgradeLabel();
            labelParent.transform.GetChild(0).GetComponent<FText>().originalText = "";
            labelParent.transform.GetChild(0).GetComponent<FText>().ApplyText(true, true, "");
            labelParent.transform.GetChild(1).GetComponent<Image>().sprite = PseudoSingleton<Helpers>.instance.GetArmorObject(equipmentName).itemMenuIcon;
            labelParent.transform.GetChild(1).GetComponent<Image>().SetNativeSize();
            // Armor has no stats line, so child 2 is hidden instead of filled.
            labelParent.transform.GetChild(2).gameObject.SetActive(false);
        }
        else
        {
            labelParent.transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("ItemNames", equipmentName.Replace(" ", ""));
            // Upgrade labels and current-level stats come from the player's equipment data.
            // Non-player items show the name only, with stats at level 0.
            if (isPlayerItem)
            {
                labelParent.transform.GetChild(0).GetComponent<FText>().text = labelParent.transform.GetChild(0).GetComponent<FText>().text + PseudoSingleton<Helpers>.instance.GetEquipmentData(equipmentName).UpgradeLabel();
            }
            labelParent.transform.GetChild(0).GetComponent<FText>().ApplyText(true, true, "");
            labelParent.transform.GetChild(0).GetComponent<FText>().originalText = "";
            // The stats text uses font 0 with the regular font and font 3 otherwise.
            if (PseudoSingleton<Helpers>.instance.UsingRegularFont())
            {
                labelParent.transform.GetChild(2).GetComponent<FText>().fontID = 0;
            }
            else
            {
                labelParent.transform.GetChild(2).GetComponent<FText>().fontID = 3;
            }
            if (isPlayerItem)
            {
                labelParent.transform.GetChild(2).GetComponent<FText>().text = PseudoSingleton<Helpers>.instance.GetWeaponObject(equipmentName).WeaponStatsLabel(PseudoSingleton<Helpers>.instance.GetEquipmentData(equipmentName).currentLevel);
            }
            else
            {
                labelParent.transform.GetChild(2).GetComponent<FText>().text = PseudoSingleton<Helpers>.instance.GetWeaponObject(equipmentName).WeaponStatsLabel(0);
            }
            labelParent.transform.GetChild(2).GetComponent<FText>().originalText = "";
            labelParent.transform.GetChild(2).GetComponent<FText>().ApplyText(true, true, "");
            labelParent.transform.GetChild(1).GetComponent<Image>().sprite = PseudoSingleton<Helpers>.instance.GetWeaponObject(equipmentName).itemMenuIcon;
            labelParent.transform.GetChild(1).GetComponent<Image>().SetNativeSize();
        }
    }

    /// <summary>
    /// The slot is chosen by the button GameObject's name. Armor sets only the class and leaves
    /// selectedItemIndex as it was. Any other name changes nothing.
    /// </summary>
    public void SelectedEquipButton(GameObject button)
    {
        if ((button.name == "Sword"))
        {
            EquipmentPopup.selectedEquipmentClass = EquipmentClass.Melee;
            EquipmentPopup.selectedItemIndex = 0;
        }
        if ((button.name == "Gun"))
        {
            EquipmentPopup.selectedEquipmentClass = EquipmentClass.Gun;
            EquipmentPopup.selectedItemIndex = 1;
        }
        if ((button.name == "Armor"))
        {
            EquipmentPopup.selectedEquipmentClass = EquipmentClass.Armor;
        }
    }
}
