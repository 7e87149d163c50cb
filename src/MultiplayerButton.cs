/*
 * A menu button that toggles between one and two players and asks the affected player to press a
 * key on their controller. OnClick changes numberOfPlayers, then WaitForP1Controller or
 * WaitForP2Controller opens the detect-input popup with this object as messageReciever.
 * InputDetected then uses checkingP1Controller to pick which player gets the detected device.
 * FinishChangingPlayers saves, refreshes the players and updates the On/Off label.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MultiplayerButton : PseudoSingleton<MultiplayerButton> {

    public FText FTextLabel;
    public GameObject multiplayerWarning;
    public GameObject handheldWarning;
    public GameObject joystickUsed;
    public GameObject detectInputPopup;

    /// <summary>
    /// Set by the Wait methods and read by InputDetected to choose player index 0 or 1.
    /// </summary>
    bool checkingP1Controller;

    /// <summary>
    /// Label text from the previous UpdateTextLabel call, used to skip ApplyText when nothing
    /// changed.
    /// </summary>
    string previousText;

    public void Start()
    {
        UpdateTextLabel();
    }

    public void OnEnable()
    {
        // Clears warnings left over from an earlier click each time the menu is shown.
        multiplayerWarning.gameObject.SetActive(false);
        handheldWarning.gameObject.SetActive(false);
        UpdateTextLabel();
    }

    public void OnClick()
    {
        if (GlobalInputManager.instance.inputData.numberOfPlayers == 2)
        {
            
            // Player 2 no longer exists after switching to one player, so a closeup showing index
            // 1 falls back to 0.
            if (CharacterCloseupEquipments.playerNum == 1)
            {
                CharacterCloseupEquipments.playerNum = 0;
            }

            
                GlobalInputManager.instance.inputData.numberOfPlayers = 1;

            // Turning the screen off and on runs its OnDisable and OnEnable, so it rebuilds for
            // the new player count.
            if (PlayerEquipmentAndLevelScreen.instance != null)
            {
                PlayerEquipmentAndLevelScreen.instance.enabled = false;
                PlayerEquipmentAndLevelScreen.instance.enabled = true;
            }
            
        }
        else if (GlobalInputManager.instance.inputData.numberOfPlayers == 1)
        {
            if (LevelController.instance != null)
            {
                //nao pode trocar na escada
                if (PlayersManager.instance.GetFirstAlivePlayer().myCharacter.hookshotClimbing || PlayersManager.instance.GetFirstAlivePlayer().myCharacter.climbing)
                {
                    // Switching while the first alive player is climbing is refused: it plays the
                    // negative sound and returns before any popup.
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1, 1);
                    return;
                }
            }
            
            // Console input switches straight to two players and finishes without asking for a
            // controller.
            if (ConsoleInputController.consoleVersionInput)
            {
                GlobalInputManager.instance.inputData.numberOfPlayers = 2;
                FinishChangingPlayers();
                return;
            }
            

                // With no joystick connected, the warning is restarted and popped from scale 1.1
                // to 1.0. SetUpdate(true) lets the tween run even when the time scale is paused.
                // numberOfPlayers stays 1, so the P1 popup still opens below.
                if (Input.GetJoystickNames().Length == 0)
                {
                    multiplayerWarning.gameObject.SetActive(false);
                    multiplayerWarning.gameObject.SetActive(true);
                    multiplayerWarning.transform.DOKill();
                    multiplayerWarning.transform.localScale = Vector3.one * 1.1f;
                    multiplayerWarning.transform.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack).SetUpdate(true);
                    multiplayerWarning.transform.SetAsLastSibling();
                }
                else
                {
                    GlobalInputManager.instance.inputData.numberOfPlayers = 2;
                }
            

        }


        // Two players means asking player 2 for a key; otherwise player 1 is asked to confirm
        // their device.
        if (GlobalInputManager.instance.inputData.numberOfPlayers == 2)
        {
            WaitForP2Controller();
        }
        else
        {
            WaitForP1Controller();
        }
    }

    public void WaitForP2Controller()
    {
        checkingP1Controller = false;

        DetectDeviceWindow.useInputFilter = false;
        DetectDeviceWindow.message = TranslationSystem.FindTerm("Terms", "Player") + " 2 " + TranslationSystem.FindTerm("Terms", "PressKeyInYourController");
        DetectDeviceWindow.messageReciever = gameObject;


        PopupManager.instance.AddPopup(detectInputPopup, gameObject);

        TEventSystem.instance.DeselectCurrentObject();

    }

    public void WaitForP1Controller()
    {
        checkingP1Controller = true;

        DetectDeviceWindow.useInputFilter = false;
        DetectDeviceWindow.message = TranslationSystem.FindTerm("Terms", "Player") + " 1 " + TranslationSystem.FindTerm("Terms", "PressKeyInYourController");
        DetectDeviceWindow.messageReciever = gameObject;


        PopupManager.instance.AddPopup(detectInputPopup, gameObject);

        TEventSystem.instance.DeselectCurrentObject();
    }

    /// <summary>
    /// Runs as the popup's callback with the key that was pressed; player 1 is index 0 and player 2
    /// is index 1.
    /// </summary>
    public void InputDetected(KeyCode targetKey)
    {

        int playerToSet = 1;
        if (checkingP1Controller)
        {
            playerToSet = 0;
        }

        TEventSystem.instance.SelectObject(gameObject);
        
        InputType previousInputType = GlobalInputManager.instance.inputData.playersInputList[playerToSet].currentInputType;
        int previousJoystickNumber = GlobalInputManager.instance.inputData.playersInputList[playerToSet].joystickNumber;


        InputType nextInputType = InputType.Keyboard;

        int nextJoystickNumber = 0;

        GlobalInputManager.instance.DetectWhereInputCameFrom(targetKey, ref nextInputType, ref nextJoystickNumber);

        // In two-player mode, a key from player 1's joystick number is rejected. The game drops
        // back to one player and shows the joystickUsed warning, leaving all device assignments
        // unchanged.
        if (GlobalInputManager.instance.inputData.numberOfPlayers == 2 && GlobalInputManager.instance.inputData.playersInputList[0].joystickNumber == nextJoystickNumber)
        {
            
            GlobalInputManager.instance.inputData.numberOfPlayers = 1;

            joystickUsed.gameObject.SetActive(false);
            joystickUsed.gameObject.SetActive(true);
            joystickUsed.transform.DOKill();
            joystickUsed.transform.localScale = Vector3.one * 1.1f;
            joystickUsed.transform.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack).SetUpdate(true);
            joystickUsed.transform.SetAsLastSibling();
            
        }
        else
        {

            GlobalInputManager.instance.inputData.playersInputList[playerToSet].currentInputType = nextInputType;
            GlobalInputManager.instance.inputData.playersInputList[playerToSet].joystickNumber = nextJoystickNumber;

            // Joystick numbers above 4 are treated as XInput and take the index XInputController
            // saw last. For example, 5 uses XInput and 3 does not.
            if (GlobalInputManager.instance.inputData.playersInputList[playerToSet].joystickNumber > 4)
            {
                GlobalInputManager.instance.inputData.playersInputList[playerToSet].usingXInput = true;
                GlobalInputManager.instance.inputData.playersInputList[playerToSet].xInputPlayerIndex = XInputController.instance.lastPlayerIndex;
            }
            else
            {
                GlobalInputManager.instance.inputData.playersInputList[playerToSet].usingXInput = false;
            }

            // Passes the device this player had before the change, along with the new assignment.
            GlobalInputManager.instance.SolveDuplicateJoysticks(playerToSet, previousInputType, previousJoystickNumber);

            GlobalInputManager.instance.SetControllerId(playerToSet, nextJoystickNumber);

        }
        FinishChangingPlayers();
    }

    public void FinishChangingPlayers()
    {

        // Data is saved only in the main story game type.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            GlobalGameData.instance.SaveData();
        }

        if (PlayersManager.instance != null)
        {
            PlayersManager.instance.UpdateActivePlayers(true);
            PlayersManager.instance.UpdateEveryPlayerInterface();
        }

        UpdateTextLabel();
    }

    public void UpdateTextLabel()
    {
        // Skipped while inactive; OnEnable runs it again once the button is shown.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        FTextLabel.text = TranslationSystem.FindTerm("Terms", "Multiplayer") + " (Off)";

        if (GlobalInputManager.instance.inputData.numberOfPlayers == 2)
        {
            FTextLabel.text = TranslationSystem.FindTerm("Terms", "Multiplayer") + " (On)";
        }

        if (FTextLabel.text != previousText)
        {
            FTextLabel.originalText = "";
            FTextLabel.ApplyText();
        }

        previousText = FTextLabel.text;
    }
}
