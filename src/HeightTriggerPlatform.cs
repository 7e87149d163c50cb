/*
 * Toggles a platform between its starting height and targetHeight on each hit. EyeButtonHit marks
 * the ground as movable and calls AnimatePlatform, which flips the target and alternates between
 * the rising and lowering sounds. It then tweens the sprite and ElevatedGround.height together and
 * starts a check that, for `duration` seconds, stops any hookshot-climbing player who overlaps the
 * platform while below its height.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class HeightTriggerPlatform : MonoBehaviour {
    public float duration;
    public float targetHeight;
    public ElevatedGround myElevatedGround;
    public Transform sprite;

    /// <summary>
    /// Read from myElevatedGround in Start; it stays 0 if no ground is assigned.
    /// </summary>
    private float originalHeight;
    private float currentTarget;
    public Tween heightTween;
    /// <summary>
    /// When false the next hit plays the rising sound, when true the lowering sound, and the value
    /// flips each call.
    /// </summary>
    private bool alreadyPlayedSound;

    public void Start()
    {
        if (myElevatedGround != null)
        {
            originalHeight = myElevatedGround.height;
        }
        currentTarget = originalHeight;
    }

    public void EyeButtonHit()
    {
        if (GetComponent<ElevatedGround>() != null)
        {
            GetComponent<ElevatedGround>().movableGround = true;
        }

        AnimatePlatform(duration);
    }

    public void AnimatePlatform(float animationDuration)
    {
        // Exact equality holds because currentTarget only ever takes these two values; with
        // original 0 and target 2, successive hits go 2, 0, 2.
        if (currentTarget == originalHeight)
        {
            currentTarget = targetHeight;
        }
        else
        {
            currentTarget = originalHeight;
        }

        if (alreadyPlayedSound)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformLowering, 1f, 1f);
            alreadyPlayedSound = false;
        }
        else
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformRising, 1f, 1f);
            alreadyPlayedSound = true;
        }

        //ANIMATE
        sprite.DOKill();
        // The sprite's local y is the target height plus Zsize, so a target of 2 with Zsize 1
        // gives y = 3; local x is kept and z is set to 0.
        sprite.DOLocalMove(new Vector3(sprite.transform.localPosition.x, currentTarget + myElevatedGround.Zsize, 0), animationDuration).SetEase(Ease.OutSine);

        // The previous height tween is killed so two tweens never write to height at once.
        if (heightTween != null) {
            heightTween.Kill();
        }
        heightTween = DOTween.To(() => myElevatedGround.height, x => myElevatedGround.height = x, currentTarget, animationDuration)
        .SetEase(Ease.OutSine);

        // Each hit starts another check, so rapid hits can leave several running at once.
        StartCoroutine("PlayerPlatformCheck");
    }


    IEnumerator PlayerPlatformCheck()
    {
        // Uses `duration` rather than animationDuration and checks every 0.1 s of gameTime.
        float endTime = Time.time + duration;

        while(Time.time < endTime)
        {
            // Checks player objects 0 and 1; only players whose physics height is below the
            // platform's current height are affected.
            for (int i = 0; i < 2; i++)
            {
                if (GetComponent<BoxCollider2D>().OverlapPoint(PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.position))
                {
                    Debug.Log("Overlapped");
                    if (PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter != null)
                    {
                        if (PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter.myPhysics.globalHeight < myElevatedGround.height)
                        {
                            Debug.Log("Under the platform");
                            if (PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter.hookshotClimbing)
                            {
                                Debug.Log("Stopped");
                                PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter.StopAllStatus(true, true, true, true);
                            }
                        }
                    }
                }
            }

            yield return gameTime.WaitForSeconds(.1f);
        }
    }
}
