/*
 * Cycles a level's wind through the directions in windOrder, holding each for the
 * waitAfterEachWind entry at the same index. A camera-attached particle system shows the current
 * wind. Each step writes the direction to LevelController and calls SetCorrectWindParticle. That
 * method tweens LevelController's wind strength to 0 for MIDDLE or to windStrength otherwise,
 * moves the emitter and eases the particle velocity with two coroutines. Because both arrays are
 * read by the same index, waitAfterEachWind needs at least as many entries as windOrder.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class WindController : MonoBehaviour
{
    public float windStrength = 222;
    public ParticleSystem particles;
    public AxisDirections[] windOrder;
    public float[] waitAfterEachWind;

    Tween windStrengthTween;

    IEnumerator Start()
    {
        // Parented to the camera and placed 70 units ahead on z, so the particles follow the view.
        transform.parent = PseudoSingleton<CameraSystem>.instance.transform;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.forward * 70;
        var velModule = particles.velocityOverLifetime;
        velModule.xMultiplier = 0f;
        velModule.yMultiplier = 0f;
        // Strength above 400 roughly doubles emission: 30 instead of 15 when calm, and 70 instead
        // of 40 while blowing.
        if (windStrength > 400)
        {
            particles.emissionRate = 30f;
        }
        else
        {
            particles.emissionRate = 15f;
        }
        yield return gameTime.WaitForSeconds(0.2f);
        particles.gameObject.SetActive(true);
        while (true)
        {
            for (int i = 0; i < windOrder.Length; i++)
            {
                PseudoSingleton<LevelController>.instance.windDirection = windOrder[i];
                SetCorrectWindParticle();
                yield return gameTime.WaitForSeconds(waitAfterEachWind[i]);
            }
        }
    }

    public void SetCorrectWindParticle()
    {
        // Killing the previous tween keeps two tweens from writing windStrength at once when the
        // direction changes within 1.5 seconds.
        if (windStrengthTween != null)
        {
            windStrengthTween.Kill();
        }
        if (PseudoSingleton<LevelController>.instance.windDirection == AxisDirections.MIDDLE)
        {
            particles.transform.localPosition = new Vector3(0, 13.5f, 0);
            if (windStrength > 400)
            {
                particles.emissionRate = 30f;
            }
            else
            {
                particles.emissionRate = 15f;
            }
            StartCoroutine(ChangeVelX(0f));
            StartCoroutine(ChangeVelY(0f));
            windStrengthTween = DOTween.To(() => PseudoSingleton<LevelController>.instance.windStrength, x => PseudoSingleton<LevelController>.instance.windStrength = x, 0f, 1.5f).SetEase(Ease.OutSine);
            return;
        }
        windStrengthTween = DOTween.To(() => PseudoSingleton<LevelController>.instance.windStrength, x => PseudoSingleton<LevelController>.instance.windStrength = x, windStrength, 1.5f).SetEase(Ease.OutSine);
        float mult = 1;
        // mult is -1 for LEFT and 1 for any other direction. For LEFT the emitter sits at x 32.5
        // and particles move at -35; otherwise it sits at x -32.5 and they move at 35. In both
        // cases they fall at -9.
        if (PseudoSingleton<LevelController>.instance.windDirection == AxisDirections.LEFT)
        {
            mult = -1f;
        }
        if (windStrength > 400)
        {
            particles.emissionRate = 70f;
        }
        else
        {
            particles.emissionRate = 40f;
        }
        particles.transform.localPosition = new Vector3(32.5f * -mult, 13.5f, 0);
        StartCoroutine(ChangeVelX(35f * mult));
        StartCoroutine(ChangeVelY(-9f));
    }
    IEnumerator ChangeVelX(float target)
    {
        var velModule = particles.velocityOverLifetime;
        // Moves at most 40 units per second of frame time and stops once within 0.1 of the target.
        while (Mathf.Abs(velModule.xMultiplier - target) > 0.1f)
        {
            velModule.x = Mathf.MoveTowards(velModule.xMultiplier, target, Time.deltaTime * 40);
            yield return null;
        }
        yield break;
    }
    IEnumerator ChangeVelY(float target)
    {
        var velModule = particles.velocityOverLifetime;
        while (Mathf.Abs(velModule.yMultiplier - target) > 0.1f)
        {
            velModule.yMultiplier = Mathf.MoveTowards(velModule.yMultiplier, target, Time.deltaTime * 40);
            yield return null;
        }
        yield break;
    }
}
