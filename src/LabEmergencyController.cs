/*
 * Runs the lab emergency. The static isInEmergency flag outlasts scene loads. While it is set,
 * each Start turns on the siren, disables objectsToDeactivate and spawns a monster 1.5 seconds
 * later. LabMonsterKilled saves a flag, clears the state and stops the siren.
 */
using System.Collections;
using UnityEngine;

public class LabEmergencyController : PseudoSingleton<LabEmergencyController>
{
	public static bool isInEmergency;
	public GameObject sirenObject, darkMonsterPrefab, darkMonsterInstance;
	public GameObject[] objectsToDeactivate;

	public Transform upEntrance, rightEntrance, leftEntrance, downEntrance;

	public IEnumerator Start()
	{
		if (isInEmergency)
		{
			StartSiren();
			Helpers.instance.EnableOrDisableObjects(objectsToDeactivate, false);

			yield return gameTime.WaitForSeconds(1.5f);

			SpawnMonster();
		}
	}

	public void StartSiren()
	{
		sirenObject.gameObject.SetActive(true);
		// The FMOD ambiance "alarm" parameter is 1 here and 0 in EndSiren.
		FmodMusicController.instance.currentAmbianceEvent.setParameterValue("alarm", 1);
	}

	public void EndSiren()
	{
		sirenObject.gameObject.SetActive(false);
		FmodMusicController.instance.currentAmbianceEvent.setParameterValue("alarm", 0);
	}

	public void SpawnMonster()
	{
		// Set on the prefab before Instantiate, so the instance carries ID 33. The prefab asset
		// itself is changed too.
		darkMonsterPrefab.GetComponent<DarkMonster>().darkMonsterID = 33;
		darkMonsterInstance = Instantiate(darkMonsterPrefab, transform);
		darkMonsterInstance.GetComponent<EnemyController>().myHitBox.myAtributes.damage = 3;
		
		// The monster enters from the side opposite the player's move, e.g. after moving right it
		// appears at leftEntrance and walks right. If the direction matches none of the four, it
		// keeps the position Instantiate gives it under this transform.
		if (ScreenTransition.direction == Vector3.right)
		{
			darkMonsterInstance.transform.position = leftEntrance.transform.position;
			darkMonsterInstance.GetComponent<DarkMonster>().WalkTo(Vector3.right, 0.75f);
		}
		
		if (ScreenTransition.direction == Vector3.left)
		{
			darkMonsterInstance.transform.position = rightEntrance.transform.position;
			darkMonsterInstance.GetComponent<DarkMonster>().WalkTo(Vector3.left, 0.75f);
		}

		if (ScreenTransition.direction == Vector3.up)
		{
			darkMonsterInstance.transform.position = downEntrance.transform.position;
			darkMonsterInstance.GetComponent<DarkMonster>().WalkTo(Vector3.up, 0.75f);
		}
		
		if (ScreenTransition.direction == Vector3.down)
		{
			darkMonsterInstance.transform.position = upEntrance.transform.position;
			darkMonsterInstance.GetComponent<DarkMonster>().WalkTo(Vector3.down, 0.75f);
		}
	}

	public void LabMonsterKilled()
	{
		Helpers.instance.GetPlayerData().dataStrings.Add("LabMonsterKilled");
		// Cleared so a later Start in this lab spawns no monster.
		isInEmergency = false;
		EndSiren();
	}
}
