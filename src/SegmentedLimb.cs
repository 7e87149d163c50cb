/*
 * Lays child transforms out as an evenly spaced chain from beginningPos toward endingPos, lifted
 * into an arch when curvedLimb is set. GetLimbs collects the children and builds a per-child arch
 * weight. LimbsUpdate repositions the chain at a rate chosen by the visualEffects setting and
 * eases the arch back in when curvedLimb turns on. On high settings, LimbsAnimation pulses each
 * segment's scale in turn. Both coroutines start in OnEnable and stop in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

public class SegmentedLimb : MonoBehaviour
{
	public Transform beginningPos;
	public Transform endingPos;
    [HideInInspector]
    public Transform[] limbs;

	private float[] curvature;

	public float curvatureOffset = 0.25f;
    public bool curvedLimb = true;

    private int i;
    private Vector3 direction;
    private float distance;

	private Tween curvatureTween;
	private float currentCurvatureOffset;

	void OnEnable()
	{
        if(limbs == null || limbs.Length == 0 || curvature == null)
        {
            GetLimbs();
        }

		StartCoroutine("LimbsUpdate");
		StartCoroutine("LimbsAnimation");
	}

	public void GetLimbs()
	{
		limbs = new Transform[transform.childCount];
        for (i = 0; i < transform.childCount; i++)
        {
            limbs[i] = transform.GetChild(i);
        }

		curvature = new float[transform.childCount];

		// Arch weights rise linearly toward 1 at the middle and fall back: 4 children give 0, 0.5,
		// 1, 0.5, and 5 give 0, 0.4, 0.8, 0.8, 0.4.
		for (i = 0; i < transform.childCount * 0.5f; i++)
		{
			curvature[i] = 1.0f / (transform.childCount * 0.5f) * i;
		}
		// Continues from where the first loop stopped, since i is a field left at the first index
		// not below half the count.
		for (; i < transform.childCount; i++)
		{
			curvature[i] = 1.0f / (transform.childCount * 0.5f) * (transform.childCount - i);
		}
	}

	public void OnDisable()
	{
        StopAllCoroutines();
    }

    IEnumerator LimbsAnimation()
    {
		yield return new WaitForSeconds(0.1f);

		if (PseudoSingleton<GlobalGraphicsSettings>.instance.visualEffects >= 3)
        {
            while (true)
            {
			    // scale limbs animation

			    for (int i = 0; i < limbs.Length; i++)
			    {
				    limbs[i].DOScale(1.5f, 0.125f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine);
				    yield return gameTime.WaitForSeconds(0.1250f);
			    }

                yield return gameTime.WaitForSeconds(0.4f);
            }
		}	
	}

    IEnumerator LimbsUpdate()
    {
        yield return new WaitForSeconds(0.1f);

        currentCurvatureOffset = curvatureOffset;

		while (true)
        {
            UpdateLimbsPosition();

            var previousCurvatureStatus = curvedLimb;

            //Amount of updates in second due to large amount of limbs on screen
            if (PseudoSingleton<GlobalGraphicsSettings>.instance.visualEffects == 1)
            {
                yield return gameTime.WaitForSeconds(0.075f);
            }
            else if (PseudoSingleton<GlobalGraphicsSettings>.instance.visualEffects == 2)
            {
                yield return gameTime.WaitForSeconds(0.025f);
            }
            else
            {
                yield return null;
            }

            // If curvedLimb turned on during the wait, the arch restarts from 0 and tweens up to
            // curvatureOffset over 0.3 seconds, replacing any running tween.
            if (curvedLimb)
            {
                if (!previousCurvatureStatus)
                {
                    currentCurvatureOffset = 0;

                    if (curvatureTween != null)
                    {
                        curvatureTween.Kill();
                    }

                    curvatureTween = DOTween.To(() => currentCurvatureOffset, x => currentCurvatureOffset = x, curvatureOffset, 0.3f).SetEase(Ease.OutSine);
                }
            }
        }
    }

	public void UpdateLimbsPosition()
	{
		if(limbs == null || limbs.Length == 0)
        {
            GetLimbs();
        }

		direction = (endingPos.position - beginningPos.position).normalized;
		distance = Vector3.Distance(endingPos.position, beginningPos.position);

		for (i = 0; i < limbs.Length; i++)
		{
			// Segment i sits i/n of the way along, so the last one stops short of endingPos: 4
			// segments over 8 units sit at 0, 2, 4 and 6.
			limbs[i].position = beginningPos.position + direction * distance / limbs.Length * i;
			if (curvedLimb)
			{
                limbs[i].position += Vector3.up * (curvature[i] * currentCurvatureOffset);
            }                       	       
		}
	}
}
