/*
 * Shows a combat tips popup when the player interacts, and holds the game in cutscene mode until
 * no popups remain. Interaction lifts the trigger 355 units so it cannot fire again while the
 * coroutine runs. The coroutine puts the trigger back after a short delay at the end.
 */
using System.Collections;
using UnityEngine;

public class CombatTipsTerminal : MonoBehaviour
{
    public GameObject combatTipsPopup;
    public GameObject interactionTrigger;

    public void Interaction(PlayerInfo targetPlayer)
    {
        targetPlayer.myCharacter.nearNPC = false;
        base.StartCoroutine("MapTerminalCoroutine");
        interactionTrigger.transform.position += Vector3.up * 355f;
    }

    private IEnumerator MapTerminalCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        PseudoSingleton<PopupManager>.instance.AddPopup(combatTipsPopup, gameObject);

        // Waits for every open popup, not only this one, before leaving cutscene mode.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return null;
        }
        
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        yield return gameTime.WaitForSeconds(0.1f);
        interactionTrigger.transform.position -= Vector3.up * 355f;
    }
}
