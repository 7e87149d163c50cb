/*
 * Keeps one player's syringe HUD in step with the stored syringe charge. AddSyringeValue scales a
 * gain by several multipliers, adds it to currentSyringe for playerNum, clamps the total to the
 * number of Syringe items owned, and calls UpdateBar. UpdateBar shows the bar only when it applies
 * and turns on one icon per owned syringe. SetSyringeFills then splits the charge across the
 * permanent icons, and ShowSyringePercentage labels the first icon that is not full.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

//SyringeController
public class SyringeController : MonoBehaviour
{
    //Variables
    public int playerNum;
    public GameObject healTutorial;
    public GameObject[] permanentSyringes;
    public GameObject[] disposableSyringes;
    public Transform syringeGrid;
    string percentageString;


    public void UpdateBar()
    {
        VerifyBarExistance();

        Helpers.DisableAllChild(syringeGrid);

      
        // Icons are enabled by index up to the owned count, so each array must be at least as long
        // as the matching item count.
        for (int i = 0; i < Helpers.instance.PlayerHaveItem("Syringe"); i++)
        {
            permanentSyringes[i].SetActive(true);
        }
        for (int i = 0; i < Helpers.instance.PlayerHaveItem("DisposableSyringe"); i++)
        {
            disposableSyringes[i].SetActive(true);
        }
      
        SetSyringeFills();
    }

    /// <summary>
    /// Worked trace for a gain that is not from an acid tube: value 1 doubles to 2, one SyringeChip
    /// makes it 4, low life makes it 8, a meteor weapon 16, and a combo value of 3 gives 48 before
    /// the clamp. Acid-tube gains skip all of these multipliers.
    /// </summary>
    public void AddSyringeValue(float value, bool isFromAcidTube = false, bool showText = true)
    {

        if (value <= 0)
            return;

        if (!isFromAcidTube)
        {
            value *= 2; // Beater heal, makes player more tempted to dash towards the enemy
        }

        if (Helpers.instance.NumberOfChipsEquipped("SyringeChip", playerNum) > 0 && !isFromAcidTube)
        {
            value *=  2 * Helpers.instance.NumberOfChipsEquipped("SyringeChip", playerNum);
        }

        if (PlayersManager.instance.playerObjects[playerNum].LowLife() && !isFromAcidTube)
        {
            value *= 2f;
        }

        if (Helpers.instance.GetWeaponObject(PlayersManager.instance.playerObjects[playerNum].GetCurrentEquippedWeapon()).meteorWeapon && !isFromAcidTube)
        {
            value *= 2f;
        }

        if (showText && !PlayerInfo.cutscene)
        {
            // When text is allowed, an acid-tube gain always shows the +, while other gains show
            // it only if the charge before adding is below the owned Syringe count.
            if (isFromAcidTube || Helpers.instance.GetPlayerData().currentStats.currentSyringe[playerNum] < Helpers.instance.PlayerHaveItem("Syringe"))
                InGameTextController.instance.ShowText("+", PlayersManager.instance.playerObjects[playerNum].transform.position + Vector3.up * PlayersManager.instance.playerObjects[playerNum].myCharacter.myPhysics.globalHeight + Vector3.up * 1.7f, 0.75f, ColorNames.Green, 0, 0.75f, false, ColorNames.White, 1f, ColorNames.Black);

        }

        // A combo value below 1 is raised to 1, so the multiplier cannot shrink or zero a gain.
        // This writes back to the combo bar even for acid-tube gains.
        if(LifeBarsManager.instance.comboBarList[playerNum].comboValue < 1)
        {
            LifeBarsManager.instance.comboBarList[playerNum].comboValue = 1;
        }

        if (!isFromAcidTube)
        {
            value *= LifeBarsManager.instance.comboBarList[playerNum].comboValue;
        }

        value = Mathf.Abs(value);

        Helpers.instance.GetPlayerData().currentStats.currentSyringe[playerNum] += value;
        // The upper bound is the owned Syringe count, so one unit of charge fills one syringe. For
        // example, adding 48 to 1.5 with 3 syringes stores 3.
        Helpers.instance.GetPlayerData().currentStats.currentSyringe[playerNum] =
            Mathf.Clamp(Helpers.instance.GetPlayerData().currentStats.currentSyringe[playerNum], 0, Helpers.instance.PlayerHaveItem("Syringe"));

        UpdateBar();
    }


    public void SetSyringeFills()
    {
        float currentSyringe = Helpers.instance.GetPlayerData().currentStats.currentSyringe[playerNum];

        float fill;
        bool alreadyShowed = false;
        // Trace with a charge of 2.35 and four icons: icons 0 and 1 take 1 each, icon 2 takes 0.35
        // (height 4.55, percentage in lightgray), and icon 3 takes 0 and hides its text because a
        // label was already shown.
        for (int i = 0; i < permanentSyringes.Length; i++)
        {
            fill = Mathf.Clamp(currentSyringe, 0, 1);
            currentSyringe -= fill;

            if (fill < 1)
            {
                // A partial fill scales the height from 0 to 13, while a full icon uses 14.
                permanentSyringes[i].transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(5, fill * 13);
            }
            else
            {
                permanentSyringes[i].transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(5, 14);
            }

            if (fill == 1)
            {

                permanentSyringes[i].transform.GetChild(1).GetComponent<Image>().color = Color.white;
                permanentSyringes[i].transform.GetChild(0).GetComponent<Image>().color = Color.green;

                // Disabling Syringe Percentages
                permanentSyringes[i].transform.GetChild(2).gameObject.SetActive(false);
            }
            else if (fill == 0)
            {
               
                permanentSyringes[i].transform.GetChild(1).GetComponent<Image>().color = LifeBarsManager.instance.weaponHUDList[playerNum].depletedColor;
                permanentSyringes[i].transform.GetChild(0).GetComponent<Image>().color = new Color(0, 0.5f, 0);

                // alreadyShowed limits the percentage label to the first icon that is not full, so
                // with a whole-number charge the first empty icon shows 00%.
                if (!alreadyShowed)
                {
                    ShowSyringePercentage(permanentSyringes[i].transform.GetChild(2).GetComponent<FText>(), fill, "[gray]");
                    alreadyShowed = true;
                }
                else
                {
                    permanentSyringes[i].transform.GetChild(2).gameObject.SetActive(false);
                }
            }
            else
            {
                permanentSyringes[i].transform.GetChild(1).GetComponent<Image>().color = Color.grey * 1.2f;
                permanentSyringes[i].transform.GetChild(0).GetComponent<Image>().color = new Color(0, 0.7f, 0);

                if (!alreadyShowed)
                {
                    ShowSyringePercentage(permanentSyringes[i].transform.GetChild(2).GetComponent<FText>(), fill, "[lightgray]");
                    alreadyShowed = true;
                }
                else
                {
                    permanentSyringes[i].transform.GetChild(2).gameObject.SetActive(false);
                }
            }
        }
    }

    // Shows text with syringe percentage, showing one number before . would look like 0.0% to have a more consistent display
    public void ShowSyringePercentage(FText syringeText, float currentFill, string color)
    {
        Color colorCode = Color.white;
        if (color == "[lightgray]")
        {
            colorCode = Color.gray * 1.5f;
        }else if (color == "[gray]")
        {
            colorCode = Color.gray;
        }

        syringeText.color = colorCode;
        syringeText.GetComponent<RectTransform>().anchoredPosition = Vector3.up * -9.5f + Vector3.right * -0.5f;

        // Trace: fill 0.35 gives 35, the string becomes 35000000 (or 35.0001… with float noise),
        // and Remove(2) keeps 35. Fill 0.098 gives about 9.8, which is below 10, so the text is 0
        // plus the first digit: 09%. Fill is below 1 here, so the value stays under 100.
        currentFill *= 100; // Format percentage
        percentageString = currentFill.ToString() + "000000"; // Concatenating at end of string because sometimes instead of 9.8 it will be 9.79999

        if(currentFill >= 10)
        {
            syringeText.text = color + " " + (percentageString.Remove(2)) + "%";
        }
        else
        {
            syringeText.text = color + " 0" + percentageString[0] + "%";
        }

        syringeText.originalText = "";
        syringeText.keepSizeLarge = true;
        syringeText.gameObject.SetActive(true);
        syringeText.ApplyText();
    }



    public void VerifyBarExistance()
    {
        // Hides the bar for a player slot beyond the configured player count or when no
        // PlayersManager exists. An equipped VigorChip hides it as well, overriding the show
        // branch.
        if (GlobalInputManager.instance.inputData.numberOfPlayers - 1 < playerNum || PlayersManager.instance == null)
            gameObject.SetActive(false);
        else
        {
            gameObject.SetActive(true);
        }

        if (Helpers.instance.NumberOfChipsEquipped("VigorChip", playerNum) > 0)
        {
            gameObject.SetActive(false);
        }
    }
}
