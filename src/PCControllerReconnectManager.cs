/*
 * Shows a reconnect window when a controller drops, and reassigns input devices to each player
 * before play resumes. ControllerDisconnected starts two coroutines. ControllerDisconnectedScreen
 * saves the time scale, cutscene and input-ignore state, builds the window and keeps gameplay
 * frozen every frame. ControllerReconnectCoroutine prompts Player 1, then Player 2 in two-player
 * games, and waits for a press. Presses reach InputDetected through PressedKey from XInput and
 * joystick polling in the coroutine and from keyboard and mouse in OnGUI, all gated by the
 * checkingP1/checkingP2 flags. When the reconnect coroutine clears
 * duringControllerDisconnectedScreen, the screen coroutine exits and restores the saved state.
 */
using UnityEngine;
using System.Collections;

public class PCControllerReconnectManager : PseudoSingleton<PCControllerReconnectManager>
{
	/// <summary>
	/// Set while the window is up; it stops a second disconnect from restarting the flow and keeps
	/// the screen coroutine's loop running.
	/// </summary>
	public bool duringControllerDisconnectedScreen = false;

	/// <summary>
	/// The checked flags mark that a player has answered the prompt; the checking flags mark that
	/// input is being accepted for that player, and the coroutine sets at most one of them at a
	/// time.
	/// </summary>
	bool checkedP1 = false;
	bool checkedP2 = false;

	bool checkingP1 = false;
	bool checkingP2 = false;

	GameObject screenInstance;

	/// <summary>
	/// Values captured when the window opens and restored when it closes.
	/// </summary>
	float previousTimeScale;
	bool previousCutsceneValue;
	bool previousIgnoreInput;

	/// <summary>
	/// Values that other code set while the window was up; when the matching useFuture flag is set,
	/// they replace the saved value on close.
	/// </summary>
	float futureTimeScale;
	bool futureCutscene;
	bool futureIgnoreInput;

	bool useFutureTimeScale;
	bool useFutureCutscene;
	bool useFutureIgnoreInput;

	int i = 0;
	int i2 = 0;

	Event e;

	string joystickString = "joystick ";
	string buttonString = " button ";

	public void ControllerDisconnected() 
	{
		// Skips when a window is already open, the game is globally paused, or a
		// DetectDeviceWindow exists.
		if(!duringControllerDisconnectedScreen && 
			!PseudoSingleton<GlobalGameManager>.instance.globalPaused &&
			DetectDeviceWindow.instance == null)
		{
			// The screen coroutine is started first because StartCoroutine runs it up to its first
			// yield, so ShowScreen has created screenInstance before the reconnect coroutine reads
			// it.
			StopCoroutine("ControllerDisconnectedScreen");
			StartCoroutine("ControllerDisconnectedScreen");

			StopCoroutine("ControllerReconnectCoroutine");
			StartCoroutine("ControllerReconnectCoroutine");
		}
	}	

	public IEnumerator ControllerReconnectCoroutine()
	{
		// Reset so answers from a previous run don't end the wait loops at once.
		checkedP1 = false;
		checkedP2 = false;

		checkingP1 = false;
		checkingP2 = false;

		screenInstance.transform.GetChild(1).GetComponent<FText>().text = "[green]Player 1[white], please press a button on your controller.";

		// Time.timeScale is 0 while the window is up; input is only accepted after this pause,
		// because checkingP1 is set afterwards.
		yield return gameTime.IndependentWaitSeconds(0.3f);

		checkingP1 = true;

		// XInput and joystick buttons are polled here each frame, while keyboard and mouse arrive
		// through OnGUI; InputDetected sets checkedP1 to end the loop.
		while(!checkedP1)
		{
			CheckAllXInput ();
			CheckAllJoysticks ();

			yield return 0;
		}

		checkingP1 = false;

		if(PseudoSingleton<GlobalGameData>.instance.currentData.inputData.numberOfPlayers == 2)
		{
			// Clearing originalText before setting the new text and calling ApplyText replaces the
			// Player 1 prompt already on screen.
			screenInstance.transform.GetChild(1).GetComponent<FText>().originalText = "";
			screenInstance.transform.GetChild(1).GetComponent<FText>().text = "[green]Player 2[white], please press a button on your controller.";
			screenInstance.transform.GetChild(1).GetComponent<FText>().ApplyText(true, true, "", true);

			yield return gameTime.IndependentWaitSeconds(0.3f);

			checkingP2 = true;

			while(!checkedP2)
			{
				CheckAllXInput ();
				CheckAllJoysticks ();

				yield return 0;
			}

			checkingP2 = false;
		}



		// Ends the do-while in ControllerDisconnectedScreen on its next frame, which then closes
		// the window and restores state.
		duringControllerDisconnectedScreen = false;
	}

