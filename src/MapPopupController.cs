/*
 * Shows the world map as a popup. Per-floor room lists are matched against the player's seen
 * rooms, the player icon is placed, and axis input pans the map. Players can switch between three
 * floors (0, 1, 2), drop or remove up to 30 pins, hover rooms and icons, and confirm a teleport
 * when canTeleport is set. Start builds the rooms one frame after the popup appears and then
 * selects the player's floor and room; Update then runs the input handlers every frame. The shared
 * mapCutscene flag blocks all of that input while one of the scripted sequences reveals icons,
 * moves them and finally closes the popup itself. Selection state lives in lastRoom and
 * lastTerminalIcon, and the shown floor lives in currentMapLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;


using UnityEngine.SceneManagement;

using UnityEngine.UI;
using UnityEngine.EventSystems;



using System.Linq;

public partial class MapPopupController : PseudoSingleton<MapPopupController>
{    
    public Transform mapParent;
    public FText pinInputText;
    /// <summary>
    /// Current pan velocity. Update eases it toward the axis input times speed and subtracts it
    /// from the map position, so it keeps a little momentum after input stops.
    /// </summary>
    Vector3 delta;
    public float speed;
    public float acceleration;

    /// <summary>
    /// When true the map works as a terminal chooser: pins, the completion text and the chest
    /// prompt stay off, and highlighted terminals can be confirmed for teleporting.
    /// </summary>
    public bool canTeleport;
    public Image upArrow;
    public Image downArrow;
    public Image leftArrow;
    public Image rightArrow;
    /// <summary>
    /// Element 0 of each of these three arrays is the floor's root. GetIconLevel compares ancestors
    /// against it and ShowMapPins parents pins under it. SetMapLevel toggles the whole arrays.
    /// </summary>
    public GameObject[] abovegroundObjects;
    public GameObject[] surfaceObjects;
    public GameObject[] undergroundObjects;
    /// <summary>
    /// Room lists per floor, fed to ActivateRooms for visibility and to GetMapCompletionPercentage
    /// for the completion count.
    /// </summary>
    public GameObject[] abovegroundRooms;
    public GameObject[] surfaceRooms;
    public GameObject[] undergroundRooms;

    public GameObject iconKeysInput;
    public GameObject iconKeys;

    public GameObject chestInfoJoysticks;
    public GameObject chestInfoPC;
    public GameObject chestHelpPopup;

    /// <summary>
    /// Set in Start from ActivateRooms. They decide whether floor switching is allowed and whether
    /// floor 2 can be reached.
    /// </summary>
    bool haveAbovegroundRooms;
    bool haveSurfaceRooms;
    bool haveUndergroundRooms;

    /// <summary>
    /// Filled by ActivateRooms with the room whose name equals the player's current scene. If no
    /// room matches, the level stays 0 and the room stays null.
    /// </summary>
    GameObject currentPlayerRoom;
    int currentPlayerLevel;
    public GameObject abovegroundSelectionIcon;
    public GameObject surfaceSelectionIcon;


    public GameObject playerIcon;
    public GameObject roomCursorObject;
    public GameObject consoleCursor;
    public FText currentRoomName;

    public GameObject[] cutsceneIcons;
    public GameObject[] darkCreatureIcons;


    /// <summary>
    /// Static so other code can read it after the popup closes. OnEnable resets it, and a triple
    /// skip press sets it.
    /// </summary>
    public static bool lastCutsceneWasSkipped;

    public GameObject changeFloorInput;
    public GameObject returnButton;
    /// <summary>
    /// While true, Update and every input handler return at once, so only the running sequence
    /// moves the map.
    /// </summary>
    public bool mapCutscene;

    public Transform meteorShardToMove;
    public Transform eagleNestPosition;
    
    public FText mapTitle;
    public FText completionText;


    /// <summary>
    /// Static switch. It shows every room that counts toward completion and forces the completion
    /// figure to 100.
    /// </summary>
    public static bool revealEveryRoom;
    /// <summary>
    /// Keeps the player icon from being placed again by a later floor's ActivateRooms call once one
    /// matching room has been found.
    /// </summary>
    bool positionedPlayerAlready;
    /// <summary>
    /// canAcceptButtons starts false so the gamepad chest help needs the positive button to be
    /// released first. The skip coroutine is started by name.
    /// </summary>
    public void OnEnable()
    {
        canAcceptButtons = false;
        HideTeleportInputText();
        lastCutsceneWasSkipped = false;
        
        // The dark creature icons stay hidden until the player data holds the CraftedMeteorWeapon
        // flag.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon"))
        {
            Helpers.ObjectManager(darkCreatureIcons,false);
        }

        StartCoroutine("SkipCutsceneInput");
    }
    /// <summary>
    /// Counts skip presses while mapCutscene is true and checks one press per frame. Presses in the
    /// first 0.3 unscaled seconds are not counted. Three presses end the sequence.
    /// </summary>
    IEnumerator SkipCutsceneInput()
    {
        Debug.Log("Skip cutscnee input 1");
        int numberOfPresses = 0;
       
        yield return gameTime.IndependentWaitSeconds(0.3f);
        
        Debug.Log("Skip cutscnee input 2");
        while (mapCutscene)
        {
            yield return null;
        Debug.Log("Waiting");

            if (PressedButton())
            {
                numberOfPresses++;              
                // The count is at least 1 right after the increment, so any press shows the skip
                // prompt.
                if (numberOfPresses >= 1)
                {
                   PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                }
                // On the third press the prompt is hidden, any open dialogue is closed, the skip
                // is recorded and the popup is closed.
                if (numberOfPresses >= 3)
                {

                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
                    PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
                    lastCutsceneWasSkipped = true;
                   
                    PseudoSingleton<PopupManager>.instance.ClosePopup();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// True on the frame Escape or the player's skip-cutscene button goes down.
    /// </summary>
    public bool PressedButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown()))
        {
            return true;
        }
        
        return false;
    }
    /// <summary>
    /// Hides every prompt, arrow and cursor, then reveals the named cutscene icons. Setting
    /// mapCutscene first stops Update and the input handlers before the coroutine starts.
    /// </summary>
    public void EnterCutsceneMode(string[] iconsToActivate)
    {
        mapCutscene = true;
        currentRoomName.gameObject.SetActive(false);
        returnButton.gameObject.SetActive(false);
        changeFloorInput.gameObject.SetActive(false);
        pinInputText.gameObject.SetActive(false);
        completionText.gameObject.SetActive(false);
        upArrow.gameObject.SetActive(false);
        downArrow.gameObject.SetActive(false);
        leftArrow.gameObject.SetActive(false);
        rightArrow.gameObject.SetActive(false);
        roomCursorObject.gameObject.SetActive(false);
        completionText.gameObject.SetActive(false);
        pinInputText.gameObject.SetActive(false);
        StartCoroutine(MapCutscene(iconsToActivate));
    }
    /// <summary>
    /// Same HUD teardown as EnterCutsceneMode, followed by the sequence that spreads the dark
    /// creature icons out from the player icon.
    /// </summary>
    public void DarkMonsterCutscene()
    {
        mapCutscene = true;
        currentRoomName.gameObject.SetActive(false);
        returnButton.gameObject.SetActive(false);
        changeFloorInput.gameObject.SetActive(false);
        pinInputText.gameObject.SetActive(false);
        completionText.gameObject.SetActive(false);
        upArrow.gameObject.SetActive(false);
        downArrow.gameObject.SetActive(false);
        leftArrow.gameObject.SetActive(false);
        rightArrow.gameObject.SetActive(false);
        roomCursorObject.gameObject.SetActive(false);
        completionText.gameObject.SetActive(false);
        pinInputText.gameObject.SetActive(false);
        StartCoroutine(DarkMonsterCutsceneCoroutine());
    }
    /// <summary>
    /// Each icon's local position is recorded and then the icon is moved onto the player icon.
    /// After 0.5 s each icon is switched on and tweened back over 1.5 s, 0.1 s after the one
    /// before. The popup closes 3 s after the last one.
    /// </summary>
    IEnumerator DarkMonsterCutsceneCoroutine()
    {

        Helpers.ObjectManager(darkCreatureIcons, false);
        yield return gameTime.IndependentWaitSeconds(0.2f);
        consoleCursor.gameObject.SetActive(false);
        // originalPos is filled in the same array order the second loop walks, so the shared index
        // i pairs each icon with its own start point.
        Vector3[] originalPos = new Vector3[darkCreatureIcons.Length];
        int i = 0;
        foreach(GameObject dci in darkCreatureIcons)
        {
            originalPos[i] = dci.transform.localPosition;
            dci.transform.position = playerIcon.transform.position;
            i += 1;
        }
        yield return gameTime.IndependentWaitSeconds(0.5f);
        i = 0;
        foreach (GameObject dci in darkCreatureIcons)
        {
            dci.gameObject.SetActive(true);
            // An icon whose parent is inactive, for example one on a hidden floor, gets no tween
            // and no stagger wait.
            if (dci.activeInHierarchy)
            {
                // SetUpdate(true) runs the tween on unscaled time, like the waits, so it still
                // plays while game time is paused.
                dci.transform.DOLocalMove(originalPos[i], 1.5f).SetUpdate(true).SetEase(Ease.OutBack);
                yield return gameTime.IndependentWaitSeconds(0.1f);
            }
            i += 1;


        }
        yield return gameTime.IndependentWaitSeconds(3);
        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }
    
    /// <summary>
    /// Same HUD teardown as the other sequences, then the meteor shard move.
    /// </summary>
    public void MeteorShardMovingCutscene()
    {
        mapCutscene = true;
        currentRoomName.gameObject.SetActive(false);
        returnButton.gameObject.SetActive(false);
        changeFloorInput.gameObject.SetActive(false);
        pinInputText.gameObject.SetActive(false);
        completionText.gameObject.SetActive(false);
        upArrow.gameObject.SetActive(false);
        downArrow.gameObject.SetActive(false);
        leftArrow.gameObject.SetActive(false);
        rightArrow.gameObject.SetActive(false);
        roomCursorObject.gameObject.SetActive(false);
        completionText.gameObject.SetActive(false);
        pinInputText.gameObject.SetActive(false);
        StartCoroutine(MeteorShardMovingCutsceneCoroutine());
    }
    /// <summary>
    /// Moves the meteor shard icon to the eagle nest on unscaled time, then closes the map.
    /// </summary>
    IEnumerator MeteorShardMovingCutsceneCoroutine()
    {
        yield return gameTime.IndependentWaitSeconds(0.5f);
        meteorShardToMove.DOMove(eagleNestPosition.position, 1.5f).SetEase(Ease.InOutSine).SetUpdate(true);
        // The 3 s wait is longer than the 1.5 s tween, so the shard rests at the nest for a while
        // before the popup closes.
        yield return gameTime.IndependentWaitSeconds(3);
        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }

    /// <summary>
    /// Reveals the named cutscene icons one by one. For each, it switches to the icon's floor if
    /// needed, pans the map so the icon sits under the console cursor, pops it in and shows its
    /// label, then closes the popup.
    /// </summary>
    IEnumerator MapCutscene(string[] iconsToActivate)
    {
        yield return gameTime.IndependentWaitSeconds(0.2f);

        // The IconActivated flags are written before any wait, so all of them are stored even if
        // the sequence is cut short.
        foreach (string iconName in iconsToActivate)
        {
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(iconName + "IconActivated"))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(iconName + "IconActivated");
            }
        }


        consoleCursor.gameObject.SetActive(false);
        // The outer loop walks cutsceneIcons, so icons are revealed in that array's order, not in
        // the order of iconsToActivate. A name with no matching icon only gets its flag.
        foreach (GameObject icon in cutsceneIcons)
        {                         
            foreach(string iconName in iconsToActivate)
            {                
                if (iconName == icon.gameObject.name)
                {
                    // When the icon is on another floor, the label is hidden and the floor
                    // switched after the pause. SetMapLevel leaves the label alone while
                    // mapCutscene is set.
                    if (GetIconLevel(icon) != currentMapLevel)
                    {
                        yield return gameTime.IndependentWaitSeconds(1f);
                        iconText.gameObject.SetActive(false);
                        SetMapLevel(GetIconLevel(icon));
                    }
                    else
                    {
                        yield return gameTime.IndependentWaitSeconds(1f);
                    }
                    // The loop body always ends in break, so it runs exactly once per icon.
                    while (true)
                    {                                                    
                        // The map is shifted by the gap between icon and cursor. Example: map at
                        // (0,0), icon at (3,2), cursor at (0,0) gives (-3,-2), which lands the
                        // icon on the cursor. z is kept.
                        Vector3 newMapPosition = mapParent.transform.position - (icon.transform.position - consoleCursor.transform.position);
                        newMapPosition.z = mapParent.transform.position.z;
                        mapParent.transform.DOMove(newMapPosition, 0.6f).SetEase(Ease.InOutBack).SetUpdate(true);
                       
                        yield return gameTime.IndependentWaitSeconds(0.75f);
                        // Only icons that are still hidden get the grow-from-zero pop-in. Ones
                        // already visible are just focused.
                        if (!icon.gameObject.activeInHierarchy)
                        {
                            icon.gameObject.SetActive(true);
                            icon.transform.localScale = Vector3.zero;
                            icon.transform.DOScale(1,0.6f).SetEase(Ease.OutBack).SetUpdate(true);
                            
                        }
                        // For a meteor shard icon the first child's TweenColor gets a 0.6 s delay
                        // and is restarted by turning the child off and on.
                        if (icon.GetComponent<MeteorShardIcon>() != null)
                        {
                            icon.transform.GetChild(0).GetComponent<TweenColor>().delay = 0.6f;
                            icon.transform.GetChild(0).gameObject.SetActive(false);
                            icon.transform.GetChild(0).gameObject.SetActive(true);
                        }
                        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(icon.gameObject.name + "IconActivated"))
                        {
                            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(icon.gameObject.name + "IconActivated");
                        }
                       
                        yield return gameTime.IndependentWaitSeconds(0.6f);
                        // duringCutscene true lets SelectedIcon run despite mapCutscene, so the
                        // icon's label is shown.
                        SelectedIcon(icon,true);
                        yield return gameTime.IndependentWaitSeconds(0.6f);


                        break;
                    }
                }
            }
        }
             

        yield return gameTime.IndependentWaitSeconds(1f);
        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }
    /// <summary>
    /// Returns the floor an icon is drawn on: 0 underground, 1 surface, 2 aboveground. A meteor
    /// shard icon reports its own myMapLevel. Any other icon is matched by comparing its parent and
    /// up to three more ancestors with each floor root.
    /// </summary>
    public int GetIconLevel(GameObject targetIcon)
    {
        if (targetIcon.GetComponent<MeteorShardIcon>() != null)
        {
            
            return targetIcon.GetComponent<MeteorShardIcon>().myMapLevel;
        }
        // Underground is tested at every depth before surface, and surface before aboveground, so
        // the first root found in that order wins.
        if (targetIcon.transform.parent != null && targetIcon.transform.parent.gameObject == undergroundObjects[0])//underground
        {
            
            return 0;
        }      
        else if (targetIcon.transform.parent.parent != null && targetIcon.transform.parent.parent.gameObject == undergroundObjects[0])//underground
        {
            
            return 0;
        } 
        else if (targetIcon.transform.parent.parent.parent != null && targetIcon.transform.parent.parent.parent.gameObject == undergroundObjects[0])//underground
        {
           
            return 0;
        }
        else if (targetIcon.transform.parent.parent.parent.parent != null && targetIcon.transform.parent.parent.parent.parent.gameObject == undergroundObjects[0])//underground
        {
            
            return 0;
        }




        else if (targetIcon.transform.parent != null && targetIcon.transform.parent.gameObject == surfaceObjects[0]) //Surface
        {
          
            return 1;
        }      
        else if (targetIcon.transform.parent.parent != null && targetIcon.transform.parent.parent.gameObject == surfaceObjects[0]) //Surface
        {
          
            return 1;
        }      
        else if (targetIcon.transform.parent.parent.parent != null && targetIcon.transform.parent.parent.parent.gameObject == surfaceObjects[0]) //Surface
        {
          
            return 1;
        }
        else if (targetIcon.transform.parent.parent.parent.parent != null && targetIcon.transform.parent.parent.parent.parent.gameObject == surfaceObjects[0]) //Surface
        {
           
            return 1;
        }
        else if (targetIcon.transform.parent != null && targetIcon.transform.parent.gameObject == abovegroundObjects[0]) //Above ground
        {
            
            return 2;
        }
        else if (targetIcon.transform.parent.parent != null && targetIcon.transform.parent.parent.gameObject == abovegroundObjects[0]) //Above ground
        {
            
            return 2;
        } 
        else if (targetIcon.transform.parent.parent.parent != null && targetIcon.transform.parent.parent.parent.gameObject == abovegroundObjects[0]) //Above ground
        {
           
            return 2;
        } else if (targetIcon.transform.parent.parent.parent.parent != null && targetIcon.transform.parent.parent.parent.parent.gameObject == abovegroundObjects[0]) //Above ground
        {
           
            return 2;
        }
       
        
        
        
        else
        {

            // An icon under none of the three roots falls back to floor 0 after the log.
            Debug.Log("sei la mano");
            
         
            return 0;
        }
    }
    /// <summary>
    /// Rebuilds cutscene icon visibility from the save flags. Each non-shard icon is hidden, shown
    /// when its IconActivated flag exists, and hidden again when its IconDeactivated flag exists,
    /// so Deactivated wins when both are set. Meteor shard icons are not touched.
    /// </summary>
    public void ManageCutsceneIcons()
    {
        foreach (GameObject icon in cutsceneIcons)
        {            

            if(icon.GetComponent<MeteorShardIcon>() == null)
            {
                icon.gameObject.SetActive(false);

                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(icon.gameObject.name + "IconActivated"))
                {

                    icon.gameObject.SetActive(true);

                }
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(icon.gameObject.name + "IconDeactivated"))
                {

                    icon.gameObject.SetActive(false);

                }
            }
           
        }
    }

    /// <summary>
    /// Start is a coroutine, so the setup below begins one frame after the popup appears.
    /// </summary>
    IEnumerator Start()
    {
        // With button prompts hidden, the floor prompt's translation is switched off and fixed
        // English text is written in its place.
        if (HideHUDCheat.buttonPromptsHidden)
        {
            returnButton.gameObject.SetActive(false);
            changeFloorInput.GetComponent<UITranslateText>().enabled = false;
            changeFloorInput.GetComponent<FText>().text = "Change Floors: (1/3)";
            changeFloorInput.GetComponent<FText>().originalText = "";
            changeFloorInput.GetComponent<FText>().ApplyText();
        }
        yield return null;
        // mapDirection -1 means a FloorClick before any floor change steps down one floor.
        mapDirection = -1;
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[TButtonNavigation.myPlayer].currentInputType == InputType.Keyboard)
        {
            consoleCursor.gameObject.SetActive(false);
        }
        roomCursorObject.GetComponent<Image>().color = Color.green;
        // Lists are processed aboveground, surface, underground, and only the first room that
        // matches the player's scene places the player icon.
        haveAbovegroundRooms = ActivateRooms(abovegroundRooms, 2);
        haveSurfaceRooms = ActivateRooms(surfaceRooms, 1);
        haveUndergroundRooms = ActivateRooms(undergroundRooms, 0);
        // With the BlacksmithCutscene flag, all three floors count as available whatever
        // ActivateRooms found.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BlacksmithCutscene"))
        {       
            haveAbovegroundRooms = true;
            haveSurfaceRooms = true;
            haveUndergroundRooms = true;
        }
       
        if (!haveAbovegroundRooms)
        {
            abovegroundSelectionIcon.gameObject.SetActive(false);
        }
        if (!haveSurfaceRooms)
        {
            surfaceSelectionIcon.gameObject.SetActive(false);
        }
        // Opens on the player's floor and room. If no room matched, currentPlayerLevel is still 0
        // and SelectedRoom returns early on null.
        SetMapLevel(currentPlayerLevel);
        SelectedRoom(currentPlayerRoom);
        ManageCutsceneIcons();
        ShowMapPins();

       

        UpdatePinText();
        ShowCompletionText();
        yield return null;
        // Teleport mode swaps the title for the choose-terminal term and hides pin and completion
        // text. Otherwise both show, unless a sequence is running.
        if (canTeleport)
        {
            pinInputText.gameObject.SetActive(false);
            completionText.gameObject.SetActive(false);
            mapTitle.text = TranslationSystem.FindTerm("Terms", "ChooseTerminal");
            mapTitle.originalText = "";            
            mapTitle.ApplyText();
           
        }
        else
        {
            if (!mapCutscene)
            {
                pinInputText.gameObject.SetActive(true);
                completionText.gameObject.SetActive(true);
            }
           
        }
        if (!HideHUDCheat.buttonPromptsHidden)
        {
            if (!canTeleport)
            {
                if (!mapCutscene)
                {
                    // The chest help prompt appears only after the main story is completed, never
                    // in teleport mode or during a sequence, and only when prompts aren't hidden.
                    // The PC or gamepad version is chosen by the current input type.
                    if(PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory)
                    {
                        if(PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[TButtonNavigation.myPlayer].currentInputType == InputType.Keyboard)
                        {
                            chestInfoPC.gameObject.SetActive(true);
                        }
                        else
                        {
                            chestInfoJoysticks.gameObject.SetActive(true);                           
                        }
                    }                   
                }                
            }
        }

    }
    /// <summary>
    /// Formats the completion figure with a dot as decimal separator and cuts it to at most five
    /// characters. Example: 66.666664 becomes "66.66" and 100 stays "100".
    /// </summary>
    public void ShowCompletionText()
    {
        float actualPercentage =  GetMapCompletionPercentage();
        string convertText = actualPercentage.ToString();
        convertText = convertText.Replace(",", ".");
        if (convertText.Length > 5)
        {
            convertText = convertText.Remove(5);
        }   
        completionText.text = TranslationSystem.FindTerm("Terms", "Completion") + ": " + convertText + "%";  

        completionText.ApplyText();
    }
    /// <summary>
    /// Completion is rooms seen divided by rooms counted, over all three floors; despite its name,
    /// totalRoomAboveground sums every floor. A room counts when it has a MapPopupRoom without
    /// dontCountToCompletion. Example: 40 counted and 10 seen gives 25.
    /// </summary>
    public float GetMapCompletionPercentage()
    {
        float totalRoomAboveground = 0;       
        foreach (GameObject map in abovegroundRooms)
        {
            if (map.GetComponent<MapPopupRoom>() != null)
            {
                if (!map.GetComponent<MapPopupRoom>().dontCountToCompletion)
                {
                    totalRoomAboveground += 1;
                }
            }
        }
        foreach (GameObject map in surfaceRooms)
        {
            if (map.GetComponent<MapPopupRoom>() != null)
            {
                if (!map.GetComponent<MapPopupRoom>().dontCountToCompletion)
                {
                    totalRoomAboveground += 1;
                }
            }
        }
        foreach (GameObject map in undergroundRooms)
        {
            if (map.GetComponent<MapPopupRoom>() != null)
            {
                if (!map.GetComponent<MapPopupRoom>().dontCountToCompletion)
                {
                    totalRoomAboveground += 1;
                }
            }
        }        

        // The numerator counts only seen rooms that are also counted in the total above.
        float actualRoomCompleted = abovegroundRooms.Concat(surfaceRooms).Concat(undergroundRooms).Count(r => r.GetComponent<MapPopupRoom>() != null && !r.GetComponent<MapPopupRoom>().dontCountToCompletion && PseudoSingleton<Helpers>.instance.GetPlayerData().seenRooms.Any(v => v.roomDescriptionName == r.name));
        // This is float division, so a zero total gives NaN rather than throwing.
        float actualPercentage = actualRoomCompleted * 100.0f / totalRoomAboveground;

    
        Debug.Log(totalRoomAboveground);
        Debug.Log(actualRoomCompleted);
        Debug.Log(actualPercentage);


        // revealEveryRoom forces 100, which also reaches the achievement check below.
        if(revealEveryRoom)
        {
            actualPercentage = 100;
        }

        // Each call at 100 or more asks for the Map achievement again. ShowCompletionText calls
        // this from Start.
        if(actualPercentage>=100)
        {
            PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Map");

        }

        return actualPercentage;

    }
    /// <summary>
    /// Rewrites the pin prompt as the term plus the pin count out of 30. It does nothing while a
    /// terminal is highlighted or in teleport mode, because the teleport text owns that spot.
    /// </summary>
    public void UpdatePinText()
    {               
        if(lastTerminalIcon != null)
        {
            return;
        }
        if(canTeleport)
        {
            return;
        }

        
        pinInputText.timeBetweenChars = 0.01f;
        pinInputText.text = TranslationSystem.FindTerm("Terms", "PinInput");
        if (HideHUDCheat.buttonPromptsHidden)
        {
            pinInputText.text += " (" + PseudoSingleton<Helpers>.instance.GetPlayerData().pinData.Count + "/30)";
        }
        else if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[TButtonNavigation.myPlayer].currentInputType == InputType.Keyboard)
        {
            pinInputText.text += " (" + PseudoSingleton<Helpers>.instance.GetPlayerData().pinData.Count + "/30) : [positive]";
        }
        else
        {
            pinInputText.text += " (" + PseudoSingleton<Helpers>.instance.GetPlayerData().pinData.Count + "/30) : [skipCutscene]";
        }
        
        pinInputText.originalText = "";
        pinInputText.ApplyText(forceApply: false);
    }
    /// <summary>
    /// Shows each room in roomList when a seen-room entry matches it. On a match it also places the
    /// player icon if this is the player's room and sets how the room's terminal icon looks.
    /// Returns true if at least one room was fully shown; half-shown rooms do not count.
    /// </summary>
    public bool ActivateRooms(GameObject[] roomList, int level)
    {
        bool hasRooms = false;
        foreach (GameObject mrm in roomList)
        {
            bool activated = false;
           
            // Every room is hidden first, so a room not matched below stays off.
            mrm.SetActive(false);
            foreach (VisitedRoomDescription vrd in PseudoSingleton<Helpers>.instance.GetPlayerData().seenRooms)
            {
                // && binds tighter than ||. A match is a name match, any seen entry for a room
                // with no MapPopupRoom, or revealEveryRoom for a counted room. With no seen rooms
                // at all, nothing is shown here.
                if (vrd.roomDescriptionName == mrm.name || mrm.GetComponent<MapPopupRoom>() == null || revealEveryRoom && !mrm.GetComponent<MapPopupRoom>().dontCountToCompletion)
                {
                    if(PseudoSingleton<MapManager>.instance.playerRoom.sceneName == mrm.name && !positionedPlayerAlready)
                    {
                        Debug.Log("Player está em " + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);

                        currentPlayerRoom = mrm;
                        currentPlayerLevel = level;
                        PositionPlayerIcon(mrm);                        
                        // The map's local position is set to the icon's negated local position,
                        // cancelling the icon's offset so the view opens on it.
                        mapParent.transform.localPosition = -playerIcon.transform.localPosition;
                        positionedPlayerAlready = true;
                    }
                    
                   
                    // A room with no MapPopupRoom has no terminal and skips the terminal setup.
                    if(mrm.GetComponent<MapPopupRoom>() != null && mrm.GetComponent<MapPopupRoom>().myTerminalIcon != null)
                    {
                       

                        // Terminals not yet unlocked for teleporting are grey and still. Unlocked
                        // ones pulse in teleport mode, except the one in the player's current
                        // room. Outside teleport mode they stay still at normal scale.
                        if (!PseudoSingleton<Helpers>.instance.PlayerHaveTeleportTo(mrm.name))
                        {
                            if (mrm.GetComponent<MapPopupRoom>().myTerminalIcon.GetComponent<Image>().color == Color.grey)
                            {
                                Debug.Log("TRYING TO ACTIVATE AN ALREADY ACTIVATED TERMINAL " + mrm.gameObject.name);
                            }
                            if (mrm.GetComponent<MapPopupRoom>().myTerminalIcon.GetComponent<TweenScale>() == null)
                            {
                                Debug.Log("TWEEN SCALE NOT FOUND " + mrm.gameObject.name);
                            }
                            mrm.GetComponent<MapPopupRoom>().myTerminalIcon.GetComponent<Image>().color = Color.grey;
                            mrm.GetComponent<MapPopupRoom>().myTerminalIcon.GetComponent<TweenScale>().enabled = false;
                            mrm.GetComponent<MapPopupRoom>().myTerminalIcon.transform.localScale = Vector3.one;
                        }
                        else if(canTeleport)
                        {
                            if(mrm.GetComponent<MapPopupRoom>().myTerminalIcon.GetComponent<TweenScale>().enabled)
                            {
                                Debug.Log("TRYING TO ACTIVATE AN ALREADY ACTIVATED TERMINAL " + mrm.gameObject.name);
                            }
                            if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName != mrm.name)
                            {
                                mrm.GetComponent<MapPopupRoom>().myTerminalIcon.GetComponent<TweenScale>().enabled = true;

                            }
                           
                        }
                        else
                        {
                            mrm.GetComponent<MapPopupRoom>().myTerminalIcon.GetComponent<TweenScale>().enabled = false;
                            mrm.GetComponent<MapPopupRoom>().myTerminalIcon.transform.localScale = Vector3.one;
                        }

                        // Terminal icons never catch raycasts, so hover and clicks reach the room
                        // under them; selection goes through the room.
                        mrm.GetComponent<MapPopupRoom>().myTerminalIcon.GetComponent<Image>().raycastTarget = false;
                    }
                   
                    activated = true;
                    mrm.SetActive(true);
                    hasRooms = true;
                    // Stops at the first matching seen entry, so each room is handled once.
                    break;
                }
            }
            // A room not seen, but whose myMapTerminal string is in the player flags, is shown
            // with the semiMapMask material on itself and every child. Each child must carry an
            // Image for this.
            if (!activated && mrm.GetComponent<MapPopupRoom>() != null && !string.IsNullOrEmpty(mrm.GetComponent<MapPopupRoom>().myMapTerminal) && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(mrm.GetComponent<MapPopupRoom>().myMapTerminal))
            {
                mrm.SetActive(true);
                mrm.GetComponent<Image>().material = PseudoSingleton<Lists>.instance.semiMapMask;

                for (int i =0; i < mrm.transform.childCount; i++)
                {
                    mrm.transform.GetChild(i).GetComponent<Image>().material = PseudoSingleton<Lists>.instance.semiMapMask;
                }
            }
        }
        
        return hasRooms;

    }
    /// <summary>
    /// Places the player icon inside roomObj. The icon goes at the door the camera is near if one
    /// matches; otherwise it goes at the camera's position within the room, mapped in proportion
    /// onto the room's rect. Without a CameraSystem it simply takes the room's world position.
    /// </summary>
    public void PositionPlayerIcon(GameObject roomObj)
    {
        if(PseudoSingleton<CameraSystem>.instance != null)
        {
            bool drawAtDoor = false;
            ScreenTransition targetScreenTransitionInfo = PseudoSingleton<CameraSystem>.instance.NearScreenTransition();
            if (targetScreenTransitionInfo != null)
            {                
                foreach (MapDoorObject mdo in roomObj.GetComponent<MapPopupRoom>().doors)
                {                   
                    // A door matches when both its direction and its id equal the nearby
                    // transition. The icon is then set 5 units in from the door, against the
                    // door's direction.
                    if (mdo.direction == targetScreenTransitionInfo.myDirection && mdo.id == targetScreenTransitionInfo.triggerID)
                    {                      
                        playerIcon.GetComponent<RectTransform>().anchoredPosition = mdo.door.anchoredPosition + (-Helpers.AxisDirectionToVector2(mdo.direction) * 5);                               
                        drawAtDoor = true;
                        return;
                    }
                }                
            }
            if (!drawAtDoor)
            {
                float actualRoomWidth = PseudoSingleton<CameraSystem>.instance.maxRoomX - PseudoSingleton<CameraSystem>.instance.minRoomX;
                float xValueOnRoom = PseudoSingleton<CameraSystem>.instance.transform.position.x - PseudoSingleton<CameraSystem>.instance.minRoomX;
                float actualRoomHeight = PseudoSingleton<CameraSystem>.instance.maxRoomY - PseudoSingleton<CameraSystem>.instance.minRoomY;
                float yValueOnRoom = PseudoSingleton<CameraSystem>.instance.transform.position.y - PseudoSingleton<CameraSystem>.instance.minRoomY;

                // If a MapRoomBounds exists, its renderer bounds replace the camera's room limits
                // as the room extent.
                if (PseudoSingleton<MapRoomBounds>.instance != null)
                {
                    actualRoomWidth = PseudoSingleton<MapRoomBounds>.instance.myRenderer.bounds.size.x;
                    xValueOnRoom = PseudoSingleton<CameraSystem>.instance.transform.position.x - PseudoSingleton<MapRoomBounds>.instance.myRenderer.bounds.min.x;
                    actualRoomHeight = PseudoSingleton<MapRoomBounds>.instance.myRenderer.bounds.size.y;
                    yValueOnRoom = PseudoSingleton<CameraSystem>.instance.transform.position.y - PseudoSingleton<MapRoomBounds>.instance.myRenderer.bounds.min.y;

                }

                float positionInMapX = 0;
                float positionInMapY = 0;


                // The position is turned into a percentage and clamped: 5–95 for rooms wider than
                // 50 units, 20–85 for smaller ones. Example: width 100 with camera 25 in gives 25;
                // width 30 with camera 3 in gives 10, clamped up to 20.
                if (actualRoomWidth > 50)
                {
                    positionInMapX = Mathf.Clamp(xValueOnRoom * 100f / actualRoomWidth, 5, 95);
                }
                else
                {
                    positionInMapX = Mathf.Clamp(xValueOnRoom * 100f / actualRoomWidth, 20, 85);
                }

                if (actualRoomHeight > 50)
                {
                    positionInMapY = Mathf.Clamp(yValueOnRoom * 100f / actualRoomHeight, 5, 95);
                }
                else
                {
                    positionInMapY = Mathf.Clamp(yValueOnRoom * 100f / actualRoomHeight, 20, 85);
                }



                Debug.Log("X = " + positionInMapX + " Y " + positionInMapY);

                // The percentage is laid out from the rect's left and bottom edge, found as
                // anchored position minus half size. Example: anchored x 10, width 40, 25% gives
                // -10 + 10 = 0.
                float xValueInMap = roomObj.GetComponent<RectTransform>().anchoredPosition.x - (roomObj.GetComponent<RectTransform>().sizeDelta.x * 0.5f);
                xValueInMap += (roomObj.GetComponent<RectTransform>().sizeDelta.x) * (positionInMapX / 100.0f);

                float yValueInMap = roomObj.GetComponent<RectTransform>().anchoredPosition.y - (roomObj.GetComponent<RectTransform>().sizeDelta.y * 0.5f);
                yValueInMap += (roomObj.GetComponent<RectTransform>().sizeDelta.y) * (positionInMapY / 100.0f);

                playerIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(xValueInMap, yValueInMap);
                return;
                         
            }


        }
        else
        {
            playerIcon.transform.position = roomObj.transform.position;
            
        }

        
    }
    /// <summary>
    /// Shows only the given floor's objects, hides the teleport text and clears the selection, then
    /// stores the floor. A value outside 0–2 leaves all floors hidden.
    /// </summary>
    public void SetMapLevel(int level)
    {
        Debug.Log("setando mapa para = " + level);

        if (!mapCutscene)
        {
            iconText.gameObject.SetActive(false);
        }
        // The player icon is drawn at 30% alpha when the viewed floor isn't the one the player is
        // on.
        if(level != currentPlayerLevel)
        {
            playerIcon.GetComponent<Image>().color = new Color(1,1,1,0.3f);
        }
        else
        {
            playerIcon.GetComponent<Image>().color = Color.white;
        }
        PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(undergroundObjects, false);
        PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(surfaceObjects, false);
        PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(abovegroundObjects, false);
        HideTeleportInputText();
        ClearRoomSelection();
        if (level == 0)
        {
            PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(undergroundObjects, true);
        }
        if (level == 1)
        {
            PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(surfaceObjects, true);
        }
        if (level == 2)
        {
            PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(abovegroundObjects, true);
        }
        currentMapLevel = level;
    }

    /// <summary>
    /// Removes the teleport prompt only when the room being left owns the highlighted terminal. Any
    /// room passed here must carry a MapPopupRoom.
    /// </summary>
    public void DeselectedRoom(GameObject room)
    {
        if(lastTerminalIcon != null)
        {
            if(room.GetComponent<MapPopupRoom>().myTerminalIcon == lastTerminalIcon)
            {
                HideTeleportInputText();
            }
        }

    }

    /// <summary>
    /// Clears the terminal highlight, hides the teleport prompt and shows the pin prompt again.
    /// Clearing lastRoom lets the same room be selected again.
    /// </summary>
    public void HideTeleportInputText()
    {
        if (lastTerminalIcon != null)
        {
            lastTerminalIcon.GetComponent<Image>().color = Color.white;
            teleportInputText.gameObject.SetActive(false);
            lastTerminalIcon = null;
            lastRoom = null;
            pinInputText.gameObject.SetActive(true);           

        }
    }

    /// <summary>
    /// Name of the room last selected. A repeat selection of the same name returns early. An empty
    /// string means nothing is selected.
    /// </summary>
    string lastRoom;
    /// <summary>
    /// The highlighted terminal icon. While set, a positive press asks to teleport and the pin and
    /// chest inputs back off.
    /// </summary>
    GameObject lastTerminalIcon;
    public FText iconText;
    public GameObject teleportInputText;
    /// <summary>
    /// Selects a room on hover. It may redirect to another room, may highlight the room's terminal
    /// for teleporting, then shows the room's translated name and fits the cursor over the room's
    /// rect.
    /// </summary>
    public void SelectedRoom(GameObject room)
    {
        if (mapCutscene)
            return;

        if (room == null)
            return;

        if (lastRoom != null)
        {
            if (lastRoom == room.name)
            {
                return;
            }
        }       
        // lastRoom is set before the redirect. The recursive call then overwrites it with the
        // target room's name.
        lastRoom = room.name;
        if (room.GetComponent<MapPopupRoom>() != null)
        {
            if(room.GetComponent<MapPopupRoom>().redirectSelectionTo != null)
            {
               
                // The redirect target is switched on before being selected, since it may be
                // hidden.
                room.GetComponent<MapPopupRoom>().redirectSelectionTo.gameObject.SetActive(true);
                SelectedRoom(room.GetComponent<MapPopupRoom>().redirectSelectionTo);
              
                return;
            }
        }
        if (lastTerminalIcon != null)
        {
            lastTerminalIcon.GetComponent<Image>().color = Color.white;
            teleportInputText.gameObject.SetActive(false);
            lastTerminalIcon = null;
           
            
        }

       

        // A terminal is only highlighted outside the DuringBlacksmithAndHeadquartersCutscene flag.
        // Teleport mode must be on, the room must have a terminal, it must not be the player's own
        // room, and teleporting there must be unlocked.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DuringBlacksmithAndHeadquartersCutscene"))
        {
            if (room.GetComponent<MapPopupRoom>() != null)
            {
                if (canTeleport)
                {
                    if (room.GetComponent<MapPopupRoom>().myTerminalIcon != null)
                    {
                        if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName != room.gameObject.name)
                        {

                            if (PseudoSingleton<Helpers>.instance.PlayerHaveTeleportTo(room.gameObject.name))
                            {
                                lastTerminalIcon = room.GetComponent<MapPopupRoom>().myTerminalIcon;
                                lastTerminalIcon.GetComponent<Image>().color = Color.green;               
                                teleportInputText.gameObject.SetActive(true);
                                teleportInputText.transform.position = (lastTerminalIcon.transform.position + (Vector3.up * 1));            
                                pinInputText.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        currentRoomName.text = TranslationSystem.FindTerm("RoomNames", room.name);
        // A lookup result containing "text not found" is shown as "?".
        if(currentRoomName.text.Contains("text not found"))
        {
            currentRoomName.text = "?";
        }
        currentRoomName.originalText = "";
        currentRoomName.ApplyText(forceApply: false);      

        iconText.gameObject.SetActive(false);
        roomCursorObject.GetComponent<RectTransform>().sizeDelta = room.GetComponent<RectTransform>().sizeDelta;
        roomCursorObject.transform.position = room.transform.position;
    }
    /// <summary>
    /// Focuses an icon: puts the cursor over it, shows its translated label one unit above, and
    /// clears the room name. A MapIcon whose pin isn't visible is ignored, and during a sequence
    /// only calls with duringCutscene go through.
    /// </summary>
    public void SelectedIcon(GameObject icon, bool duringCutscene = false)
    {
        if(icon.GetComponent<MapIcon>() != null)
        {
            if(icon.GetComponent<MapIcon>().PinVisible() == false)
            {
                return;
            }
        }
        if (mapCutscene)
        {
            if (!duringCutscene)
            {
                return;
            }
           
        }
        // Clearing lastRoom makes the next hover on any room select it again.
        lastRoom = "";
        currentRoomName.text = " ";
        currentRoomName.originalText = "";
        currentRoomName.ApplyText(forceApply: false);
        roomCursorObject.GetComponent<RectTransform>().sizeDelta = icon.GetComponent<RectTransform>().sizeDelta;
        roomCursorObject.transform.position = icon.transform.position;
        iconText.text = TranslationSystem.FindTerm("MapTerms", icon.GetComponent<MapIcon>().mapTerm);
        iconText.originalText = "";
        iconText.gameObject.SetActive(true);
        iconText.ApplyText();
        iconText.transform.position = (icon.transform.position + (Vector3.up * 1));


      
    }

    public void DeselectIcon(GameObject icon)
    {
        if (mapCutscene)
            return;

        iconText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the room selection: clears the name and shrinks the cursor to zero size at a fixed
    /// point straight up the y axis.
    /// </summary>
    public void ClearRoomSelection()
    {
        lastRoom = "";
        currentRoomName.text = " ";
        currentRoomName.originalText = "";
        currentRoomName.ApplyText(forceApply: false);
        roomCursorObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
        roomCursorObject.transform.position = Vector3.up * 666;
    }
    /// <summary>
    /// The tertiary button toggles the icon legend and its prompt. Each flips from its own current
    /// state.
    /// </summary>
    public void GetKeyInput()
    {
        if (mapCutscene)
            return;
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).TertiaryInterfaceButtonDown())
        {
            iconKeys.gameObject.SetActive(!iconKeys.gameObject.activeInHierarchy);
            iconKeysInput.gameObject.SetActive(!iconKeysInput.gameObject.activeInHierarchy);
        }
    }

    /// <summary>
    /// Floor switching works only if surface or aboveground rooms exist. Secondary steps down a
    /// floor and tertiary steps up.
    /// </summary>
    public void GetFloorInput()
    {
        if (mapCutscene)
            return;
        if(!haveSurfaceRooms&&!haveAbovegroundRooms)
        {
            return;
        }
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SecondaryInterfaceButtonDown())
        {
           
            ChangeMapLevel(-1);
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).TertiaryInterfaceButtonDown())
        {
           
            ChangeMapLevel(1);
        }
    }

    /// <summary>
    /// Steps the floor by direction and wraps it in 0–2; example: 2 + 1 = 3 wraps to 0. Without
    /// aboveground rooms, floor 2 is skipped: going up from 1 lands on 0, and going down from 0
    /// (wrapped to 2) lands on 1. The direction is kept for FloorClick.
    /// </summary>
    public void ChangeMapLevel(int direction)
    {
        currentMapLevel += direction;
        mapDirection = direction;
        if (currentMapLevel > 2)
        {
            currentMapLevel = 0;
        }
        if (currentMapLevel < 0)
        {
            currentMapLevel = 2;
        }
        if (!haveAbovegroundRooms)
        {
            if (currentMapLevel >= 2)
            {
                if (direction == 1)
                {
                    currentMapLevel = 0;
                }
                else
                {
                    currentMapLevel = 1;
                }
            }
        }
        SetMapLevel(currentMapLevel);
        
        Debug.Log(currentMapLevel);
    }

    GameObject lastObjectHit;
    /// <summary>
    /// Gamepad aiming: a raycast at the screen centre against the global canvas. The top hit is
    /// handled only when it differs from last frame's, so each hover fires once.
    /// </summary>
    public void ConsoleAimInput()
    {
        if (mapCutscene)
            return;
        
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[TButtonNavigation.myPlayer].currentInputType == InputType.Keyboard)
        {
            return;
        }


        GraphicRaycaster gr = PseudoSingleton<GlobalGameManager>.instance.globalCanvas.GetComponent<GraphicRaycaster>();

        PointerEventData ped = new PointerEventData(null);
        ped.position = ((Vector2.up * Screen.height) * 0.5f) + ((Vector2.right * Screen.width) * 0.5f);
        List<RaycastResult> results = new List<RaycastResult>();
        gr.Raycast(ped, results);

        if (results[0].gameObject != lastObjectHit)
        {

            lastObjectHit = results[0].gameObject;
            // Objects named MapPin are pins, because ShowMapPins names every instance that way.
            // Hitting anything else clears all pin highlights.
            if (lastObjectHit.gameObject.name == "MapPin")
            {
                SelectPin(lastObjectHit);
            }
            else
            {
                DeselectAllPins();
            }
            if (lastObjectHit.GetComponent<MapIcon>() != null)
            {                
                SelectedIcon(lastObjectHit);
            }
            // A hit on a room or on a direct child of one selects that room. Anything else drops
            // the teleport prompt. The hit object must have a parent.
            if (lastObjectHit.GetComponent<MapPopupRoom>() != null)
            {
                SelectedRoom(lastObjectHit);
            }
            else if (lastObjectHit.transform.parent.GetComponent<MapPopupRoom>() != null)
            {
                SelectedRoom(lastObjectHit.transform.parent.gameObject);
            }
            else
            {
                HideTeleportInputText();
            }
            
        }
        
      
        

    }
    /// <summary>
    /// Highlights one pin at 1.2 scale in green, after unhighlighting the others when it is a
    /// MapPin.
    /// </summary>
    public void SelectPin(GameObject pin)
    {
        if (mapCutscene)
            return;
        if (pin.gameObject.name == "MapPin")
        {
            DeselectAllPins();
        }
        pin.transform.localScale = Vector3.one * 1.2f;
        pin.GetComponent<Image>().color = Color.green;
    }
    /// <summary>
    /// Only pins still in pinInstances are reset. Pins being removed are already out of the list.
    /// </summary>
    public void DeselectAllPins()
    {
        for (int i = 0; i < pinInstances.Count; i++)
        {
            pinInstances[i].transform.localScale = Vector3.one;
            pinInstances[i].GetComponent<Image>().color = Color.white;
        }
    }
    /// <summary>
    /// In teleport mode, and outside the DuringBlacksmithAndHeadquartersCutscene flag, stores the
    /// terminal's object name and asks for confirmation. The popup gets this object and the name
    /// TeleportConfirm, matching the method below.
    /// </summary>
    public void ClickedOnTerminal(GameObject terminal)
    {

        if (mapCutscene)
            return;       
       if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DuringBlacksmithAndHeadquartersCutscene"))
        {
          

            if (canTeleport)
            {
                lastClickedTerminalName = terminal.gameObject.name;
                PseudoSingleton<PopupManager>.instance.ConfirmationPopup(this.gameObject, "TeleportConfirm", TranslationSystem.FindTerm("Terms", "TeleportConfirm"));
            }
        }

    }
    string lastClickedTerminalName;
    /// <summary>
    /// Saves the chosen terminal as the loaded slot's last terminal, with its area derived from the
    /// stored name. It then clears the popups and teleports the first living player. The terminal
    /// object's name is used as the scene name, so it must match one.
    /// </summary>
    public void TeleportConfirm()
    {
        LastTerminalData lastSave = new LastTerminalData();
        lastSave.areaName = PseudoSingleton<Helpers>.instance.GetArea(lastClickedTerminalName);
        lastSave.sceneName = lastClickedTerminalName;
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = lastSave;
        PseudoSingleton<PopupManager>.instance.ResetPopupList();
        PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.TeleportToLastTerminal();
    }
    public GameObject pinPopup;
    public GameObject pinPrefab;
   
    /// <summary>
    /// Gates the gamepad chest help. It becomes true only after the positive button has been seen
    /// up since OnEnable, so a press held over from opening the map doesn't trigger it.
    /// </summary>
    bool canAcceptButtons;
    /// <summary>
    /// True while a new pin drops in. Update then skips the input handlers and, on keyboard, zeroes
    /// the pan.
    /// </summary>
    bool cutscene;
    
    /// <summary>
    /// Handles the confirm buttons. With a terminal highlighted, the positive press asks to
    /// teleport. Otherwise keyboard positive or gamepad skip-cutscene adds or removes a pin, or
    /// uses the floor click area under the mouse or the screen centre.
    /// </summary>
    public void GetPinInput()
    {
        if (mapCutscene)
            return;

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButtonDown(true, true))
        {
            if(lastTerminalIcon != null)
            {
                ClickedOnTerminal(lastTerminalIcon);
                return;
            }
            if(canTeleport)
            {
                return;
            }
        }
        if ((PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).myInputType == InputType.Keyboard &&
            PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButtonDown(true, false)) ||
            (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).myInputType != InputType.Keyboard &&
            PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown()))
        {
            if (lastTerminalIcon != null)
            {
                return;
            }
            if (canTeleport)
            {
                return;
            }
            GraphicRaycaster gr = PseudoSingleton<GlobalGameManager>.instance.globalCanvas.GetComponent<GraphicRaycaster>();

            PointerEventData ped = new PointerEventData(null);
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).myInputType == InputType.Keyboard)
            {
                ped.position = Input.mousePosition;
            }
            else
            {
                ped.position = ((Vector2.up * Screen.height) * 0.5f) + ((Vector2.right * Screen.width) * 0.5f);
            }
            List<RaycastResult> results = new List<RaycastResult>();
            gr.Raycast(ped, results);

            // Hits are checked from the top. ClickBlockers swallows the press, FloorClick steps
            // floors in the last direction used, and a pin is removed. The first of these found
            // wins.
            foreach (RaycastResult rr in results)
            {
                if (rr.gameObject.gameObject.name == "ClickBlockers")
                {
                    return;
                }
                if (rr.gameObject.gameObject.name == "FloorClick")
                {

                    ChangeMapLevel(mapDirection);
                    return;
                }
                if (rr.gameObject.gameObject.name == "MapPin")
                {
                    RemovePin(rr.gameObject);
                    return;
                }
            }

            // The pin list is capped at 30, the same figure the pin prompt shows.
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().pinData.Count == 30)
            {
                return;
            }

            // The prefab is moved to the cursor's world position and its localPosition is stored.
            // That is the cursor in the prefab parent's space, which ShowMapPins later applies as
            // the local position under a floor root.
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).myInputType == InputType.Keyboard)
            {
                pinPrefab.transform.position = PseudoSingleton<MouseController>.instance.globalMouse.transform.position;
            }
            else
            {
                pinPrefab.transform.position = consoleCursor.transform.position;
            }

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuClick, 1, 1);
            PseudoSingleton<Helpers>.instance.GetPlayerData().pinData.Add(new PinData(5, pinPrefab.transform.localPosition, currentMapLevel));                                   
            UpdatePinText();            
            // The new pin is the last list entry. Passing it to ShowMapPins plays the drop-in on
            // that pin only.
            PinData newPinData = PseudoSingleton<Helpers>.instance.GetPlayerData().pinData[PseudoSingleton<Helpers>.instance.GetPlayerData().pinData.Count-1];
            ShowMapPins(newPinData);
        }
    }
    public void GetChestInput()
    {
        if (mapCutscene)
            return;         
        if (canTeleport)
        {
            return;
        }
        if (lastTerminalIcon != null)
        {
            return;
        }
        if (!chestInfoJoysticks.gameObject.activeInHierarchy && !chestInfoPC.gameObject.activeInHierarchy)
        {
            return;
        }
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).myInputType == InputType.Keyboard && ButtonSystem.GetKeyDown(KeyCode.Space))
        {
            PseudoSingleton<PopupManager>.instance.AddPopup(chestHelpPopup, this.gameObject);
        }
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).myInputType != InputType.Keyboard)
        {
            if (canAcceptButtons)
            {
                if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButton())
                {
                    PseudoSingleton<PopupManager>.instance.AddPopup(chestHelpPopup, this.gameObject);
                }
            }
            else
            {
                if (!PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButton())
                {
                    canAcceptButtons = true;
                }
            }
        }
    }
    /// <summary>
    /// Live pin objects on the map, rebuilt by ShowMapPins and trimmed by RemovePinCutscene.
    /// </summary>
    List<GameObject> pinInstances = new List<GameObject>();

    /// <summary>
    /// Destroys every pin instance and rebuilds one per saved pin under its floor's root. Floor 0
    /// goes under underground, 2 under aboveground, and any other value under surface. The entry
    /// equal to currentPin also gets the drop-in.
    /// </summary>
    public void ShowMapPins(PinData currentPin=null)
    {
        // The template stays inactive so only the clones show. Each clone is set active after
        // being placed.
        pinPrefab.gameObject.SetActive(false);
        while (pinInstances.Count > 0)
        {
            GameObject pinToRemove = pinInstances[0];
            pinInstances.RemoveAt(0);           
                Destroy(pinToRemove.gameObject);
        }
        for(int i=0; i < PseudoSingleton<Helpers>.instance.GetPlayerData().pinData.Count; i++)
        {

            Transform newParent = surfaceObjects[0].transform;
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().pinData[i].pinFloor == 0)
            {
                newParent=undergroundObjects[0].transform;
            }
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().pinData[i].pinFloor == 2)
            {
                newParent = abovegroundObjects[0].transform;
            }
            GameObject newPin = Instantiate(pinPrefab, newParent);           
            newPin.transform.localPosition = PseudoSingleton<Helpers>.instance.GetPlayerData().pinData[i].pinPosition;
            newPin.gameObject.name = "MapPin";
            pinInstances.Add(newPin);
            newPin.gameObject.SetActive(true);
            if(currentPin != null)
            {
                if(currentPin == PseudoSingleton<Helpers>.instance.GetPlayerData().pinData[i])
                {
                    StartCoroutine("PinCutscene", newPin);
                }
            }
        }
    }

    /// <summary>
    /// Drops a new pin in: it grows from zero while rising 25 units to its spot over 0.4 s. On
    /// keyboard the map also pans so the pin lands under the console cursor. cutscene blocks input
    /// for that time.
    /// </summary>
    public IEnumerator PinCutscene(GameObject pin)
    {
        cutscene = true;
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[TButtonNavigation.myPlayer].currentInputType == InputType.Keyboard)
        {
            Vector3 newMapPosition = mapParent.transform.position - (pin.transform.position - consoleCursor.transform.position);
            newMapPosition.z = mapParent.transform.position.z;
            mapParent.transform.DOMove(newMapPosition, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);
        }
        pin.transform.localScale = Vector3.zero;
        pin.transform.DOScale(1, 0.4f).SetEase(Ease.InQuint).SetUpdate(true);       
        Vector3 originalPos = pin.transform.localPosition;
        pin.transform.localPosition -= (Vector3.up * 25);
            
        pin.transform.DOLocalMove(originalPos, 0.4f).SetEase(Ease.InOutBounce).SetUpdate(true);
        yield return gameTime.IndependentWaitSeconds(0.4f);

        cutscene = false;
    }
    public int currentMapLevel;
    int mapDirection;
    /// <summary>
    /// Finds the saved pin on the shown floor at the pin's local position, using Vector3 equality,
    /// which allows a tiny tolerance. The last match wins. With no match nothing changes; otherwise
    /// the entry is removed, the prompt updated and the exit animation started.
    /// </summary>
    public void RemovePin (GameObject targetPin)
    {

        PinData pinToRemove = null;
        foreach(PinData pd in PseudoSingleton<Helpers>.instance.GetPlayerData().pinData)
        {
            if(pd.pinFloor == currentMapLevel)
            {
                if(pd.pinPosition == targetPin.transform.localPosition)
                {
                    pinToRemove = pd;
                }
            }
        }
        if(pinToRemove == null)
        {
            return;
        }
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1, 1);
        PseudoSingleton<Helpers>.instance.GetPlayerData().pinData.Remove(pinToRemove);
        UpdatePinText();
        StartCoroutine("RemovePinCutscene", targetPin);
    }
    /// <summary>
    /// The pin is dropped from pinInstances at once so later rebuilds and highlights skip it. Its
    /// running tweens are killed, then it shrinks and rises 25 units over 0.4 s before being
    /// destroyed.
    /// </summary>
    public IEnumerator RemovePinCutscene(GameObject pin)
    {
        pinInstances.Remove(pin);
        pin.GetComponent<Image>().color = Color.white;
        DOTween.Kill(pin.transform);
        pin.transform.localScale = Vector3.one;
        pin.transform.DOScale(0, 0.4f).SetEase(Ease.InCubic).SetUpdate(true);
        pin.transform.DOLocalMove(pin.transform.localPosition + (Vector3.up * 25), 0.4f).SetEase(Ease.InCubic).SetUpdate(true);

       
    
        yield return gameTime.IndependentWaitSeconds(0.4f);        
        Destroy(pin.gameObject);
    }

   /// <summary>
   /// Each frame outside a sequence: eases the pan velocity, lights the arrows for the pushed
   /// directions, stops panning past the map edges, moves the map, then runs the input handlers
   /// unless a pin is dropping in.
   /// </summary>
   void Update()
    {
        if (mapCutscene)
            return;
        float verticalAxis = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).VerticalAxisInterface();
        float horizontalAxis = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).HorizontalAxisInterface();
        // delta closes a fraction of the gap to the target each frame, equal to unscaled delta
        // time times acceleration. Example: acceleration 10 at 0.016 s per frame closes 16% per
        // frame.
        delta = Vector3.Lerp(delta, new Vector3(horizontalAxis, verticalAxis) * speed, Time.unscaledDeltaTime * acceleration);


        if (horizontalAxis > 0)
        {
            rightArrow.color = Color.green;
        } else
        {
            rightArrow.color = Color.white;
        }
        if (horizontalAxis < 0)
        {
            leftArrow.color = Color.green;
        }
        else
        {
            leftArrow.color = Color.white;
        }
        if (verticalAxis > 0)
        {
            upArrow.color = Color.green;
        }
        else
        {
            upArrow.color = Color.white;
        }
        if (verticalAxis < 0)
        {
            downArrow.color = Color.green;
        }
        else
        {
            downArrow.color = Color.white;
        }

        // The map moves against delta, so pushing right slides it left. Past anchored x -306,
        // further right push is zeroed and the right arrow hidden. The up limit is y -244, left is
        // x 267 and down is y 137.
        if (mapParent.GetComponent<RectTransform>().anchoredPosition.x < -306)
        {
            if (delta.x > 0)
            {
                rightArrow.enabled = false;
                delta.x = 0;
            }
        }
        else
        {
            if (!rightArrow.enabled)
            {
                rightArrow.enabled = true;
            }
        }

        if (mapParent.GetComponent<RectTransform>().anchoredPosition.y < -244)
        {
            if (delta.y > 0)
            {
                upArrow.enabled = false;
                delta.y = 0;

            }
        }
        else
        {
            if (!upArrow.enabled)
            {
                upArrow.enabled = true;
            }
        }

        if (mapParent.GetComponent<RectTransform>().anchoredPosition.x > 267)
        {
            if (delta.x < 0)
            {
                leftArrow.enabled = false;
                delta.x = 0;
            }
        }
        else
        {
            if (!leftArrow.enabled)
            {
                leftArrow.enabled = true;
                
            }
        }

        if (mapParent.GetComponent<RectTransform>().anchoredPosition.y > 137)
        {
            if (delta.y < 0)
            {
                downArrow.enabled = false;
                delta.y = 0;
            }
        }
        else
        {
            if (!downArrow.enabled)
            {
                downArrow.enabled = true;
            }
        }

        // The edge check runs before the move, so the map can pass a limit by one frame's step
        // before it stops.
        mapParent.transform.position -= delta * Time.unscaledDeltaTime;
       
        // During a pin drop the handlers below are skipped. On keyboard the pan is also zeroed so
        // the view stays on the new pin.
        if (cutscene)
        {
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[TButtonNavigation.myPlayer].currentInputType == InputType.Keyboard)
            {
                delta = Vector3.zero;
            }
            return;
        }
            // Pins are handled first, then gamepad aiming, floor switching and the chest help
            // prompt.
            GetPinInput();
        ConsoleAimInput();
        
        GetFloorInput();
        GetChestInput();

    }
}
