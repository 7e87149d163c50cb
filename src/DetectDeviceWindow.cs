/*
 * A window that waits for the next key or button from any source and reports it to a receiver.
 * Callers set the static message, messageReciever and optional filter before enabling it. Input is
 * ignored for 0.25 s, then Update polls XInput and joysticks 1 to 4, and OnGUI reads keyboard and
 * mouse. PressedKey applies the filter, stores lastReadKey, closes the popup unless initialScreen
 * is set, and sends InputDetected with the KeyCode to the receiver.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class DetectDeviceWindow : MonoBehaviour {
	public static DetectDeviceWindow instance;
	/// <summary>
	/// Loop counters kept as fields and shared by CheckAllJoysticks and OnGUI.
	/// </summary>
	int i;
	int i2;
	Event e;
	public FText myText;
	public static KeyCode lastReadKey;

	public static string message;
	public static GameObject messageReciever;
	public static bool useInputFilter;
	public static InputType inputTypeFilter;
	/// <summary>
	/// Gates every detection path; PressedKey clears it when it takes a key and sets it again
	/// whenever the filter rejects one.
	/// </summary>
	private bool waitingInput;
	public bool initialScreen;

	private string joystickString = "joystick ";
	private string buttonString = " button ";

	public void OnEnable () {
		instance = this;
		if (myText != null) {
			myText.text = message;
			myText.ApplyText();
		}
		StartCoroutine("Start");
	}

	public void OnDisable () {
		instance = null;
	}

	/// <summary>
	/// Started by name from OnEnable; on the first enable Unity also runs Start as a coroutine, and
	/// both copies only set waitingInput after the delay.
	/// </summary>
	IEnumerator Start () {
		yield return gameTime.IndependentWaitSeconds(0.25);
		waitingInput = true;
	}

	public void PressedKey (KeyCode targetKey) {
		Debug.Log("Pressed key = " + targetKey);
		if (!waitingInput) {
			return;
		}
		if (PseudoSingleton<GlobalGameManager>.instance.debugLabel.gameObject.activeInHierarchy) {
			PseudoSingleton<GlobalGameManager>.instance.debugLabel.text += targetKey + " using input filter = " + useInputFilter;
		}
		waitingInput = false;
		// A Keyboard filter rejects key names containing "Joystick". Any other filter requires a
		// joystick key and asks GlobalInputManager which device type it came from, rejecting a
		// mismatch.
		if (useInputFilter) {
			if (inputTypeFilter == InputType.Keyboard) {
				if (targetKey.ToString().Contains("Joystick")) {
					waitingInput = true;
					return;
				}
			} else if (inputTypeFilter != InputType.Keyboard) {
				if (!targetKey.ToString().Contains("Joystick")) {
					waitingInput = true;
					return;
				}
				InputType detectedInput = InputType.Keyboard;
				int joyNumber = 0;
				PseudoSingleton<GlobalInputManager>.instance.DetectWhereInputCameFrom(targetKey, ref detectedInput, ref joyNumber);
				if (detectedInput != inputTypeFilter) {
					waitingInput = true;
					return;
				}
			}
		}
		lastReadKey = targetKey;
		// initialScreen skips ClosePopup; the receiver is messaged in both cases.
		if (!initialScreen) {
			PseudoSingleton<PopupManager>.instance.ClosePopup();
		}
		messageReciever.SendMessage("InputDetected", targetKey);
	}

	public void Update () {
		if (!waitingInput) {
			return;
		}
		CheckAllXInput();
		CheckAllJoysticks();
	}
	
	public void CheckAllJoysticks () {
		Debug.Log("Detecting joystick");
		// Scans Joystick1Button0 through Joystick4Button19 by enum name and stops at the first
		// button; GetKey also reports buttons that are held, not only new presses.
		for (i2 = 1; i2 < 5; i2++) {
			for (i = 0; i < 20; i++) {
				KeyCode keyCodeString = (KeyCode)System.Enum.Parse(typeof(KeyCode), "Joystick" + i2.ToString() + "Button" + i.ToString());
				if (Input.GetKey(keyCodeString)) {
					PressedKey (keyCodeString);
					return;
				}
			}
		}
	}
	void OnGUI () {
		if (!waitingInput) {
			return;
		}
		if (Input.GetKeyDown (KeyCode.RightShift)) {
			PressedKey (KeyCode.RightShift);
			return;
		} else if (Input.GetKeyDown (KeyCode.LeftShift)) {
			PressedKey (KeyCode.LeftShift);
			return;
		}
		e = Event.current;
		if (e.isKey) {
			PressedKey(e.keyCode);
			return;
		}
		// The first forced key is passed on without returning, so the mouse loop still runs, but
		// after an accepted key waitingInput is false and later calls return early.
		if (ButtonSystem.forceGetKey.Count > 0) {
			PressedKey(ButtonSystem.forceGetKey[0]);
		}
		// Checks Mouse0 to Mouse6 by enum name.
		for (i = 0; i < 7; i++) {
			if (Input.GetKeyDown((KeyCode)System.Enum.Parse(typeof(KeyCode), "Mouse" + i.ToString()))) {
				KeyCode testKey = (KeyCode)System.Enum.Parse(typeof(KeyCode), "Mouse" + i.ToString());
				PressedKey (testKey);
				return;
			}
		}
	}

	public void CheckAllXInput () {
		if (XInputController.instance != null && XInputController.instance.pressingKey) {
			// An XInput press becomes a KeyCode via ButtonToKeyCode, using the last pressed button
			// and player index.
			PressedKey(XInputController.instance.ButtonToKeyCode(XInputController.instance.lastPressedButton, XInputController.instance.lastPlayerIndex));
		}
	}
}
