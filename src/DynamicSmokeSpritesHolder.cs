/*
 * Holds the four smoke sprite sets that DynamicSmokeObject chooses from, and caches this object's
 * ObjectPool, which DynamicSmokeCaller draws smoke instances from.
 */
using UnityEngine;

public class DynamicSmokeSpritesHolder : PseudoSingleton<DynamicSmokeSpritesHolder>
{
    public Sprite[] verticalSmoke;
    public Sprite[] leftSmoke;
    public Sprite[] rightSmoke;
    public Sprite[] diagonalSmoke;

    [HideInInspector]
    public ObjectPool dynamicSmokePoolShortcut;

    void OnEnable()
    {
        dynamicSmokePoolShortcut = GetComponent<ObjectPool>();
    }

}
