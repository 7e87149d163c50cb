/*
 * Moves players between rooms through holes, in two halves linked by static fields that outlive
 * the scene load. FallIntoHole runs in the room that has the hole: it records this hole's index,
 * raises fallingDownOnHole and loads the room named by this object's elevator connection. In the
 * loaded room, Start runs on the teleporter whose holeIndex matches lastHoleID. It clears the
 * flag, places the players, the camera and the first dog over that teleporter, and plays a drop:
 * height 16 with zero gravity for half a second, gravity 45 until landing, then gravity 60. The
 * cutscene and scripted-camera flags stay set for the whole landing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HoleTeleporter:MonoBehaviour
{
	/// <summary>
	/// Compared with lastHoleID after a room load to decide which teleporter the players land on.
	/// </summary>
	public int holeIndex;

	/// <summary>
	/// Index into the current room's elevators list; that entry's targetNodeName is the room loaded
	/// by FallIntoHoleCoroutine.
	/// </summary>
	public int elevatorIndex;

	public static int lastHoleID;

	/// <summary>
	/// When set at landing, a transition-out from the middle plays and the flag is cleared; every
	/// new fall also clears it first.
	/// </summary>
	public static bool teleportCheat;

	/// <summary>
	/// Static so it carries into the newly loaded room. The landing clears it before its first
	/// yield, so a later Start in the same room sees it false.
	/// </summary>
	public static bool fallingDownOnHole;

	private IEnumerator Start()
	{
		// Objects that also carry ElevatedGround never run the landing sequence.
		if (GetComponent<ElevatedGround>() != null)
			yield break;
		if (fallingDownOnHole && lastHoleID == holeIndex)
		{
			fallingDownOnHole = false;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			PlayerInfo.cutscene = true;
			PositionPlayersOnHole();
			yield return gameTime.WaitForSeconds(0.2f);
			if (teleportCheat)
			{
				StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE));
				teleportCheat = false;
			}
			// Players start 16 units up and the dog 19, held in the air with zero gravity for 0.5
			// s before falling.
			SetPlayersHigh();
			SetPlayersGravity(0f);
			yield return gameTime.WaitForSeconds(0.5);
			SetPlayersGravity(45f);
			// Polls once per frame until the first living player is within 1 unit of the ground;
			// the loop also ends once no player is alive.
			while (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer() != null && PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.height > 1f)
				yield return null;
			SetPlayersGravity(60f);
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			PlayerInfo.cutscene = false;
		}
	}

	public void FallIntoHole()
	{
		// Started by its string name, so StopCoroutine with the same name can stop it.
		StartCoroutine("FallIntoHoleCoroutine");
	}

	public IEnumerator FallIntoHoleCoroutine()
	{
		PlayerInfo.cutscene = true;
		teleportCheat = false;
		lastHoleID = holeIndex;
		fallingDownOnHole = true;
		PseudoSingleton<TutorialController>.instance.HideTutorial(true);
		yield return gameTime.IndependentWaitSeconds(0.5);
		ScreenTransition.playerTransitioningScreens = false;
		// Finds the current room's connection info by scene name and loads the target node of
		// elevator elevatorIndex. holeIndex is only read on the receiving side.
		PseudoSingleton<MapManager>.instance.LoadRoom(PseudoSingleton<MapManager>.instance.GetRoomConnectionInfo(PseudoSingleton<MapManager>.instance.playerRoom.sceneName).elevators[elevatorIndex].targetNodeName, true);
		yield return null;
	}

	public void PositionPlayersOnHole()
	{
		// Flattens this teleporter's z to 0 before its position is copied to the players, camera
		// and dog.
		transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
		// Only player counts of exactly 1 or 2 move anyone; with two players they stand one unit
		// left and right of the hole.
		if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 1)
		{
			PseudoSingleton<PlayersManager>.instance.players[0].transform.position = transform.position;
			PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround();
		}
		if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2)
		{
			PseudoSingleton<PlayersManager>.instance.players[0].transform.position = transform.position - Vector3.right;
			PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround();
			PseudoSingleton<PlayersManager>.instance.players[1].transform.position = transform.position + Vector3.right;
			PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.CheckCurrentGround();
		}
		// The camera goes 15 units back along -z from the hole.
		PseudoSingleton<CameraSystem>.instance.myTransform.position = transform.position - Vector3.forward * 15f;
		// Only the first dog in currentDogs is moved, to one unit right and one unit up from the
		// hole.
		if (PseudoSingleton<LevelController>.instance.currentDogs != null && PseudoSingleton<LevelController>.instance.currentDogs.Count > 0)
			PseudoSingleton<LevelController>.instance.currentDogs[0].transform.position = transform.position + Vector3.right + Vector3.up;
	}

	public void SetPlayersHigh()
	{
		PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.height = 16f;
		if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2)
			PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.height = 16f;
		if (PseudoSingleton<LevelController>.instance.currentDogs != null && PseudoSingleton<LevelController>.instance.currentDogs.Count > 0)
		{
			PseudoSingleton<LevelController>.instance.currentDogs[0].GetComponent<TopdownPhysics>().height = 19f;
			PseudoSingleton<LevelController>.instance.currentDogs[0].transform.position = transform.position + Vector3.right + Vector3.up;
		}
	}

	public void SetPlayersGravity(float gravity)
	{
		PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.gravity = gravity;
		if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2)
			PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.gravity = gravity;
		if (PseudoSingleton<LevelController>.instance.currentDogs != null && PseudoSingleton<LevelController>.instance.currentDogs.Count > 0)
			PseudoSingleton<LevelController>.instance.currentDogs[0].GetComponent<TopdownPhysics>().gravity = gravity;
	}
}
