/*
 * A ladder that moves the party to another scene. Interaction starts LadderCoroutine, which stores
 * the destination ladder's name in the static currentLadder, stops the players, plays the
 * transition in, updates the room data, resets pools and loads the next scene. In the new scene,
 * each ladder's Start compares currentLadder with its own GameObject name. The matching ladder
 * places the players, clears the marker, plays the room music and the transition out, and
 * unpauses.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneChangeLadder : MonoBehaviour
{
	/// <summary>
	/// Static, so the value survives the scene load; it is compared with GameObject names, which
	/// makes nextLadderName a GameObject name in the target scene.
	/// </summary>
	public static string currentLadder;
	public string nextLadderName;
	public string nextSceneName;
	public Transform pointToAppear;

	public void Start()
	{
		if (currentLadder == gameObject.name)
		{
			for(int playerNumber = 0; playerNumber < GlobalInputManager.instance.inputData.numberOfPlayers; playerNumber ++)
			{
				// Players are spaced 2 units apart to the right of the arrival point, so the
				// second player stands at +2; the count comes from the input data's
				// numberOfPlayers.
				PlayersManager.instance.players[playerNumber].transform.position = pointToAppear.transform.position + Vector3.right * playerNumber * 2;
				PlayersManager.instance.players[playerNumber].myCharacter.myPhysics.CheckCurrentGround(true, true, false, false, false);
			}
			// Clearing the marker stops later Starts from placing the players again.
			currentLadder = null;
			
			FmodMusicController.instance.PlayRoomMusic();
			// The camera goes 15 units back along z from the arrival point, then ClampPosition
			// adjusts it.
			CameraSystem.instance.transform.position = CameraSystem.instance.ClampPosition(pointToAppear.transform.position - Vector3.forward * 15);
            gameTime.paused = false;
			PlayerInfo.cutscene = false;
			StartCoroutine(GlobalSceneManager.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE));
		}
	}

	public void Interaction()
	{
		StartCoroutine("LadderCoroutine");
	}

	IEnumerator LadderCoroutine()
	{
		currentLadder = nextLadderName;
		PlayersManager.instance.StopAllPlayers(false);
		PlayerInfo.cutscene = true;
		EnemyLifeBarPool.instance.ClearBossName();

		AudioController.Play(GlobalGameManager.instance.gameSounds.ladder, 1.6f, 1f);
		yield return StartCoroutine(GlobalSceneManager.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));
		yield return gameTime.IndependentWaitSeconds(0.5);
		
		Time.timeScale = 1;

		// The current room is set and recorded as visited before LoadScene, using the target
		// scene's name.
		MapManager.instance.playerRoom = Helpers.instance.GetRoomDescription(nextSceneName);
		Helpers.instance.CreateVisitedRoomDescriptionData(MapManager.instance.playerRoom);
		if (ObjectPoolManager.instance != null)
		{
			ObjectPoolManager.instance.ResetPools();
		}
		GlobalGameManager.instance.CleanMemory();
		
		SceneManager.LoadScene(nextSceneName);
	}
}
