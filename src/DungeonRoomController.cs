/*
 * Sets up the room scene when enabled: it reads the player's room from MapManager, caches area and
 * room descriptions, and mirrors the geometry for flipped rooms. It also provides repeatable
 * pseudo-random numbers by indexing the noiseValues table.
 */
using DG.Tweening;
using UnityEngine;

public class DungeonRoomController : PseudoSingleton<DungeonRoomController>
{
    [HideInInspector] public string areaName;
    public int roomSeed;
    public bool flipRoom;

    public int[] noiseValues;

    public DungeonDoorsData doorsData;

    public ElevatedGroundGenerator[] levelPlatforms;

    public Transform roomGeometryParent;
    [HideInInspector] public Transform roomGeometryParentParent;

    public AreaDescription currentAreaDescription;
    public RoomDescription currentRoomDescription;

    [HideInInspector] public Transform upDoorTrigger;
    [HideInInspector] public Transform downDoorTrigger;
    [HideInInspector] public Transform leftDoorTrigger;
    [HideInInspector] public Transform rightDoorTrigger;

    public void OnEnable()
    {
        roomGeometryParentParent = roomGeometryParent.parent;

        areaName = PseudoSingleton<MapManager>.instance.playerRoom.areaName;

        currentAreaDescription = Helpers.GetAreaDescription(areaName);
        currentRoomDescription = PseudoSingleton<MapManager>.instance.playerRoom;

        flipRoom = PseudoSingleton<MapManager>.instance.playerRoom.flip;

        if (flipRoom)
        {
            // Vector3.left + up + forward is (-1, 1, 1), which mirrors the room geometry
            // horizontally.
            roomGeometryParent.localScale = Vector3.left + Vector3.up + Vector3.forward;
        }

        // A static counter, reset here each time a room is enabled.
        GetAreaCrateSprite.createIndex = 0;
    }

    public int RandomRange(int randomIndex, int minimum, int maximum)
    {
        // Result lies in [minimum, maximum). For example, with noiseValues [7,2,9,5],
        // RandomRange(6,3,8) reads index 2 (value 9), Repeat(9,5) gives 4, and the result is 3 + 4
        // = 7.
        return (int)(minimum + Mathf.Repeat(GetNoiseValue(randomIndex), maximum - minimum));
    }

    public int GetNoiseValue(int randomIndex)
    {
        // Mathf.Repeat wraps any index into the table, including negative ones, so -1 reads the
        // last entry.
        return noiseValues[(int)Mathf.Repeat(randomIndex, noiseValues.Length)];
    }

    public int RandomDirection(int randomIndex)
    {
        // An even noise value gives 1 and an odd one gives -1; a negative odd value gives -1 as
        // well.
        if (GetNoiseValue(randomIndex) % 2 == 0)
        {
            return 1;
        }

        return -1;
    }

    public void Start()
    {
    }
}
