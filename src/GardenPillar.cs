/*
 * Runs a two-pillar jewel puzzle whose role is set by jewelReciever: the holder pillar gives the
 * player the StarJewel, and the receiver pillar takes it, signals another object and buries
 * itself. Progress lives in the player's dataStrings flags, which Start reads to rebuild each
 * pillar's look on load and which the interaction coroutine writes. Interaction starts
 * InteractionCoroutine, which pauses the player, runs dialogue, animation and camera steps in
 * order, and updates the DeityStatue quest progress before handing control back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;

public class GardenPillar : MonoBehaviour 
{
	/// <summary>
	/// Chooses the pillar's role: true for the pillar that takes the jewel, false for the one
	/// holding it at first; Start, InteractionCoroutine and Buried all branch on it.
	/// </summary>
	public bool jewelReciever;
	public SpriteAnimator myAnimator;
	public BuddhaBossController buddhaBossController;
	public SortingGroup mySortingGroup;
	/// <summary>
	/// Receives the IndependentBulbLit message once the jewel is placed, and is deactivated in
	/// Start when the jewel was already inserted.
	/// </summary>
	public GameObject messageReciever;
	public GameObject petals;
	public ParticleSystem[] petalParticles;
	public Transform cameraTargetPos;
	public GameObject fairyBotPortrait;

	[FMODUnity.EventRef]
	public string sound1;

	[FMODUnity.EventRef]
	public string sound2;

	public BoxCollider2D myCollider;
	public BoxCollider2D myTrigger;


	public void Interaction (PlayerInfo targetPlayer)
	{
		StartCoroutine (InteractionCoroutine ());
	}

	public void Start ()
	{
		// The holder is shown buried once the jewel was taken or the boss beaten, otherwise it
		// loops with the jewel showing.
		if (!jewelReciever) {
			//if player has already found the star jewel
			if (PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("StarJewel") || PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("GardenBossDefeated")) {
				myAnimator.PlayAnimationOnce ("Buried");
				Buried ();
			} else {
				myAnimator.PlayAnimationLoop ("WithJewel");
			}
		}

		if (jewelReciever) {
			//if player has already inserted the jewel
			if (PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("InsertedJewel") || PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("GardenBossDefeated")) {
				messageReciever.gameObject.SetActive (false);
				myAnimator.PlayAnimationOnce ("Buried");
				Buried ();
			} else {
				myAnimator.PlayAnimationLoop ("NoJewel");
			}

			// Petals come back on load only between their first activation and the boss's defeat,
			// and the pin icon flag is cleared at the same time.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("PetalsActivated") && !PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("GardenBossDefeated")) {
				PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Remove ("GardenPinIconActivated");
				petals.gameObject.SetActive (true);
			}
		}
	}

	IEnumerator InteractionCoroutine ()
	{
		// Control stays off until UnpausePlayer, or until the jewel branch below clears the
		// cutscene flag itself before its early exit.
		PausePlayer ();

		if (jewelReciever) {
			PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Remove ("GardenPinIconActivated");

			if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("StarJewel")) {
				yield return StartCoroutine (Dialogue ("noJewel"));

				//update quest before petals activated
				if (PseudoSingleton<Helpers>.instance.GetQuestData ("DeityStatue") != null) {
					// A progress count of 0 means the statue objective is not yet credited, so
					// only the first visit adds an entry and shows objective 0.
					if (PseudoSingleton<Helpers>.instance.GetQuestData ("DeityStatue").playerProgress.Count == 0) {
						PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add (new NewQuestPopupRowItem ("DeityStatue", QuestPopupType.ObjectiveCompleted, 0));
						PseudoSingleton<Helpers>.instance.GetQuestData ("DeityStatue").playerProgress.Add (true);
					}
				}

				petals.gameObject.SetActive (true);

				//if first time, play the petal activation cutscene
				if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("PetalsActivated")) {
					PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add ("PetalsActivated");

					PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode ();
					PseudoSingleton<PlayersManager>.instance.StopAllPlayers (false);
					Time.timeScale = 1;

					PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

					yield return gameTime.WaitForSeconds (1.5f);

					// The camera goes to cameraTargetPos pulled 15 units back on z, e.g. target
					// (4,2,0) gives (4,2,-15), stays about 2.25 s after its 0.75 s tween, then
					// returns to this saved start.
					Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
					PseudoSingleton<CameraSystem>.instance.myTransform.DOMove (cameraTargetPos.position + (Vector3.forward * -15), 0.75f).SetEase (Ease.InOutSine);

					yield return gameTime.WaitForSeconds (3f);

					PseudoSingleton<CameraSystem>.instance.myTransform.DOMove (originalCameraPosition, 0.75f).SetEase (Ease.InOutSine);

					yield return gameTime.WaitForSeconds (0.75f);

					PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
					PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode ();
					Time.timeScale = 1;
				}
			}

			// Checked again rather than used as an else, so this runs only when the player already
			// carries the jewel; the no-jewel branch above never adds it.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("StarJewel")) {
				PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add ("InsertedJewel");
				myAnimator.PlayAnimationLoop ("WithJewel", true);
				AudioController.Play (PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound);
				yield return StartCoroutine (Dialogue ("useJewel"));

				myAnimator.StopAllAnimations ();
				yield return myAnimator.PlayAnimation ("JewelPlaced", 1, 0);
				Buried ();
				PlayerInfo.cutscene = false;
				gameTime.timeWhenSceneChanged -= 5;
				LevelController.playerInteractedWithScene = true;
				messageReciever.SendMessage ("IndependentBulbLit");
				// Exits without UnpausePlayer: Buried has just made the trigger inactive, so only
				// the cutscene flag needs clearing, done a few lines above.
				yield break;
			}
		}

		if (!jewelReciever) {
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("StarJewel")) {
				foreach (var particle in petalParticles)
					particle.Stop ();
				
				PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add ("StarJewel");
			
				myAnimator.PlayAnimationLoop ("NoJewel", true);
				AudioController.Play (PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
				yield return StartCoroutine (Dialogue ("gotJewel"));

				myAnimator.StopAllAnimations ();
				yield return myAnimator.PlayAnimation ("JewelRemoved", 1, 0);
				Buried ();

				// The extra hint with the fairy bot portrait plays only when both the petals flag
				// and the Iris flag are set.
				if (PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("PetalsActivated") && PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("Iris")) {
					yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
					yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("IrisTutorials", "FlowerJewel", gameObject, PortraitType.LeftPortrait, fairyBotPortrait, "Idle"));
					yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());
				}

				if (PseudoSingleton<Helpers>.instance.GetQuestData ("DeityStatue") != null) {
					PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add (new NewQuestPopupRowItem ("DeityStatue", QuestPopupType.ObjectiveCompleted, 1));

					// Pads progress to at least two entries: a count of 0 gains two, a count of 1
					// gains one, longer lists stay as they are.
					while (PseudoSingleton<Helpers>.instance.GetQuestData ("DeityStatue").playerProgress.Count < 2)
						PseudoSingleton<Helpers>.instance.GetQuestData ("DeityStatue").playerProgress.Add (true);
				}
			}
		}

		UnpausePlayer ();

	}

	public void PlaySound1 ()
	{
		AudioController.Play (sound1);
	}

	public void PlaySound2 ()
	{
		AudioController.Play (sound2);
	}

	/// <summary>
	/// Makes the pillar passive: no blocking collider, no interaction trigger, and sorting that
	/// sticks to the ground; only the receiver moves to the Ground sorting layer.
	/// </summary>
	public void Buried()
	{
		myCollider.enabled = false;
		myTrigger.gameObject.SetActive (false);

		GetComponent<SortingObject> ().stickToGround = true;
		GetComponent<SortingObject> ().CheckCurrentGround (true, false, true, false);
        if (jewelReciever) {
            mySortingGroup.sortingLayerName = "Ground";
        }
	}

	public void PausePlayer ()
	{
		PlayerInfo.cutscene = true;
		IngameInputPopupManager.instance.activateObject (false);
	}

	public void UnpausePlayer ()
	{
		PlayerInfo.cutscene = false;
		// Buried deactivates the trigger, so once a pillar is buried the input prompt stays
		// hidden.
		if (myTrigger.gameObject.activeInHierarchy) {
			IngameInputPopupManager.instance.activateObject (true);
		}
	}

	/// <summary>
	/// Opens the box at the pillar, shows the given entry from the GardenPillar set, then closes
	/// it, waiting on each step in turn.
	/// </summary>
	public virtual IEnumerator Dialogue (string dialogueID)
	{
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("GardenPillar", dialogueID, gameObject, PortraitType.LeftPortrait));

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());
	}
		
}
