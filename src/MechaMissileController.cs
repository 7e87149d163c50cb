/*
 * Keeps a particle system following a point on this object: OnEnable reparents it to this object's
 * parent, copies a rotation once and starts it after 0.15 seconds, Update copies the position
 * every frame, and OnDisable cancels the pending start and stops it.
 */
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;

public class MechaMissileController : MonoBehaviour
{
    public ParticleSystem myParticles;

    public Transform particlePosition;
    public Transform particleRotation;

    public void OnEnable()
    {
        myParticles.transform.parent = transform.parent;
        myParticles.transform.eulerAngles = particleRotation.eulerAngles;
        StartCoroutine("DelayedOnEnable");
    }

    IEnumerator DelayedOnEnable()
    {
        yield return gameTime.WaitForSeconds(0.15f);
        myParticles.Play();
    }

    public void Update()
    {
        myParticles.transform.position = particlePosition.position;
    }

    public void OnDisable()
    {
        StopCoroutine("DelayedOnEnable");
        myParticles.Stop();
    }
}
