/*
 * Two frames after Start, plays shopMusic in place of the current music when player data holds
 * "HeadquartersCutscene" but not "OlgaLeftNote". Then, if the room names a music NPC and player
 * data holds that name followed by "unsighted", it sets the current event's "unsighted" parameter
 * to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class BlacksmithMusicController : MonoBehaviour
{
    [EventRef]
    public string shopMusic;
    IEnumerator Start()
    {
        yield return null;
        yield return null;
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HeadquartersCutscene") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("OlgaLeftNote"))
        {
            PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
            PseudoSingleton<FmodMusicController>.instance.PlayMusic(shopMusic);
        }
        // The empty-name check keeps a room with no music NPC from matching a bare "unsighted"
        // entry.
        if(!string.IsNullOrEmpty(PseudoSingleton<MapManager>.instance.playerRoom.musicNpcName) && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(PseudoSingleton<MapManager>.instance.playerRoom.musicNpcName + "unsighted"))
        {
            PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("unsighted", 1); 
        }
    }
}
