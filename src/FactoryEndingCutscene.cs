/*
 * Decides at scene start which of the two characters appear in the ending, based on each one's
 * remaining hours in the NPC data.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using FMODUnity;

public class FactoryEndingCutscene : MonoBehaviour
{
    public GameObject elisa;
    public GameObject clara;

    public Transform centerPos;

    private void Start()
    {
        if(PseudoSingleton<Helpers>.instance.GetNPCData("ElisaNPC").remainingHours > 0 &&
           PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").remainingHours > 0)
        {
            elisa.gameObject.SetActive(true);
            clara.gameObject.SetActive(true);
            return;
        }

        if (PseudoSingleton<Helpers>.instance.GetNPCData("ElisaNPC").remainingHours > 0)
            elisa.gameObject.SetActive(true);
        if (PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").remainingHours > 0)
            clara.gameObject.SetActive(true);

        // Reached only when at most one of them has hours left, so whoever appears stands alone at
        // the center; both are moved, even one left inactive.
        elisa.transform.position = centerPos.transform.position;
        clara.transform.position = centerPos.transform.position;
    }
}
