/*
 * On enable, shows the objects meant for the current platform and hides the others: the
 * mobile-only set when GlobalGameManager reports mobile, the standalone-only set otherwise, both
 * through Helpers.ObjectManager.
 */
using UnityEngine;

public class PlatformObjectManager : MonoBehaviour
{
    public GameObject[] standaloneExclusive;
    public GameObject[] mobileExclusive;

    private void OnEnable()
    {
        if (GlobalGameManager.instance.mobile)
        {
            Helpers.ObjectManager(mobileExclusive, true);
            Helpers.ObjectManager(standaloneExclusive, false);
        }
        else
        {
            Helpers.ObjectManager(mobileExclusive, false);
            Helpers.ObjectManager(standaloneExclusive, true);
        }
    }
}
