/*
 * Disables the dove group at night in the "SuburbsRails" and "Factory" areas. It does nothing when
 * MapManager or the player room is missing.
 */
using UnityEngine;

public class DoveParent : MonoBehaviour
{
    void Start()
    {
        if(MapManager.instance != null && MapManager.instance.playerRoom != null)
        {
            if(MapManager.instance.playerRoom.areaName == "SuburbsRails" || MapManager.instance.playerRoom.areaName == "Factory")
            {
                if(Helpers.instance.GetCurrentDayStage() == DayStages.Night)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
