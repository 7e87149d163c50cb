/*
 * Adds no members; all behavior comes from ActivateRandomLevelObject.
 */
using UnityEngine;

public class OrderedObjectSpawner : ActivateRandomLevelObject
{
}
