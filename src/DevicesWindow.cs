/*
 * While enabled, rebuilds a row of device icons once a second: it hides them all, then shows one
 * for each non-empty name from Input.GetJoystickNames, labelled with its 1-based position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using XInputDotNetPure;
using TMPro;

public class DevicesWindow : PseudoSingleton<DevicesWindow>{
	public DeviceIcon[] devicesIcon;

	void OnEnable () {
		StartCoroutine("DeviceCheckCoroutine");
	}
	IEnumerator DeviceCheckCoroutine () {
		yield return null;
		while (true) {
			for (int num = 0; num < devicesIcon.Length; num++) {
				devicesIcon[num].gameObject.SetActive(false);
			}
			int i = 0;
			foreach (string deviceString in Input.GetJoystickNames()) {
				// Empty names still use up their position, so the third name fills devicesIcon[2]
				// and is labelled 3; names past the end of the icon array are skipped.
				if (!string.IsNullOrEmpty(deviceString) && i <= devicesIcon.Length - 1) {
					devicesIcon[i].gameObject.SetActive(true);
					devicesIcon[i].ApplyIcon(GlobalInputManager.instance.GetInputType(deviceString), i + 1, false);
				}
				i ++;
			}
			yield return gameTime.IndependentWaitSeconds(1);
		}
	}
}
