/*
 * Answers game-side key, stick, trigger and menu queries for two players from a fixed set of
 * keyboard and joystick reads, and supplies Xbox-style icons for actions. GetKey, GetKeyDown and
 * GetKeyUp first check ButtonSystem's forced key sets, then translate the key into a
 * CharacterActions value; that translation also sets currentPlayer, which GetKeyDown reads right
 * after. Each frame Update raises the console flag, sets both players' input type to Joycons,
 * shows and then rebuilds the debug text, and turns held trigger keys into one-frame down/up
 * pulses in the forced sets. Start builds default input data and then copies saved per-player
 * options into the input profiles, and SaveControllerBooleans copies them back.
 */
using System.Collections.Generic;
 using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using XInputDotNetPure;


public class ConsoleInputController : PseudoSingleton<ConsoleInputController>
{
    /// <summary>
    /// Static, so it is visible without the instance; Update sets it to true on every frame.
    /// </summary>
    public static bool consoleVersionInput;
    /// <summary>
    /// Player index for the key being queried: set only inside TranslateKeyToCharacterAction, to 1
    /// for Joystick2 buttons 0–11 and to 0 for everything else.
    /// </summary>
    int currentPlayer;
    /// <summary>
    /// Last action translated by any of the three GetKey methods; shared scratch state, so only the
    /// value from the most recent call is meaningful.
    /// </summary>
    CharacterActions targetCharacterAction;
    public bool activateDebug;
    /// <summary>
    /// Rebuilt on each frame by ResetDebugTextThisFrame and appended to by the input checks while
    /// activateDebug is on.
    /// </summary>
    public string debugText;

