/*
 * Popup that freezes game time while it is active, shows a weapon tutorial after
 * gameTime.IndependentWaitSeconds(3), and sets the time scale back when disabled.
 * InstantiateWeaponButton clones the button prefab into a given parent and applies a weapon name
 * to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WeaponPopup : MonoBehaviour
{
    public GameObject weaponTutorial;
    public Transform availableWeaponsGrid;
    public Transform[] weaponSlots;
    public int playerNum;
    public GameObject weaponButtonPrefab;
    private List<ChooseWeaponButton> weaponButtonList = new List<ChooseWeaponButton>();
    public void Start()
    {
        // A time scale of zero stops scaled time for the whole game; OnDisable always restores 1,
        // not whatever value was set before.
        Time.timeScale = 0;
        GenerateWeaponButtons();
        StartCoroutine("WeaponTutorial");
    }

    IEnumerator WeaponTutorial()
    {
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(3));

        // The tutorial object may be unassigned, so it is only shown when present.
        if (weaponTutorial != null)
            weaponTutorial.SetActive(true);
    }

    public void GenerateWeaponButtons()
    {
    }

    public void OnDisable()
    {
        Time.timeScale = 1f;
        for (int a = 0; a < weaponSlots.Length; a++)
        {
            if (weaponSlots[a].transform.childCount > 0)
            {
                if (weaponSlots[a].transform.GetChild(0).GetComponent<ChooseWeaponButton>() != null)
                {
                }
            }
        }
    }

    public void InstantiateWeaponButton(string weaponName, Transform targetParent)
    {
        // The clone is created beside the prefab and then moved; scale and anchored position are
        // reset afterwards, because SetParent keeps world values by default.
        ChooseWeaponButton newButton = Instantiate(weaponButtonPrefab, weaponButtonPrefab.transform.parent).GetComponent<ChooseWeaponButton>();
        newButton.transform.SetParent(targetParent);
        newButton.transform.localScale = Vector3.one;
        newButton.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
        newButton.ApplyWeapon(weaponName);        
    }
}
