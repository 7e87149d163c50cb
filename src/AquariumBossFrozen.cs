/*
 * Runs the two bulb-triggered cutscenes in the frozen boss room and the follow-up once the battle
 * ends. IndependentBulbLit counts calls and starts Fall1Coroutine on the first and Fall2Coroutine
 * on the second. Each coroutine stops the players, sets PlayerInfo.cutscene and the camera's
 * scriptedMovement, pans the camera to its own anchor, changes the scene, and clears both flags at
 * the end. Start skips the whole sequence when the save already holds the defeat flag. BattleEnded
 * waits, then spawns the crystal in the main story or otherwise ends the boss state.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using FMODUnity;


public class AquariumBossFrozen : MonoBehaviour
{
	public Transform shadow;
	public Transform chain;
	public Sprite chainSprite2;
	public GameObject hanging;
	public GameObject pillar;
	public GameObject bossDefeatedObject;

	public Transform cameraPos1;
	public Transform cameraPos2;
	public GameObject[] bulbButtons;
		
	[EventRef]
	public string chainFallSound;
	[EventRef]
	public string chainBreakSound;
	[EventRef]
	public string blockFallSound;

	/// <summary>
	/// Number of bulbs lit so far; only the values 1 and 2 start a cutscene, so a third or later
	/// call only increments it.
	/// </summary>
	int buttons;
	public CrystalAppear myCrystal;

	/// <summary>
	/// Example: the first call makes buttons 1 and runs Fall1, the second makes it 2 and runs
	/// Fall2.
	/// </summary>
	public void IndependentBulbLit()
	{
		buttons++;

		if(buttons == 1)
		{
			Fall1();
		}
		if(buttons == 2)
		{
			Fall2();
		}

	}

	public void Fall1()
	{
		StartCoroutine("Fall1Coroutine");
	}
	public void Fall2()
	{
		StartCoroutine("Fall2Coroutine");
	}

	public void Start()
	{
		// A saved defeat shows the defeated state at once: the bulb buttons are switched off and
		// the hanging object is hidden, so neither fall can be triggered.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumBossDefeated"))
		{
			bossDefeatedObject.gameObject.SetActive(true);
			Helpers.ObjectManager(bulbButtons, false);
			hanging.gameObject.SetActive(false);
		}

	}

	IEnumerator Fall1Coroutine()
	{
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		PlayerInfo.cutscene = true;
		Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		Vector3 cameraPos = cameraPos1.position;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// The z of -15 keeps the camera at its depth; the target is then clamped by the camera
		// system before the pan.
		cameraPos.z = -15;
		cameraPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos);

		// SetUpdate(true) makes the pan ignore Time.timeScale.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos, 1f).SetEase(Ease.OutSine).SetUpdate(true);

		yield return gameTime.WaitForSeconds(1);
		AudioController.Play(chainFallSound);
		chain.GetComponent<SpriteRenderer>().sprite = chainSprite2;

		// The chain drops 4.5 units in local Y while the shadow grows to 3.75 by 2.5, both over 1
		// s with a bounce, so the two land together.
		chain.DOLocalMoveY(-4.5f, 1f).SetEase(Ease.OutBounce);

		shadow.DOScale(new Vector3(3.75f,2.5f,1), 1f).SetEase(Ease.OutBounce);

		// The 2.5 s wait covers the 1 s tweens and a pause before control returns.
		yield return gameTime.WaitForSeconds(2.5f);

		PlayerInfo.cutscene = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
	}

	IEnumerator Fall2Coroutine()
	{
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		PlayerInfo.cutscene = true;
		Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		Vector3 cameraPos = cameraPos2.position;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		cameraPos.z = -15;
		cameraPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos);

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos, 1f).SetEase(Ease.OutSine).SetUpdate(true);

		yield return gameTime.WaitForSeconds(1);
		AudioController.Play(chainBreakSound);
		AudioController.Play(blockFallSound);
		// The hanging object is replaced by the pillar at the same moment the break and fall
		// sounds start.
		hanging.gameObject.SetActive(false);
		pillar.gameObject.SetActive(true);


		yield return gameTime.WaitForSeconds(2.5f);

		PlayerInfo.cutscene = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
	}

	public void BattleEnded()
	{
		StartCoroutine("BattleEndedCoroutine");
	}

	IEnumerator BattleEndedCoroutine()
	{

		// Unity's WaitForSeconds uses scaled time.
		yield return new WaitForSeconds(3.5f);
		
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
		{
			myCrystal.SpawnCrystal();
		}
		else
		{
			PseudoSingleton<LevelController>.instance.duringBoss = false;
			PseudoSingleton<LevelController>.instance.playerInvencible = true;
		}

	}


}
