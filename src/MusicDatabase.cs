/*
 * A ScriptableObject listing music entries. Each entry has a name and separate melody and combat
 * volume profiles made of three floats.
 */
using UnityEngine;

public class MusicDatabase : ScriptableObject
{
    public MusicObject[] musicObjects;
}

[System.Serializable]
public class MusicObject
{
    public string musicName;
    public MusicVolumeProfile melodyVolumeProfile;
    public MusicVolumeProfile combatVolumeProfile;
}

[System.Serializable]
public class MusicVolumeProfile
{
    public float baseVolume;

    public float melodyVolume;
    public float combatVolume;
}
