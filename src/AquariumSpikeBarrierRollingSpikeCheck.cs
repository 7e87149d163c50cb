/*
 * Switches the object's sorting layer depending on its height.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class AquariumSpikeBarrierRollingSpikeCheck : MonoBehaviour
{
    SortingGroup myGroup;

    private void OnEnable()
    {
        myGroup = GetComponent<SortingGroup>();
    }

    void Update()
    {
        // Below y = 15 it uses layer ID 0. At or above 15 it uses the other fixed ID. Each branch
        // writes only when the value differs.
        if (transform.position.y < 15)
        {
            if (myGroup.sortingLayerID != 0)
            {
                myGroup.sortingLayerID = 0;
            }
        }
        else
        {
            if (myGroup.sortingLayerID != -1736844265)
            {
                myGroup.sortingLayerID = -1736844265;
            }
        }
    }
}
