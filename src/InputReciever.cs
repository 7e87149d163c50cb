/*
 * Reads one player's input from whichever backend is active and reduces it to movement directions,
 * aim vectors and menu button presses. Each query checks
 * ConsoleInputController.consoleVersionInput first, then the container's usingXInput flag, and
 * only then falls back to this profile's bound KeyCodes and Unity Input axis names with the
 * container's joystick number appended. The parameterless axis methods read
 * LevelController.instance.reverseControls at this player's index and negate what their
 * one-argument overload returns, so a caller that uses the overload directly gets unreversed
 * input. The interface-button methods also poll every joystick of a type through
 * GlobalInputManager, so they can react to pads other than this profile's own.
 */
using UnityEngine;
using TMPro;

[System.Serializable]
public class InputReciever
{
	/// <summary>
	/// Supplies playerNum, usingXInput, xInputPlayerIndex and joystickNumber; most queries
	/// dereference it, so it must be assigned before this profile is polled.
	/// </summary>
	public PlayerInputRecieverContainer myContainer;

	/// <summary>
	/// Picks the extra fallback axes and joystick buttons that get polled: Ps4 and XboxOne add
	/// their fixed axis names, Xbox360 and XboxOne share the left-stick button number, and Keyboard
	/// lets dash and interact act as confirm keys in PositiveInterfaceButton.
	/// </summary>
	public InputType myInputType = InputType.Keyboard;
	public SwordDirection swordDirection = SwordDirection.Back;

	public bool autoAim = false;
	public bool runIsToggle = false;
	public bool lockedMovement = false;

	/// <summary>
	/// Bindings read through ButtonSystem; dash and run both default to LeftShift, and every
	/// binding here is also listed in InputUpAnyButton.
	/// </summary>
	public KeyCode interact = KeyCode.Space;
	public KeyCode weapon0Input = KeyCode.Alpha1;
	public KeyCode weapon1Input = KeyCode.Alpha2;
	public KeyCode guard = KeyCode.Z;
	public KeyCode aimLock = KeyCode.C;
	public KeyCode dash = KeyCode.LeftShift;
	public KeyCode heal = KeyCode.X;
	public KeyCode pause = KeyCode.Escape;
	public KeyCode map = KeyCode.M;
	public KeyCode reload = KeyCode.Q;
	public KeyCode run = KeyCode.LeftShift;
	
	public KeyCode up = KeyCode.W;
	public KeyCode down = KeyCode.S;
	public KeyCode left = KeyCode.A;
	public KeyCode right = KeyCode.D;
	
	/// <summary>
	/// Base names of Unity Input axes; joystickNumber is appended at each read, so upAxis with
	/// joystick 2 reads the axis named upAxis followed by "2". An empty name skips that axis in
	/// HorizontalAxis, VerticalAxis and GetAxis, but the two side axis names are read without that
	/// check.
	/// </summary>
	public string upAxis = "PS4Vertical", downAxis = "PS4Vertical", leftAxis = "PS4Horizontal", rightAxis = "PS4Horizontal", sideAxisHorizontal = "PS4AimHorizontal", sideAxisVertical = "PS4AimVertical";
	/// <summary>
	/// Scratch values written by GetAxis and GetSideAxis and kept between calls as fields rather
	/// than locals.
	/// </summary>
	float sideAxisH, sideAxisV, axisH, axisV;
	Vector3 axisVector;
	/// <summary>
	/// Loop counter for the two interface axis methods, held as a field.
	/// </summary>
	int i;
	
	/// <summary>
	/// Result is -1, 0 or 1; with reversal on for this player a right press returns -1.
	/// </summary>
	public float HorizontalAxis()
	{
		// Applies the reversed-controls effect for this player by flipping the sign, when the array
		// holds an entry for this player.
		if(LevelController.instance != null &&  LevelController.instance.reverseControls != null  && LevelController.instance.reverseControls.Length > myContainer.playerNum && LevelController.instance.reverseControls[myContainer.playerNum] == true)
		{
			
			return HorizontalAxis(true) * -1;
		}
		else
		{
			return HorizontalAxis(true);
		}
	}
	
