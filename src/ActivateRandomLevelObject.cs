/*
 * Subclass of ActivateRandomChild that adds no fields or behaviour.
 */
using UnityEngine;

public class ActivateRandomLevelObject : ActivateRandomChild 
{
}
