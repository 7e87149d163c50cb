/*
 * Activates rightDoor when the scene starts; leftDoor is left as placed.
 */
using UnityEngine;

public class MuseumEntranceSecondFloorDoorActivation : MonoBehaviour
{

	public GameObject leftDoor;
	public GameObject rightDoor;
	void Start ()
	{
		rightDoor.SetActive (true);
	}

}
