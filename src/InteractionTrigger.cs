/*
 * Interaction zone that passes a player's interaction to another object by sending it an
 * Interaction message with the player's info. It mirrors its prompt balloon in flipped rooms. It
 * raises the balloon by the height of any elevated ground the receiver stands on. It can also be
 * moved 50 units up and back over two frames to reset overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractionTrigger : BasicNPC
{

    public GameObject messageReciever;

    public float originalBalloonPosition;

    public bool flipButtonPopupOnRoomFlip;

    private bool triggerRaised;

    void Start()
    {
        if(flipButtonPopupOnRoomFlip)
        {
            if(MapManager.instance.playerRoom.flip)
            {
                // Mirrors the balloon's x offset so the prompt stays on the matching side when the
                // room is flipped.
                balloonPosition.localPosition = new Vector3(-balloonPosition.localPosition.x, balloonPosition.localPosition.y, balloonPosition.localPosition.z);
            }
        }

        // Stored after any flip, so height adjustments always start from the base y.
        originalBalloonPosition = balloonPosition.localPosition.y;
    }

    public override void PlayersEnteredMyTrigger()
    {

        if(ScreenTransition.playerTransitioningScreens)
        {
            return;
        }

        if (messageReciever.GetComponent<SortingObject>() != null && messageReciever.GetComponent<SortingObject>().currentElevatedGround != null)
        {
            // Example: base y 1 with ground height 2 and Zsize 0.5 puts the balloon at y 3.5.
            float zHeight = messageReciever.GetComponent<SortingObject>().currentElevatedGround.Zsize + messageReciever.GetComponent<SortingObject>().currentElevatedGround.height;
            balloonPosition.transform.localPosition = new Vector3(balloonPosition.transform.localPosition.x, originalBalloonPosition + zHeight, balloonPosition.transform.localPosition.z);
        }
    
        base.PlayersEnteredMyTrigger();
    }

    public override void Interaction()
    {
        messageReciever.SendMessage("Interaction", currentPlayer.myInfo);
    }

    public void RestoreTrigger()
    {
        StopCoroutine("RestoreTriggerCoroutine");
        // If a previous restore was stopped while raised, its lift is undone first so the trigger
        // doesn't drift 50 units up.
        if(triggerRaised)
        {
            transform.position -= Vector3.up*50f;
            triggerRaised = false;
        }
        StartCoroutine("RestoreTriggerCoroutine");
    }

    IEnumerator RestoreTriggerCoroutine()
    {
        Debug.Log("Restored trigger");
        yield return null;

        transform.position += Vector3.up*50f;
        triggerRaised = true;

        yield return null;

        transform.position -= Vector3.up*50f;
        triggerRaised = false;
    }
}
