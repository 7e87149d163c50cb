/*
 * Writes the named NPC's time string from Helpers into this object's FText each time it is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowNPCRemainingTime : MonoBehaviour
{
    public string npcName;

    void OnEnable()
    {
        FText text = this.GetComponent<FText>();
        text.text = Helpers.instance.GetNPCTimeString(npcName);
        text.originalText = "";
        text.ApplyText();
    }
}
