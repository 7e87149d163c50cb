/*
 * Asks for confirmation before returning to the title screen, and saves first only in main story.
 * The popup targets the scene manager's LoadScene with "TitleScreen". Positive, in turn, stops the
 * mecha idle sound when a mecha exists, then loads the title screen.
 */
using UnityEngine;

public class ReturnToTitleButton: MonoBehaviour
{
	public void OnClick()
	{
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            GlobalGameData.instance.SaveData();
        }

        PopupManager.instance.ConfirmationPopup(GlobalSceneManager.instance.gameObject, "LoadScene",TranslationSystem.FindTerm("Terms","BackToMenuConfirm"), false, false, null, false, "TitleScreen");
	}

    public void Positive()
    {
        //Stops mecha robot idle sound
        if (MechaController.instance != null)
        {
            Debug.Log("Sound stopped");
            AudioController.Stop(MechaController.instance.idleSound);
        }

        GlobalSceneManager.instance.LoadScene("TitleScreen");
    }
}