	IEnumerator ControllerDisconnectedScreen()
	{
		duringControllerDisconnectedScreen = true;

		// Only this first call saves the current values; the later calls in the loop just force
		// the frozen state again.
		SetGameplayBooleans(true);

		ShowScreen();

		do
		{
			// Runs before re-freezing, so a value that other code changed during the last frame is
			// recorded as a future value before it is overwritten.
			CheckIfBooleansChanged();
			SetGameplayBooleans(false);

			yield return 0;

		}
		while(duringControllerDisconnectedScreen);

		CloseControllerDisconnectedScreen();
	}

	public void CloseControllerDisconnectedScreen()
	{
		// Also clears the global pause flag, whatever its value was before the window opened.
		PseudoSingleton<GlobalGameManager>.instance.globalPaused = false;

		duringControllerDisconnectedScreen = false;
		// Stops the screen coroutine when this is called from outside it; when called from the
		// coroutine's own end, the loop has already finished.
		StopCoroutine("ControllerDisconnectedScreen");
		ReturnToPreviousGameplayBooleans();

		DeleteScreen();
	}

	public void ShowScreen()
	{
		if(screenInstance != null)
		{
			DeleteScreen();
		}

		// The window is parented to the global canvas and moved last among its siblings so it
		// draws above other UI; scale and anchored position are reset after reparenting.
		screenInstance = Instantiate(PseudoSingleton<Lists>.instance.questDatabase.reconnectControllerWindow);
		screenInstance.transform.SetParent(PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
		screenInstance.transform.SetAsLastSibling();
		screenInstance.transform.localScale = Vector3.one;
		screenInstance.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
	}

	public void DeleteScreen()
	{
		if(screenInstance == null)
		{
			return;
		}

		Destroy(screenInstance.gameObject);
	}

	public void SetGameplayBooleans(bool savePrevious)
	{
		if(savePrevious)
		{
			previousTimeScale = Time.timeScale;
			previousCutsceneValue = PlayerInfo.cutscene;
			previousIgnoreInput = PseudoSingleton<TEventSystem>.instance.ignoreInputs;

			// Clearing the override flags keeps values recorded during an earlier window from
			// leaking into this one.
			useFutureCutscene = false;
			useFutureTimeScale = false;
			useFutureIgnoreInput = false;
		}

		Time.timeScale = 0;
		PlayerInfo.cutscene = true;
		PseudoSingleton<TEventSystem>.instance.ignoreInputs = true;
	}

	public void ReturnToPreviousGameplayBooleans()
	{
		// Restores the saved values first, then lets any recorded override win. Example: timeScale
		// was 1 when the window opened and another script set 0.5 during it, so closing applies
		// 0.5.
		Time.timeScale = previousTimeScale;
		PlayerInfo.cutscene = previousCutsceneValue;
		PseudoSingleton<TEventSystem>.instance.ignoreInputs = previousIgnoreInput;

		if(useFutureTimeScale)
		{
			Time.timeScale = futureTimeScale;
		}

		if(useFutureIgnoreInput)
		{
			PseudoSingleton<TEventSystem>.instance.ignoreInputs = futureIgnoreInput;
		}

		if(useFutureCutscene)
		{
			PlayerInfo.cutscene = futureCutscene;
		}

		print("Returned to booleans");
	}

	public void CheckIfBooleansChanged()
	{
		// Each check only detects a value moved away from the frozen state, so futureCutscene and
		// futureIgnoreInput can only ever be recorded as false.
		if(Time.timeScale != 0)
		{
			print("Time changed");

			useFutureTimeScale = true;
			futureTimeScale = Time.timeScale;
		}

		if(!PlayerInfo.cutscene)
		{
			print("Cutscene changed");

			useFutureCutscene = true;
			futureCutscene = PlayerInfo.cutscene;
		}

		if(!PseudoSingleton<TEventSystem>.instance.ignoreInputs)
		{
			print("Ignore input changed");

			useFutureIgnoreInput = true;
			futureIgnoreInput = PseudoSingleton<TEventSystem>.instance.ignoreInputs;
		}
	}

	public void PressedKey(KeyCode targetKey)
	{
		// Keyboard and mouse reach here from OnGUI at any time, so presses made outside a prompt
		// are dropped.
		if(!checkingP1 && !checkingP2)
		{
			return;
		}

		InputDetected(targetKey);
	}

	public void InputDetected(KeyCode targetKey)
	{
		print("Key pressed = " + targetKey);

		int playerNumber = 0;

		// Index 0 in playersInputList is Player 1 and index 1 is Player 2.
		if(checkingP2)
		{
			playerNumber = 1;
		}

		// The old device is read before it is overwritten so that SolveDuplicateJoysticks receives
		// it.
		InputType previousInputID = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNumber].currentInputType;
		int previousJoystickID = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNumber].joystickNumber;

