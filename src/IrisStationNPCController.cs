using UnityEngine;

public class IrisStationNPCController : MonoBehaviour
{
    /// <summary>
    /// Updated every frame from the NPC's remaining time. The 1 only covers the time before the
    /// first Update.
    /// </summary>
    public int remainingMinutes = 1;
    
    // Update is called once per frame
    void Update()
    {
        remainingMinutes = PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("IrisStationNPC");
    }
}
