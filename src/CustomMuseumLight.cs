/*
 * Shows a black overlay sprite at alpha 104 when the museum lights are off and fully transparent
 * when on. It rechecks on enable and whenever the moon device raises moonDevicePressed.
 */
using UnityEngine;

public class CustomMuseumLight : MonoBehaviour
{

    void OnEnable()
    {
        CheckLights();

        // Subscription only happens if a MoonDevice exists at enable time; OnDisable unsubscribes
        // under the same check.
        if (PseudoSingleton<MoonDevice>.instance != null)
            PseudoSingleton<MoonDevice>.instance.moonDevicePressed += CheckLights;
    }

    void OnDisable()
    {
        if (PseudoSingleton<MoonDevice>.instance != null)
            PseudoSingleton<MoonDevice>.instance.moonDevicePressed -= CheckLights;
    }

    public void CheckLights()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
            GetComponent<SpriteRenderer>().color = new Color32(0, 0, 0, 0);
        else

            GetComponent<SpriteRenderer>().color = new Color32(0, 0, 0, 104);
    }
}
