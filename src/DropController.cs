using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Class responsible for storing the list of possible drops for an enemy.
/// </summary>
[System.Serializable]
public class DropController
{
    public string enemyNameID;
    public List<string> itemList;
}

/// <summary>
/// Per-enemy settings for fire, ice and electric effects, edited in the Inspector.
/// </summary>
[System.Serializable]
public class SpecialStatusConfig
{
    //Sprites
    public Sprite freezeSprite;

    //Particles
    public Vector3 fireParticlePosition = new Vector3(0f,0.5f,0f);
    public Vector3 fireParticleSize = new Vector3(1f,1f,1f);
    public Vector3 eletricParticlePosition = new Vector3(0f,1f,0f);
    public Vector3 eletricParticleSize = new Vector3(1.5f,1.5f,1f);

    //Damage multipliers
    [Range(0f,100f)] public int fireDefense = 100;
    [Range(0f,100f)] public int iceDefense = 100;
    [Range(0f,100f)] public int eletricDefense = 100;

    //Special Statuses Duration
    public float freezeTime = 5f;
}
