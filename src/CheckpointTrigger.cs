/*
 * When an object on layer 10 collides with it, stores a temporary checkpoint at this trigger's
 * position in the loaded save slot. With overrideTerminal set, the last terminal record is cleared
 * first. With onlyDoOnce set, the key "Checkpoint" plus the scene name is recorded in dataStrings,
 * so later hits skip the checkpoint. The key depends only on the room, so every onlyDoOnce trigger
 * in one room shares it.
 */
using UnityEngine;

public class CheckpointTrigger : MonoBehaviour
{
	public bool overrideTerminal = false;
	public bool onlyDoOnce = false;

	public void OnCollisionEnter2D(Collision2D hit)
	{
		if(hit.gameObject.layer == 10)
		{
			if(onlyDoOnce)
			{
				if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Checkpoint" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
				{
					return;
				}
				else
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("Checkpoint" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
				}
			}
			CreateCheckpoint();
		}
	}

	public void CreateCheckpoint()
	{
		if(overrideTerminal)
		{
			PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = null;
		}
		// The checkpoint stores this trigger's world position together with the current room's
		// area and scene names.
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint = new TemporaryCheckpointLocation(this.transform.position, PseudoSingleton<MapManager>.instance.playerRoom.areaName, PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
	}
}
