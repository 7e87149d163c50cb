/*
 * Deactivates this object each time it is enabled while console input is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DisableIfSwitch : MonoBehaviour
{
	public void OnEnable()
	{
		if (ConsoleInputController.consoleVersionInput)
		{
			base.gameObject.SetActive(false);
		}
	}
}
