/*
 * Replaces itself with an instance of the prefab at the same position and sibling slot, with unit
 * scale.
 */
using UnityEngine;

public class SpawCharacterCloseup : MonoBehaviour
{
    public GameObject characterPrefab;

    void Start()
    {
        GameObject ob = Instantiate(characterPrefab, transform.parent);
        ob.transform.position = this.transform.position;
        ob.transform.localScale = Vector3.one;
        ob.transform.SetSiblingIndex(this.transform.GetSiblingIndex());

        Destroy(this.gameObject);
    }
}
