/*
 * Serializable chip entry that starts not lost, with an empty scene name and a zero position.
 */
using UnityEngine;

[System.Serializable]
public class PlayerChipData
{

    public string chipName;
    public bool lost;
    public string chipScene;
    public Vector3 chipPosition;

    public PlayerChipData(string name)
    {
        chipName = name;
        lost = false;
        chipScene = "";
        chipPosition = Vector3.zero;
    }
}
