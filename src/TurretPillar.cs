/*
 * Fires homing laser balls at the nearest player on a fixed cycle. Enabling the object starts
 * TurretPillarCoroutine, which waits delay once and then, every interval seconds, starts LaserFire
 * if the hand sprite is on camera. LaserFire grows the charge ball and runs LaserAimLine alongside
 * it to keep the aim line on the player. It then flickers and spawns a pooled EnemyLaser
 * projectile aimed at that player. The aim coroutine's handle is kept in laserAimLineCoroutine so
 * that LaserFire can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TurretPillar : MonoBehaviour
{
    public ElevatedGround myElevatedGround;
    public float delay;
    public float interval = 4f;
    public LineRenderer laserAimLine;
    public GameObject ballSprite;
    public SpriteAnimator handAnimator;

    [FMODUnity.EventRef]
    public string preFireSound;

    Coroutine laserAimLineCoroutine;

    public void OnEnable()
    {
        StartCoroutine("TurretPillarCoroutine");
    }

    IEnumerator TurretPillarCoroutine()
    {
        handAnimator.PlayAnimationLoop("Idle");
        laserAimLine.enabled = false;
        ballSprite.gameObject.SetActive(false);

        // Initial delay
        yield return gameTime.WaitForSeconds(delay);

        while (true)
        {
            yield return gameTime.WaitForSeconds(interval);

            // Only fire if the hand sprite is visible on camera
            if (handAnimator.mySpriteRenderer.isVisible)
            {
                // LaserFire is not awaited. One run takes about 2.36 s (0.3 + 0.75 + 0.66 + 0.15 +
                // 0.5), so with the default interval of 4 the runs do not overlap.
                StartCoroutine("LaserFire");
            }
        }
    }

    IEnumerator LaserFire()
    {
        // The target is chosen once per shot, so the aim line and the projectile both follow this
        // same player even if another player comes closer.
        SortingObject nearestPlayer = PseudoSingleton<Helpers>.instance
            .GetNearestPlayer(transform.position).myCharacter.myPhysics;

        handAnimator.PlayAnimationLoop("Charging");
        ballSprite.gameObject.SetActive(true);
        ballSprite.transform.localScale = Vector3.zero;
        ballSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        yield return gameTime.WaitForSeconds(0.3f);

        laserAimLineCoroutine = StartCoroutine(LaserAimLine(nearestPlayer));
        yield return new WaitForSeconds(0.75f);

        // Ten red/white flickers of 0.066 s each, about 0.66 s in all; the sound plays on the odd
        // passes, five times.
        for (int i = 0; i < 10; i++)
        {
            handAnimator.mySpriteRenderer.color = Color.red;
            laserAimLine.enabled = false;
            yield return new WaitForSeconds(0.033f);

            handAnimator.mySpriteRenderer.color = Color.white;
            laserAimLine.enabled = true;
            yield return new WaitForSeconds(0.033f);

            if (i % 2 == 1)
            {
                AudioController.Play(preFireSound, 1, 1);
            }
        }

        // The aim line stops tracking here but stays visible until it is switched off after the
        // shot, because the last flicker pass left it enabled.
        StopCoroutine(laserAimLineCoroutine);
        ballSprite.gameObject.SetActive(false);

        SortingObject myBall = ObjectPoolManager.instance.ActivateSortingObjectPool("EnemyLaser", false, null, false);
        myBall.transform.position = transform.position + Vector3.up * 0.1f;
        myBall.GetComponent<LaserBallProjectile>().startingHeight = 0.66f;
        myBall.GetComponent<LaserBallProjectile>().target = nearestPlayer;
        myBall.GetComponent<LaserBallProjectile>().speed = 35;
        myBall.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(0.15f);

        myElevatedGround.ignoreWhenCheckingGround = true;
        laserAimLine.enabled = false;
        yield return gameTime.WaitForSeconds(0.5);
        myElevatedGround.ignoreWhenCheckingGround = false;
        handAnimator.PlayAnimationLoop("Idle");
    }

    IEnumerator LaserAimLine(SortingObject nearestPlayer)
    {
        laserAimLine.enabled = true;
        laserAimLine.SetPosition(0, ballSprite.transform.position);

        while (true)
        {
            laserAimLine.SetPosition(1, nearestPlayer.objectSprite.transform.position + Vector3.up * 0.5f);
            // When the player is higher on screen than the turret, the line is drawn behind it
            // (order -1); otherwise it is drawn in front (1).
            if (nearestPlayer.objectSprite.transform.position.y > transform.position.y)
            {
                laserAimLine.sortingOrder = -1;
            }
            else
            {
                laserAimLine.sortingOrder = 1;
            }
            yield return null;
        }
    }
}
