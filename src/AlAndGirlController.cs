/*
 * Picks which version of the Al-and-girl object to show. In one story state it swaps in the sad
 * Gabi NPC and disables itself. Otherwise it checks every 0.4 seconds and swaps the basic pair for
 * the defending version whenever enemiesActivatingMusic holds anything outside a cutscene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlAndGirlController : MonoBehaviour
{
    public GameObject basicAlAndGirl;
    public GameObject alDefendingGirl;
    public JoanaGabiCutscene joanaGabiCutscene;
    public GameObject gabiSadNPC;

    public void OnEnable()
    {
        // The swap needs Joana's remainingHours at or below 0, Gabi's above 0 and the GabiReturned
        // flag. When it happens, the polling below is never started.
        if (PseudoSingleton<Helpers>.instance.GetNPCData("JoanaNPC").remainingHours <= 0 && PseudoSingleton<Helpers>.instance.GetNPCData("GabiNPC").remainingHours > 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GabiReturned"))
        {
            gabiSadNPC.gameObject.SetActive(true);
            gameObject.SetActive(false);
            return;
        }
        StartCoroutine("DefendingCheck");
    }

    IEnumerator DefendingCheck()
    {
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.4f);
            if (joanaGabiCutscene.cutscenePlayed)
            {
                yield break;
            }
            if (!PlayerInfo.cutscene)
            {
                if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0)
                {
                    alDefendingGirl.gameObject.SetActive(true);
                    basicAlAndGirl.gameObject.SetActive(false);
                    // The basic pair stays hidden until the defending object is deactivated.
                    // Polling then resumes, and it stops for good once joanaGabiCutscene reports
                    // cutscenePlayed.
                    yield return new WaitUntil(() => !alDefendingGirl.gameObject.activeInHierarchy);
                    basicAlAndGirl.gameObject.SetActive(true);
                }
            }
        }
    }
}
