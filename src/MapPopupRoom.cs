/*
 * Configures one room on the map popup and forwards pointer hover to MapPopupController. On Start
 * it renames the optional terminal icon after this room and gives it a MapIcon that carries
 * mapTerm "Terminal" and this room's myMapTerminal string. Enter and exit events are forwarded
 * only while GlobalInputManager reports isSomeoneUsingKeyboard.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MapPopupRoom : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public GameObject myTerminalIcon;
    public GameObject[] upRooms;
    public GameObject[] downRooms;
    public GameObject[] rightRooms;
    public GameObject[] leftRooms;
    public GameObject redirectSelectionTo;
    public NodeElevator[] elevators;
    public string myMapTerminal;
    public List<MapDoorObject> doors;
    public bool isInteriorRoom;
    public bool dontCountToCompletion;

    // Use this for initialization
    public void Start() {
        if (myTerminalIcon != null) {
            myTerminalIcon.name = gameObject.name;
        }
        // Both branches write the same two values; the only difference is whether MapIcon has to
        // be added first.
        if (myTerminalIcon != null) {
            if (myTerminalIcon.GetComponent<MapIcon>() == null) {
                myTerminalIcon.AddComponent<MapIcon>();
                myTerminalIcon.GetComponent<MapIcon>().mapTerm = "Terminal";
                myTerminalIcon.GetComponent<MapIcon>().mapTerminalData = myMapTerminal;
            } else {
                myTerminalIcon.GetComponent<MapIcon>().mapTerm = "Terminal";
                myTerminalIcon.GetComponent<MapIcon>().mapTerminalData = myMapTerminal;
            }
        }
        // This uses Unity object truthiness, so a null or destroyed target leaves raycasting on.
        // With raycasting off, pointer events pass through this Image.
        if (redirectSelectionTo) {
            gameObject.GetComponent<Image>().raycastTarget = false;
        }
    }

    public void OnPointerEnter(PointerEventData data) {
        if (GlobalInputManager.instance.isSomeoneUsingKeyboard) {
            MapPopupController.instance.SelectedRoom(gameObject);
        }
    }

    public void OnPointerExit(PointerEventData data) {
        if (GlobalInputManager.instance.isSomeoneUsingKeyboard) {
            MapPopupController.instance.DeselectedRoom(gameObject);
        }
    }
}
