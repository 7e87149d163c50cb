/*
 * Seals a pair of tower doors while a group of enemies is alive and opens them again once all are
 * dead. Start records each door's closed x position, opens the doors and starts CheckEnemyList.
 * That loop waits until an enemy is active and alive, then closes the doors, tweens the light
 * alpha to 100, waits for every enemy to die, reopens the doors and tweens the light back to 222.
 * OpenDoors and CloseDoors share the doorClosed flag, so repeated calls do nothing.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CraterTowerDoor : MonoBehaviour
{
    public Transform leftDoor;
    public Transform rightDoor;
    private float rightDoorOriginalPos;
    private float leftDoorOriginalPos;
    public BoxCollider2D leftDoorCollider;
    public BoxCollider2D rightDoorCollider;
	public BoxCollider2D overallCollider;
    public EnemyController[] myEnemyList;
    public bool playCutscene;

    private bool doorClosed;

    // Use this for initialization
    public void Start()
    {
        // The starting x positions count as closed, and open is 3 units outward from each, so the
        // doors must be placed shut in the scene.
        leftDoorOriginalPos = leftDoor.transform.position.x;
        rightDoorOriginalPos = rightDoor.transform.position.x;

        // Setting doorClosed to true first makes sure that OpenDoors, which returns early when the
        // doors are already open, actually runs.
        doorClosed = true;
        OpenDoors();
        StartCoroutine("CheckEnemyList");
    }

    private IEnumerator CheckEnemyList()
    {
        while (true)
        {
            bool anyEnemyAlive = false;
            foreach (EnemyController enemy in myEnemyList)
            {
                // Inactive enemies are skipped here, so the lockdown starts only when some enemy
                // is both active and not dead.
                if (enemy.gameObject.activeInHierarchy && !enemy.dead)
                {
                    anyEnemyAlive = true;
                    break;
                }
            }

            if (anyEnemyAlive)
            {
                Debug.Log("closing door");
                CloseDoors();
                WorldLightController.instance.TweenLightColor(new Color32(255, 255, 255, 100), 3f, true);

                yield return gameTime.WaitForSeconds(1.5f);

                while (true)
                {
                    // This check looks only at the dead flag. An inactive enemy still counts as
                    // alive until it is marked dead.
                    anyEnemyAlive = false;
                    foreach (EnemyController enemy in myEnemyList)
                    {
                        if (!enemy.dead)
                        {
                            anyEnemyAlive = true;
                            break;
                        }
                    }

                    if (anyEnemyAlive)
                        yield return gameTime.WaitForSeconds(0.1f);
                    else
                        break;
                }

                // The extra 2 s pause applies only when the scene has run over three seconds or
                // the player has interacted. The door methods use the same test to choose between
                // animating and snapping.
                if (gameTime.timeSinceSceneLoad > 3 || LevelController.playerInteractedWithScene)
                {
                    yield return gameTime.WaitForSeconds(2f);
                }

                // The camera cutscene needs playCutscene and player interaction. The camera moves
                // to 15 units back on z from the door, the doors open 1.75 s later, and a second
                // after that the camera returns to its saved position.
                if (playCutscene && LevelController.playerInteractedWithScene)
                {
                    CutsceneController.instance.EnterCutsceneMode();
                    PlayersManager.instance.StopAllPlayers();
                    Time.timeScale = gameTime.instance.defaultTimeScale;
                    CameraSystem.instance.scriptedMovement = true;
                    Vector3 originalCameraPosition = CameraSystem.instance.myTransform.position;
                    CameraSystem.instance.myTransform.DOMove(transform.position + Vector3.forward * -15, 1f).SetEase(Ease.InOutSine);
                    yield return gameTime.WaitForSeconds(1.75f);

                    OpenDoors();

                    yield return gameTime.WaitForSeconds(1f);
                    CameraSystem.instance.myTransform.DOMove(originalCameraPosition, 1f).SetEase(Ease.InOutSine);
                    yield return gameTime.WaitForSeconds(1f);
                    CutsceneController.instance.ExitCutsceneMode();
                    CameraSystem.instance.scriptedMovement = false;
                }
                else
                {
                    if (gameTime.timeSinceSceneLoad > 3 || LevelController.playerInteractedWithScene)
                    {
                        // Without the cutscene the same 2.75 s total delay is kept before the
                        // doors open, matching the cutscene timing.
                        yield return gameTime.WaitForSeconds(1.75f);
                        yield return gameTime.WaitForSeconds(1f);
                    }
                    OpenDoors();
                }

                WorldLightController.instance.TweenLightColor(new Color32(255, 255, 255, 222), 3f);

                // The coroutine ends after one close-and-open cycle, so the lockdown happens at
                // most once per Start.
                yield break;
            }
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }

    }
    public void OpenDoors()
    {
        // The early return makes repeated open requests do nothing, with no sound and no new
        // tween.
        if (!doorClosed)
            return;

        if (doorClosed)
        {
            doorClosed = false;
        }

        // Soon after the scene loads, with no player interaction yet, the doors snap into place
        // instead of tweening, and no sound plays.
        if (gameTime.timeSinceSceneLoad > 3 || LevelController.playerInteractedWithScene)
        {
            // isVisible is true only while a camera renders the sprite, so a door off screen moves
            // silently.
            if (rightDoor.GetComponent<SpriteRenderer>().isVisible)
            {
                AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorDoorOpen, 1.75f, 1.2f);
                AudioController.Play(GlobalGameManager.instance.gameSounds.platformLowering, 1.5f, 1.2f);
            }

            // DOKill stops any tween still running on the door, so a close started a moment
            // earlier cannot fight this move.
            rightDoor.DOKill();
            rightDoor.DOMoveX(rightDoorOriginalPos + 3f, 0.4f);
            leftDoor.DOKill();
            leftDoor.DOMoveX(leftDoorOriginalPos - 3f, 0.4f);
        }
        else
        {
            // Snapping keeps the current y but sets z to 0.
            rightDoor.transform.position = new Vector3(rightDoorOriginalPos + 3f, rightDoor.transform.position.y, 0);
            leftDoor.transform.position = new Vector3(leftDoorOriginalPos - 3f, leftDoor.transform.position.y, 0);
        }
        // All three colliders are off when the doors are open and on when they are closed,
        // matching doorClosed.
        leftDoorCollider.enabled = false;
        rightDoorCollider.enabled = false;
        overallCollider.enabled = false;
    }

    public void CloseDoors()
    {
        // Mirrors OpenDoors: a second close request does nothing.
        if (doorClosed)
            return;
        if (!doorClosed)
        {
            doorClosed = true;
        }

        if (gameTime.timeSinceSceneLoad > 3 || LevelController.playerInteractedWithScene)
        {
            if (rightDoor.GetComponent<SpriteRenderer>().isVisible)
                AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorDoorClose, 1.75f, 1.2f);

            rightDoor.DOKill();
            rightDoor.DOMoveX(rightDoorOriginalPos, 0.4f);
            leftDoor.DOKill();
            leftDoor.DOMoveX(leftDoorOriginalPos, 0.4f);
        }
        else
        {
            rightDoor.transform.position = new Vector3(rightDoorOriginalPos, rightDoor.transform.position.y, 0);
            leftDoor.transform.position = new Vector3(leftDoorOriginalPos, leftDoor.transform.position.y, 0);
        }

        leftDoorCollider.enabled = true;
        rightDoorCollider.enabled = true;
		overallCollider.enabled = true;
    }
}
