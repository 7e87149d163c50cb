/*
 * Keeps the central room's two barrier groups in opposite states, driven by a saved toggle flag.
 * Start sets each group from the flag, then gives every EyeSpinButton under buttonsParent the full
 * barrier list as its messageRecievers. EyeButtonHit flips the flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class SewersCentralRoomPuzzleController : MonoBehaviour
{
    public Transform buttonsParent;
    public Transform barriersParent;

    public void Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SewersCentralPuzzleOn"))
        {
            SetVerticalBarriers(false);
            SetHorizontalBarriers(true);
        }
        else
        {
            SetVerticalBarriers(true);
            SetHorizontalBarriers(false);
        }

        // Each barrier is the first child of a child of barriersParent, the same object the Set
        // methods test and change.
        List<GameObject> allBarriers = new List<GameObject>();
        for (int j = 0; j < barriersParent.transform.childCount; j++)
        {
            allBarriers.Add(barriersParent.transform.GetChild(j).GetChild(0).gameObject);
        }

        for (int i = 0; i < buttonsParent.childCount; i++)
        {
            buttonsParent.GetChild(i).GetComponent<EyeSpinButton>().messageRecievers = allBarriers.ToArray();
        }

        // Activated only after doorClosed has been set on every barrier.
        barriersParent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Toggles the flag, so the next Start applies the other arrangement.
    /// </summary>
    public void EyeButtonHit()
    {

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SewersCentralPuzzleOn") == false)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SewersCentralPuzzleOn");
        }
        else
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("SewersCentralPuzzleOn");
        }
        
    }

    public void SetVerticalBarriers(bool status)
    {
        for (int j = 0; j < barriersParent.transform.childCount; j++)
        {
            // Barriers are split by the first character of their name: those starting with S are
            // set by SetHorizontalBarriers, and all others are set here.
            if (barriersParent.transform.GetChild(j).GetChild(0).name[0].ToString() != "S")
                barriersParent.transform.GetChild(j).GetChild(0).GetComponent<BarrierDoor>().doorClosed = status;
        }
    }

    public void SetHorizontalBarriers(bool status)
    {
        for (int j = 0; j < barriersParent.transform.childCount; j++)
        {
            if (barriersParent.transform.GetChild(j).GetChild(0).name[0].ToString() == "S")
                barriersParent.transform.GetChild(j).GetChild(0).GetComponent<BarrierDoor>().doorClosed = status;
        }
    }
}
