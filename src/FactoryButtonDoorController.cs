/*
 * Opens a BarrierDoor once its FactoryButton is pressed by the mecha, checking every 0.5 s, or
 * removes the door outright if the button is already pressed after a one-frame wait that lets
 * FactoryButton.Start restore a saved press.
 */
using System.Collections;
using UnityEngine;

public class FactoryButtonDoorController : MonoBehaviour
{
	public FactoryButton targetButton;

	public BarrierDoor door;

	private IEnumerator Start()
	{
		yield return null;
		if (targetButton.pressedByMecha)
		{
			door.gameObject.SetActive(false);
			yield break;
		}
		yield return gameTime.WaitForSeconds(0.05f);
		while (true)
		{
			if (targetButton.pressedByMecha)
			{
				door.OpenDoorCaller();
				break;
			}
			yield return gameTime.WaitForSeconds(0.5f);
		}
	}
}
