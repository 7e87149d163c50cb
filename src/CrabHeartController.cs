/*
 * Makes a heart target pulse, registers it for auto-aim while enabled, and plays a hit sound that
 * depends on the hit type. Disabling unregisters it, removes the hit handler and turns the smoke
 * on.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CrabHeartController : MonoBehaviour
{
    public GameObject heartSmokes;
    public EnemyHitBox myHitBox;

    public void TweenAnimation()
    {
        // Scales to 1.2 over 0.75 s and back, looping forever, for a 1.5 s pulse.
        transform.DOScale(1.2f, 0.75f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
    }

    public void OnDisable()
    {
        heartSmokes.gameObject.SetActive(true);
        PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(GetComponent<SortingObject>());
        myHitBox.hitDelegate -= GotHit;
    }

    public void OnEnable()
    {
        // The hitbox is fetched from the first child on each enable, and OnDisable unsubscribes
        // from that same hitbox.
        myHitBox = transform.GetChild(0).GetComponent<EnemyHitBox>();
        PseudoSingleton<LevelController>.instance.autoAimTargets.Add(GetComponent<SortingObject>());
        myHitBox.hitDelegate += GotHit;
    }

    public void GotHit(Atributes hitter)
    {
        // Small bullets use the bullet sound; every other hit type uses the sword sound.
        if (hitter.myType == HitObjectType.SmallBullet)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitByBullet, 1f, 1f);
        }
        else
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitBySword, 1f, 1f);
        }
    }
}
