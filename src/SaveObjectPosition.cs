/*
 * Restores an object's saved position for the current room after a short delay, clamped to the
 * configured bounds, then re-saves its position every half second outside cutscenes. Entries are
 * keyed by scene name and object name, so objects sharing a name share one entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//use this to save the positions of objects that are destructed / moved around during the game

public class SaveObjectPosition : MonoBehaviour
{
    public float minXpos = -99999f;
    public float maxXpos = 99999f;
    public float minYpos = -999999f;
    public float maxYpos = 99999f;
    IEnumerator Start()
    {
        // A minimum above 5000 would clamp every Y, so it is replaced with a low bound.
        if (minYpos > 5000f)
        {
            minYpos = -99999f;
        }

        // Waits 0.1 s before the lookup.
        yield return gameTime.WaitForSeconds(0.1f);
        if (Helpers.instance.GetObjectLocation(MapManager.instance.playerRoom.sceneName, gameObject.name) != null)
        {
            Vector3 pos = Helpers.instance.GetObjectLocation(MapManager.instance.playerRoom.sceneName, gameObject.name).objectPosition;
            pos.x = Mathf.Clamp(pos.x, minXpos, maxXpos);
            pos.y = Mathf.Clamp(pos.y, minYpos, maxYpos);
            transform.position = pos;
        }
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.5f);
            if (!PlayerInfo.cutscene)
            {
                // Saving is skipped during cutscenes, so cutscene movement is not stored.
                Helpers.instance.InsertObjectLocation(MapManager.instance.playerRoom.sceneName, gameObject.name, transform.position);
            }
        }
    }
}
