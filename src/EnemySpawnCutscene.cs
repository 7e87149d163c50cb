/*
 * Runs an enemy ambush for a room. On start, if the loaded save slot already holds this spawner's
 * key, it shows the alternate enemies and disables itself and the listed doors. Otherwise it
 * checks each wave's enemies and moves the dead ones under the room geometry. SpawnEnemies starts
 * the cutscene coroutine once and may gather all players at the one who hit the trigger. Each wave
 * with a living enemy freezes time, pans the camera, activates the enemies with effects, pans back
 * and waits until all of them are dead. After the last wave the key may be saved and the doors
 * reopened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EnemySpawnCutscene : MonoBehaviour
{
	public Transform[] enemyWavesTransform;

	[HideInInspector]
	public bool alreadySpawnedEnemies;

	public GameObject cameraTargetPosition;

	public GameObject enemySpawnParticlesPrefab;

	public CollisionTrigger[] myTriggerColliders;

	public bool saveDefeatedEnemies;

	public float cameraDuration = 0.5f;

	public float delayToOpenTheDoor = 2f;

	public bool openRoomDoors = true;

	public GameObject alternateEnemies;

	public GameObject[] doorsToDeactivateIfSaved;

	public bool dontTeleportPlayers;

	[HideInInspector]
	public string dataName;

	public IEnumerator Start()
	{
		yield return gameTime.WaitForSeconds(0.1f);
		if (ObjectRegistred())
		{
			if (alternateEnemies != null)
			{
				alternateEnemies.gameObject.SetActive(true);
			}
			base.gameObject.SetActive(false);
			foreach (GameObject door in doorsToDeactivateIfSaved)
			{
				door.gameObject.SetActive(false);
			}
			yield break;
		}
		SpawnDeadEnemies();
		// Dead enemies are reparented after the scan and not during it. Moving a child out of a
		// wave while looping by child index would shift the remaining indices.
		List<EnemyController> deadEnemyList = new List<EnemyController>();
		for (int i = 0; i < enemyWavesTransform.Length; i++)
		{
			for (int j = 0; j < enemyWavesTransform[i].childCount; j++)
			{
				EnemyController enemy = enemyWavesTransform[i].GetChild(j).GetComponent<EnemyController>();
				enemy.GetDependencies();
				enemy.CheckIfEnemyIsDead();
				if (enemy.dead)
				{
					deadEnemyList.Add(enemy);
				}
				// Checks one enemy per 0.1 seconds of game time, spreading the work across frames.
				yield return gameTime.WaitForSeconds(0.1f);
			}
		}
		foreach (EnemyController item in deadEnemyList)
		{
			item.transform.parent = PseudoSingleton<DungeonRoomController>.instance.roomGeometryParent;
			yield return gameTime.WaitForSeconds(0.1f);
		}
	}

	public void SpawnDeadEnemies()
	{
	}

	public void SpawnEnemies()
	{
		// The flag is set straight after the coroutine starts, so repeated trigger calls spawn the
		// waves only once.
		if (!alreadySpawnedEnemies)
		{
			StartCoroutine("SpawnEnemiesCoroutine");
			alreadySpawnedEnemies = true;
			BasicCharacterController basicCharacterController = null;
			// When several triggers hold a character collision, the last one in the array picks
			// the character.
			foreach (CollisionTrigger collisionTrigger in myTriggerColliders)
			{
				if (collisionTrigger.lastCollision != null && collisionTrigger.lastCollision.transform.GetComponent<BasicCharacterCollider>() != null)
				{
					basicCharacterController = collisionTrigger.lastCollision.transform.GetComponent<BasicCharacterCollider>().myController;
				}
			}
			// Teleports only when more than one player is alive and teleporting is allowed. Every
			// player is gathered at the triggering character's position and physics height.
			if (basicCharacterController != null && PlayerInfo.NumberOfAlivePlayers() > 1 && !dontTeleportPlayers)
			{
				PseudoSingleton<Helpers>.instance.TeleportAllPlayersTo(basicCharacterController.transform.position, basicCharacterController.myPhysics.globalHeight);
			}
		}
	}

	private IEnumerator SpawnEnemiesCoroutine()
	{
		Vector3 originalCameraPosition = Vector3.zero;
		Vector3 targetCameraPosition = Vector3.zero;
		EnemyController[] enemies = null;
		for (int i = 0; i < enemyWavesTransform.Length; i++)
		{
			// The enemies array is null at the start and after each wave, so each pass reads the
			// children of wave i.
			if (enemies == null)
			{
				enemies = new EnemyController[enemyWavesTransform[i].childCount];
				for (int j = 0; j < enemyWavesTransform[i].childCount; j++)
				{
					enemies[j] = enemyWavesTransform[i].GetChild(j).GetComponent<EnemyController>();
				}
			}
			bool anyEnemyAlive = false;
			for (int k = 0; k < enemies.Length; k++)
			{
				EnemyController enemyController = enemies[k];
				enemyController.GetDependencies();
				enemyController.CheckIfEnemyIsDead();
				if (!enemyController.dead)
				{
					anyEnemyAlive = true;
				}
			}
			if (anyEnemyAlive)
			{
				// Timescale 0 freezes game time. The camera tweens run with independent update and
				// the waits use IndependentWaitSeconds, so the cutscene still advances while
				// frozen.
				Time.timeScale = 0f;
				PlayerInfo.cutscene = true;
				PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
				PseudoSingleton<PlayersManager>.instance.StopAllPlayers(force: false);
				originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
				// Places the camera at z -15 from the target, then clamps it with the camera
				// system's ClampPosition.
				targetCameraPosition = cameraTargetPosition.transform.position + Vector3.forward * -15f;
				targetCameraPosition = PseudoSingleton<CameraSystem>.instance.ClampPosition(targetCameraPosition);
				PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(targetCameraPosition, cameraDuration).SetEase(Ease.OutSine).SetUpdate(isIndependentUpdate: true);
				yield return gameTime.IndependentWaitSeconds(cameraDuration);
				foreach (EnemyController enemyController in enemies)
				{
					if (!(enemyController == null) && !enemyController.dead)
					{
						enemyController.playSpawnAnimation = true;
						AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyAppearSound);
						Object.Instantiate(enemySpawnParticlesPrefab, enemyController.transform.parent).transform.position = enemyController.transform.position - Vector3.forward * 0.1f;
						enemyController.gameObject.SetActive(true);
					}
				}
				yield return gameTime.IndependentWaitSeconds(1.0);
				PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalCameraPosition, cameraDuration).SetEase(Ease.OutSine).SetUpdate(isIndependentUpdate: true);
				yield return gameTime.IndependentWaitSeconds(cameraDuration);
				PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
				PlayerInfo.cutscene = false;
				// Time is restored to the gameTime default scale and not to a fixed 1.
				Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
				Debug.Log("Interaction = tru");
				LevelController.playerInteractedWithScene = true;
				if (openRoomDoors)
				{
					// openRoomDoors controls both closing every barrier door here and reopening
					// them after the last wave.
					BarrierDoor.CloseAllDoors();
				}
				bool enemiesDead = false;
				// Polls once per game-time second until every enemy in the wave reports dead.
				while (!enemiesDead)
				{
					enemiesDead = true;
					foreach (EnemyController enemyController in enemies)
					{
						if (!enemyController.dead)
						{
							enemiesDead = false;
						}
					}
					yield return gameTime.WaitForSeconds(1.0);
				}
				if (openRoomDoors)
				{
					yield return gameTime.WaitForSeconds(delayToOpenTheDoor);
				}
				enemies = null;
			}
			enemies = null;
		}
		// Once the key is registered, a later Start finds it through ObjectRegistred and skips the
		// ambush.
		if (saveDefeatedEnemies)
		{
			Debug.Log("Registered dead enemies");
			RegisterObject();
		}
		base.gameObject.SetActive(false);
		if (openRoomDoors)
		{
			BarrierDoor.OpenAllDoors();
			StopAllCoroutines();
		}
	}

	public bool ObjectRegistred()
	{
		GetDataName();
		// The loaded slot's dataStrings decides whether this spawner was already cleared.
		return PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName);
	}

	public void RegisterObject()
	{
		GetDataName();
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add(dataName);
	}

	public void GetDataName()
	{
		// The key is the scene name, then "enemies", then the object name. Two spawners with the
		// same name in one scene share a key.
		dataName = PseudoSingleton<MapManager>.instance.playerRoom.sceneName + "enemies" + base.gameObject.name;
	}
}
