/*
 * Runs the garden boss fight. It holds the central plant, the triple head, three smaller heads, a
 * pool of hand enemies, two torches and a crystal. In Start, if the save data already has
 * "GardenBossDefeated", the dead sprites are shown in place of the plant. During the fight the
 * plant calls back here to toggle the triple head and to run a cutscene that moves hands from the
 * hands pool into spawnedHands. ActivateHeads sends the small heads outward, and RemainingHeads
 * counts the ones still alive. BattleEnded records the win, clears the hands and runs an ending
 * that depends on the game type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class BudhaController : MonoBehaviour
{
	public bool bossDefeatedCutscene;
	public BuddhaPlant centralPlant;
	public BudhaHead budhaTripleHead;
	public BudhaHead budhaHead1;
	public BudhaHead budhaHead2;
	public BudhaHead budhaHead3;
	public List<EnemyController> hands;
	public Torch torch1;
	public Torch torch2;
	public GameObject deadSprites;
	[EventRef]
	public string bossMusic;
	[EventRef]
	public string spawnHandSound;
	public CrystalAppear myCrystal;

	/// <summary>
	/// Hands already taken from the hands pool. DestroyHands skips entries that Unity reports as
	/// destroyed.
	/// </summary>
	public List<EnemyController> spawnedHands = new List<EnemyController>();

	public GameObject enemySpawnParticlesPrefab;

	void Start()
	{
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
		{
			deadSprites.gameObject.SetActive(true);
			centralPlant.gameObject.SetActive(false);
		}
	}
	
	public void DestroyHands()
	{
		foreach (EnemyController spawnedHand in spawnedHands)
		{
			if (spawnedHand != null)
			{
				Destroy(spawnedHand.gameObject);
			}
		}
	}

	/// <summary>
	/// The guard makes the save-data changes and the bossRushProgress increment happen only on the
	/// first win. Destroying the hands and the ending coroutine run on every call.
	/// </summary>
	public void BattleEnded()
	{
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Add("GardenBossDefeated");
			Helpers.instance.GetPlayerData().dataStrings.Remove("PetalsActivated");
			Helpers.instance.GetPlayerData().bossRushProgress++;
		}
		DestroyHands();
		StartCoroutine("BattleEndedCoroutine");
	}

	/// <summary>
	/// Waits in Unity's scaled time rather than through gameTime. In the main story, after 5 s the
	/// pin flags are cleared and the crystal spawns. ReverseBossOrder needs both
	/// DefeatedFactoryBossFirst and at least 4 MeteorShard. In any other game type, after 2 s the
	/// boss state ends and the player is made invincible.
	/// </summary>
	IEnumerator BattleEndedCoroutine()
	{
		AchievementUnlockedPopup.instance.AddAchievement("GardenBoss");
		if (Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
		{
			yield return new WaitForSeconds(5);
			Helpers.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
			Helpers.instance.GetPlayerData().dataStrings.Remove("GardenPinIconActivated");
			if (Helpers.instance.GetPlayerData().dataStrings.Contains("DefeatedFactoryBossFirst") && Helpers.instance.PlayerHaveItem("MeteorShard") >= 4)
			{
				AchievementUnlockedPopup.instance.AddAchievement("ReverseBossOrder");
			}
			myCrystal.SpawnCrystal();
		}
		else
		{
			yield return new WaitForSeconds(2);
			LevelController.instance.duringBoss = false;
			LevelController.instance.playerInvencible = true;
		}
	}

	public void ActivateBuddhaHead()
	{
		budhaTripleHead.gameObject.SetActive(true);
	}

	public void DeactivateBuddhaHead()
	{
		budhaTripleHead.gameObject.SetActive(false);
	}

	public void SpawnHands()
	{
		StartCoroutine("SpawnHandsCutscene");
	}

	/// <summary>
	/// The camera tween uses SetUpdate(true), which in DOTween ignores Time.timeScale, and the
	/// waits use IndependentWaitSeconds. The camera moves to 15 units behind the controller on z.
	/// </summary>
	IEnumerator SpawnHandsCutscene()
	{
		yield return gameTime.WaitForSeconds(2);
		CutsceneController.instance.EnterCutsceneMode();
		yield return gameTime.IndependentWaitSeconds(0.5f);
		CameraSystem.instance.scriptedMovement = true;
		CameraSystem.instance.myTransform.DOMove(transform.position - Vector3.forward * 15, 0.5f).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(0.5f);
		// Spawns 1 + timesInsidePlant hands: 0 gives one and 2 gives three. It stops adding once
		// the pool is empty.
		for (int i = 0; i < (1 + budhaTripleHead.timesInsidePlant); i++)
		{
			if (hands.Count > 0)
			{
				Instantiate(enemySpawnParticlesPrefab, hands[0].transform.parent).transform.position = hands[0].transform.position;
				hands[0].playSpawnAnimation = true;
				hands[0].gameObject.SetActive(true);
				spawnedHands.Add(hands[0]);
				hands.RemoveAt(0);
			}
		}
		AudioController.Play(spawnHandSound);
		
		yield return gameTime.IndependentWaitSeconds(1);
		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode();
	}

	/// <summary>
	/// All three heads start at targetPos with speed 10: left-down, right-down and straight up. For
	/// example, (-0.6,-0.3) normalized is about (-0.894,-0.447), so ×10 gives about (-8.94,-4.47).
	/// </summary>
	public void ActivateHeads(Vector3 targetPos)
	{
		PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("heads", 1);
		budhaHead1.transform.position = targetPos;
		budhaHead2.transform.position = targetPos;
		budhaHead3.transform.position = targetPos;
		budhaHead1.gameObject.SetActive(true);
		budhaHead2.gameObject.SetActive(true);
		budhaHead3.gameObject.SetActive(true);
		budhaHead1.GetComponent<TopdownPhysics>().delta = new Vector3(-0.6f, -0.3f, 0).normalized * 10;
		budhaHead2.GetComponent<TopdownPhysics>().delta = new Vector3(0.6f, -0.3f, 0).normalized * 10;
		budhaHead3.GetComponent<TopdownPhysics>().delta = new Vector3(0f, 1, 0).normalized * 10;
	}
	public void HeadDestroyed(BudhaHead target)
	{
	}
	/// <summary>
	/// Counts heads that exist, are active in the hierarchy and are not dead, giving a result from
	/// 0 to 3.
	/// </summary>
	public int RemainingHeads()
	{
		int remainingHeads = 0;
		if (budhaHead1 != null && budhaHead1.gameObject.activeInHierarchy && !budhaHead1.dead)
		{
			remainingHeads++;
		}
		if (budhaHead2 != null && budhaHead2.gameObject.activeInHierarchy && !budhaHead2.dead)
		{
			remainingHeads++;
		}
		if (budhaHead3 != null && budhaHead3.gameObject.activeInHierarchy && !budhaHead3.dead)
		{
			remainingHeads++;
		}
		return remainingHeads;
	}
}
