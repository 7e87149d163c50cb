/*
 * Moves players between rooms through door triggers and places them at the matching door of the
 * next room. Touching a door starts PlayerScreenTransition, which stores the target door name, the
 * room being left and each player's running, spinner and mecha state in static fields, which
 * outlive any one door instance. It then has MapManager move to the next room or loads the
 * near-death flashback scene. In the next room, the door whose name matches the stored target
 * places the players through MoveAllPlayersToThisDoor and runs EndPlayerScreenTransition, which
 * walks them clear of the door and clears the static flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenTransition : MonoBehaviour
{
    public string nextSceneName;
    /// <summary>
    /// Name of the door in the next room where players should appear; copied into currentDoorName
    /// when this door is crossed, and swapped between "L" and "R" in flipped rooms.
    /// </summary>
    public string nextDoorName;
    /// <summary>
    /// Side of the room this door sits on; it picks the neighbouring room through MapManager and,
    /// as a vector, gives the static direction players move in.
    /// </summary>
    public AxisDirections myDirection;

    /// <summary>
    /// Reverse of the crossed door's side, reduced to an 8-axis value; set only on the normal
    /// next-room path.
    /// </summary>
    public static AxisDirections directionPlayerCamerFrom;

    /// <summary>
    /// Target door name carried across the room change; a door's Start acts only when its own name
    /// equals it.
    /// </summary>
    public static string currentDoorName;
    /// <summary>
    /// Scene name of the room being left, checked by the arriving door against the neighbour it
    /// leads to.
    /// </summary>
    public static string lastSceneName;
    /// <summary>
    /// True from touching a door until players have walked clear of the arrival door; while set, no
    /// door starts a new transition.
    /// </summary>
    public static bool playerTransitioningScreens;
    /// <summary>
    /// World vector of the crossed door's side, used in the next room to place the players and to
    /// drive their axis.
    /// </summary>
    public static Vector3 direction;
    /// <summary>
    /// Passed with myDirection to MapManager to pick which neighbouring room this door connects to.
    /// </summary>
    public int triggerID;
    /// <summary>
    /// When set, the arriving door skips the check that the last room is its neighbour, and
    /// EndPlayerScreenTransition runs a centred transition-out before clearing it.
    /// </summary>
    public static bool teleportCheat;
    /// <summary>
    /// Arrival-side option that drops the stored spinner and running state so players arrive
    /// without them.
    /// </summary>
    public bool cancelSpinner;

    /// <summary>
    /// Ground height of the doorway: a player more than 3.5 away from it does not trigger the door,
    /// and arriving players and the camera are placed at it.
    /// </summary>
    public float height;
    /// <summary>
    /// Crossing this door loads the near-death flashback instead of the next room, as long as the
    /// save's dataStrings lack "NearDeathCutscene".
    /// </summary>
    public bool leadToNearDeathCutscene;
    /// <summary>
    /// Set in OnEnable when the scene was entered from the near-death flashback; switches Start and
    /// EndPlayerScreenTransition to the fade-in arrival.
    /// </summary>
    bool comingFromNearDeathCutscene;

    /// <summary>
    /// Snapshot of each player's running, double-tap, spinner and mecha state, taken on leaving a
    /// room and restored in MoveAllPlayersToThisDoor.
    /// </summary>
    public static bool player1Running;
    public static bool player1StartedRunningWithDoubleTap;
	public static bool player2Running;
    public static bool player2StartedRunningWithDoubleTap;
	public static bool player1Spinner;
	public static bool player2Spinner;

    public static bool player1Mecha;
    public static bool player2Mecha;

    private void Start()
    {
        // In flipped rooms the left and right doors trade name, side and target door together,
        // before the name is used for matching and registration below.
        if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
        {
            if(gameObject.name == "L")
            {
                gameObject.name = "R";
                myDirection = AxisDirections.RIGHT;
                nextDoorName = "L";
			}

            else if (gameObject.name == "R")
            {
				gameObject.name = "L";
                myDirection = AxisDirections.LEFT;
				nextDoorName = "R";
			}
        }

        // Only the door whose name matches the stored target acts, and only during a transition;
        // unless teleportCheat is set it must also lead back to the room just left, so a
        // same-named door on another route does nothing.
        if (playerTransitioningScreens && (currentDoorName == gameObject.name))
        {
            if (teleportCheat || lastSceneName == PseudoSingleton<MapManager>.instance.GetNextRoomName(myDirection, triggerID))
            {
                // Clearing the snapshots before players are placed stops MoveAllPlayersToThisDoor
                // from restoring spinner or run.
                if (cancelSpinner)
                {
                    player1Spinner = false;
                    player2Spinner = false;
                    player1Running = false;
                    player2Running = false;
				}

                Debug.Log("Positioned player at door " + gameObject.name);

                if(!comingFromNearDeathCutscene)
                    MoveAllPlayersToThisDoor();

                else
                {
                    // On return from the flashback, players are put 7 units below the door and the
                    // camera 15 back and 8 up from it, held under scripted control while
                    // EndPlayerScreenTransition fades in.
                    if (PlayerInfo.NumberOfAlivePlayers() == 1)
                        PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position = transform.position - Vector3.up * 7.0f;

                    else if (PlayerInfo.NumberOfAlivePlayers() == 2)
                    {
                        PseudoSingleton<PlayersManager>.instance.players[0].transform.position = transform.position - Vector3.up * 7.0f;

                        PseudoSingleton<PlayersManager>.instance.players[1].transform.position = transform.position - Vector3.up * 7.0f;
                    }

                    PseudoSingleton<CameraSystem>.instance.myTransform.position = transform.position - Vector3.forward * 15.0f;
                    PseudoSingleton<CameraSystem>.instance.myTransform.position += (Vector3.up * 8.0f);

                    PseudoSingleton<CameraSystem>.instance.CheckCameraBoundaries();

                    PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
                    PlayerInfo.cutscene = true;

				}

				// Runs as a coroutine so the end of the transition can wait for the dialogue box
				// and for the players to walk clear.
				StartCoroutine("EndPlayerScreenTransition");
            }
        }

        // add reference to the collider on the manager
        if (gameObject.name == "L")
        {
			// Uses the name after the flip above, so in a flipped room the object authored as "R"
			// is stored as leftDoorTrigger.
			PseudoSingleton<DungeonRoomController>.instance.leftDoorTrigger = transform;
		}

        else if (gameObject.name == "R")
        {
			PseudoSingleton<DungeonRoomController>.instance.rightDoorTrigger = transform;
		}

        else if (gameObject.name == "D")
        {
			PseudoSingleton<DungeonRoomController>.instance.downDoorTrigger = transform;
		}

        else if (gameObject.name == "U")
        {
			PseudoSingleton<DungeonRoomController>.instance.upDoorTrigger = transform;
		}

        // add to screen transitions list
        PseudoSingleton<CameraSystem>.instance.screenTransitions.Add(this);
	}

    public void OnEnable()
    {
        // OnEnable runs before Start, so this flag is in place when Start picks the arrival path;
        // the static is cleared at once, so only the first door enabled after the flashback takes
        // it.
        if (AlmaNearDeathFlashback.duringNearDeathCutscene)
        {
            comingFromNearDeathCutscene = true;

            AlmaNearDeathFlashback.duringNearDeathCutscene = false;

            // The screen starts fully white with the HUD and input popups hidden;
            // EndPlayerScreenTransition later fades the white out.
            PseudoSingleton<CutsceneController>.instance.fadeSprite.color = Color.white;
            PseudoSingleton<CutsceneController>.instance.fadeSprite.enabled = true;
            PlayerInfo.cutscene = true;

            PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(false);
            IngameInputPopupManager.instance.gameObject.SetActive(false);

            Time.timeScale = 1.0f;
        }
    }

    private void OnCollisionEnter2D(Collision2D hit)
    {
        // Doors act only in the main story game type.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
            return;

        // Only objects on layer 10 are checked, and they are expected to carry a
        // BasicCharacterCollider, read below.
        if (hit.gameObject.layer == 10)
        {
            // Ignored while another transition or a cutscene runs, so a door cannot fire twice.
            if (!playerTransitioningScreens)
            {
                if (!PlayerInfo.cutscene)
                {
                    if (hit.transform.GetComponent<BasicCharacterCollider>().myController.teleporting)
                        return;

                    if (hit.transform.GetComponent<BasicCharacterCollider>().myController.dead)
                        return;

                    // Height gate: with door height 0, a character at globalHeight 3 passes, and
                    // one at 4 is ignored since 4 > 3.5.
                    if (Mathf.Abs(hit.transform.GetComponent<BasicCharacterCollider>().myController.myPhysics.globalHeight - height) > 3.5f)
                        return;

					// Flags are set before the coroutine starts, so any door touched in the
					// meantime stops at the checks above.
					PlayerInfo.cutscene = true;
                    playerTransitioningScreens = true;

                    direction = Helpers.AxisDirectionToVector3(myDirection);
                    StartCoroutine("PlayerScreenTransition");
                }
            }
        }
    }

    IEnumerator PlayerScreenTransition()
    {
        PseudoSingleton<TutorialController>.instance.HideTutorial(force: true);

        // The door name to look for next and the room being left go into statics read by the next
        // room's doors.
        currentDoorName = nextDoorName;
        lastSceneName = PseudoSingleton<MapManager>.instance.playerRoom.sceneName;

        // Every snapshot is reset first and then set only for characters that exist, so an absent
        // second player carries no stale state.
        player1Running = false;
		player2Running = false;
        player1StartedRunningWithDoubleTap = false;
		player2StartedRunningWithDoubleTap = false;

		player1Spinner = false;
		player2Spinner = false;
		player1Mecha = false;
		player2Mecha = false;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null)
            if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.running)
                player1Running = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null)
			if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.running)
				player2Running = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null)
            if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.startedRunWithDoubleTap)
                player1StartedRunningWithDoubleTap = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null)
			if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.startedRunWithDoubleTap)
                player2StartedRunningWithDoubleTap = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null)
            if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.ridingSpinner)
                player1Spinner = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null)
			if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.ridingSpinner)
				player2Spinner = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null)
			if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.ridingMecha)
				player1Mecha = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null)
			if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.ridingMecha)
				player2Mecha = true;

        // The mecha flag is reset before it is set, so it reflects only this crossing;
        // EndPlayerScreenTransition clears it again.
        MechaController.mechaTransitioningScreens = false;
        if (player1Mecha || player2Mecha)
        {
            MechaController.mechaTransitioningScreens = true;
        }

        PlayerInfo.cutscene = true;
        playerTransitioningScreens = true;

        // The flashback plays once: after the save gains "NearDeathCutscene" in its dataStrings,
        // this door acts like any other.
        if(leadToNearDeathCutscene && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("NearDeathCutscene"))
        {
            PlayerInfo.cutscene = true;

            PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(false);
            IngameInputPopupManager.instance.gameObject.SetActive(false);

            Time.timeScale = 1;

            // A white overlay fades from clear to opaque over 3 seconds, and the scene swap waits
            // that long.
            PseudoSingleton<CutsceneController>.instance.fadeSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            PseudoSingleton<CutsceneController>.instance.fadeSprite.enabled = true;
            PseudoSingleton<CutsceneController>.instance.fadeSprite.DOColor(Color.white, 3.0f);

            yield return gameTime.WaitForSeconds(3);

            // The flashback is made the current room and recorded as visited before loading, and
            // playerTransitioningScreens is cleared so no door in the flashback scene treats the
            // load as an arrival.
            PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription("AlmaNearDeathFlashback");
            PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(PseudoSingleton<MapManager>.instance.playerRoom);

            playerTransitioningScreens = false;

			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			if (ObjectPoolManager.instance != null)
				ObjectPoolManager.instance.ResetPools();

			PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
			SceneManager.LoadScene("AlmaNearDeathFlashback");
        }

        else
        {
		    // Normal path: MapManager moves to the neighbour given by side and trigger ID, and the
		    // reversed side is stored as the direction the player came from.
		    PseudoSingleton<MapManager>.instance.MoveToNextRoom(myDirection, triggerID);
            directionPlayerCamerFrom = Helpers.Get8AxisDirection(Helpers.AxisDirectionToVector3(myDirection) * -1.0f);

            teleportCheat = false;
        }

		yield return null;
    }

    IEnumerator EndPlayerScreenTransition()
    {
		yield return new WaitForSeconds(0.05f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Each live player is re-linked after the load.
        foreach (var player in PseudoSingleton<PlayersManager>.instance.players)
        {
            // Inactive or dead players are skipped; live ones get their references refreshed, then
            // are detached from any parent and reset to unit scale.
            if (!player.gameObject.activeInHierarchy || player.myCharacter.dead) continue;
            player.GetDependencies();
            player.myCharacter.GetDependencies();

            player.transform.parent = null;
            player.transform.localScale = Vector3.one;
        }


        // A normal arrival only finishes a teleport's centred transition; a flashback return fades
        // the white overlay out over 3 seconds, hands the camera back and places players without
        // moving the camera, since Start already set it.
        if (!comingFromNearDeathCutscene)
        {
            if (teleportCheat)
            {
                StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE));
                teleportCheat = false;
            }
        }

        else
        {
            PseudoSingleton<CutsceneController>.instance.fadeSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            PseudoSingleton<CutsceneController>.instance.fadeSprite.enabled = true;
            PseudoSingleton<CutsceneController>.instance.fadeSprite.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.0f), 3.0f);

            yield return gameTime.WaitForSeconds(3);

            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
            MoveAllPlayersToThisDoor(true);
        }

        // Players start 2.25 units from the door, under the 3-unit limit, so this runs at least
        // one frame, forcing each live character's axis to direction until the first alive player
        // is 3 or more units away.
        while (Vector3.Distance(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position, transform.position) < 3.0f)
        {
            SetPlayerAxis();
            yield return null;
        }

        // Flags clear only once players are clear of the door, so the door's collision check stays
        // blocked while they stand on it.
        MechaController.mechaTransitioningScreens = false;

        playerTransitioningScreens = false;
        PlayerInfo.cutscene = false;

        foreach (var player in PseudoSingleton<PlayersManager>.instance.players)
            if (player.gameObject.activeInHierarchy && !player.myCharacter.dead) player.myCharacter.RegisterSafeGround(true);
	}

    /// <summary>
    /// After 0.05 seconds of game time, puts the camera 15 units back from the door, raised by
    /// height and moved 9 units opposite myDirection, then refreshes limits and room bounds and
    /// clamps to them.
    /// </summary>
    IEnumerator WaitAndUpdateCamera()
    {
        yield return gameTime.WaitForSeconds(0.05f);

        PseudoSingleton<CameraSystem>.instance.myTransform.position = transform.position - Vector3.forward * 15.0f + Vector3.up * height;
        PseudoSingleton<CameraSystem>.instance.myTransform.position += -Helpers.AxisDirectionToVector3(myDirection) * 9.0f;

        PseudoSingleton<CameraSystem>.instance.UpdateCameraLimits();
        PseudoSingleton<CameraSystem>.instance.CheckRoomBounds();

        PseudoSingleton<CameraSystem>.instance.myTransform.position = PseudoSingleton<CameraSystem>.instance.ClampPosition(PseudoSingleton<CameraSystem>.instance.myTransform.position);
    }

    /// <summary>
    /// Places live players at this door using the static direction, sets their facing and axis to
    /// it, and restores the running, spinner and mecha state saved on leaving; dontMoveCamera skips
    /// the camera update.
    /// </summary>
    public void MoveAllPlayersToThisDoor(bool dontMoveCamera = false)
    {
        if (!dontMoveCamera)
        {
            // The camera is left alone once the Garden Village first-time cutscene exists and has
            // played.
            if (PseudoSingleton<GardenVillageFirstTimeCutscene>.instance == null || !PseudoSingleton<GardenVillageFirstTimeCutscene>.instance.playedCutscene)
            {
                StartCoroutine("WaitAndUpdateCamera");
            }
        }

        // A single alive player stands 2.25 units from the door against direction, with physics
        // height set to the door height and the ground rechecked.
        if (PlayerInfo.NumberOfAlivePlayers() == 1)
        {
            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position = transform.position - direction * 2.25f;

            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.axis = direction;
            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myDirection = direction;

            // positioning hight for the spinners
            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.height = height;
            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.CheckCurrentGround(false, true, true, false, false);
        }

        if (PlayerInfo.NumberOfAlivePlayers() == 2)
        {
            // Two players stand at the same depth, shifted 0.5 units to opposite sides through
            // PerpendicularVector with side 1 and -1.
            PseudoSingleton<PlayersManager>.instance.players[0].transform.position = transform.position + PseudoSingleton<Helpers>.instance.PerpendicularVector(transform.position, transform.position + direction, 1) * 0.5f - direction * 2.25f;
            PseudoSingleton<PlayersManager>.instance.players[1].transform.position = transform.position + PseudoSingleton<Helpers>.instance.PerpendicularVector(transform.position, transform.position + direction, -1) * 0.5f - direction * 2.25f;

            // positioning hight for the spinners
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.height = height;
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround(false, true, true, false, false);
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.height = height;
			PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.CheckCurrentGround(false, true, true, false, false);

			PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.axis = direction;
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.axis = direction;

            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myDirection = direction;
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myDirection = direction;
		}

        // Running resumes only if the player ran when leaving and either still holds run now or
        // had started the run by double-tap.
        if (player1Running && PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null)
            if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.IsHoldingRunWhenScreenStart() || player1StartedRunningWithDoubleTap)
                PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.running = true;

		if (player2Running && PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null)
			if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.IsHoldingRunWhenScreenStart() || player2StartedRunningWithDoubleTap)
				PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.running = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null && player1StartedRunningWithDoubleTap)
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.startedRunWithDoubleTap = true;

		if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null && player2StartedRunningWithDoubleTap)
			PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.startedRunWithDoubleTap = true;

		if (player1Spinner && PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null)
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.StartRidingSpinner(true);

		if (player2Spinner && PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null)
			PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.StartRidingSpinner(true);


		// One mecha is carried over: player 2's when player2Mecha is set, else player 1's; the
		// rider's position is read before Interaction and the mecha is moved there afterwards.
		if (MechaController.mechaTransitioningScreens)
        {
            Vector3 pos = Vector3.zero;
            int player = 0;

            if(player2Mecha)
            {
                player = 1;
            }
            pos = PseudoSingleton<PlayersManager>.instance.playerObjects[player].transform.position;
			PseudoSingleton<MechaController>.instance.Interaction(PseudoSingleton<PlayersManager>.instance.playerObjects[player]);
            PseudoSingleton<MechaController>.instance.transform.position = pos;

		}
	}

    /// <summary>
    /// Called each frame of the walk-out: writes direction into each live character's axis and
    /// copies a character's axis to the mecha it rides, so the mecha gets the same axis.
    /// </summary>
    public void SetPlayerAxis()
    {
        if (PlayerInfo.NumberOfAlivePlayers() == 1)
        {
            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.axis = direction;
        }

        if (PlayerInfo.NumberOfAlivePlayers() == 2)
        {
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.axis = direction;
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.axis = direction;
        }

        if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null && PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.currentMecha != null)
        {
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.currentMecha.axis = PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.axis;
        }

        if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null && PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.currentMecha != null)
        {
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.currentMecha.axis = PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.axis;
		}
	}
}
