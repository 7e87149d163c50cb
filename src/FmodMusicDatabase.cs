/*
 * Asset holding a list of music entries, each linking a name to an FMOD event path.
 */
using UnityEngine;
using FMODUnity;

public class FmodMusicDatabase : ScriptableObject {
    public FmodMusic[] musicList;
}

[System.Serializable]
public class FmodMusic {
    public string musicName;
    [EventRef] public string eventName;
}
