/*
 * Plays a one-time cutscene once the player holds at least 5 MeteorShard items, has not crafted
 * the meteor weapon, and has not seen this scene. It can start from Start when "HuntNewGame" is
 * set, or when an object on layer 10 collides with this one. The scene locks players into cutscene
 * mode and pans the camera to the focus object. The dialogue then depends on whether the Olga
 * object is active and whether "Iris" is recorded. Cutscene mode is released at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class OlgaCollectedMeteorShardsCutscene : MonoBehaviour
{

	public GameObject olgaNPC;
	public GameObject olgaNotes;
	public Transform furnacePosition;

	public void Start()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HuntNewGame"))
		{
			StartCoroutine("CutsceneCoroutine");
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		if(collision.gameObject.layer == 10) 
		{
			StartCoroutine("CutsceneCoroutine");
		}		
	}
	
	private IEnumerator CutsceneCoroutine()
	{
		// Each trigger re-checks these conditions, so extra triggers do nothing once the scene has
		// played.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") < 5 || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon") || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("OlgaCollectedShardCutscene"))
		{
			yield break;
		}

        OlgaNPC.superSad = false;

        // The flag is added before the first yield. A second start, such as Start followed by a
        // collision, then hits the guard instead of running the scene twice.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("OlgaCollectedShardCutscene");
		
		
		// The camera focuses on the notes by default, or on Olga when her object is active.
		Transform focusObject = olgaNotes.transform;
		
		if (olgaNPC.gameObject.activeInHierarchy)
		{
			olgaNPC.GetComponent<OlgaNPC>().duringInteraction = true; 
			olgaNPC.GetComponent<OlgaNPC>().FacePlayer(); 
			focusObject = olgaNPC.transform;
		}

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		// The scene forces normal speed, and does so again at the end.
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(0.5f);
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 originalpos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// The camera target keeps a z offset of -15 and is clamped to the camera's allowed area.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(focusObject.position  + Vector3.forward * -15), 0.5f).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(0.5f);
		if (olgaNPC.gameObject.activeInHierarchy)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("MeteorBladeCutsceneOlga", "Olga", this.gameObject, PortraitType.RightPortrait, olgaNPC.GetComponent<OlgaNPC>().portraitPrefab, "Happy", true, false));
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("MeteorBladeCutsceneOlga", "Alma", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false));
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("MeteorBladeCutsceneOlga", "Olga2", this.gameObject, PortraitType.RightPortrait, olgaNPC.GetComponent<OlgaNPC>().portraitPrefab, "Idle", true, false));
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			// After the dialogue, the camera pans to the furnace over 1 second, and the 2-second
			// wait lets the pan finish.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(furnacePosition.position  + Vector3.forward * -15), 1).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(2f);
		}
		else
		{
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
				yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("MeteorBladeCutsceneNoOlga", "Iris", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false));
				yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("MeteorBladeCutsceneNoOlga", "Alma", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Bummer", true, false));
				yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("MeteorBladeCutsceneNoOlga", "Iris2", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false));
				yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			}
			else
			{
				// With no one to speak, the scene simply pauses before ending.
				yield return gameTime.WaitForSeconds(1f);
			}
			
		}
		
        
		// Camera control returns only after every branch has finished.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;

		if (olgaNPC.activeInHierarchy)
		{
			// This is re-checked because Olga's object may have changed state during the scene.
			olgaNPC.GetComponent<OlgaNPC>().duringInteraction = false; 
		}
	}
}
