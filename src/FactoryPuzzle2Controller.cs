/*
 * Drives a factory puzzle room: it restores the saved positions of a pushable block and two
 * containers, then polls three buttons and an energy platform every half second to open or close
 * four barrier doors. Two ground barriers are tweened up or down to follow the first door and the
 * ball door, and when either of those doors closes, MoveObjectsOutOfDoor pushes the mecha and the
 * block sideways out of a fixed zone. At the end of each pass the three pushables' positions are
 * written back through Helpers, keyed by the current scene name and object name, so the next Start
 * can restore them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FactoryPuzzle2Controller : MonoBehaviour
{
	#region variables
	public FactoryButton firstDoorButton;
	public FactoryButton secondDoorButton;
	public FactoryButton thirdDoorButton;

	public BarrierDoor firstDoor;
	public BarrierDoor secondDoor;
	public BarrierDoor thirdDoor;
	public BarrierDoor ballDoor;

	/// <summary>
	/// Deactivated at startup when enemySpawner is not active in the hierarchy.
	/// </summary>
	public BarrierDoor enemyDoor;
	public GameObject enemySpawner;

	/// <summary>
	/// Tweened to y 13.5 while the first door is closed and to 17.0 while it is open; its x
	/// position also decides which side MoveObjectsOutOfDoor pushes objects to.
	/// </summary>
	public Transform door1GroundBarrier;
	public Transform ballDoorGroundBarrier;

	public EnergyPlatform energyPlatform;

	public Transform mecha;
	public Transform pushableBlock;
	public Transform pushableContainer1;
	public Transform pushableContainer2;
	#endregion


	/// <summary>
	/// Main loop that constantly checks the status of the barrier doors
	/// </summary>
	/// <returns>Wait until</returns>
	private IEnumerator Start()
	{
		// A location is found only if one was stored for this scene and object name, as the loop
		// below does; with none, the object keeps its position from the scene.
		if (PseudoSingleton<Helpers>.instance.GetObjectLocation(
			PseudoSingleton<MapManager>.instance.playerRoom.sceneName, pushableBlock.gameObject.name) != null)
		{
			pushableBlock.position = PseudoSingleton<Helpers>.instance.GetObjectLocation(
				PseudoSingleton<MapManager>.instance.playerRoom.sceneName, pushableBlock.gameObject.name).objectPosition;
		}

		if (PseudoSingleton<Helpers>.instance.GetObjectLocation(
			PseudoSingleton<MapManager>.instance.playerRoom.sceneName, pushableContainer1.gameObject.name) != null)
		{
			pushableContainer1.position = PseudoSingleton<Helpers>.instance.GetObjectLocation(
			   PseudoSingleton<MapManager>.instance.playerRoom.sceneName, pushableContainer1.gameObject.name).objectPosition;
		}

		if (PseudoSingleton<Helpers>.instance.GetObjectLocation(
			PseudoSingleton<MapManager>.instance.playerRoom.sceneName, pushableContainer2.gameObject.name) != null)
		{
			pushableContainer2.position = PseudoSingleton<Helpers>.instance.GetObjectLocation(
			   PseudoSingleton<MapManager>.instance.playerRoom.sceneName, pushableContainer2.gameObject.name).objectPosition;
		}

		// Give time to see the different equipment positions
		yield return gameTime.WaitForSeconds(0.3f);

		// Activate map attributes		
		if (!enemySpawner.activeInHierarchy)
		{
			enemyDoor.gameObject.SetActive(false);
		}
		
		// Main Loop ------------------------------------------------------------
		while (true)
		{
			// Each open or close call is guarded by the door's current state, so a button held
			// across many passes triggers the door only once per change.
			if (firstDoorButton.temporaryPressed && firstDoor.doorClosed)
				firstDoor.OpenDoorCaller();

			if (secondDoorButton.temporaryPressed && secondDoor.doorClosed)
				secondDoor.OpenDoorCaller();

			if (thirdDoorButton.temporaryPressed && thirdDoor.doorClosed)
				thirdDoor.OpenDoorCaller();

			if (energyPlatform.active && ballDoor.doorClosed)
				ballDoor.OpenDoorCaller();

			// Only the first door and the ball door push objects out of the zone when they close.
			if (!firstDoorButton.temporaryPressed && !firstDoor.doorClosed)
			{
				firstDoor.CloseDoorCaller();
				MoveObjectsOutOfDoor();
			}
			if (!secondDoorButton.temporaryPressed && !secondDoor.doorClosed)
			{
				secondDoor.CloseDoorCaller();
			}
			if (!thirdDoorButton.temporaryPressed && !thirdDoor.doorClosed)
			{
				thirdDoor.CloseDoorCaller();
			}
			if (!energyPlatform.active && !ballDoor.doorClosed)
			{
				ballDoor.CloseDoorCaller();
				MoveObjectsOutOfDoor();
			}

			// The y checks use exact equality, so while a tween is under way the check stays true
			// and the move is issued again; the 0.49 s tween finishes within the 0.5 s wait, so
			// the next pass normally sees the exact target value.
			if (door1GroundBarrier.transform.position.y != 13.5f && firstDoor.doorClosed)
			{
				door1GroundBarrier.transform.DOMove(new Vector3(door1GroundBarrier.transform.position.x, 13.5f, 0f), 0.49f)
					.SetEase(Ease.OutBounce);
			}
			if (door1GroundBarrier.transform.position.y != 17.0f && !firstDoor.doorClosed)
			{
				door1GroundBarrier.transform.DOMove(new Vector3(door1GroundBarrier.transform.position.x, 17.0f, 0f), 0.49f)
					.SetEase(Ease.InSine);
			}			

			if (ballDoorGroundBarrier.transform.position.y != 26.5f && ballDoor.doorClosed)
			{
				ballDoorGroundBarrier.transform.DOMove(new Vector3(ballDoorGroundBarrier.transform.position.x, 26.5f, 0f), 0.49f)
					.SetEase(Ease.OutBounce);
			}
			if (ballDoorGroundBarrier.transform.position.y != 21.5f && !ballDoor.doorClosed)
			{
				ballDoorGroundBarrier.transform.DOMove(new Vector3(ballDoorGroundBarrier.transform.position.x, 21.5f, 0f), 0.49f)
					.SetEase(Ease.InSine);
			}
			
			// Keep with Update loop, but wait a bit to reduce CPU usage
			yield return gameTime.WaitForSeconds(0.5f);

			// Store objects inside door range into player data
			if (!PlayerInfo.cutscene)
			{
				// Saving runs after the wait, once per pass, and is skipped while a cutscene is
				// playing, so positions reached during a cutscene are not stored until one arrives
				// afterwards.
				PseudoSingleton<Helpers>.instance.InsertObjectLocation(
					PseudoSingleton<MapManager>.instance.playerRoom.sceneName,
					pushableContainer1.gameObject.name, pushableContainer1.position);

				PseudoSingleton<Helpers>.instance.InsertObjectLocation(
					PseudoSingleton<MapManager>.instance.playerRoom.sceneName,
					pushableContainer2.gameObject.name, pushableContainer2.position);

				PseudoSingleton<Helpers>.instance.InsertObjectLocation(
					PseudoSingleton<MapManager>.instance.playerRoom.sceneName,
					pushableBlock.gameObject.name, pushableBlock.position);
			}
		}
	}

	/// <summary>
	/// Check the position of objects and move them out of the way if they are
	/// inside the door range
	/// </summary>
	public void MoveObjectsOutOfDoor()
	{
		// The zone spans x from -6.7 to 0.2 and y from 13.6 to 25.3, all bounds exclusive; an
		// object inside it is moved to whichever x edge lies on its side of door1GroundBarrier.
		float xLeftMax = -6.7f;
		float xRightMax = 0.2f;

		// Check if they are inside door range
		float yUpMax = 25.3f;
		float yDownMax = 13.6f;

		// Pass 0 checks pushableBlock and pass 1 the mecha.
		for (int i = 0; i < 2; i++)
		{
			Transform currentObject = mecha; // Mecha
			if (i == 0)
				currentObject = pushableBlock; // Pushable block

			if (currentObject.transform.position.y < yUpMax && currentObject.transform.position.y > yDownMax)
			{
				if (currentObject.transform.position.x < xRightMax && currentObject.transform.position.x > xLeftMax)
				{
					bool isLeft = false;
					// Example: with the barrier at x -3, an object at x -2 counts as right and
					// tweens to 0.2 over 0.7 s, while one at x -4 tweens to -6.7.
					if (currentObject.transform.position.x < door1GroundBarrier.transform.position.x)
						isLeft = true;

					if (isLeft)
					{
						currentObject.DOMoveX(xLeftMax, 0.7f);
					}
					else
					{
						currentObject.DOMoveX(xRightMax, 0.7f);
					}
				}
			}
		}
	}
}
