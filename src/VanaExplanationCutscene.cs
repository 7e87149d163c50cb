/*
 * Plays a narrated cutscene as a chain of coroutines: Start yields each chapter in turn and then
 * destroys its own object. Each chapter activates its scene objects, places the camera and often
 * tweens it with DOTween, fades in through the fadeIn overlay, runs narration through Dialogue,
 * then fades out through fadeOut and hides its objects before the next chapter begins. Dialogue
 * sets the shared duringDialogue flag. Chapters can therefore start narration without yielding on
 * it, then poll the flag until the line has closed. All waits go through gameTime, and music is
 * started and stopped through the FMOD music controller at chapter boundaries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.PostProcessing;

public class VanaExplanationCutscene : MonoBehaviour
{
	/// <summary>
	/// Shown only by LabCoroutine, which changes its SpriteRenderer's shared material colour and
	/// restores it at the end of that chapter.
	/// </summary>
	public GameObject worldLight;
	/// <summary>
	/// Shared by the war, city, tower and monster chapters; each turns it on and turns it off again
	/// after its own fade-out.
	/// </summary>
	public GameObject rainParticles;
	public GameObject downtownScenario;
	public GameObject towerParallax;
	public Transform towerTransform;
	public GameObject crystalObject;
	public GameObject towerFade;
	/// <summary>
	/// Camera rig moved by every chapter. Its first child carries the PostProcessingBehaviour and
	/// is the object shaken in the tower chapter, so the child order matters.
	/// </summary>
	public Transform cameraTransform;
	public GameObject towerParticles;
	public GameObject benchCutscene;
	/// <summary>
	/// TweenColor overlays. Each use sets the duration before activating, and fadeIn is switched
	/// off then on so it gets a fresh enable even if it is already active.
	/// </summary>
	public GameObject fadeIn;
	public GameObject fadeOut;
	public Transform originalCameraPosTowerParallax;
	public Transform finalCameraPosTowerParallax;
	public Transform unsightedCamera;
	public Transform warCamera;
	public GameObject almaRaquelRunning;
	public GameObject inGameScenarioLab;
	public Transform labCameraPos;
	public GameObject meteorMap;
	public GameObject crystalAnimations;
	public GameObject gardenScenario;
	public Transform originalGardenCameraPos;
	public Transform doctorCameraPos;
	public Transform happyCameraPos;
	public GameObject darkMonsterScene;
	public Transform darkMonsterCamera;
	public GameObject meteorScene;
	public Transform meteorPos1;
	public Transform meteorPos2;
	public GameObject meteorWeaponScene;
	/// <summary>
	/// Left disabled until MeteorWeaponCoroutine enables both tweens after the TheirPower line.
	/// </summary>
	public TweenScale meteorWeaponTweenScale;
	public TweenRotation meteorWeaponTweenRotation;
	/// <summary>
	/// MeteorWeaponCoroutine waits for this to become active in the hierarchy; this class never
	/// activates it itself.
	/// </summary>
	public GameObject lastMeteor;
	public Transform meteorPivot;
	public Transform bossesCameraPos;
	public GameObject gardenBoss;
	public GameObject museumBoss;
	public GameObject aquariumBoss;
	public GameObject highwayBoss;
	public GameObject factoryBoss;
	public PostProcessingProfile downtownNight;
	public PostProcessingProfile gardenDay;
	[FMODUnity.EventRef]
	public string dramaticMusic;
	[FMODUnity.EventRef]
	public string monsterMusic;
	[FMODUnity.EventRef]
	public string tenseMusic;
	[FMODUnity.EventRef]
	public string explosionSound;
	public GameObject vanaPortrait;

	/// <summary>
	/// True from the start of a Dialogue call until its box has closed. It is a single flag, and
	/// the chapters never run two narration lines at once.
	/// </summary>
	bool duringDialogue;

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so each chapter finishes before the next
	/// begins. Music started in one chapter keeps playing into later ones: the dramatic track runs
	/// until WarCoroutine stops it, and the monster track runs until MeteorWeaponCoroutine stops
	/// it.
	/// </summary>
	IEnumerator Start()
	{
        // Meteor
        yield return MeteorCoroutine();

        // Garden
        yield return GardenCoroutine();

        // Lab
        yield return LabCoroutine();

        // War
        yield return WarCoroutine();

        // Crater Tower
        yield return CraterTowerCoroutine();

        // Unsighted
        yield return UnsightedCoroutine();

        // Darker Monster
        yield return DarkMonsterCoroutine();

        // Meteor Weapons
        yield return MeteorWeaponCoroutine();

        // Bosses
        yield return BossesCutscene();

        Destroy(gameObject);
	}

	/// <summary>
	/// Shows five bosses in turn from one camera position, swapping the active boss under each
	/// FadeInOut. Each line is held for at least 4 seconds (6 for the last) and then until its box
	/// closes.
	/// </summary>
	IEnumerator BossesCutscene()
	{
		yield return StartCoroutine(Dialogue("HeadquartersCutscene", "AroundTheCity", gameObject, PortraitType.RightPortrait, null, "Idle"));

		// Switches the camera's post-processing profile; this chapter does not switch it back.
		cameraTransform.GetChild(0).GetComponent<PostProcessingBehaviour>().profile = gardenDay;

		fadeIn.GetComponent<TweenColor>().duration = 0.5f;
		fadeOut.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(true);

		cameraTransform.position = bossesCameraPos.position;
		gardenBoss.gameObject.SetActive(true);

		PseudoSingleton<FmodMusicController>.instance.PlayMusic(tenseMusic);

		// Not yielded, so the boss stays on screen while the text runs. The wait sets a minimum
		// display time, and the poll extends it until the box closes.
		StartCoroutine(Dialogue("HeadquartersCutscene", "Asana", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(4d);

		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

		yield return FadeInOut();

		// FadeInOut returns as soon as the fade-in is triggered, so the swap happens at that
		// moment and not after the fade-in has finished.
		gardenBoss.gameObject.SetActive(false);
		museumBoss.gameObject.SetActive(true);

		StartCoroutine(Dialogue("HeadquartersCutscene", "Luna", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(4d);

		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

		yield return FadeInOut();

		museumBoss.gameObject.SetActive(false);
		aquariumBoss.gameObject.SetActive(true);

		StartCoroutine(Dialogue("HeadquartersCutscene", "Maria", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(4d);

		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

		yield return FadeInOut();

		aquariumBoss.gameObject.SetActive(false);
		highwayBoss.gameObject.SetActive(true);

		StartCoroutine(Dialogue("HeadquartersCutscene", "Ariel", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(4d);

		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

		yield return FadeInOut();

		highwayBoss.gameObject.SetActive(false);
		factoryBoss.gameObject.SetActive(true);

		StartCoroutine(Dialogue("HeadquartersCutscene", "Nova", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(6d);

		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

		// The final fade-out is left active, and Start destroys the object right after this
		// chapter.
		fadeOut.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(1.5d);

		factoryBoss.gameObject.SetActive(false);
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
	}

	/// <summary>
	/// A half-second fade-out followed by a restart of the half-second fade-in. It waits only for
	/// the fade-out.
	/// </summary>
	IEnumerator FadeInOut()
	{
		fadeOut.GetComponent<TweenColor>().duration = 0.5f;
		fadeOut.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(0.5d);

		fadeIn.GetComponent<TweenColor>().duration = 0.5f;
		fadeOut.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(true);
	}

	/// <summary>
	/// Its first two lines play over the fadeOut overlay that DarkMonsterCoroutine left active.
	/// </summary>
	IEnumerator MeteorWeaponCoroutine()
	{
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);

        yield return StartCoroutine(Dialogue("HeadquartersCutscene", "WhatWereTrying", gameObject, PortraitType.RightPortrait, null, "Idle"));
		yield return StartCoroutine(Dialogue("HeadquartersCutscene", "ShardsStillAround", gameObject, PortraitType.RightPortrait, null, "Idle"));

		meteorWeaponScene.gameObject.SetActive(true);

		// A 0.05 second fade-in makes the weapon scene appear almost at once.
		fadeIn.GetComponent<TweenColor>().duration = 0.05f;
		fadeOut.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(true);

		// Places the camera 15 units back along Z, keeping the pivot's X and Y. For example, a
		// pivot at (2, 3, 0) puts the camera at (2, 3, -15).
		cameraTransform.position = meteorPivot.position - Vector3.forward * 15f;

		while (!lastMeteor.activeInHierarchy)
		{
			yield return gameTime.WaitForSeconds(0.2d);
		}

		yield return gameTime.WaitForSeconds(1d);

		yield return StartCoroutine(Dialogue("HeadquartersCutscene", "TheirPower", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(0.5d);

		// Enabling both tween components lets them run; the 5.5 second wait gives them time to
		// play before the fade.
		meteorWeaponTweenRotation.enabled = true;
		meteorWeaponTweenScale.enabled = true;

		yield return gameTime.WaitForSeconds(5.5d);

		fadeOut.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(1.5d);

		meteorWeaponScene.gameObject.SetActive(false);
	}

	IEnumerator MeteorCoroutine()
	{
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(dramaticMusic);

		meteorScene.gameObject.SetActive(true);

        fadeIn.GetComponent<TweenColor>().duration = 2f;
        fadeOut.gameObject.SetActive(false);
        fadeIn.gameObject.SetActive(false);
        fadeIn.gameObject.SetActive(true);

        // The MeteorCrash line runs alongside the 8 second pan, and the poll below waits for it if
        // it outlasts the move.
        StartCoroutine(Dialogue("HeadquartersCutscene", "MeteorCrash", gameObject, PortraitType.RightPortrait, null, "Idle"));

		cameraTransform.position = meteorPos1.transform.position;
		// DOMove starts from the position just assigned, so the pan always begins at meteorPos1.
		cameraTransform.DOMove(meteorPos2.position, 8f).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(8d);

        while (duringDialogue)
        {
            yield return gameTime.WaitForSeconds(0.1d);
        }

		yield return StartCoroutine(Dialogue("HeadquartersCutscene", "Anima", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(2d);

        fadeOut.GetComponent<TweenColor>().duration = 1.5f;
        fadeOut.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(1.5f);

        meteorScene.gameObject.SetActive(false);
	}

	/// <summary>
	/// StartCoroutine runs this body synchronously up to its first yield. duringDialogue is
	/// therefore already true when a caller's next line runs, so a poll placed right after a
	/// non-yielded call cannot slip through. The flag clears only after ShowDialogue and
	/// CloseDialogueBox have both completed. The voice-only portrait is reassigned before every
	/// line.
	/// </summary>
	IEnumerator Dialogue(string characterName, string dialogueID, GameObject caller, PortraitType portraitType, GameObject portraitPrefab, string portraitAnimation)
	{
		duringDialogue = true;
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = vanaPortrait;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(characterName, dialogueID, caller, portraitType, portraitPrefab, portraitAnimation, true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		duringDialogue = false;
	}

	IEnumerator DarkMonsterCoroutine()
	{
		rainParticles.gameObject.SetActive(true);
		darkMonsterScene.gameObject.SetActive(true);

		fadeIn.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(true);

		// The camera starts 4 units below darkMonsterCamera and rises to it over 5 seconds while
		// the line plays.
		cameraTransform.position = darkMonsterCamera.transform.position - Vector3.up * 4f;
		cameraTransform.DOMove(darkMonsterCamera.position, 5f).SetEase(Ease.InOutSine);

		StartCoroutine(Dialogue("HeadquartersCutscene", "ThoseCreatures", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(6d);

		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

		fadeOut.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(1.5f);

		darkMonsterScene.gameObject.SetActive(false);
		rainParticles.gameObject.SetActive(false);
	}

	IEnumerator GardenCoroutine()
	{
		gardenScenario.gameObject.SetActive(true);

        fadeIn.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(true);

        cameraTransform.position = originalGardenCameraPos.transform.position;
        cameraTransform.DOMove(doctorCameraPos.position, 9f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1d);

        // Starts a second into the 9 second pan. Together with the 8 second wait, the Society line
        // is held for at least 9 seconds from the start of the chapter.
        StartCoroutine(Dialogue("HeadquartersCutscene", "Society", gameObject, PortraitType.RightPortrait, null, "Idle"));

        yield return gameTime.WaitForSeconds(8d);

        while (duringDialogue)
        {
            yield return gameTime.WaitForSeconds(0.1d);
        }

        yield return StartCoroutine(Dialogue("HeadquartersCutscene", "FewHumans", gameObject, PortraitType.RightPortrait, null, "Idle"));

        yield return StartCoroutine(Dialogue("HeadquartersCutscene", "Doctor", gameObject, PortraitType.RightPortrait, null, "Idle"));

        yield return gameTime.WaitForSeconds(0.5d);

        // Kills the pan without completing it if it is still running. The move to happyCameraPos
        // then starts from wherever the camera stopped instead of competing with the old tween.
        cameraTransform.DOKill(false);
        cameraTransform.DOMove(happyCameraPos.position, 2.5f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(2.5d);

        fadeOut.GetComponent<TweenColor>().duration = 1.5f;
        fadeOut.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(1.5d);

        gardenScenario.gameObject.SetActive(false);
        // fadeOut is switched off with no fade-in, so the bench scene appears without a
        // transition.
        fadeOut.gameObject.SetActive(false);

        benchCutscene.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(4.5f);

        yield return StartCoroutine(Dialogue("HeadquartersCutscene", "Happy", gameObject, PortraitType.RightPortrait, null, "Idle"));

        yield return gameTime.WaitForSeconds(0.5d);

        // Reuses the 1.5 second duration already set on fadeOut above.
        fadeOut.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(1.5d);

        benchCutscene.gameObject.SetActive(false);

        yield return gameTime.WaitForSeconds(1.5d);
	}

	IEnumerator LabCoroutine()
	{
        // sharedMaterial edits the material used by every renderer that shares it. The original
        // colour is saved here, and the SetColor at the end of the chapter is the only place that
        // puts it back.
        Color calm = worldLight.GetComponent<SpriteRenderer>().sharedMaterial.GetColor("_Color");
        worldLight.GetComponent<SpriteRenderer>().sharedMaterial.SetColor("_Color", new Color(1, 1, 1, 0.4f));

        worldLight.gameObject.SetActive(true);

		inGameScenarioLab.gameObject.SetActive(true);

		// The camera starts 4 units above labCameraPos and moves down 4 over 6 seconds, ending
		// exactly on it.
		cameraTransform.position = labCameraPos.transform.position + Vector3.up * 4f;
		cameraTransform.DOMove(cameraTransform.position - Vector3.up * 4f, 6f).SetEase(Ease.InOutSine);

		fadeIn.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(true);

		StartCoroutine(Dialogue("HeadquartersCutscene", "Fear", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(6d);

        while (duringDialogue)
        {
            yield return gameTime.WaitForSeconds(0.1d);
        }

		meteorMap.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(2f);

		// Yielded, so crystalAnimations appears only once this line closes.
		yield return StartCoroutine(Dialogue("HeadquartersCutscene", "5Shards", gameObject, PortraitType.RightPortrait, null, "Idle"));

		crystalAnimations.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(6d);

        fadeOut.GetComponent<TweenColor>().duration = 1.5f;
        fadeOut.gameObject.SetActive(true);

		// Waits 2 seconds for a 1.5 second fade, so the overlay has finished before the lab is
		// hidden.
		yield return gameTime.WaitForSeconds(2f);

        inGameScenarioLab.gameObject.SetActive(false);
        worldLight.gameObject.SetActive(false);

        worldLight.GetComponent<SpriteRenderer>().sharedMaterial.SetColor("_Color", calm);

		yield return gameTime.WaitForSeconds(1.5f);
	}

	IEnumerator WarCoroutine()
	{
        // The explosion plays and the dramatic track stops before any visuals, so AndThen is heard
        // over the previous chapter's covered screen.
        AudioController.Play(explosionSound);
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);

        yield return StartCoroutine(Dialogue("HeadquartersCutscene", "AndThen", gameObject, PortraitType.RightPortrait, null, "Idle"));

        rainParticles.gameObject.SetActive(true);
		downtownScenario.gameObject.SetActive(true);

		cameraTransform.position = warCamera.position;
		// Pans 5 units toward negative X over 5 seconds, starting at warCamera.
		cameraTransform.DOMove(cameraTransform.position - Vector3.right * 5f, 5f).SetEase(Ease.InOutSine);

		fadeIn.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(true);

		StartCoroutine(Dialogue("HeadquartersCutscene", "HumansAttacked", gameObject, PortraitType.RightPortrait, null, "Idle"));

		// There is no minimum wait here; the poll ends as soon as HumansAttacked closes.
		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

		almaRaquelRunning.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(2d);

        StartCoroutine(Dialogue("HeadquartersCutscene", "LastSeen", gameObject, PortraitType.RightPortrait, null, "Idle"));

        yield return gameTime.WaitForSeconds(3d);

		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

		fadeOut.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(1.5f);

		downtownScenario.gameObject.SetActive(false);
		almaRaquelRunning.gameObject.SetActive(false);
		rainParticles.gameObject.SetActive(false);
	}

	IEnumerator UnsightedCoroutine()
	{
		rainParticles.gameObject.SetActive(true);
		downtownScenario.gameObject.SetActive(true);

		cameraTransform.position = unsightedCamera.transform.position + Vector3.up * 5f;
		// The camera starts 5 units above unsightedCamera and moves down 6.5, ending 1.5 below it.
		// For example, an anchor at y = 0 gives a move from 5 to -1.5.
		cameraTransform.DOMove(cameraTransform.position - Vector3.up * 6.5f, 5f).SetEase(Ease.InOutSine);

		fadeIn.GetComponent<TweenColor>().duration = 1.5f;
		fadeOut.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(false);
		fadeIn.gameObject.SetActive(true);

		StartCoroutine(Dialogue("HeadquartersCutscene", "AnimaOut", gameObject, PortraitType.RightPortrait, null, "Idle"));

		yield return gameTime.WaitForSeconds(6d);

		while (duringDialogue)
		{
			yield return gameTime.WaitForSeconds(0.1d);
		}

        fadeOut.GetComponent<TweenColor>().duration = 1.5f;
        fadeOut.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(1.5f);

        downtownScenario.gameObject.SetActive(false);
        // WarCoroutine already deactivated this object, so this call changes nothing here.
        almaRaquelRunning.gameObject.SetActive(false);
        rainParticles.gameObject.SetActive(false);
		
		// Plays over the active fadeOut overlay, after the downtown scene is hidden.
		yield return StartCoroutine(Dialogue("HeadquartersCutscene", "NotAllAutomatons", gameObject, PortraitType.RightPortrait, null, "Idle"));
	}

	/// <summary>
	/// The tower drops in three stages, each a snap to a fixed local Y followed by a linear fall.
	/// Meanwhile the camera's first child shakes along X with growing strength.
	/// </summary>
	IEnumerator CraterTowerCoroutine()
	{
		PseudoSingleton<FmodMusicController>.instance.PlayMusic(monsterMusic);

		yield return StartCoroutine(Dialogue("HeadquartersCutscene", "TowerAppeared", gameObject, PortraitType.RightPortrait, null, "Idle"));

        rainParticles.gameObject.SetActive(true);
        towerParallax.gameObject.SetActive(true);

        fadeIn.GetComponent<TweenColor>().duration = 1.5f;
        fadeOut.gameObject.SetActive(false);
        fadeIn.gameObject.SetActive(false);
        fadeIn.gameObject.SetActive(true);

        // The two-argument Vector3 constructor sets local Z to 0. The tower then falls from 12 to
        // 10 over 2.25 seconds.
        towerTransform.localPosition = new Vector3(towerTransform.localPosition.x, 12f);
		towerTransform.DOLocalMoveY(towerTransform.localPosition.y - 2f, 2.25f).SetEase(Ease.Linear);

		cameraTransform.transform.position = originalCameraPosTowerParallax.position;
		cameraTransform.DOMove(finalCameraPosTowerParallax.position, 4.75f).SetEase(Ease.InOutSine);
		// An endless yoyo of 0.15 units every 0.05 seconds that lasts until the DOKill below.
		cameraTransform.GetChild(0).transform.DOLocalMoveX(cameraTransform.GetChild(0).localPosition.x + 0.15f, 0.05f).SetLoops(-1, LoopType.Yoyo);

		yield return gameTime.WaitForSeconds(2d);

		// Switched off and on so towerFade is enabled afresh at each stage.
		towerFade.gameObject.SetActive(false);
		towerFade.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(0.3f);

		cameraTransform.GetChild(0).DOKill(false);
		// The new target is measured from wherever the killed shake left the child, not from its
		// rest position.
		cameraTransform.GetChild(0).transform.DOLocalMoveX(cameraTransform.GetChild(0).localPosition.x + 0.25f, 0.05f).SetLoops(-1, LoopType.Yoyo);

		towerTransform.DOKill(false);
		// The earlier fall is killed first so two tweens never drive Y together. The tower then
		// snaps to 6.5 and falls to 4.5.
		towerTransform.localPosition = new Vector3(towerTransform.localPosition.x, 6.5f);
		towerTransform.DOLocalMoveY(towerTransform.localPosition.y - 2f, 2.25f).SetEase(Ease.Linear);

		yield return gameTime.WaitForSeconds(2d);

		towerFade.gameObject.SetActive(false);
		towerFade.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(0.3f);

		crystalObject.gameObject.SetActive(false);

		towerTransform.DOKill(false);
		// In the last stage the tower snaps to -1.35 and drops to -1.85 in 0.3 seconds.
		towerTransform.localPosition = new Vector3(towerTransform.localPosition.x, -1.35f);
		towerTransform.DOLocalMoveY(towerTransform.localPosition.y - 0.5f, 0.3f).SetEase(Ease.Linear);

		yield return gameTime.WaitForSeconds(0.4f);

		towerParticles.gameObject.SetActive(true);

		cameraTransform.GetChild(0).DOKill(false);
		// Sixteen yoyo loops of 0.075 seconds, about 1.2 seconds in all. An even count ends back
		// at the starting X, and the 2.5 second wait outlasts it.
		cameraTransform.GetChild(0).transform.DOLocalMoveX(cameraTransform.GetChild(0).localPosition.x + 0.4f, 0.075f).SetLoops(16, LoopType.Yoyo).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(2.5f);

		yield return StartCoroutine(Dialogue("HeadquartersCutscene", "TowerInPlace", gameObject, PortraitType.RightPortrait, null, "Idle"));
    
		fadeOut.GetComponent<TweenColor>().duration = 2.5f;
        fadeOut.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(2.5f);

		towerParallax.gameObject.SetActive(false);
		rainParticles.gameObject.SetActive(false);
	}
}
