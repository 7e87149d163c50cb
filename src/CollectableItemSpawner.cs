/*
 * On start, shows the cog instead of the item when the loaded save slot's data strings already
 * contain dataName, points the barrier at whichever collectable is shown, and only then activates
 * the barrier.
 */
using UnityEngine;

public class CollectableItemSpawner : MonoBehaviour
{
    public string dataName;
    public GameObject item;
    public GameObject cog;
    public ItemBarrier barrier;

    void Start()
    {
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName))
        {
            cog.SetActive(true);
            barrier.myItem = cog.GetComponent<UniqueCollectable>();
        }
        else
        {
            item.SetActive(true);
            barrier.myItem = item.GetComponent<UniqueCollectable>();
        }

        barrier.gameObject.SetActive(true);
    }
}
