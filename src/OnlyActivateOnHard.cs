/*
 * At Start, chooses between two objects by difficulty: activateOnHard is shown only on Hard, and
 * activateOnOtherDifficulties, if assigned, gets the opposite state.
 */
using UnityEngine;

public partial class OnlyActivateOnHard : MonoBehaviour
{
    public GameObject activateOnHard;

    public GameObject activateOnOtherDifficulties;

    private void Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard) 
        {
            activateOnHard.gameObject.SetActive(true);
            // activateOnOtherDifficulties may be left unassigned; only activateOnHard is required.
            if (activateOnOtherDifficulties != null) 
            {
                activateOnOtherDifficulties.gameObject.SetActive(false);
            }
        }
        else
        {
            activateOnHard.gameObject.SetActive(false);
            if (activateOnOtherDifficulties != null)
            {
                activateOnOtherDifficulties.gameObject.SetActive(true);
            }
        }
    }
}
