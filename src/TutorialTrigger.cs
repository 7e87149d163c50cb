/*
 * Shows or hides a tutorial hint when a player-layer collider touches it. It can record myData in
 * the loaded save slot so it won't fire again, and it then deactivates itself unless
 * dontTurnOffAfter is set.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public string tutorialText;
    public bool turnOffTutorials;
    public string myData;

    public bool dontShowIfThisDataExists;
    public bool dontTurnOffAfter;
    public bool showEvenOnHard;

    public void OnCollisionEnter2D(Collision2D hit)
    {
        if (hit.gameObject.layer == (int)Layers.Player)
        {
            if (dontShowIfThisDataExists && ObjectRegistred())
            {
                return;
            }

            // Recording happens before the show or hide, so with dontShowIfThisDataExists set, any
            // later touch returns early at the check above.
            if (!string.IsNullOrEmpty(myData) && !ObjectRegistred())
            {
                RegisterObject();
            }

            if (turnOffTutorials)
            {
                PseudoSingleton<TutorialController>.instance.HideTutorial(true);
            }
            else
            {
                PseudoSingleton<TutorialController>.instance.ShowTutorial(tutorialText, 12, showEvenOnHard);
            }

            if(!dontTurnOffAfter)
                this.gameObject.SetActive(false);
        }
    }

    public bool ObjectRegistred()
    {
        // Checks the loaded slot's dataStrings, the same list that RegisterObject adds to.
        return PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(myData);
    }

    public void RegisterObject()
    {
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add(myData);
    }
}
