/*
 * A PseudoSingleton scene component that stores the area and scene names. On each enable it sets
 * museum lights and lava on in the player data and changes a MainStory game type to Dungeon.
 */
using UnityEngine;

public class SceneDescription : PseudoSingleton<SceneDescription>
{
	public string areaName;
    public string sceneName;
    public string nextSceneName;

	public void OnEnable()
	{
		Helpers.instance.GetPlayerData().museumLightsOn = true;
		Helpers.instance.GetPlayerData().lavaOn = true;
		if (Helpers.instance.GetPlayerData().gameType == GameType.MainStory) 
		{
			Helpers.instance.GetPlayerData().gameType = GameType.Dungeon;
        }
	}
}
