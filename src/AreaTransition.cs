/*
 * Acts as a door between rooms. A live player touching it starts a cutscene, stores the exit
 * direction and current room node in static fields, and asks the map loader for the target area or
 * interior. When the next room's doors start, the door opposite the stored direction with the
 * matching node places the camera and players beside it, then ends the transition after short
 * waits. Each door also registers itself with the room controller by direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AreaTransition : MonoBehaviour
{
    public string areaName;
    public string nodeName;
    public AxisDirections myDirection;

    //Scene Transitions
    public static bool playerTransitioningAreas;
    /// <summary>
    /// Static so that it outlives the room load and the new room's doors can read it.
    /// </summary>
    public static Vector3 previousPlayerDirection;
    public static string previousNodeName;
    public bool forceOnBiggestGround;
    public bool checkGlobalHeight;
    public int myGlobalHeight;
    public bool interiorScene;

    void Start()
    {
        // In a flipped room, left and right swap before any comparison or registration.
        if(PseudoSingleton<DungeonMapLoader>.instance.playerRoom.flip)
        {
            if(myDirection == AxisDirections.RIGHT)
            {
                myDirection = AxisDirections.LEFT;
            }
            else if(myDirection == AxisDirections.LEFT)
            {
                myDirection = AxisDirections.RIGHT;
            }
        }
        if (playerTransitioningAreas)
        {
            // A player who left through a RIGHT door arrives at a LEFT door, whose vector is the
            // negation. This door's nodeName must equal the node of the room that was left.
            if(Helpers.AxisDirectionToVector3(myDirection) == -previousPlayerDirection && nodeName == previousNodeName)
            {
                MoveAllPlayersToThisDoor();
                StartCoroutine("EndPlayerScreenTransition");
            }
        }
        if(myDirection == AxisDirections.LEFT)
        {
            PseudoSingleton<DungeonRoomController>.instance.leftDoorTrigger = transform;
        }
        if (myDirection == AxisDirections.RIGHT)
        {
            PseudoSingleton<DungeonRoomController>.instance.rightDoorTrigger = transform;
        }
        if (myDirection == AxisDirections.DOWN)
        {
            PseudoSingleton<DungeonRoomController>.instance.downDoorTrigger = transform;
        }
        if (myDirection == AxisDirections.UP)
        {
            PseudoSingleton<DungeonRoomController>.instance.upDoorTrigger = transform;
        }

    }

    private void OnCollisionEnter2D(Collision2D hit)
    {
        // Only layer 10 contacts count, and only when no transition or cutscene is running. Dead
        // characters are ignored. With checkGlobalHeight, characters more than 5.5 height units
        // from myGlobalHeight are ignored too.
        if(hit.gameObject.layer == 10)
        {
            if(!playerTransitioningAreas && !PlayerInfo.cutscene)
            {
                if (hit.transform.GetComponent<BasicCharacterCollider>().myController.dead)
                {
                    return;
                }
                if (checkGlobalHeight && Mathf.Abs(hit.transform.GetComponent<BasicCharacterCollider>().myController.myPhysics.globalHeight - myGlobalHeight) > 5.5f)
                {
                    return;
                }
                PlayerInfo.cutscene = true;
                playerTransitioningAreas = true;
                previousPlayerDirection = Helpers.AxisDirectionToVector3(myDirection);
                // This stores the node of the room being left, not this door's target.
                previousNodeName = PseudoSingleton<DungeonMapLoader>.instance.playerRoom.nodeName;
                StartCoroutine("PlayerScreenTransition");
            }
        }
    }

    IEnumerator PlayerScreenTransition()
    {
        PseudoSingleton<TutorialController>.instance.HideTutorial(true);
        PlayerInfo.cutscene = true;
        playerTransitioningAreas = true;
        if (interiorScene)
        {
            PseudoSingleton<DungeonMapLoader>.instance.LoadInteriorScene(myDirection, nodeName);
        }
        else
        {
            PseudoSingleton<DungeonMapLoader>.instance.LoadOtherAreaRoom(areaName, nodeName);
        }
        yield return null;
    }


    IEnumerator EndPlayerScreenTransition()
    {
        // The dialogue box closes after a short wait. Each live player is then re-linked and reset
        // before its ground is checked.
        yield return new WaitForSeconds(0.05f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Each live player is re-linked after the load;
        // each is unparented and has its scale reset before its ground is checked.
        foreach (var player in PseudoSingleton<PlayersManager>.instance.players)
        {
            if (!player.gameObject.activeInHierarchy || player.myCharacter.dead) continue;
            player.GetDependencies();
            player.myCharacter.GetDependencies();
            player.transform.parent = null;
            player.transform.localScale = Vector3.one;
            player.myCharacter.myPhysics.CheckCurrentGround(forceOnBiggestGround);
        }
        // The camera is raised by the first player's global height. The transition then holds for
        // 0.45 s, plus 0.3 s if player object zero is off height 0, before both flags clear.
        PseudoSingleton<CameraSystem>.instance.myTransform.position += Vector3.up * PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.globalHeight;
        yield return gameTime.WaitForSeconds(0.45f);
        if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.myPhysics.globalHeight != 0)
        {
            yield return gameTime.WaitForSeconds(0.3f);
        }
        playerTransitioningAreas = false;
        PlayerInfo.cutscene = false;
    }

    public void MoveAllPlayersToThisDoor()
    {
        // The camera sits 15 units back along z and 5 units opposite the door's direction, then is
        // clamped to the room bounds.
        PseudoSingleton<CameraSystem>.instance.myTransform.position = transform.position - Vector3.forward * 15;
        PseudoSingleton<CameraSystem>.instance.myTransform.position += -Helpers.AxisDirectionToVector3(myDirection) * 5;
        PseudoSingleton<CameraSystem>.instance.CheckCameraBoundaries();
        // Players are placed only when one or two are alive, 2.25 units from the door against the
        // exit direction and facing it. Two players are spread to either side by the perpendicular
        // offset.
        if (PlayerInfo.NumberOfAlivePlayers() == 1)
        {
            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position = transform.position - previousPlayerDirection * 2.25f;
            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.axis = previousPlayerDirection;
        }
        if (PlayerInfo.NumberOfAlivePlayers() == 2)
        {
            PseudoSingleton<PlayersManager>.instance.players[0].transform.position = transform.position + PseudoSingleton<Helpers>.instance.PerpendicularVector(transform.position, transform.position + previousPlayerDirection, 1) - previousPlayerDirection * 2.25f;
            PseudoSingleton<PlayersManager>.instance.players[1].transform.position = transform.position + PseudoSingleton<Helpers>.instance.PerpendicularVector(transform.position, transform.position + previousPlayerDirection, -1) - previousPlayerDirection * 2.25f;
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.axis = previousPlayerDirection;
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.axis = previousPlayerDirection;
        }
    }
}
