/*
 * Drives one icon on the map popup. It decides whether the icon can be hovered and whether it
 * shows, from which rooms the player has seen and which map terminal data strings are recorded in
 * the player data. Start sets up raycasting and the icon's material over two frames, and
 * PinVisible later reads that material. VisitedThisRoom finds the room under the icon by
 * raycasting the global canvas, then checks that room. Pointer enter and exit forward selection to
 * the map popup controller while keyboard input is active.
 */
using System.Collections;
using System.Collections.Generic;
using static Lists;
using UnityEngine;

public class MapIcon : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{
    public string mapTerm;
    /// <summary>
    /// Data string that, once present in the player's data, marks this icon as revealed by a map
    /// terminal; empty means no terminal applies.
    /// </summary>
    public string mapTerminalData;

    /// <summary>
    /// When set, the icon counts as visited and visible whatever rooms were seen.
    /// </summary>
    public bool isMeteorShard = false;

    public IEnumerator Start()
    {
        // Defers the checks to the next frame, after other objects' Start calls this frame have
        // run.
        yield return null;

        GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
        if (!string.IsNullOrEmpty(mapTerminalData) && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(mapTerminalData))
        {
            // Switching to the default sprite material is what PinVisible later treats as
            // revealed, by comparing shaders.
            GetComponent<UnityEngine.UI.Image>().material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
        }

        else if (GetComponent<ChestMapIcon>() != null)
        {
            // A chest icon in a room not yet seen stays hoverable only if its own terminal data is
            // recorded; otherwise it ignores the pointer.
            if (!PseudoSingleton<Helpers>.instance.SeenRoom(GetComponent<ChestMapIcon>().roomName) && !MapPopupController.revealEveryRoom)
            {
                if (string.IsNullOrEmpty(GetComponent<ChestMapIcon>().mapTerminalData) || !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetComponent<ChestMapIcon>().mapTerminalData))
                {
                    GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
                }
            }

        }

        yield return null;

        // In teleport mode no icon takes pointer input, overriding whatever was set one frame
        // earlier.
        if (PseudoSingleton<MapPopupController>.instance.canTeleport)
        {
            GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
        }


    }

    public bool VisitedThisRoom()
    {
        if (MapPopupController.revealEveryRoom)
        {
            return true;
        }

        if (isMeteorShard)
        {
            return true;
        }

        // Casts a ray through the global canvas at the icon's screen position. The first hit that
        // is a room, or whose parent is a room, decides the answer; no room hit means not visited.
        UnityEngine.UI.GraphicRaycaster raycaster = PseudoSingleton<GlobalGameManager>.instance.globalCanvas.GetComponent<UnityEngine.UI.GraphicRaycaster>();
        UnityEngine.EventSystems.PointerEventData pointerData = new UnityEngine.EventSystems.PointerEventData(null);
        pointerData.position = Camera.main.WorldToScreenPoint(transform.position);

        List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
        raycaster.Raycast(pointerData, results);

        foreach (var item in results)
        {
            if (item.gameObject.GetComponent<MapPopupRoom>() != null)
            {
                return VisitedThisRoom(item.gameObject);
            }

            else if (item.gameObject.transform.parent.GetComponent<MapPopupRoom>() != null)
            {
                return VisitedThisRoom(item.gameObject.transform.parent.gameObject);
            }
        }

        return false;
    }

    public bool VisitedThisRoom(GameObject targetObject)
    {
        if (MapPopupController.revealEveryRoom)
        {
            return true;
        }

        if (isMeteorShard)
        {
            return true;
        }

        // A room counts as visited if seen, or else if its map terminal data is recorded. A chest
        // in an unseen room with no terminal data of its own stays unvisited even when the room's
        // terminal was found.
        if (PseudoSingleton<Helpers>.instance.SeenRoom(targetObject.name))
        {
            return true;
        }


        if (GetComponent<ChestMapIcon>() != null)
        {
            if (!PseudoSingleton<Helpers>.instance.SeenRoom(GetComponent<ChestMapIcon>().roomName) && string.IsNullOrEmpty(GetComponent<ChestMapIcon>().mapTerminalData))
            {
                Debug.Log("to aqui viu");
                return false;
            }
        }

        if (!string.IsNullOrEmpty(targetObject.GetComponent<MapPopupRoom>().myMapTerminal) && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(targetObject.GetComponent<MapPopupRoom>().myMapTerminal))
        {
            return true;
        }

        return false;
    }

    public bool PinVisible()
    {
        if (isMeteorShard)
        {
            return true;
        }

        // Hidden only when the room is unvisited and Start did not switch the icon to the default
        // sprite material, so terminal-revealed icons stay visible.
        if (!VisitedThisRoom() && GetComponent<UnityEngine.UI.Image>().material.shader != PseudoSingleton<Lists>.instance.defaultSpriteMaterial.shader)
        {
            return false;
        }
        return true;
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData data)
    {
        // Hover selection is forwarded only while keyboard input is flagged as in use.
        if (PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingKeyboard)
        {
            PseudoSingleton<MapPopupController>.instance.SelectedIcon(gameObject, false);
        }
    }
    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData data)
    {
        if (PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingKeyboard)
        {
            PseudoSingleton<MapPopupController>.instance.DeselectIcon(gameObject);
        }
    }
}
