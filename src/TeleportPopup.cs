/*
 * Shows the terminal teleport menu over a fresh copy of the world map. OnEnable hides terminals
 * the player hasn't unlocked and links each remaining terminal to its nearest neighbor in each
 * direction. It then fills the gaps with the return and last-terminal buttons and points both of
 * those at the leftmost terminal. The order matters: the neighbor search sees only active
 * terminals, and gap filling touches only links still null. ClickedOn stores the chosen region's
 * terminal as the save slot's last terminal and teleports the first alive player.
 */
using UnityEngine;


//TeleportPopup
public class TeleportPopup : MonoBehaviour
{
    //Variables
    public GameObject worldMapPrefab;
    public GameObject worldMapParent;
    public Transform terminalsParent;
    public GameObject lastTerminalButton;
    public GameObject returnButton;
    Transform currentChild;
    Transform nearestChild;
    float nearestDistance;

    void OnEnable()
    {
        // A new map instance is created under worldMapParent on every enable.
        GameObject mapCanvas = Instantiate(worldMapPrefab, worldMapParent.transform);
        mapCanvas.transform.localPosition = Vector3.zero;
  
        mapCanvas.GetComponent<WorldMapScreenController>().StopAreaBlink();
        ActivateCurrentTerminals();
        SetTerminalNeighboors();
        SetButtonNeighboors();
    }

    

    public void ActivateCurrentTerminals()
    {
        for (int i = 0; i < terminalsParent.transform.childCount; i++)
        {
            // A terminal child stays visible only if the player data strings contain its object
            // name followed by Terminal.
            if (!Helpers.instance.GetPlayerData().dataStrings.Contains(terminalsParent.transform.GetChild(i).gameObject.name + "Terminal"))
            {
                terminalsParent.transform.GetChild(i).gameObject.SetActive(false);

            }
        }
    }

    public void SetTerminalNeighboors()
    {
        for (int i = 0; i < terminalsParent.transform.childCount; i++)
        {
            if (terminalsParent.GetChild(i).gameObject.activeInHierarchy)
            {
                //Sets neighbor for each axis
                terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onUp = NearestButtonInDirection(terminalsParent.GetChild(i).transform, Vector3.up);
                terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onDown = NearestButtonInDirection(terminalsParent.GetChild(i).transform, Vector3.down);
                terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onRight = NearestButtonInDirection(terminalsParent.GetChild(i).transform, Vector3.right);
                terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onLeft = NearestButtonInDirection(terminalsParent.GetChild(i).transform, Vector3.left);
            }
        }
    }

    public void SetButtonNeighboors()
    {
       
        //Sets neighbor for each axis
        for (int i = 0; i < terminalsParent.transform.childCount; i++)
        {
            if(terminalsParent.GetChild(i).gameObject.activeInHierarchy)
            {
                // Only links left null by SetTerminalNeighboors are filled: up goes to the return
                // button, and left and down go to the last-terminal button. A missing right link
                // stays null.
                if(terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onUp == null)
                {
                    terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onUp = returnButton;
                }
                if (terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onLeft == null)
                {
                    terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onLeft = lastTerminalButton;
                }
                if (terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onDown == null)
                {
                    terminalsParent.GetChild(i).GetComponent<TButtonNavigation>().onDown = lastTerminalButton;
                }
            }
        }

        // 99999 and this transform act as "none found" markers; if no terminal is active, the two
        // buttons keep their existing right links.
        float leftestPosition = 99999;
        Transform leftestTerminalTransform = transform;
       
        for (int i = 0; i < terminalsParent.transform.childCount; i++)
        {
            currentChild = terminalsParent.GetChild(i);
            if (currentChild.gameObject.activeInHierarchy)
            {
                // Leftmost means smallest world x; with equal x, the earlier child wins because
                // the test is strict.
                if(currentChild.transform.position.x < leftestPosition)
                {
                    leftestPosition = currentChild.transform.position.x;
                    leftestTerminalTransform = currentChild;
                }
            }
        }
        if(leftestTerminalTransform != transform)
        {
            lastTerminalButton.GetComponent<TButtonNavigation>().onRight = leftestTerminalTransform.gameObject;
            returnButton.GetComponent<TButtonNavigation>().onRight = leftestTerminalTransform.gameObject;
        }
    }

    /// <summary>
    /// Returns the closest active terminal, other than the origin, whose GetDirection result from
    /// the origin equals direction, or null. For example, an origin at (0,0) with terminals at
    /// (0,2) and (0,5) that both count as up picks (0,2) at distance 2. nearestDistance,
    /// nearestChild and currentChild are shared scratch fields reset on each call.
    /// </summary>
    public GameObject NearestButtonInDirection(Transform originChild, Vector3 direction)
    {
        nearestDistance = 99999;
        nearestChild = null;

        for (int i = 0; i < terminalsParent.transform.childCount; i++)
        {
            currentChild = terminalsParent.GetChild(i);
            if (currentChild.gameObject.activeInHierarchy)
            {
                if (currentChild != originChild)
                {
                    if ( Helpers.instance.GetDirection(originChild.position, currentChild.position) == direction )
                    {
                        if(Vector3.Distance(currentChild.position, originChild.position) < nearestDistance)
                        {
                            nearestDistance = Vector3.Distance(currentChild.position, originChild.position);
                            nearestChild = currentChild;
                        }
                    }
                }
            }
        }

        if (nearestChild == null)
            return null;
        return nearestChild.gameObject;
    }

    public void ClickedOn(GameObject terminalButton)
    {
        string localButtonName = terminalButton.name;

        // Matches the clicked button's object name against region names; the first match wins, and
        // no match does nothing.
        for (int i = 0; i < Lists.instance.regionDatabase.regionList.Length; i++)
        {
            if (Lists.instance.regionDatabase.regionList[i].regionName == localButtonName)
            {
                LastTerminalData terminal = new LastTerminalData();
                terminal.areaName = Lists.instance.regionDatabase.regionList[i].terminalArea;
                terminal.sceneName = Lists.instance.regionDatabase.regionList[i].terminalNode;
                // Written to the loaded slot before TeleportToLastTerminal is called, and popups
                // are reset first.
                GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].lastTerminalData = terminal;

                PopupManager.instance.ResetPopupList();
                PlayersManager.instance.GetFirstAlivePlayer().myCharacter.TeleportToLastTerminal();
                break;
            }
        }
    }
}
