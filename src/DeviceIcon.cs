/*
 * Shows one input device: its icon from the device icon database at native size, plus a joystick
 * number label that stays empty for the keyboard.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DeviceIcon : MonoBehaviour {
	public Image iconRenderer;
	public Text joyNumberLabel;
	public void ApplyIcon (InputType device, int joyNumber, bool xInput = false) {
		iconRenderer.sprite = Lists.instance.deviceIconDatabase.GetDeviceIcon(device);
		iconRenderer.SetNativeSize();
		joyNumberLabel.text = "";
		if (device != InputType.Keyboard) {
			if (xInput) {
				// XInput numbers are shifted down by 4 for display, so joyNumber 5 shows as 1.
				joyNumberLabel.text = (joyNumber - 4).ToString();
			} else {
				joyNumberLabel.text = joyNumber.ToString();
			}
		}
	}
}
