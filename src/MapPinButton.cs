/*
 * Shows one pin choice from the pin database. When clicked, it assigns that pin to the room last
 * selected on the map, then closes the popup and redraws the pin.
 */
using UnityEngine.UI;
using UnityEngine;
using static Lists;

public class MapPinButton : MonoBehaviour
{
    /// <summary>
    /// Index into the pin database's sprite list.
    /// </summary>
    public int pinID;

    public void Start()
    {
        transform.GetChild(0).GetComponent<Image>().sprite = PseudoSingleton<Lists>.instance.mapPinDatabase.pinList[pinID];
        transform.GetChild(0).GetComponent<Image>().SetNativeSize();
    }

    public void OnClick()
    {
        foreach (var item in PseudoSingleton<UIMap>.instance.currentArea.dungeonMap)
        {
            if (item.myRoomDescription.sceneName == PseudoSingleton<UIMap>.instance.lastSelectedRoom.gameObject.name)
            {
                item.roomPin = pinID;
            }
        }

        PseudoSingleton<PopupManager>.instance.ClosePopup();
        PseudoSingleton<UIMap>.instance.lastSelectedRoom.ApplyPin();
    }
}
