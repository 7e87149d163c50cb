/*
 * Serializable record of a dead enemy's scene, area, name, position and height, and whether it
 * fell into a hole.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class DeceasedEnemyInfo
{
    public string sceneName, areaName, enemyName;
    public Vector3 position;
    public float height;
    public bool fellInHole;
}
