/*
 * Plays a glass-breaking cutscene once. It runs when something on layer 10 hits this object while
 * the player owns IronEdge and "LabGlassCutscene" isn't saved yet.
 */
using System.Collections;
using UnityEngine;

public class LabGlassSFXCutscene : MonoBehaviour
{
	[FMODUnity.EventRef]
	public string glassBreakSound;

	public void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.layer == 10 && Helpers.instance.PlayerHaveItem("IronEdge") > 0 && !Helpers.instance.GetPlayerData().dataStrings.Contains("LabGlassCutscene"))
		{
			StartCoroutine("Cutscene");
        }
	}

	IEnumerator Cutscene()
	{
		TutorialController.instance.HideTutorial();

		// Saved at once, so collisions during the cutscene don't start it again.
		Helpers.instance.GetPlayerData().dataStrings.Add("LabGlassCutscene");

		CutsceneController.instance.EnterInGameCutsceneMode();

		yield return gameTime.IndependentWaitSeconds(1);

		CameraSystem.instance.startShake(8, 8);

		AudioController.Play(glassBreakSound);

		// Music stops and CombatCutscene is set before the player gets control back.
		FmodMusicController.instance.StopMusic();
		FmodMusicController.instance.CombatCutscene = true;

		yield return gameTime.IndependentWaitSeconds(1);

		CutsceneController.instance.ExitCutsceneMode();
	}
}
