/*
 * Each crate that starts bumps a shared counter and, inside a dungeon room, takes the area's crate
 * sprite at that count, wrapping around.
 */
using UnityEngine;

public class GetAreaCrateSprite : MonoBehaviour
{
    public static int createIndex;
    public void Start()
    {
        createIndex++;
        if (DungeonRoomController.instance != null)
            GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.cratesTextures[(int)Mathf.Repeat(createIndex, MapManager.instance.currentAreaDescription.cratesTextures.Length)];
    }
}
