/*
 * Keeps Raquel's body consistent across rooms through static state. If either player is marked as
 * carrying her, the body is removed and that character's carry flag is set instead, and otherwise
 * a saved room and position place her or hide her. Interacting starts carrying when the character
 * allows it, and otherwise re-arms the trigger.
 */
using UnityEngine;

public class RaquelBody : MonoBehaviour
{
    public InteractionTrigger myTrigger;

    public static bool escapeCutscene;
    public static bool seenTheEscapeCutsceneIntro;

    public static string raquelRoom;
    public static Vector3 raquelPosition;

    public void OnEnable()
    {
        if(player1Carrying)
        {
            PlayersManager.instance.playerObjects[0].myCharacter.carryingRaquel = true;

            Destroy(this.gameObject);
        }

        if (player2Carrying)
        {
            PlayersManager.instance.playerObjects[1].myCharacter.carryingRaquel = true;

            Destroy(this.gameObject);
        }

        if (!string.IsNullOrEmpty(raquelRoom))
        {
            // The body appears only in the room that was recorded, at the saved position, and is
            // hidden in any other room.
            if (raquelRoom == MapManager.instance.playerRoom.sceneName)
            {
                transform.position = raquelPosition;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public static bool player1Carrying, player2Carrying;

    public void Interaction(PlayerInfo targetPlayer)
    {
        // The static cutscene flag is cleared whether or not carrying succeeds.
        PlayerInfo.cutscene = false;

        if(targetPlayer.myCharacter.CanCarryRaquel())
        {
            targetPlayer.myCharacter.StartCarryingRaquel();

            Destroy(this.gameObject);
        }
        else
        {
            myTrigger.RestoreTrigger();
        }
    }
}
