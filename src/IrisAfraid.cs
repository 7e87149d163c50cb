/*
 * Plays a one-time Iris dialogue and sends the Iris bot away, driven by player-data flags. Start
 * clears one flag and stops unless "Iris" is set. If "IrisAfraidGrimReaper" is already set, Start
 * only hides the bot. Otherwise it waits for a grounded player outside any cutscene and runs
 * IrisTutorial, which sets that flag so later starts take the hiding branch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class IrisAfraid : MonoBehaviour
{
	private IEnumerator Start()
	{
		// Removed on every start, before the "Iris" check, so it happens even when nothing else
		// runs.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("CathedralTowerIconActivated");

		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisAfraidGrimReaper"))
		{
			// Deactivation runs after one frame and again after each of three 0.3-second waits, so
			// if the bot is switched back on in that span it is turned off again.
			yield return null;
			PseudoSingleton<LevelController>.instance.irisBot.gameObject.SetActive(false);

			yield return gameTime.WaitForSeconds(.3f);
			PseudoSingleton<LevelController>.instance.irisBot.gameObject.SetActive(false);

			yield return gameTime.WaitForSeconds(.3f);
			PseudoSingleton<LevelController>.instance.irisBot.gameObject.SetActive(false);

			yield return gameTime.WaitForSeconds(.3f);
			PseudoSingleton<LevelController>.instance.irisBot.gameObject.SetActive(false);

			yield break;
		}

		do
		{
			yield return gameTime.WaitForSeconds(.5f);
		}
		while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PlayerInfo.cutscene);
		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		// Set first, before any yield, so the scene counts as seen even if the coroutine is cut
		// short.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisAfraidGrimReaper");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Iris", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.25f);
		// GoToTarget runs on the bot's own component, so this coroutine does not wait for it; the
		// target is 16 units straight below the bot's current position.
		PseudoSingleton<LevelController>.instance.irisBot.GetComponent<IrisBotController>().StartCoroutine(PseudoSingleton<LevelController>.instance.irisBot.GetComponent<IrisBotController>().GoToTarget(PseudoSingleton<LevelController>.instance.irisBot.transform.position - Vector3.up * 16, false));

		yield return gameTime.WaitForSeconds(2);
		// Deactivating the bot after 2 seconds also stops coroutines running on its components,
		// including GoToTarget if it is still moving.
		PseudoSingleton<LevelController>.instance.irisBot.gameObject.SetActive(false);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
}
