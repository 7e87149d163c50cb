using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

//This class is in charge of displaying the "Press any button" window when starting the game
//And the window that appears when changing to a different control scheme
public class PressAnyKeyScreen : MonoBehaviour
{
    ///True when controller or keyboard input is detected
    //Used to stop listening to input after detection
    bool inputAlreadyDetected;
	
    //First time this window appears, equals false at the studio logo
    //Equals true at the title screen
    public static bool inputPopupAlreadyAppeared;
    
    //Keyboard icon showed for keyboard input
    public RectTransform keyboardIcon;
    //Xbox icon showed for Xbox input
    public RectTransform xboxIcon;
    //PlayStation icon showed for PlayStation input
    public RectTransform psIcon;

    public GameObject pressAnyKeyLabel;
    public RectTransform optionsLabel;
    public GameObject supportedControlsLabel;
    public GameObject glowingLine;

    public void Start ()
    {
        // Turns off the device window's input filter so any key or button counts, and sends the
        // detection message to this object.
        DetectDeviceWindow.useInputFilter = false;
        DetectDeviceWindow.messageReciever = gameObject;

        //Pauses game every time this window appears
        gameTime.pauseGame();
    }

    //Called if a button is detected and is in the launcher that launches this window
    public void InputDetected(KeyCode targetKey)
    {
        // The detection window can report several keys in the same frame; only the first one is
        // handled so the animation and scene load run once.
        if (inputAlreadyDetected)
            return;

        inputAlreadyDetected = true;

        AudioController.Play(GlobalGameManager.instance.gameSounds.menuClick);

        //Destroys "DetectDeviceWindow" component
        Destroy(GetComponent<DetectDeviceWindow>());

        //Stores current input type and joystick number in temporal variables
        //This is done for comparison purposes later
        InputType formerInputType = GlobalInputManager.instance.inputData.playersInputList[0].currentInputType;
        // The previous type and joystick are kept so SolveDuplicateJoysticks can tell which
        // controller player 0 gave up.
        int formerJoystickNumber = GlobalInputManager.instance.inputData.playersInputList[0].joystickNumber;

        //Stores input type and joystick number in temporal data
        InputType inputTypeProxy = InputType.Keyboard;
        // Starts as keyboard and joystick 0; DetectWhereInputCameFrom overwrites both through ref.
        int joystickNumberProxy = 0;

        //Detect and stores where inputs came from
        GlobalInputManager.instance.DetectWhereInputCameFrom(targetKey, ref inputTypeProxy, ref joystickNumberProxy);

        //Sets current player input type and joystick number
        GlobalInputManager.instance.inputData.playersInputList[0].currentInputType = inputTypeProxy;
        GlobalInputManager.instance.inputData.playersInputList[0].joystickNumber = joystickNumberProxy;

        //If the joystick number is greater than 4, then it's a XInput device
        if (GlobalInputManager.instance.inputData.playersInputList[0].joystickNumber > 4)
        {
            GlobalInputManager.instance.inputData.playersInputList[0].usingXInput = true;
            // The XInput slot is read from XInputController right after detection, so it is the
            // controller that just sent input.
            GlobalInputManager.instance.inputData.playersInputList[0].xInputPlayerIndex = XInputController.instance.lastPlayerIndex;    
        }

        else
        {
            GlobalInputManager.instance.inputData.playersInputList[0].usingXInput = false;
        }

        //Solves duplicate joystick issue
        GlobalInputManager.instance.SolveDuplicateJoysticks(0, formerInputType, formerJoystickNumber);

        //Actually set input type and joystick number for the player
        GlobalInputManager.instance.SetControllerId(0, joystickNumberProxy);

        //Automatically detects all controllers
        GlobalInputManager.instance.AutomaticAssignControllers(false);

        // Uses the detected type, not the stored player data, which the duplicate and auto-assign
        // calls above may have changed.
        StartCoroutine(ControllerAnimation(inputTypeProxy));
    }

    //This is the animation that takes place upon detecting input
    IEnumerator ControllerAnimation(InputType controller)
    {
        //Enables corresponding icon depending on input detected
        if (controller == InputType.Keyboard)
        {
            keyboardIcon.GetComponent<TweenColor>().enabled = true;
            // SetUpdate(true) lets the tween run while the game is paused by Start.
            keyboardIcon.DOAnchorPos(new Vector2(0f, 16f), 1f).SetUpdate(isIndependentUpdate: true);
        }

        // Xbox One and Xbox 360 share one icon.
        if (controller == InputType.XboxOne || controller == InputType.Xbox360)
        {
            xboxIcon.GetComponent<TweenColor>().enabled = true;
            xboxIcon.DOAnchorPos(new Vector2(0f, 16f), 1f).SetUpdate(isIndependentUpdate: true);
        }

        if (controller == InputType.Ps4)
        {
            psIcon.GetComponent<TweenColor>().enabled = true;
            psIcon.DOAnchorPos(new Vector2(0f, 16f), 1f).SetUpdate(isIndependentUpdate: true);
        }

        //Disables all other icons
        if (controller != InputType.Keyboard)
        {
            keyboardIcon.gameObject.SetActive(false);
        }

        // Each icon is hidden unless it matches, so an input type with no icon hides all three.
        if (controller != InputType.XboxOne && controller != InputType.Xbox360)
        {
            xboxIcon.gameObject.SetActive(false);
        }

        if (controller != InputType.Ps4)
        {
            psIcon.gameObject.SetActive(false);
        }

        //Pushes option button down
        optionsLabel.DOAnchorPos(new Vector2(0f, 64f), 1.5f).SetUpdate(isIndependentUpdate: true);

        //Disables these elements
        pressAnyKeyLabel.gameObject.SetActive(false);
        supportedControlsLabel.gameObject.SetActive(false);
        glowingLine.gameObject.SetActive(false);

        //Waits 2 seconds before exiting
        yield return gameTime.IndependentWaitSeconds(2);

        //Closes popup
        PopupManager.instance.ClosePopup();

        //If current scene is the logo scene, it loads "TitleScreen" scene
        if (SceneManager.GetActiveScene().name == "DravaVexLogo")
        {
            // Only the logo scene moves on; on the title screen closing the popup is enough.
            GlobalSceneManager.instance.LoadScene("TitleScreen");
        }
	}

    //Happens when disabling this popup
    public void OnDisable()
    {
        //Prevents this window from appearing again when returning to title screen
        inputPopupAlreadyAppeared = true;

        // Pairs with pauseGame in Start, and also runs if the popup is closed some other way.
        gameTime.unpauseGame();
    }
}
