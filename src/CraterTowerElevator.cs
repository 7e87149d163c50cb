/*
 * Runs an elevator that links scenes in the crater tower. Start compares the static
 * currentElevator name with this object's name. On a match it places the hidden players at
 * playerPos, fades the transition out, plays the arrival shake and sounds, then shows the players
 * and clears the name. Every elevator then starts DoorController and enables its trigger after
 * half a second. Interaction runs ElevatorCoroutine, which stops the door polling, stores the
 * destination elevator's name, hides the riders and loads nextSceneName, where the elevator with
 * that name picks up the arrival.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CraterTowerElevator : MonoBehaviour
{
    public Transform leftDoor;
    public Transform rightDoor;
    private float rightDoorOriginalPos;
    private float leftDoorOriginalPos;
    public BoxCollider2D leftDoorCollider;
    public BoxCollider2D rightDoorCollider;
    public string nextSceneName;
    public string nextElevatorName;
    /// <summary>
    /// Static so it survives the scene load. It is set to the destination elevator's object name
    /// before leaving and cleared by that elevator on arrival; null means no arrival is pending.
    /// </summary>
    public static string currentElevator;
    public Transform playerPos;
    public GameObject trigger;

    private bool doorClosed;
    private bool anyPlayerNearby;

    // Use this for initialization
    public IEnumerator Start()
    {
        // Closed positions come from the scene, and open is 1.15 units outward from each.
        leftDoorOriginalPos = leftDoor.transform.position.x;
        rightDoorOriginalPos = rightDoor.transform.position.x;

        // The doors start out counted as closed, so the first open request from DoorController
        // animates them and plays the sound.
        doorClosed = true;

        if (CraterTowerElevator.currentElevator == this.gameObject.name)
        {
            // With two players they are placed side by side, the second 0.5 units to the right,
            // and their ground is checked again. Otherwise only the first alive player is moved.
            if (GlobalInputManager.instance.inputData.numberOfPlayers == 2)
            {
                for (int i = 0; i < GlobalInputManager.instance.inputData.numberOfPlayers; i++)
                {
                    PlayersManager.instance.players[i].transform.position = playerPos.transform.position + Vector3.right * i * 0.5f;
                    PlayersManager.instance.players[i].myCharacter.myPhysics.CheckCurrentGround(true, true, false, false, false);
                    PlayersManager.instance.players[i].myCharacter.MakePlayerInvisible();
                }
            }
            else
            {
                PlayersManager.instance.GetFirstAlivePlayer().transform.position = playerPos.transform.position;
                PlayersManager.instance.GetFirstAlivePlayer().myCharacter.MakePlayerInvisible();
            }

            // Before the fade, the camera is placed 15 units back on z from the spawn point,
            // passed through ClampPosition.
            CameraSystem.instance.transform.position = CameraSystem.instance.ClampPosition(playerPos.transform.position - Vector3.forward * 15);
            FmodMusicController.instance.PlayRoomMusic();
            StartCoroutine(GlobalSceneManager.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE));
            gameTime.SceneChanged();
            PlayerInfo.cutscene = true;
            CameraSystem.instance.scriptedMovement = true;

            yield return gameTime.WaitForSeconds(0.25f);
            // The Iris bot is placed half a unit right of and above the spawn point, between two
            // 0.25 s waits.
            LevelController.instance.irisBot.transform.position = playerPos.transform.position + Vector3.right * 0.5f + Vector3.up * 0.5f;
            yield return gameTime.WaitForSeconds(0.25f);

            // Cleared here so that loading this scene later without an elevator ride does not
            // replay the arrival.
            CraterTowerElevator.currentElevator = null;

            // Only players who have a character and are active and alive get the vibration and,
            // later, become visible again.
            foreach (PlayerInfo player in PlayersManager.instance.playerObjects)
            {
                if (player.myCharacter != null && player.gameObject.activeInHierarchy && !player.myCharacter.dead)
                {
                    GlobalInputManager.instance.WeakVibration(player.playerNum, 0.05f);
                }
            }

            CameraSystem.instance.startShake(5, 5);
            // Stops the movement sound that the departing elevator's ElevatorCoroutine started in
            // the previous scene, then plays the end sound.
            AudioController.Stop(GlobalGameManager.instance.gameSounds.elevatorMovement);
            AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorMovementEnd, 1.4f, 1f);

            yield return gameTime.WaitForSeconds(0.5f);

            foreach (PlayerInfo player in PlayersManager.instance.playerObjects)
            {
                if (player.myCharacter != null && player.gameObject.activeInHierarchy && !player.myCharacter.dead)
                {
                    player.myCharacter.MakePlayerVisible();
                }
            }


            AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorBell, 1.3f, 1f);

            CameraSystem.instance.scriptedMovement = false;
            gameTime.paused = false;
            PlayerInfo.cutscene = false;
        }



        // This runs for every elevator, whether or not the players arrived through it. The trigger
        // becomes active only half a second later.
        StartCoroutine("DoorController");
        yield return gameTime.WaitForSeconds(0.5f);
        trigger.gameObject.SetActive(true);
    }

    private IEnumerator DoorController()
    {
        while (true)
        {
            // Reset on each pass and set if either player slot is within 2.1 units. Slots 0 and 1
            // are read directly, so both must exist even with one player.
            anyPlayerNearby = false;
            if (PlayersManager.instance.playerObjects[0].gameObject.activeInHierarchy)
            {
                if (Vector3.Distance(PlayersManager.instance.playerObjects[0].transform.position, transform.position) < 2.1f)
                {
                   anyPlayerNearby = true;
                }
            }
            if (PlayersManager.instance.playerObjects[1].gameObject.activeInHierarchy)
            {
                if (Vector3.Distance(PlayersManager.instance.playerObjects[1].transform.position, transform.position) < 2.1f)
                {
                    anyPlayerNearby = true;
                }
            }

            if (anyPlayerNearby)
            {
                OpenElevatorDoors();
            }
            else
            {
                CloseElevatorDoors();
            }

            // Polls every 0.05 s. The doorClosed checks in the open and close methods stop each
            // pass from replaying sounds or restarting tweens.
            yield return gameTime.WaitForSeconds(0.05f);
        }

    }
    public void OpenElevatorDoors()
    {
        // The early return makes repeated open requests during polling do nothing.
        if (!doorClosed)
            return;

        if (doorClosed)
        {
            doorClosed = false;
        }

        AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorDoorOpen, 1.5f, 1f);

        rightDoor.DOKill();
        rightDoor.DOMoveX(rightDoorOriginalPos + 1.15f, 0.4f);
        leftDoor.DOKill();
        leftDoor.DOMoveX(leftDoorOriginalPos - 1.15f, 0.4f);

        leftDoorCollider.enabled = false;
        rightDoorCollider.enabled = false;
    }

    public void CloseElevatorDoors()
    {
        // The early return makes repeated close requests during polling do nothing.
        if (doorClosed)
            return;
        if (!doorClosed)
        {
            doorClosed = true;
        }

        AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorDoorClose, 1.5f, 1f);

        rightDoor.DOKill();
        rightDoor.DOMoveX(rightDoorOriginalPos, 0.4f);
        leftDoor.DOKill();
        leftDoor.DOMoveX(leftDoorOriginalPos, 0.4f);

        leftDoorCollider.enabled = true;
        rightDoorCollider.enabled = true;
    }
    public void Interaction()
    {
        StartCoroutine("ElevatorCoroutine");
    }

    private IEnumerator ElevatorCoroutine()
    {
        // Door polling stops first so it cannot reopen the doors while the players ride.
        StopCoroutine("DoorController");
        CraterTowerElevator.currentElevator = nextElevatorName;

        // Forcing doorClosed to false makes CloseElevatorDoors run even when the doors are already
        // shut, so the close sound and tween always play here.
        doorClosed = false;
        CloseElevatorDoors();

        PlayersManager.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;
        EnemyLifeBarPool.instance.ClearBossName();

        CameraSystem.instance.scriptedMovement = true;

        yield return gameTime.IndependentWaitSeconds(0.3f);
        foreach (PlayerInfo player in PlayersManager.instance.playerObjects)
        {
            // Only players within 1.5 units of playerPos ride along: they are hidden, their shadow
            // is turned off and they snap onto playerPos. Anyone farther away is left where they
            // are while the scene still changes.
            if (Vector3.Distance(player.transform.position, playerPos.transform.position) < 1.5f)
            {
                if (player.myCharacter != null && player.gameObject.activeInHierarchy && !player.myCharacter.dead)
                {
                    player.myCharacter.MakePlayerInvisible();
                    if (player.myCharacter.myPhysics != null)
                    {
                        player.myCharacter.myPhysics.shadowSprite.gameObject.SetActive(false);
                    }
                    player.transform.position = playerPos.transform.position;
                }
            }
        }

        // Only the first dog in the level's list is hidden.
        if (LevelController.instance.currentDogs != null && LevelController.instance.currentDogs.Count > 0)
        {
            LevelController.instance.currentDogs[0].gameObject.SetActive(false);
        }

        AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorMovement, 1.4f, 1f);

        yield return gameTime.IndependentWaitSeconds(1.2f);

        // Waits for the fade-in transition to finish before switching scenes.
        yield return StartCoroutine(GlobalSceneManager.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));

        yield return gameTime.IndependentWaitSeconds(0.5f);

        // Unity keeps timeScale across scene loads, so it is reset to the game's default here to
        // keep any slow-down out of the next scene.
        Time.timeScale = gameTime.instance.defaultTimeScale;

        // The destination room is set as the player's room and recorded as visited before the
        // load.
        MapManager.instance.playerRoom = Helpers.instance.GetRoomDescription(nextSceneName);
        Helpers.instance.CreateVisitedRoomDescriptionData(MapManager.instance.playerRoom);

        GlobalGameManager.instance.CleanMemory();
        // The object pool manager may be absent, so its reset is skipped when there is no
        // instance.
        if (ObjectPoolManager.instance != null)
        {
            ObjectPoolManager.instance.ResetPools();

        }
        gameTime.SceneChanged();

        // In the new scene, the elevator whose object name equals currentElevator runs the arrival
        // part of Start.
        SceneManager.LoadScene(nextSceneName);
    }
}
