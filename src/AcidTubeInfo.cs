/*
 * Plain record pairing a scene name and an object name with a hit count, all three set by the
 * constructor.
 */
using UnityEngine;

public class AcidTubeInfo
{
    public string sceneName;
    public string objectName;
    public int numberOfHits;

    public AcidTubeInfo(string sName, string oName, int hits)
    {
        this.sceneName = sName;
        this.objectName = oName;
        this.numberOfHits = hits;
    }
}
