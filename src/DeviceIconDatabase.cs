/*
 * An asset holding controller icon sprites: a per-device table in devicesList plus separate Xbox
 * and PlayStation button and stick sprites. Both lookups scan devicesList in order, use the first
 * entry whose input type matches, and return null when none does.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeviceIconDatabase : ScriptableObject {
	public DeviceIconSprites[] devicesList;
	public Sprite xboxRightAnalog;
	public Sprite xboxLeftAnalog;
	public Sprite psLeftAnalog;
	public Sprite psRightAnalog;
	public Sprite xboxA;
	public Sprite xboxB;
	public Sprite xboxX;
	public Sprite xboxY;
	public Sprite xboxLeftAnalogClick;
	public Sprite xboxRightAnalogClick;
	public Sprite xboxLT;
	public Sprite xboxRT;
	public Sprite xboxSelect;
	public Sprite xboxPause;
	public Sprite xboxLB;
	public Sprite xboxRB;
	public Sprite psX;
	public Sprite psSquare;
	public Sprite psCircle;
	public Sprite psTriangle;
	public Sprite psL3;
	public Sprite psR3;
	public Sprite psL2;
	public Sprite psR2;
	public Sprite psL1;
	public Sprite psR1;
	public Sprite psTouch;
	public Sprite psPause;
	public Sprite xboxDpad;

	public Sprite GetDeviceIcon (InputType targetDevice) {
		foreach (DeviceIconSprites d in devicesList) {
			if (d.myInputType == targetDevice) {
				return d.deviceIcon;
			}
		}
		return null;
	}
	/// <summary>
	/// buttonNum must fall within the matching entry's joyIcons, otherwise the array access throws
	/// IndexOutOfRangeException.
	/// </summary>
	public Sprite GetDeviceButtonIcon (InputType targetDevice, int buttonNum) {
		foreach (DeviceIconSprites d in devicesList) {
			if (d.myInputType == targetDevice) {
				return d.joyIcons[buttonNum];
			}
		}
		return null;
	}
}

/// <summary>
/// One devicesList entry: the input type it matches, its device icon, and button icons indexed by
/// button number.
/// </summary>
[System.Serializable]
public class DeviceIconSprites {
	public InputType myInputType;
	public Sprite deviceIcon;
	public Sprite[] joyIcons;
}
