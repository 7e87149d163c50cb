/*
 * Shows at most one of three quality variants of an object, chosen by the global visual effects
 * setting. On enable it subscribes to the settings-changed event and then applies the current
 * value at once, so the shown variant follows later changes until disable removes the handler.
 */
using UnityEngine;

public class QualityLevelEnabler : MonoBehaviour
{
    public GameObject highQuality;
    public GameObject mediumQuality;
    public GameObject lowQuality;

    public void OnEnable()
    {	
        GlobalGraphicsSettings.instance.graphicsSettingsChanged += EnableQualityObject;
		EnableQualityObject();
    }

	public void EnableQualityObject()
	{
        // All three variants are switched off first, so a level change never leaves two of them
        // active. A value other than 1, 2 or 3, or an unassigned variant, leaves nothing shown.
        if (lowQuality != null)
        {
            lowQuality.gameObject.SetActive(false);
        }
        if (mediumQuality != null)
        {
            mediumQuality.gameObject.SetActive(false);
        }
        if (highQuality != null)
        {
            highQuality.gameObject.SetActive(false);
        }

        if (GlobalGraphicsSettings.instance.visualEffects == 1 && lowQuality != null)
        {
            lowQuality.gameObject.SetActive(true);
        }

        if (GlobalGraphicsSettings.instance.visualEffects == 2 && mediumQuality != null)
        {
            mediumQuality.gameObject.SetActive(true);
        }

        if (GlobalGraphicsSettings.instance.visualEffects == 3 && highQuality != null)
        {
            highQuality.gameObject.SetActive(true);
        }
	}

    public void OnDisable()
    {
        GlobalGraphicsSettings.instance.graphicsSettingsChanged -= EnableQualityObject;
    }
}