    /// <summary>
    /// Reports held only for keys in forceGetKey; the translation updates targetCharacterAction and
    /// currentPlayer, but any key not in that set gives false.
    /// </summary>
    public bool GetKey(KeyCode key)
    {
        // Trigger-driven weapon keys land in this set through SimulateButtonWithAxis, so they
        // report as held for as long as the trigger key stays down.
        if (ButtonSystem.forceGetKey.Contains(key))
            return true;
        targetCharacterAction = TranslateKeyToCharacterAction(key);

        return false;
    }
    public bool GetKeyDown(KeyCode key)
    {
        // A key stays in forceGetKeyDown only until the next SimulateButtonWithAxis run removes
        // it, which gives a single-frame press.
        if (ButtonSystem.forceGetKeyDown.Contains(key))
            return true;
        // Translation has to happen before the checks below, because it decides currentPlayer. For
        // example, Joystick2Button2 maps to Heal with currentPlayer 1, so the Joystick2Button5
        // branch is the one that can return true.
        targetCharacterAction = TranslateKeyToCharacterAction(key);

        if (targetCharacterAction == CharacterActions.Heal)
        {
            if (activateDebug)
            {
                debugText += "\n Original key code for heal = (must be: joy1button2): " + key.ToString();
            }
            if (activateDebug)
            {
                debugText += "\n Waiting for heal input...";
            }
            // Each action has one physical key per player: the first player's key is read when
            // currentPlayer is 0, and the second player's key when it is 1.
            if ((currentPlayer == 0 ) && Input.GetKeyDown(KeyCode.Joystick1Button5))
                return true;
            if ((currentPlayer == 1 ) && Input.GetKeyDown(KeyCode.Joystick2Button5))
                return true;
        }
        // Dash is read from keyboard C or V, not from a joystick button.
        if (targetCharacterAction == CharacterActions.Dash)
        {
            if ((currentPlayer == 0) && Input.GetKeyDown(KeyCode.C))
                return true;
            if ((currentPlayer == 1) && Input.GetKeyDown(KeyCode.V))
                return true;
        }
        if (targetCharacterAction == CharacterActions.Pause)
        {
            if ((currentPlayer == 0) && Input.GetKeyDown(KeyCode.N))
                return true;
            if ((currentPlayer == 1) && Input.GetKeyDown(KeyCode.M))
                return true;
        }
        if (targetCharacterAction == CharacterActions.Reload)
        {
            if ((currentPlayer == 0) && Input.GetKeyDown(KeyCode.Joystick1Button4))
                return true;
            if ((currentPlayer == 1) && Input.GetKeyDown(KeyCode.Joystick2Button4))
                return true;
        }
        // Any other action, or a matching action whose key is not down this frame, gives false.
        return false;
    }
    /// <summary>
    /// Same pattern as GetKey: only keys in forceGetKeyUp report a release.
    /// </summary>
    public bool GetKeyUp(KeyCode key)
    {
        if (ButtonSystem.forceGetKeyUp.Contains(key))
            return true;
        targetCharacterAction = TranslateKeyToCharacterAction(key);

        return false;
    }
    /// <summary>
    /// joyNum selects the player whose keys are read.
    /// </summary>
    public float LeftAnalogValueV(int joyNum)
    {

        // S is tested before W, so when both are held the result is -1; with neither held it falls
        // through to 0.
        if (joyNum == 0)
        {
            if (Input.GetKey(KeyCode.S))
                return -1;
            if (Input.GetKey(KeyCode.W))
                return 1;
        }
        // Any joyNum other than 0 or 1 skips both blocks and returns 0.
        if (joyNum == 1)
        {
            if (Input.GetKey(KeyCode.K))
                return -1;
            if (Input.GetKey(KeyCode.I))
                return 1;
        }

        return 0;
    }
    public float LeftAnalogValueH(int joyNum)
    {

        // A is tested before D, so when both are held the result is -1.
        if (joyNum == 0)
        {
            if (Input.GetKey(KeyCode.A))
                return -1;
            if (Input.GetKey(KeyCode.D))
                return 1;
        }
        if (joyNum == 1)
        {
            if (Input.GetKey(KeyCode.J))
                return -1;
            if (Input.GetKey(KeyCode.L))
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Both right-stick axes return 0 for every player.
    /// </summary>
    public float RightAnalogValueV(int joyNum)
    {

        return 0;
    }
    public float RightAnalogValueH(int joyNum)
    {

        return 0;
    }

    /// <summary>
    /// Only Weapon1 can give a nonzero value here, and only 1. Every other action, Weapon2
    /// included, returns 0.
    /// </summary>
    public float GetConsoleTriggerAxis(CharacterActions targetAction, int joyNum)
    {
        if (targetAction == CharacterActions.Weapon1)
        {
            // Like the stick methods, this uses joyNum directly, so both players' triggers are
            // polled each frame regardless of currentPlayer.
            if (joyNum == 0 && Input.GetKey(KeyCode.O))
                return 1;
            if (joyNum == 1 && Input.GetKey(KeyCode.P))
                return 1;
        }
        return 0;
    }

    // CHECK BUTTON BOOLEAN
    public bool PressingLeftAnalogButton(int joyNum)
    {
        return false;
    }
    public bool PositiveInterfaceButton()
    {
        return false;
    }
    /// <summary>
    /// Returns true on the frame Return is pressed, whichever player pressed it.
    /// </summary>
    public bool PositiveInterfaceButtonDown()
    {
        if (activateDebug)
        {
            debugText += "\n Waiting for positive interface button down input...";
        }
        if (Input.GetKeyDown(KeyCode.Return))
            return true;
        return false;
    }
    public bool SecondaryInterfaceButtonDown()
    {
        return false;
    }
    public bool TertiaryInterfaceButtonDown()
    {
        return false;
    }
    public bool PauseButtonDown()
    {
        return false;
    }
    public bool MapButtonDown()
    {
        return false;
    }
    public bool NegativeInterfaceButtonDown()
    {
        return false;
    }
    public bool SkipCutsceneButtonDown()
    {
        return false;
    }
    public bool CheckButtonOnEveryController()
    {
        return false;
    }
    public bool CheckButtonOnEveryControllerDown()
    {
        return false;
    }
    public float VerticalAxisInterface()
    {
        // Each branch reads the player passed, so player 0 is checked before player 1.
        if (Mathf.Abs(LeftAnalogValueV(0)) > 0.3f)
        {
            return Mathf.Sign(LeftAnalogValueV(0));
        }
        else if (Mathf.Abs(LeftAnalogValueV(1)) > 0.3f)
        {
            return Mathf.Sign(LeftAnalogValueV(1));
        }
        return 0;
    }
    /// <summary>
    /// Player 0 wins ties: if player 0 holds A and player 1 holds L, the result is -1.
    /// </summary>
    public float HorizontalAxisInterface()
    {
        if (Mathf.Abs(LeftAnalogValueH(0)) > 0.3f)
        {
            return Mathf.Sign(LeftAnalogValueH(0));
        }
        else if (Mathf.Abs(LeftAnalogValueH(1)) > 0.3f)
        {
            return Mathf.Sign(LeftAnalogValueH(1));
        }
        return 0;
    }

    // GET ICON
    public Sprite GetButtonIcon(CharacterActions action)
    {
        if (action == CharacterActions.Dash)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxA;
        }
        else if (action == CharacterActions.Interact)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxY;
        }
        else if (action == CharacterActions.Run)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxX;
        }
        else if (action == CharacterActions.Reload)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxLB;
        }
        else if (action == CharacterActions.Heal)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxRB;
        }
        else if (action == CharacterActions.Guard)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxB;
        }
        else if (action == CharacterActions.Weapon1)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxRT;
        }
        else if (action == CharacterActions.Weapon2)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxLT;
        }
        else if (action == CharacterActions.AimLock)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxRightAnalogClick;
        }
        else if (action == CharacterActions.Map)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxSelect;
        }
        else if (action == CharacterActions.Pause)
        {
            return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxPause;
        }
        return null;
    }
    /// <summary>
    /// These fixed interface icons do not depend on the player or on the input type.
    /// </summary>
    public Sprite GetPositiveButtonIcon()
    {

        return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxA;
    }
    public Sprite GetNegativeButtonIcon()
    {

        return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxB;
    }
    public Sprite GetSkipCutsceneButtonIcon()
    {

        return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxY;
    }
    public Sprite GetSecondaryButtonIcon()
    {

        return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxLB;
    }
    public Sprite GetTertiaryButtonIcon()
    {

        return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxRB;
    }
    public Sprite GetRightAnalogButtonIcon()
    {

        return PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxRightAnalog;
    }

    // CHARACTER ACTION AND INPUTTING
    // Start is called before the first frame update

    public void Start()
    {
        activateDebug = true;
        // Default input data must exist before LoadControllerBooleans reads input profiles 0 and
        // 1.
        PseudoSingleton<GlobalInputManager>.instance.GenerateDefaultInputData();
        LoadControllerBooleans();
    }
    /// <summary>
    /// Copies movement lock, run toggle and auto-aim for two players from the current save data
    /// into input profiles 0 and 1.
    /// </summary>
    public void LoadControllerBooleans()
    {
        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).lockedMovement = PseudoSingleton<GlobalGameData>.instance.currentData.p1locked;
        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(1).lockedMovement = PseudoSingleton<GlobalGameData>.instance.currentData.p2locked;

        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).runIsToggle = PseudoSingleton<GlobalGameData>.instance.currentData.p1runToggle;
        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(1).runIsToggle = PseudoSingleton<GlobalGameData>.instance.currentData.p2runToggle;

        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).autoAim = PseudoSingleton<GlobalGameData>.instance.currentData.p1autoAim;
        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(1).autoAim = PseudoSingleton<GlobalGameData>.instance.currentData.p2autoAim;
    }
    /// <summary>
    /// Exact inverse of LoadControllerBooleans: writes the same three flags for both profiles back
    /// into the current save data.
    /// </summary>
    public void SaveControllerBooleans()
    {
        PseudoSingleton<GlobalGameData>.instance.currentData.p1locked = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).lockedMovement;
        PseudoSingleton<GlobalGameData>.instance.currentData.p2locked = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(1).lockedMovement;

        PseudoSingleton<GlobalGameData>.instance.currentData.p1runToggle = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).runIsToggle;
        PseudoSingleton<GlobalGameData>.instance.currentData.p2runToggle = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(1).runIsToggle;

        PseudoSingleton<GlobalGameData>.instance.currentData.p1autoAim = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).autoAim;
        PseudoSingleton<GlobalGameData>.instance.currentData.p2autoAim = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(1).autoAim;
    }

    /// <summary>
    /// Starts a fresh debug text, then records the direct state of Joystick1Button5 and player 1's
    /// input type; does nothing while debug is off.
    /// </summary>
    public void ResetDebugTextThisFrame()
    {
        if (!activateDebug)
            return;
        debugText = "";
        debugText += "\n Trying to detect input from joystick1button5 directly: ";
        if (Input.GetKey(KeyCode.Joystick1Button5))
        {
            debugText += "\n pressed (get key)";
        }
        else
        {
            debugText += "\n not pressed";
        }

        // Update has just set this entry to Joycons, so it shows that value unless something else
        // changes it in between.
        debugText += "\n Current player 1 joystick (must be joycon): " + PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList[0].currentInputType.ToString();

    }
    /// <summary>
    /// Makes the game manager's debug label visible and puts the accumulated text into it.
    /// </summary>
    public void ShowDebugText()
    {
        if (!activateDebug)
            return;
        PseudoSingleton<GlobalGameManager>.instance.debugLabel.gameObject.SetActive(true);
        PseudoSingleton<GlobalGameManager>.instance.debugLabel.text = debugText;
    }

    void Update()
    {
        consoleVersionInput = true;
        // These assignments run on every frame, so any other input type set for these two players
        // is overwritten again on the next Update.
        PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList[0].currentInputType = InputType.Joycons;
        PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList[1].currentInputType = InputType.Joycons;
        // Show runs before Reset, so the label gets the lines built since the previous frame's
        // reset, including those added by input checks in between, before they are cleared.
        ShowDebugText();
        ResetDebugTextThisFrame();

        CheckTriggersOnAllControllers();
    }
    /// <summary>
    /// Processes player 0 and then player 1. Each call updates the forced key sets for one weapon
    /// button.
    /// </summary>
    public void CheckTriggersOnAllControllers()
    {
        SimulateButtonWithAxis(CharacterActions.Weapon1, 0);
        SimulateButtonWithAxis(CharacterActions.Weapon2, 0);

        SimulateButtonWithAxis(CharacterActions.Weapon1, 1);
        SimulateButtonWithAxis(CharacterActions.Weapon2, 1);
    }

    /// <summary>
    /// Scratch field holding the key that SimulateButtonWithAxis is currently working on.
    /// </summary>
    KeyCode targetButton;
    /// <summary>
    /// Turns a trigger read into key edges. Holding O: on frame 1 Joystick1Button5 is added to Down
    /// and Key; on frame 2 Down is cleared and Key stays; on the release frame it is added to Up
    /// and removed from Key; on the next frame Up is cleared.
    /// </summary>
    public void SimulateButtonWithAxis(CharacterActions characterAction, int joyNum)
    {
        targetButton = TranslateCharacterActionToKey(characterAction, joyNum);

        // Clearing first limits each Down and Up entry to one frame between calls.
        if (ButtonSystem.forceGetKeyDown.Contains(targetButton))
            ButtonSystem.forceGetKeyDown.Remove(targetButton);
        if (ButtonSystem.forceGetKeyUp.Contains(targetButton))
            ButtonSystem.forceGetKeyUp.Remove(targetButton);

        if (GetConsoleTriggerAxis(characterAction, joyNum) != 0)
        {
            // While the key is already held, checking forceGetKey here stops the Down event from
            // firing again.
            if (!ButtonSystem.forceGetKey.Contains(targetButton))
            {
                ButtonSystem.forceGetKeyDown.Add(targetButton);
                ButtonSystem.forceGetKey.Add(targetButton);
            }
        }
        else
        {
            // An Up event is raised only if the key was held before, so an idle trigger adds
            // nothing.
            if (ButtonSystem.forceGetKey.Contains(targetButton))
            {
                ButtonSystem.forceGetKeyUp.Add(targetButton);
                ButtonSystem.forceGetKey.Remove(targetButton);
            }
        }
    }

    /// <summary>
    /// Turns a key into an action and sets currentPlayer as a side effect. Keyboard keys always
    /// count as player 0, and both WASD and the arrow keys give the four directions.
    /// </summary>
    public CharacterActions TranslateKeyToCharacterAction(KeyCode key)
    {
        // Reset on every call, so the player from an earlier key never carries over.
        currentPlayer = 0;
        // PLAYER NUMBER
        if (key == KeyCode.Joystick2Button0 || key == KeyCode.Joystick2Button1 || key == KeyCode.Joystick2Button2 || key == KeyCode.Joystick2Button3 || key == KeyCode.Joystick2Button4 || key == KeyCode.Joystick2Button5 || key == KeyCode.Joystick2Button6 || key == KeyCode.Joystick2Button7 || key == KeyCode.Joystick2Button8 || key == KeyCode.Joystick2Button9 || key == KeyCode.Joystick2Button10 || key == KeyCode.Joystick2Button11)
        {
            currentPlayer = 1;
        }
        // LEFT ANALOG
        if (key == KeyCode.W)
        {
            return CharacterActions.Up;
        }
        if (key == KeyCode.A)
        {
            return CharacterActions.Left;
        }
        if (key == KeyCode.S)
        {
            return CharacterActions.Down;
        }
        if (key == KeyCode.D)
        {
            return CharacterActions.Right;
        }

        // RIGHT ANALOG
        if (key == KeyCode.UpArrow)
        {
            return CharacterActions.Up;
        }
        if (key == KeyCode.LeftArrow)
        {
            return CharacterActions.Left;
        }
        if (key == KeyCode.DownArrow)
        {
            return CharacterActions.Down;
        }
        if (key == KeyCode.RightArrow)
        {
            return CharacterActions.Right;
        }

        // BUTTON ACTIONS
        if (key == KeyCode.Joystick1Button0 || key == KeyCode.Joystick2Button0)
        {
            return CharacterActions.AimLock;
        }
        if (key == KeyCode.Joystick1Button1 || key == KeyCode.Joystick2Button1)
        {
            return CharacterActions.Interact;
        }
        if (key == KeyCode.Joystick1Button2 || key == KeyCode.Joystick2Button2)
        {
            return CharacterActions.Heal;
        }
        if (key == KeyCode.Joystick1Button3 || key == KeyCode.Joystick2Button3)
        {
            return CharacterActions.Guard;
        }
        if (key == KeyCode.Joystick1Button4 || key == KeyCode.Joystick2Button4)
        {
            return CharacterActions.Dash;
        }
        if (key == KeyCode.Joystick1Button5 || key == KeyCode.Joystick2Button5)
        {
            return CharacterActions.Weapon1;
        }
        if (key == KeyCode.Joystick1Button6 || key == KeyCode.Joystick2Button6)
        {
            return CharacterActions.Weapon2;
        }
        if (key == KeyCode.Joystick1Button7 || key == KeyCode.Joystick2Button7)
        {
            return CharacterActions.Pause;
        }
        if (key == KeyCode.Joystick1Button8 || key == KeyCode.Joystick2Button8)
        {
            return CharacterActions.Reload;
        }
        if (key == KeyCode.Joystick1Button9 || key == KeyCode.Joystick2Button9)
        {
            return CharacterActions.Map;
        }
        if (key == KeyCode.Joystick1Button10 || key == KeyCode.Joystick2Button10)
        {
            return CharacterActions.Run;
        }
        // Any key not matched here, for example Joystick1Button11, returns Run, the same result as
        // button 10.
        return CharacterActions.Run;
    }
    /// <summary>
    /// Inverse of the button part of the table above: joyNum 0 selects Joystick1 and any other
    /// value selects Joystick2. For example, Weapon1 with 1 gives Joystick2Button5, which
    /// translates back to Weapon1 with currentPlayer 1.
    /// </summary>
    public KeyCode TranslateCharacterActionToKey(CharacterActions action, int joyNum)
    {

        if (action == CharacterActions.AimLock)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button0;
            else
                return KeyCode.Joystick2Button0;
        }

        if (action == CharacterActions.Interact)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button1;
            else
                return KeyCode.Joystick2Button1;
        }

        if (action == CharacterActions.Heal)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button2;
            else
                return KeyCode.Joystick2Button2;
        }

        if (action == CharacterActions.Guard)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button3;
            else
                return KeyCode.Joystick2Button3;
        }

        if (action == CharacterActions.Dash)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button4;
            else
                return KeyCode.Joystick2Button4;
        }

        if (action == CharacterActions.Weapon1)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button5;
            else
                return KeyCode.Joystick2Button5;
        }

        if (action == CharacterActions.Weapon2)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button6;
            else
                return KeyCode.Joystick2Button6;
        }

        if (action == CharacterActions.Pause)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button7;
            else
                return KeyCode.Joystick2Button7;
        }

        if (action == CharacterActions.Reload)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button8;
            else
                return KeyCode.Joystick2Button8;
        }

        if (action == CharacterActions.Map)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button9;
            else
                return KeyCode.Joystick2Button9;
        }

        if (action == CharacterActions.Run)
        {
            if (joyNum == 0)
                return KeyCode.Joystick1Button10;
            else
                return KeyCode.Joystick2Button10;
        }


        // Directions and any other action without a branch fall back to Joystick1Button0, whatever
        // joyNum is.
        return KeyCode.Joystick1Button0;
    }
}
