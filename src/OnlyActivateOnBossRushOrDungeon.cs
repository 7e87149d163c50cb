/*
 * Each time this component is enabled, shows target in any game type other than MainStory and
 * hides it in MainStory.
 */
using UnityEngine;

public partial class OnlyActivateOnBossRushOrDungeon : MonoBehaviour
{
    public GameObject target;

    public void OnEnable()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            target.gameObject.SetActive(true);
        }
        else
        {
            target.gameObject.SetActive(false);
        }
    }
}
