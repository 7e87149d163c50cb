/*
 * Keeps a firefly particle system fixed 15 units in front of the camera view. When trails are
 * enabled, it clears and stops the system, turns off prewarm, sets the trail material, and
 * restarts it after 0.3 s. For night-only fireflies, emission is switched on or off every 8
 * seconds to match the day stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireflyParticles : MonoBehaviour
{
    //Fireflies only activate at night.
    public bool onlyActivateAtNight = true;

    ParticleSystem myParticles;

    void Start()
    {
        // Parenting to the camera view makes the particles follow the view.
        transform.parent = PseudoSingleton<CameraSystem>.instance.cameraView.transform;
        transform.localPosition = Vector3.forward * 15;

        myParticles = GetComponent<ParticleSystem>();

        if (myParticles.trails.enabled)
        {
            var main = myParticles.main;
            main.prewarm = false;

            myParticles.Clear();
            myParticles.Stop();

            myParticles.GetComponent<ParticleSystemRenderer>().trailMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;

            StartCoroutine("WaitAndPlay");
        }

        if (onlyActivateAtNight)
        {
            StartCoroutine("CheckFireflies");
        }
    }

    IEnumerator WaitAndPlay()
    {
        yield return gameTime.WaitForSeconds(0.3f);
        myParticles.Play();
    }

    IEnumerator CheckFireflies()
    {
        while(true)
        {
            if(PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night)
            {
                var emission = myParticles.emission;
                emission.enabled = true;
            }
            else
            {
                var emission = myParticles.emission;
                emission.enabled = false;
            }
            // Because of this interval, a change of day stage can take up to 8 seconds to show.
            yield return gameTime.WaitForSeconds(8);
        }
    }
}
