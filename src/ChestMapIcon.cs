/*
 * Decides each time the icon is enabled whether a chest's map icon shows, using the player's saved
 * data strings. An opened chest hides the icon, and any other chest stays visible only when it has
 * terminal data.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;
using FMODUnity;
using XInputDotNetPure;
using TMPro;
using UnityEngine.SceneManagement;

public class ChestMapIcon : MonoBehaviour
{
    public string mapTerminalData;

    public string roomName;

    private void OnEnable()
    {
        // Once the terminal key is in the player's data, the icon switches to the default sprite
        // material.
        if (!string.IsNullOrEmpty(mapTerminalData) && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(mapTerminalData))
        {
            GetComponent<Image>().material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
        }
        // The opened key joins "Chest", the object's name and roomName; for example, a name of
        // "C1" in room "Lab" gives "ChestC1Lab".
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Chest" + this.gameObject.name + roomName))
        {
            this.gameObject.SetActive(false);
        }
        else if (!string.IsNullOrEmpty(mapTerminalData))
        {
            GetComponent<MapIcon>().mapTerm = "ImportantChest";
            GetComponent<Image>().color = Color.white;
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void OnDisable()
    {
        // Kills the Image's DOTween tweens so none keep running while the icon is inactive.
        GetComponent<Image>().DOKill();
    }
}
