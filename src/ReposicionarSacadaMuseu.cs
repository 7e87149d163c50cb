using UnityEngine;
/// <summary>
/// Esta class reposiciona os objetos que sobram na sub-cena de sacida do museu
/// </summary>
public class ReposicionarSacadaMuseu : MonoBehaviour
{
    /// <summary>
    /// The left room objects.
    /// </summary>
    public GameObject[]
        leftRoomObjects;
    /// <summary>
    /// The right room objects.
    /// </summary>
	public GameObject[]
        rightRoomObjects;
    /// <summary>
	/// Here we check the player current scene label and activate or deactivate the side game objects.
	/// </summary>
	public void Start()
    {
        // Each balcony scene picks which side's objects to enable by comparing its map x
        // coordinate with the museum entrance.
        if (MapManager.instance.playerRoom.sceneName == "MuseumSacada1")
        {
            if (DungeonMapLoader.instance.GetRoomByNodeName("MuseumSacada1").coordinates.x
                < DungeonMapLoader.instance.GetRoomByNodeName("MuseumEntranceF2").coordinates.x)
            {
                Helpers.instance.EnableOrDisableObjects(leftRoomObjects, true);
            }
            // Equal x coordinates enable neither side.
            if (DungeonMapLoader.instance.GetRoomByNodeName("MuseumSacada1").coordinates.x > DungeonMapLoader.instance.GetRoomByNodeName("MuseumEntranceF2").coordinates.x)
            {
                Helpers.instance.EnableOrDisableObjects(rightRoomObjects, true);
            }
        }
        if (MapManager.instance.playerRoom.sceneName == "MuseumSacada2")
        {
            if (DungeonMapLoader.instance.GetRoomByNodeName("MuseumSacada2").coordinates.x
                < DungeonMapLoader.instance.GetRoomByNodeName("MuseumEntranceF2").coordinates.x)
            {
                Helpers.instance.EnableOrDisableObjects(leftRoomObjects, true);
            }
            if (DungeonMapLoader.instance.GetRoomByNodeName("MuseumSacada2").coordinates.x > DungeonMapLoader.instance.GetRoomByNodeName("MuseumEntranceF2").coordinates.x)
            {
                Helpers.instance.EnableOrDisableObjects(rightRoomObjects, true);
            }
        }
    }
}
