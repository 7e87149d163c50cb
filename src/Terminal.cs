/*
 * Runs a room terminal that works as the players' checkpoint. Entering its trigger revives downed
 * players and stores this room as the save slot's last terminal. Interacting opens the terminal
 * popup and subscribes PopupClosed to the popup manager's close delegate. Recharging clears
 * recorded enemy and acid tube state, heals the players, moves them to the terminal and shows a
 * completion popup. The static currentTerminal links the popup's buttons back to the enabled
 * terminal, and the saved lastTerminalData decides whether the terminal shows as on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// Save-slot record of the last terminal used. IsCurrentTerminalOn needs both fields to match the
/// current area and room scene, and a null record means no terminal counts as on.
/// </summary>
[System.Serializable]
public class LastTerminalData
{
    public string areaName;
    public string sceneName;
}

public class Terminal : BasicNPC
{
    /// <summary>
    /// Every OnEnable overwrites this, so the most recently enabled terminal wins.
    /// TerminalPopup.RechargeButton reaches Recharge through it.
    /// </summary>
    public static Terminal currentTerminal;
    /// <summary>
    /// Set to true in Interaction and back to false in EndInteraction.
    /// </summary>
    public static bool interactingWithTerminal;
    public GameObject terminalActivatedPopup;
    public GameObject terminalPopup;
    public GameObject rechargeCompletePopup;
    [FMODUnity.EventRef]
    public string terminalAccessSound;
    [FMODUnity.EventRef]
    public string terminalActivateSound;
    [FMODUnity.EventRef]
    public string terminalChargeSound;
    [FMODUnity.EventRef]
    public string completeChargeSound;
    public Transform energyFlowPoint;
    public CallSpotlight mySpotlight;
    public SpriteAnimator terminalAnimator;
    public GameObject irisPortrait;
    /// <summary>
    /// Created only when players enter the trigger of a terminal that is not yet on. Interaction
    /// hides it by scaling it to zero, not by destroying it.
    /// </summary>
    GameObject terminalActivatedPopupInstance;
    public Transform singlePlayerPosition;
    /// <summary>
    /// With two players, PositionPlayersOnTerminal reads indexes 0 and 1, so this array needs at
    /// least two entries.
    /// </summary>
    public Transform[] multiplayerPosition;
    [FMODUnity.EventRef]
    public string hackingSound;
    public GameObject tutorialPopup;

    /// <summary>
    /// Chooses the spotlight state and idle animation from the saved last terminal before the
    /// delayed detach runs.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        currentTerminal = this;

        if (IsCurrentTerminalOn())
        {
            mySpotlight.enabled = true;
            terminalAnimator.PlayAnimationCaller("TerminalIdle", -1, 0, 1f);
        }
        else
        {
            mySpotlight.enabled = false;
            terminalAnimator.PlayAnimationCaller("TerminalIdleOff", -1, 0, 1f);
        }

        StartCoroutine("DelayedOnEnable");
    }

    /// <summary>
    /// After 0.1 seconds of scaled time, moves the terminal's parent to the scene root and resets
    /// its scale. This assumes the terminal has a parent.
    /// </summary>
    IEnumerator DelayedOnEnable()
    {
        yield return new WaitForSeconds(0.1f);
        transform.parent.parent = null;
        transform.parent.localScale = Vector3.one;
    }

    /// <summary>
    /// Hides any tutorial and the activation popup. It then routes button navigation to the
    /// interacting player's number before opening the menu.
    /// </summary>
    public override void Interaction()
    {
        interactingWithTerminal = true;
        PseudoSingleton<TutorialController>.instance.HideTutorial(true);
        if(terminalActivatedPopupInstance != null)
        {
            terminalActivatedPopupInstance.transform.localScale = Vector3.zero;
        }
        TButtonNavigation.myPlayer = currentPlayer.myInfo.playerNum;
        AddTerminalPopup();     
    }

    /// <summary>
    /// Reads the last entry of currentPopups as the popup just added, and overrides its teleport
    /// cost with 300. Each call adds one more PopupClosed subscription. PopupClosed,
    /// RechargeCoroutine and OnDisable each remove one.
    /// </summary>
    public void AddTerminalPopup()
    {
        AudioController.Play(terminalAccessSound);
        PseudoSingleton<PopupManager>.instance.AddPopup(terminalPopup, gameObject);
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<TerminalPopup>().teleportCost = 300;
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate += PopupClosed;
    }

    /// <summary>
    /// The Iris tutorial runs only while the save has "Iris" but not "TerminalChipCongrats". The
    /// coroutine adds that flag only when a chip is equipped, so later interactions try again until
    /// one is.
    /// </summary>
    public override void EndInteraction()
    {
        interactingWithTerminal = false;
        base.EndInteraction();
        if (!PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("TerminalChipCongrats"))
        {
            if(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("Iris"))
            {
                StartCoroutine("ShowTutorialCoroutine");
            }
        }
    }

    IEnumerator ShowTutorialCoroutine()
    {
        // Reads equip data at indexes 0 and 1, so two entries must exist even in single-player
        // mode. The flag is added before the dialogue plays.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[0].chips.Count != 0 || PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[1].chips.Count != 0)
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add("TerminalChipCongrats");
            PlayerInfo.cutscene = true;
            yield return new WaitForSeconds(0.2f);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisStartingTutorials", "7", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true, false, false, "", 0));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            PlayerInfo.cutscene = false;
        }
    }

    public bool IsCurrentTerminalOn()
    {
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData == null)
        {
            return false;
        }
        else if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData.areaName == PseudoSingleton<MapManager>.instance.areaName
            && PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData.sceneName == PseudoSingleton<MapManager>.instance.playerRoom.sceneName)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces the slot's record with a new object built from the current area and room scene.
    /// </summary>
    public void SetThisAsCurrentTerminal()
    {
        LastTerminalData newLastTerminalData = new LastTerminalData();
        newLastTerminalData.areaName = PseudoSingleton<MapManager>.instance.areaName;
        newLastTerminalData.sceneName = PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = newLastTerminalData;
    }

    /// <summary>
    /// Order matters here. The activation check runs before SetThisAsCurrentTerminal updates the
    /// record, because running it afterwards would make the terminal already count as on and skip
    /// the activation effects.
    /// </summary>
    public override void PlayersEnteredMyTrigger()
    {
        base.PlayersEnteredMyTrigger();
        RevivePlayers();
        if (!IsCurrentTerminalOn())
        {
            terminalActivatedPopupInstance = Instantiate(terminalActivatedPopup, PseudoSingleton<PopupManager>.instance.transform.parent);
            terminalActivatedPopupInstance.transform.localScale = Vector3.one;
            terminalActivatedPopupInstance.transform.localPosition = Vector3.zero;
            AudioController.Play(terminalActivateSound);
            terminalAnimator.PlayAnimationCaller("TerminalActivation", 1, 0, 1f);
            mySpotlight.enabled = true;
        }
        // After "FinishedFirstPart", reaching a terminal grants the teleport to this room without
        // charging the teleport cost.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
        {
            PseudoSingleton<Helpers>.instance.InsertTeleportTo(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
        }
        // The terminal is not recorded as current while a player is mid screen transition.
        if(!ScreenTransition.playerTransitioningScreens)
        {
            SetThisAsCurrentTerminal();
        }
    }

    public void Recharge()
    {
        StartCoroutine("RechargeCoroutine");
    }

    /// <summary>
    /// Clears the static enemy and acid tube lists and invokes ResetEnemies if it has subscribers.
    /// It then heals and repositions the players.
    /// </summary>
    IEnumerator RechargeCoroutine()
    {
        LevelController.deceasedEnemiesInfo = new List<DeceasedEnemyInfo>();
        LevelController.acidTubesInfo = new List<AcidTubeInfo>();
        if (PseudoSingleton<LevelController>.instance.ResetEnemies != null)
        {
            PseudoSingleton<LevelController>.instance.ResetEnemies();
        }
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        AudioController.Play(terminalChargeSound);
        RevivePlayers();
        RechargePlayersLife();
        PositionPlayersOnTerminal();
        // Unsubscribes first so that closing the terminal popup does not end the interaction. It
        // re-subscribes after the completion popup is added, so closing that popup ends it
        // instead.
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= PopupClosed;

        PseudoSingleton<PopupManager>.instance.ClosePopup();
        PlayerInfo.cutscene = true;
        // The pooled energy flow's 2-second tween delay matches the 2-second unscaled wait, so the
        // completion sound and popup follow the effect.
        GameObject energyFlowIns = ObjectPoolManager.instance.ActivatePoolObject("EnergyFlow", Vector3.one, false);
        energyFlowIns.GetComponent<EnergyFlowObject>().SetPosition(energyFlowPoint.position, transform.parent.GetComponent<SortingObject>().globalHeight);
        energyFlowIns.GetComponent<TweenScale>().delay = 2;
        energyFlowIns.gameObject.SetActive(true);
        yield return gameTime.IndependentWaitSeconds(2);
        AudioController.Play(completeChargeSound);
        PseudoSingleton<PopupManager>.instance.AddPopup(rechargeCompletePopup, gameObject);
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate += PopupClosed;
        PlayerInfo.cutscene = true;
    }

    /// <summary>
    /// Handles only one or two players; any other count leaves players where they are. Each dog
    /// copies the first alive player's physics and is then moved 2 units right, so dogs sit beside
    /// that player.
    /// </summary>
    public void PositionPlayersOnTerminal()
    {
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 1)
        {
            PseudoSingleton<PlayersManager>.instance.players[0].transform.position = singlePlayerPosition.position;
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround(true, false, false, false, false);
        }
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2)
        {
            PseudoSingleton<PlayersManager>.instance.players[0].transform.position = multiplayerPosition[0].position;
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround(true, false, false, false, false);
            PseudoSingleton<PlayersManager>.instance.players[1].transform.position = multiplayerPosition[1].position;
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.CheckCurrentGround(true, false, false, false, false);
        }
        if (PseudoSingleton<LevelController>.instance.currentDogs != null)
        {
            foreach (GameObject dogControllerObjects in PseudoSingleton<LevelController>.instance.currentDogs)
            {
                dogControllerObjects.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>(), false);
                dogControllerObjects.transform.position += Vector3.right * 2;
            }
        }
    }

    /// <summary>
    /// Iterates playerObjects up to numberOfPlayers, so that list must hold at least that many
    /// entries.
    /// </summary>
    public void RechargePlayersLife()
    {
        for (int i = 0; i < PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers; i++)
        {
            PseudoSingleton<PlayersManager>.instance.playerObjects[i].RechargeLife();
        }
    }

    /// <summary>
    /// Revives any player who is inactive or marked dead. Every revived player is placed at
    /// singlePlayerPosition, even in two-player mode, and then plays the spawning animation.
    /// </summary>
    public void RevivePlayers()
    {
        for (int i = 0; i < PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers; i++)
        {
            if (!PseudoSingleton<PlayersManager>.instance.playerObjects[i].gameObject.activeInHierarchy || PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter.dead == true)
            {
                PseudoSingleton<PlayersManager>.instance.playerObjects[i].RechargeLife();
                PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter.dead = false;
                PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.position = singlePlayerPosition.position;
                PseudoSingleton<PlayersManager>.instance.playerObjects[i].gameObject.SetActive(true);
                PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter.StartCoroutine(PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter.SpawningAnimation(false));
            }
        }
    }

    /// <summary>
    /// Ends the interaction only when the last popup closes. While nested popups remain open, the
    /// subscription stays.
    /// </summary>
    public void PopupClosed()
    {
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
        {
            PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= PopupClosed;
            EndInteraction();
        }
    }

    /// <summary>
    /// Drops the close-delegate subscription so a disabled terminal no longer reacts to popups
    /// closing.
    /// </summary>
    public void OnDisable()
    {
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= PopupClosed;
    }
}
