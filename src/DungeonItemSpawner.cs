/*
 * Spawns one collectable item per name in a row centred on this object, wiring each copy back to
 * this spawner and passing on the shop and teleport flags. ItemCollected and Teleported are empty
 * hooks for subclasses to override.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonItemSpawner : MonoBehaviour
{
    public GameObject collectableItemPrefab;

    [HideInInspector]
    public List<GameObject> spawnedItems;
    public ShowInGameText inGameText;
    public bool shop;
    public virtual void ItemCollected()
    {

    }
    public virtual void Teleported(string teleportName)
    {

    }
    public void SpawnItems(List<string> itemList, bool teleport = false)
    {
        int itemPos = 0;
        int targetPos = 0;
        int dir = 1;
        foreach (string itemName in itemList)
        {
            // The prefab is made inactive before cloning, so each copy starts inactive and its
            // fields are set before Unity runs its Awake and OnEnable. The prefab itself stays
            // inactive.
            collectableItemPrefab.SetActive(false);
            GameObject nextItem = Instantiate(collectableItemPrefab, null);
            nextItem.GetComponent<CollectableItem>().teleport = teleport;

            nextItem.GetComponent<CollectableItem>().name = itemName;
            nextItem.GetComponent<CollectableItem>().shop = shop;

            nextItem.GetComponent<CollectableItem>().itemName = itemName;
            nextItem.GetComponent<CollectableItem>().rewardController = this;

            // Items alternate right and left: three items land at 0, -4.5 and +4.5. For an even
            // count each item is shifted +2.25, so two items land at ±2.25.
            nextItem.transform.position = transform.position + Vector3.right * 4.5f * targetPos * dir;
            nextItem.gameObject.SetActive(true);
            spawnedItems.Add(nextItem);

            dir *= -1;

            itemPos++;
            if (itemPos % 2 == 1)
            {
                targetPos++;
            }
            if (itemList.Count % 2 == 0) nextItem.transform.position += Vector3.right * 2.25f;
        }
    }
}
