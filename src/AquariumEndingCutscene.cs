/*
 * Shows the cleo sprite only when FishNPC's remaining hours are above zero.
 */
using UnityEngine;
using DG.Tweening;

public class AquariumEndingCutscene : MonoBehaviour
{
    public GameObject cleoSprite;

    void Start()
    {
        if(PseudoSingleton<Helpers>.instance.GetNPCData("FishNPC").remainingHours > 0)
        {
            cleoSprite.gameObject.SetActive(true);
        }
    }
}