	/// <summary>
	/// Turns the left stick or keys into -1, 0 or 1. Console and XInput use a 0.4 threshold, so
	/// 0.35 gives 0 and -0.5 gives -1; the fallback path uses 0.3 on Unity axes. Keys come before
	/// axes and left before right, so holding both keys returns -1.
	/// </summary>
	public float HorizontalAxis(bool possibleToReverseWithChip)
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			if(ConsoleInputController.instance.LeftAnalogValueH(myContainer.playerNum) > 0.4f)
			{
				return 1;
			}
			else if(ConsoleInputController.instance.LeftAnalogValueH(myContainer.playerNum) < -0.4f)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
		//Xinput
		else if(myContainer.usingXInput)
		{
			if(XInputController.instance.LeftAnalogH(myContainer.xInputPlayerIndex) > 0.4f)
			{
				return 1;
			}
			else if(XInputController.instance.LeftAnalogH(myContainer.xInputPlayerIndex) < -0.4f)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
		else
		{
			//Key
			if(ButtonSystem.GetKey(left, true))
			{
				return -1;
			}
			if(ButtonSystem.GetKey(right, true))
			{
				return 1;
			}
			// Bound axes come after keys; leftAxis and rightAxis default to the same axis name,
			// one testing each sign.
			if(!string.IsNullOrEmpty(rightAxis) && Input.GetAxis(rightAxis + myContainer.joystickNumber) > 0.3f)
			{
				return 1;
			}
			if(!string.IsNullOrEmpty(leftAxis) && Input.GetAxis(leftAxis + myContainer.joystickNumber) < -0.3f)
			{
				return -1;
			}
			
			//Ps4
			if(myInputType == InputType.Ps4)
			{
				if(Input.GetAxis("PS4Horizontal" + myContainer.joystickNumber) > 0.3f)
				{
					return 1;
				}
				else if(Input.GetAxis("PS4Horizontal" + myContainer.joystickNumber) < -0.3f)
				{
					return -1;
				}
			}
			if(myInputType == InputType.XboxOne)
			{
				if(Input.GetAxis("XboxOneHorizontal" + myContainer.joystickNumber) > 0.3f)
				{
					return 1;
				}
				else if(Input.GetAxis("XboxOneHorizontal" + myContainer.joystickNumber) < -0.3f)
				{
					return -1;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Same reversal rule as HorizontalAxis, applied to up and down.
	/// </summary>
	public float VerticalAxis()
	{
		// Checks that reverseControls exists and holds an entry for this player before reading it.
		if(LevelController.instance != null && LevelController.instance.reverseControls != null && LevelController.instance.reverseControls.Length > myContainer.playerNum && LevelController.instance.reverseControls[myContainer.playerNum] == true)
		{
			return VerticalAxis(true) * -1;
		}
		else
		{
			return VerticalAxis(true);
		}
	}
	
	/// <summary>
	/// Same order and thresholds as HorizontalAxis(bool); down is tested before up, so holding both
	/// keys returns -1.
	/// </summary>
	public float VerticalAxis(bool possibleToReverseWithChip)
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			if(ConsoleInputController.instance.LeftAnalogValueV(myContainer.playerNum) > 0.4f)
			{
				return 1;
			}
			else if(ConsoleInputController.instance.LeftAnalogValueV(myContainer.playerNum) < -0.4f)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
		//Xinput
		else if(myContainer.usingXInput)
		{
			if(XInputController.instance.LeftAnalogV(myContainer.xInputPlayerIndex) > 0.4f)
			{
				return 1;
			}
			else if(XInputController.instance.LeftAnalogV(myContainer.xInputPlayerIndex) < -0.4f)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
		else
		{
			//Key
			if(ButtonSystem.GetKey(down, true))
			{
				return -1;
			}
			if(ButtonSystem.GetKey(up, true))
			{
				return 1;
			}
			if(!string.IsNullOrEmpty(upAxis) && Input.GetAxis(upAxis + myContainer.joystickNumber) > 0.3f)
			{
				return 1;
			}
			if(!string.IsNullOrEmpty(downAxis) && Input.GetAxis(downAxis + myContainer.joystickNumber) < -0.3f)
			{
				return -1;
			}
			
			//Ps4
			if(myInputType == InputType.Ps4)
			{
				if(Input.GetAxis("PS4Vertical" + myContainer.joystickNumber) > 0.3f)
				{
					return 1;
				}
				
				if(Input.GetAxis("PS4Vertical" + myContainer.joystickNumber) < -0.3f)
				{
					return -1;
				}
			}
			
			if(myInputType == InputType.XboxOne)
			{
				if(Input.GetAxis("XboxOneVertical" + myContainer.joystickNumber) > 0.3f)
				{
					return 1;
				}
				if(Input.GetAxis("XboxOneVertical" + myContainer.joystickNumber) < -0.3f)
				{
					return -1;
				}
			}
		}

		return 0;
	}
	
	/// <summary>
	/// Escape pauses whatever the pause binding is, so rebinding pause adds a key instead of
	/// replacing Escape.
	/// </summary>
	public bool PauseButton()
	{
		if(ButtonSystem.GetKey(KeyCode.Escape, false) == true)
		{
			return true;
		}

		if(ButtonSystem.GetKey(pause, false) == true)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Outside console mode XInput is asked first without testing usingXInput, then the raw Unity
	/// joystick button for this pad type: 8 for Xbox360 or XboxOne, 10 for Ps4. A Keyboard profile
	/// can return true only through the XInput check.
	/// </summary>
	public bool PressingLeftAnalogButton()
	{
		if(ConsoleInputController.consoleVersionInput)
		{
			if(ConsoleInputController.instance.PressingLeftAnalogButton(myContainer.playerNum))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			if(XInputController.instance.LeftAnalogButton(myContainer.xInputPlayerIndex))
			{
				return true;
			}
			
			if(myInputType == InputType.Xbox360 || myInputType == InputType.XboxOne)
			{
				if(Input.GetKey("joystick " + myContainer.joystickNumber + " button 8"))
				{
					return true;
				}
			}
			
			if(myInputType == InputType.Ps4)
			{
				if(Input.GetKey("joystick " + myContainer.joystickNumber + " button 10"))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Negating flips both components, so aim (0.6, 0.8) becomes (-0.6, -0.8).
	/// </summary>
	public Vector3 GetSideAxis()
	{
		if(LevelController.instance != null && LevelController.instance.reverseControls != null && LevelController.instance.reverseControls.Length > myContainer.playerNum && LevelController.instance.reverseControls[myContainer.playerNum] == true)
		{
			return GetSideAxis(true) *-1;
		}
		else
		{
			return GetSideAxis(true);
		}
	}
	
	/// <summary>
	/// Reads the right stick. The console and XInput results are normalized to unit length, and a
	/// zero vector stays zero. The Unity axis path returns raw values with no deadzone, so (0.3,
	/// 0.4) comes back with magnitude 0.5.
	/// </summary>
	public Vector3 GetSideAxis(bool possibleToReverseControls)
	{
		if(ConsoleInputController.consoleVersionInput)
		{
			sideAxisH = ConsoleInputController.instance.RightAnalogValueH(myContainer.playerNum); 
			sideAxisV = ConsoleInputController.instance.RightAnalogValueV(myContainer.playerNum);
			return (Vector3.right *sideAxisH + Vector3.up * sideAxisV).normalized;
		}
		else if(myContainer.usingXInput)
		{
			sideAxisH = XInputController.instance.RightAnalogH(myContainer.xInputPlayerIndex); 
			sideAxisV = XInputController.instance.RightAnalogV(myContainer.xInputPlayerIndex);
			return (Vector3.right *sideAxisH + Vector3.up * sideAxisV).normalized;
		}
		else
		{
			sideAxisH = Input.GetAxis(sideAxisHorizontal + myContainer.joystickNumber);
			sideAxisV = Input.GetAxis(sideAxisVertical + myContainer.joystickNumber);
			return (Vector3.right *sideAxisH + Vector3.up * sideAxisV);
		}
	}
	
	/// <summary>
	/// The whole movement vector is negated under reversal, both axes at once.
	/// </summary>
	public Vector3 GetAxis()
	{
		if(LevelController.instance != null && LevelController.instance.reverseControls != null && LevelController.instance.reverseControls.Length > myContainer.playerNum && LevelController.instance.reverseControls[myContainer.playerNum] == true)
		{
			return GetAxis(true) * -1;
		}
		else
		{
			return GetAxis(true);
		}
	}
	
	/// <summary>
	/// Returns zero when the stick vector's magnitude is under 0.3. Console and XInput then
	/// normalize, so (0.2, 0.2) at about 0.28 gives zero while (0.3, 0.3) gives about (0.71, 0.71).
	/// The Unity axis path returns the vector unscaled, and bound keys are not read here.
	/// </summary>
	public Vector3 GetAxis(bool wontRevertControls)
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			axisH = ConsoleInputController.instance.LeftAnalogValueH(myContainer.playerNum); 
			axisV = ConsoleInputController.instance.LeftAnalogValueV(myContainer.playerNum);
			axisVector = Vector3.right *axisH + Vector3.up * axisV;
			if(axisVector.magnitude < 0.3f)
			{
				return Vector3.zero;
			}
			else
			{
				return (Vector3.right *axisH + Vector3.up * axisV).normalized;
			}
		}
		//Xinput
		else if(myContainer.usingXInput)
		{
			axisH = XInputController.instance.LeftAnalogH(myContainer.xInputPlayerIndex); 
			axisV = XInputController.instance.LeftAnalogV(myContainer.xInputPlayerIndex);
			axisVector = Vector3.right *axisH + Vector3.up * axisV;
			if(axisVector.magnitude < 0.3f)
			{
				return Vector3.zero;
			}
			else
			{
				return (Vector3.right *axisH + Vector3.up * axisV).normalized;
			}
		}
		else
		{
			//Normal
			if(!string.IsNullOrEmpty(rightAxis))
			{
				axisH = Input.GetAxis(rightAxis + myContainer.joystickNumber);
			}
			if(!string.IsNullOrEmpty(upAxis))
			{
				axisV = Input.GetAxis(upAxis + myContainer.joystickNumber);
			}
			
			//Ps4 axis
			if(myInputType == InputType.Ps4)
			{
				if(axisH == 0)
				{
					axisH = Input.GetAxis("PS4Horizontal" + myContainer.joystickNumber);
				}
				if(axisV == 0)
				{
					axisV = Input.GetAxis("PS4Vertical" + myContainer.joystickNumber);
				}
			}
			//Xbox Axis
			if(myInputType == InputType.XboxOne)
			{
				if(axisH == 0)
				{
					axisH = Input.GetAxis("XboxOneHorizontal" + myContainer.joystickNumber);
				}
				if(axisV == 0)
				{
					axisV = Input.GetAxis("XboxOneVertical" + myContainer.joystickNumber);
				}
			}
			
			// Deadzone applies to the combined vector, so a 0.25 reading on one axis alone is
			// dropped.
			axisVector = Vector3.right *axisH + Vector3.up * axisV;
			if(axisVector.magnitude < 0.3f)
			{
				return Vector3.zero;
			}
			else
			{
				return axisVector;
			}
		}
	}
	
	/// <summary>
	/// Menu navigation. The arrow keys come first. Then, if any PS4 or Xbox pad is in use, the scan
	/// goes from player 0 up and returns the first profile with a non-zero reading. Otherwise this
	/// profile's own reading is used. The overload is called, so reversed controls never affect
	/// menus.
	/// </summary>
	public float HorizontalAxisInterface()
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			return ConsoleInputController.instance.HorizontalAxisInterface();
		}
		
		//Key
		if(ButtonSystem.GetKey(KeyCode.RightArrow, false))
		{
			return 1;
		}
		if(ButtonSystem.GetKey(KeyCode.LeftArrow, false))
		{
			return -1;
		}
		
		//Ps4
		if(GlobalInputManager.instance.isSomeoneUsingPs4 || GlobalInputManager.instance.isSomeoneUsingXbox)
		{
			for(i = 0; i < GlobalInputManager.instance.inputData.numberOfPlayers; i++)
			{
				if(GlobalInputManager.instance.inputData.GetInputProfile(i).HorizontalAxis(false) != 0)
				{
					return GlobalInputManager.instance.inputData.GetInputProfile(i).HorizontalAxis(false);
				}
			}
		}
		
		return HorizontalAxis(false);
	}
	
	/// <summary>
	/// Mirrors HorizontalAxisInterface using the up and down arrows and each profile's
	/// VerticalAxis.
	/// </summary>
	public float VerticalAxisInterface()
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			return ConsoleInputController.instance.VerticalAxisInterface();
		}
		
		//Key
		if(ButtonSystem.GetKey(KeyCode.UpArrow, false))
		{
			return 1;
		}
		if(ButtonSystem.GetKey(KeyCode.DownArrow, false))
		{
			return -1;
		}
		
		//Ps4
		if(GlobalInputManager.instance.isSomeoneUsingPs4 || GlobalInputManager.instance.isSomeoneUsingXbox)
		{
			for(i = 0; i < GlobalInputManager.instance.inputData.numberOfPlayers; i++)
			{
				if(GlobalInputManager.instance.inputData.GetInputProfile(i).VerticalAxis(false) != 0)
				{
					return GlobalInputManager.instance.inputData.GetInputProfile(i).VerticalAxis(false);
				}
			}
		}
		

		return VerticalAxis(false);
	}
	
	/// <summary>
	/// Checks that a confirm input is held, not just pressed this frame. Order: console, XInput,
	/// Return, dash and interact for Keyboard profiles, optional left mouse, then joysticks. With
	/// only PS4 pads present it polls button 1 on all of them, with only Xbox pads button 0.
	/// </summary>
	public bool PositiveInterfaceButton(bool detectMouseClickAnywhere = false)
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			return ConsoleInputController.instance.PositiveInterfaceButton();
		}
		
		//XInput
		if(XInputController.instance.PositiveInterfaceButton())
		{
			return true;
		}
		
		//Key
		if(ButtonSystem.GetKey(KeyCode.Return, false))
		{
			return true;
		}
		if(myInputType == InputType.Keyboard)
		{
			if(ButtonSystem.GetKey(dash, false))
			{
				return true;
			}
			if(ButtonSystem.GetKey(interact, false))
			{
				return true;
			}
		}
		if(detectMouseClickAnywhere)
		{
			if(Input.GetKey(KeyCode.Mouse0))
			{
				return true;
			}
		}
		
		//PS4
		if(GlobalInputManager.instance.isSomeoneUsingPs4 && !GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.inputData.DetectButtonOnAllJoysticksOfType(InputType.Ps4, 1))
		{
			return true;
		}
		
		//Xbox
		if(GlobalInputManager.instance.isSomeoneUsingXbox && !GlobalInputManager.instance.isSomeoneUsingPs4 && GlobalInputManager.instance.inputData.DetectButtonOnAllJoysticksOfType(InputType.Xbox360, 0))
		{
			return true;
		}
		
		// With both pad families present, GetInputProfile by type picks one profile per type, so
		// only those profiles' joysticks are read.
		if(GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.isSomeoneUsingPs4)
		{
			if(Input.GetKey("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Xbox360).myContainer.joystickNumber + " button 0") ||
				Input.GetKey("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.XboxOne).myContainer.joystickNumber + " button 0") ||
					Input.GetKey("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Ps4).myContainer.joystickNumber + " button 1"))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Pressed-this-frame version of PositiveInterfaceButton. Return and Space are checked unless
	/// detectSpaceAndEnterOnKeyboard is false, and the dash and interact bindings are not consulted
	/// here.
	/// </summary>
	public bool PositiveInterfaceButtonDown(bool detectMouseClickAnywhere = false, bool detectSpaceAndEnterOnKeyboard = true)
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			return ConsoleInputController.instance.PositiveInterfaceButtonDown();
		}
		
		//XInput
		if(XInputController.instance.PositiveInterfaceButtonDown())
		{
			return true;
		}
		
		//Key
		if(detectSpaceAndEnterOnKeyboard == true)
		{
			if(ButtonSystem.GetKeyDown(KeyCode.Return))
			{
				return true;
			}
			if(ButtonSystem.GetKeyDown(KeyCode.Space))
			{
				return true;
			}
		}
		if(detectMouseClickAnywhere)
		{
			if(Input.GetKeyDown(KeyCode.Mouse0))
			{
				return true;
			}
		}
		
		//PS4
		if(GlobalInputManager.instance.isSomeoneUsingPs4 && !GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Ps4, 1))
		{
			return true;
		}
		//Xbox
		if(GlobalInputManager.instance.isSomeoneUsingXbox && !GlobalInputManager.instance.isSomeoneUsingPs4 && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Xbox360, 0))
		{
			return true;
		}
		
		//Mixed
		if(GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.isSomeoneUsingPs4)
		{
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Xbox360).myContainer.joystickNumber + " button 0"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.XboxOne).myContainer.joystickNumber + " button 0"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Ps4).myContainer.joystickNumber + " button 1"))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Same device order as PositiveInterfaceButtonDown, with Q for Keyboard profiles, PS4 button 6
	/// and Xbox button 4.
	/// </summary>
	public bool SecondaryInterfaceButtonDown()
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			return ConsoleInputController.instance.SecondaryInterfaceButtonDown();
		}
		
		//XInput
		if(XInputController.instance.SecondaryInterfaceButtonDown())
		{
			return true;
		}
		
		//Key
		if(myInputType == InputType.Keyboard && ButtonSystem.GetKeyDown(KeyCode.Q))
		{
			return true;
		}
		
		//PS4
		if(GlobalInputManager.instance.isSomeoneUsingPs4 && !GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Ps4, 6))
		{
			return true;
		}
		//Xbox
		if(GlobalInputManager.instance.isSomeoneUsingXbox && !GlobalInputManager.instance.isSomeoneUsingPs4 && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Xbox360, 4))
		{
			return true;
		}
		
		//Mixed
		if(GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.isSomeoneUsingPs4)
		{
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Xbox360).myContainer.joystickNumber + " button 4"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.XboxOne).myContainer.joystickNumber + " button 4"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Ps4).myContainer.joystickNumber + " button 6"))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Same device order again, with E for Keyboard profiles, PS4 button 7 and Xbox button 5.
	/// </summary>
	public bool TertiaryInterfaceButtonDown()
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			return ConsoleInputController.instance.TertiaryInterfaceButtonDown();
		}
		
		//XInput
		if(XInputController.instance.TertiaryInterfaceButtonDown())
		{
			return true;
		}
		
		//Key
		if(myInputType == InputType.Keyboard && ButtonSystem.GetKeyDown(KeyCode.E))
		{
			return true;
		}
		
		//PS4
		if(GlobalInputManager.instance.isSomeoneUsingPs4 && !GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Ps4, 7))
		{
			return true;
		}
		//Xbox
		if(GlobalInputManager.instance.isSomeoneUsingXbox && !GlobalInputManager.instance.isSomeoneUsingPs4 && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Xbox360, 5))
		{
			return true;
		}
		
		//Mixed
		if(GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.isSomeoneUsingPs4)
		{
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Xbox360).myContainer.joystickNumber + " button 5"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.XboxOne).myContainer.joystickNumber + " button 5"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Ps4).myContainer.joystickNumber + " button 7"))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Escape counts for every profile type here, not only Keyboard; on pads it is PS4 button 2 and
	/// Xbox button 1.
	/// </summary>
	public bool NegativeInterfaceButtonDown()
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			return ConsoleInputController.instance.NegativeInterfaceButtonDown();
		}
		
		//XInput
		if(XInputController.instance.NegativeInterfaceButtonDown())
		{
			return true;
		}
		
		//Key
		if(ButtonSystem.GetKeyDown(KeyCode.Escape))
		{
			return true;
		}
		
		//PS4
		if(GlobalInputManager.instance.isSomeoneUsingPs4 && !GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Ps4, 2))
		{
			return true;
		}
		//Xbox
		if(GlobalInputManager.instance.isSomeoneUsingXbox && !GlobalInputManager.instance.isSomeoneUsingPs4 && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Xbox360, 1))
		{
			return true;
		}
		
		//Mixed
		if(GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.isSomeoneUsingPs4)
		{
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Xbox360).myContainer.joystickNumber + " button 1"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.XboxOne).myContainer.joystickNumber + " button 1"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Ps4).myContainer.joystickNumber + " button 2"))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// True on the frame any key bound in this profile is released.
	/// </summary>
	public bool InputUpAnyButton()
	{
		// A new array of all fifteen bindings is built on every call; the shared LeftShift default
		// is simply tested twice.
		foreach (KeyCode key in new KeyCode[] { interact, weapon0Input, weapon1Input, guard, aimLock, dash, heal, pause, map, reload, run, up, down, left, right })
		{
			if (ButtonSystem.GetKeyUp(key))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Escape cancels for any profile type, and button 3 is used for both PS4 and Xbox pads, unlike
	/// the other interface buttons.
	/// </summary>
	public bool SkipCutsceneButtonDown()
	{
		//Console version
		if(ConsoleInputController.consoleVersionInput)
		{
			return ConsoleInputController.instance.SkipCutsceneButtonDown();
		}
		
		//XInput
		if(XInputController.instance.SkipCutsceneButtonDown())
		{
			return true;
		}
		
		//Key
		if(ButtonSystem.GetKeyDown(KeyCode.Escape))
		{
			return true;
		}
		
		//PS4
		if(GlobalInputManager.instance.isSomeoneUsingPs4 && !GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Ps4, 3))
		{
			return true;
		}
		//Xbox
		if(GlobalInputManager.instance.isSomeoneUsingXbox && !GlobalInputManager.instance.isSomeoneUsingPs4 && GlobalInputManager.instance.inputData.DetectButtonDownOnAllJoysticksOfType(InputType.Xbox360, 3))
		{
			return true;
		}
		
		//Mixed
		if(GlobalInputManager.instance.isSomeoneUsingXbox && GlobalInputManager.instance.isSomeoneUsingPs4)
		{
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Xbox360).myContainer.joystickNumber + " button 3"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.XboxOne).myContainer.joystickNumber + " button 3"))
			{
				return true;
			}
			if(Input.GetKeyDown("joystick " + GlobalInputManager.instance.inputData.GetInputProfile(InputType.Ps4).myContainer.joystickNumber + " button 3"))
			{
				return true;
			}
		}
		
		return false;
	}
	
}
