/*
 * Spawns the base class's pooled object whenever this component is disabled, besides any spawn on
 * enable.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class CallObjectPoolOnDisable : CallObjectPool
{
    public void OnDisable()
    {
        ActivateObject();
    }
}
