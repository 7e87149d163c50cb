/*
 * Asks the player to keep their current dog or take the new one. Both choices clear all dogs, mark
 * the chosen one as taken and close the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReplaceDogPopup : MonoBehaviour
{
    public GameObject button1;
    public int currentDog;
    public int newDog;
    private IEnumerator Start()
    {
        // After 0.75 s, button1 gets focus unless an active object is already selected.
        yield return gameTime.IndependentWaitSeconds(.75f);
        if (TEventSystem.instance.selectedObject == null || !TEventSystem.instance.selectedObject.gameObject.activeInHierarchy)
        {
            TEventSystem.instance.SelectObject(button1);
        }
    }
    public void ReplaceDog()
    {
        Helpers.instance.RemoveAllDogs();
        Helpers.instance.GetDogData(newDog).taken = true;
        PopupManager.instance.ClosePopup();
    }
    public void KeepDog()
    {
        Helpers.instance.RemoveAllDogs();
        Helpers.instance.GetDogData(currentDog).taken = true;
        PopupManager.instance.ClosePopup();
    }
}
