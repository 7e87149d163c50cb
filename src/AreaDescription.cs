/*
 * Area data assets: wall, ground, hole and prop textures, enemy sets by level, light colours and
 * post-processing profiles for four times of day, item names, and FMOD music and ambiance events.
 * AreasDatabase is a ScriptableObject that holds the array of areas, while AreaDescription and
 * EnemySet are serializable so they are edited inline within it. GetEnemy is the only logic,
 * turning a level and a seed into an enemy prefab.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using System.Collections.Generic;

public class AreasDatabase : ScriptableObject
{
	public AreaDescription[] areas;
}

[System.Serializable]
public class AreaDescription
{
	public string areaName;
	public Sprite[] wallTextures;
	public Sprite[] groundTextures;
	public Sprite[] countourTextures;
	public Sprite holeWallTexture;
	public Sprite undergroundFloor;
	public Sprite holeTexture;
	public Sprite ceiling;
	public Sprite areaWhite;
	public Sprite areaDegrade;
    public Sprite areaTransparency;
    [HideInInspector]
	public GameObject[] groundDetails;
	public RoomsDatabase roomsDatabase;

	public Sprite[] cratesTextures;
	public Sprite[] grassTextures;
	public Sprite[] grassTexturesBottom;
    [HideInInspector]
    public EnemySet[] enemySets;

    public Color morningLightColor = Color.white;
    public Color dayLightColor = Color.white;
    public Color eveningLightColor = Color.white;
    public Color nightLightColor = Color.white;
    public PostProcessingProfile morningCameraProfile;
    public PostProcessingProfile dayCameraProfile;
    public PostProcessingProfile eveningCameraProfile;
    public PostProcessingProfile nightCameraProfile;

    public List<string> areaItems;

    [HideInInspector]
	public string dayMusic;
    [HideInInspector]
    public string nightMusic;
    [HideInInspector]
    public string dayAmbiance;
    [HideInInspector]
    public string nightAmbiance;
    /// <summary>
    /// EventRefAttribute makes the inspector treat these strings as FMOD event paths.
    /// </summary>
    [FMODUnity.EventRefAttribute]
    public string music;
    [FMODUnity.EventRefAttribute]
    public string ambiance;

    public GameObject GetEnemy(int enemyLevel, float randomSeed = 0)
    {
        // The level is clamped, so a negative level uses the first set and a level past the end
        // reuses the last set.
        EnemySet currentSet = enemySets[Mathf.Clamp(enemyLevel, 0, enemySets.Length - 1)];
        // The seed wraps with Mathf.Repeat and is then truncated; with 3 prefabs a seed of 4.7
        // becomes 1.7, which gives index 1, and the default seed 0 gives the first prefab.
        return currentSet.enemyPrefabs[(int)Mathf.Repeat(randomSeed, currentSet.enemyPrefabs.Length)];
    }
}

[System.Serializable]
public class EnemySet
{
    public GameObject[] enemyPrefabs;
}
