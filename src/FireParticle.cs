/*
 * Stops the attached `ParticleSystem` after a delay measured with `gameTime`, started through
 * `StopParticles`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireParticle : MonoBehaviour
{
    public void StopParticles(float time)
    {
        StartCoroutine("StopParticlesCoroutine", time);
    }

    IEnumerator StopParticlesCoroutine(float time)
    {
        yield return gameTime.WaitForSeconds(time);
        this.GetComponent<ParticleSystem>().Stop();
    }
}
