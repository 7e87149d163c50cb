/*
 * Shakes two egg transforms alternately forever, waiting a random one to three seconds before each
 * shake, which tilts the egg and then swings it back several times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EggAnimation : MonoBehaviour
{
    public Transform egg1;
    public Transform egg2;

    IEnumerator Start()
    {
        while (true)
        {
            yield return gameTime.WaitForSeconds(1 + UnityEngine.Random.value * 2);
            ShakeEgg(egg1);
            yield return gameTime.WaitForSeconds(1 + UnityEngine.Random.value * 2);
            ShakeEgg(egg2);
        }
        
    }

    public void ShakeEgg(Transform egg)
    {
        Sequence shake = DOTween.Sequence();
        shake.Append(egg.DORotate(Vector3.forward * 2.5f, 0.1f).SetEase(Ease.OutBack));
        // Integer Random.Range excludes 4, so this swing plays 5 to 8 times.
        shake.Append(egg.DORotate(Vector3.forward * -2.5f, 0.1f).SetLoops(5 + Mathf.FloorToInt(UnityEngine.Random.Range(0, 4))).SetEase(Ease.OutBack));
    }
}
