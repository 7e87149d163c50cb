/*
 * Answers key queries by checking several input sources in order: console input alone when it is
 * enabled, otherwise XInput, then keys forced through the static lists, then Unity's Input. The
 * first source that reports the key wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonSystem : MonoBehaviour
{
	/// <summary>
	/// Virtual held, pressed and released keys; entries stay until removed, since nothing here
	/// clears them.
	/// </summary>
	public static List<KeyCode> forceGetKeyDown = new List<KeyCode>();

	public static List<KeyCode> forceGetKey = new List<KeyCode>();

	public static List<KeyCode> forceGetKeyUp = new List<KeyCode>();

	public static bool GetKey(KeyCode currentKey, bool keyBetweenScenesFix = false)
	{
		// Console input is decisive: a false from it is returned without trying any other source.
		if (ConsoleInputController.consoleVersionInput)
		{
			return PseudoSingleton<ConsoleInputController>.instance.GetKey(currentKey);
		}
		if (PseudoSingleton<XInputController>.instance.XInputGetKey(currentKey))
		{
			return true;
		}
		// A forced key counts only on mobile, while someone uses an Xbox pad, or when the caller
		// sets keyBetweenScenesFix.
		if ((PseudoSingleton<GlobalGameManager>.instance.mobile || PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingXbox || keyBetweenScenesFix) && forceGetKey.Contains(currentKey))
		{
			return true;
		}
		if (Input.GetKey(currentKey))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same source order as GetKey, but for the frame the key goes down.
	/// </summary>
	public static bool GetKeyDown(KeyCode currentKey)
	{
		if (ConsoleInputController.consoleVersionInput)
		{
			return PseudoSingleton<ConsoleInputController>.instance.GetKeyDown(currentKey);
		}
		if (PseudoSingleton<XInputController>.instance.XInputGetKeyDown(currentKey))
		{
			return true;
		}
		if ((PseudoSingleton<GlobalGameManager>.instance.mobile || PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingXbox || ConsoleInputController.consoleVersionInput) && forceGetKeyDown.Contains(currentKey))
		{
			return true;
		}
		if (Input.GetKeyDown(currentKey))
		{
			return true;
		}
		return false;
	}

	public static bool GetKeyUp(KeyCode currentKey)
	{
		if (ConsoleInputController.consoleVersionInput)
		{
			return PseudoSingleton<ConsoleInputController>.instance.GetKeyUp(currentKey);
		}
		if (PseudoSingleton<XInputController>.instance.XInputGetKeyUp(currentKey))
		{
			return true;
		}
		if ((PseudoSingleton<GlobalGameManager>.instance.mobile || PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingXbox || ConsoleInputController.consoleVersionInput) && forceGetKeyUp.Contains(currentKey))
		{
			return true;
		}
		if (Input.GetKeyUp(currentKey))
		{
			return true;
		}
		return false;
	}
}