		// Passed by ref so that DetectWhereInputCameFrom can report the device type and joystick
		// number for the pressed key.
		InputType currentInputType = InputType.Keyboard;
		int currentJoystickID = 0;

		PseudoSingleton<GlobalInputManager>.instance.DetectWhereInputCameFrom(targetKey, ref currentInputType, ref currentJoystickID);

		PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNumber].currentInputType = currentInputType;
		PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNumber].joystickNumber = currentJoystickID;

		// Joystick numbers above 4 are treated as XInput devices, and the player index is taken
		// from the last XInput press.
		if(PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNumber].joystickNumber > 4)
		{
			PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNumber].usingXInput = true;
			PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNumber].xInputPlayerIndex = PseudoSingleton<XInputController>.instance.lastPlayerIndex;
		}

		else
		{
			PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNumber].usingXInput = false;
		}

		PseudoSingleton<GlobalInputManager>.instance.SolveDuplicateJoysticks(playerNumber, previousInputID, previousJoystickID);
		PseudoSingleton<GlobalInputManager>.instance.SetControllerId(playerNumber, currentJoystickID);

		// Only one checking flag is set during a prompt, so exactly one player is marked done,
		// which ends that wait loop in the reconnect coroutine.
		if(checkingP1)
		{
			checkedP1 = true;
			checkingP1 = false;
		}

		if(checkingP2)
		{
			checkedP2 = true;
			checkingP2 = false;
		}
	}

	public void CheckAllJoysticks()
	{
		if(!checkingP1 && !checkingP2)
		{
			return;
		}

		// Scans joysticks 1 to 4 and buttons 0 to 19 by building KeyCode names; for example, i2 =
		// 2 and i = 5 parse "Joystick2Button5". The first button down this frame wins.
		for(i2 = 1; i2 < 5; i2++)
		{
			for(i = 0; i < 20; i++)
			{
				KeyCode joy = (KeyCode)System.Enum.Parse(typeof(KeyCode), "Joystick" + i2.ToString() + "Button" + i.ToString());
				if(Input.GetKeyDown(joy))
				{
					PressedKey(joy);
					return;
				}
			}
		}
	}

	void OnGUI()
	{
		if(!checkingP1 && !checkingP2)
		{
			return;
		}

		if(Input.GetKeyDown(KeyCode.RightShift))
		{
			PressedKey(KeyCode.RightShift);
			return;
		}

		else if(Input.GetKeyDown(KeyCode.LeftShift))
		{
			PressedKey(KeyCode.LeftShift);
			return;
		}

		// Only KeyDown events are handled here; other event types fall through to the forced-key
		// and mouse checks.
		e = Event.current;

		if(e.type == EventType.KeyDown)
		{
			PressedKey(e.keyCode);
			return;
		}

		// There is no return here. If this press was accepted, InputDetected has already cleared
		// the checking flags, so PressedKey drops any mouse press in the same call.
		if(ButtonSystem.forceGetKey.Count > 0)
		{
			PressedKey(ButtonSystem.forceGetKey[0]);
		}

		// Mouse0 to Mouse6 are checked by parsed name, and the first one down is taken.
		for(i = 0; i < 7; i++)
		{
			if(Input.GetKeyDown((KeyCode)System.Enum.Parse(typeof(KeyCode), "Mouse" + i.ToString())))
			{
				KeyCode mouseCode = (KeyCode)System.Enum.Parse(typeof(KeyCode), "Mouse" + i.ToString());
				PressedKey(mouseCode);

				return;
			}
		}
	}

	public void CheckAllXInput()
	{
		if(PseudoSingleton<XInputController>.instance != null && PseudoSingleton<XInputController>.instance.pressingKey)
		{
			// Converts the last XInput button and its player index to a KeyCode so that it goes
			// through the same PressedKey path as the other devices.
			PressedKey(PseudoSingleton<XInputController>.instance.ButtonToKeyCode(PseudoSingleton<XInputController>.instance.lastPressedButton, PseudoSingleton<XInputController>.instance.lastPlayerIndex));
		}
	}
}
