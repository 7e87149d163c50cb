/*
 * At Start, shows target (or this object if none is assigned) only when player data contains the
 * Iris string, and hides it otherwise.
 */
using UnityEngine;

public partial class OnlyActivateIfIris : MonoBehaviour
{
    public GameObject target;

    private void Start()
    {
        if (target == null)
        {
            target = base.gameObject;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            target.gameObject.SetActive(true);
        }
        else
        {
            target.gameObject.SetActive(false);
        }
    }
}
