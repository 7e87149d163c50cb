/*
 * Runs a looping conveyor-belt scene. After `delay`, it checks the player's `lavaOn` flag; if the
 * flag is off, it hides both heads, stops the wheels and ends. Otherwise the belt tweens start and
 * each loop pass does the same steps: the robot moves in, the arm lowers, and belts and wheels
 * pause while the hand and head animators spin. The finished head is then shown and the arm rises.
 * Belts are paused and resumed with DOTween calls on their transforms, and wheels through each
 * `Rotate`'s `speed`.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FireMechaConveyourBelt : MonoBehaviour
{
    public Transform machineArmPivot;
    public SpriteAnimator machineHandAnimator;
    public SpriteAnimator headAnimator;

    public GameObject headToActivate;

    public float machineArmHighestPos;
    public float machineArmMediumPos;
    public float machineArmHeadPos;

    public TweenPosition topBelt, bottomBelt, robotMovement;
    public Rotate[] wheels;

    public GameObject headSmoke;

    public float delay;
    public float durationMultiplier = 1.0f;

    IEnumerator Start()
    {
        // The durations are scaled in place before anything plays, so every later wait built from
        // `robotMovement.duration` uses the scaled value.
        topBelt.duration *= durationMultiplier;
        bottomBelt.duration *= durationMultiplier;
        robotMovement.duration *= durationMultiplier;

        yield return gameTime.WaitForSeconds(delay);

        if(!Helpers.instance.GetPlayerData().lavaOn)
        {
            headToActivate.gameObject.SetActive(false);
            headAnimator.gameObject.SetActive(false);
            PauseWheels();
            yield break;
        }

        topBelt.PlayTween();
        bottomBelt.PlayTween();

        while (true)
        {
            robotMovement.PlayTween();
            ResumeBelt();
            ResumeWheels();
            headToActivate.gameObject.SetActive(false);
            yield return null;

            // The arm starts descending 30% into the robot tween and takes the other 70%. For
            // example, with a duration of 2 it starts at 0.6s and lands at 2.0s. The wait loop
            // below covers any time the robot tween still has left.
            yield return gameTime.WaitForSeconds(robotMovement.duration * 0.3f);
            headAnimator.gameObject.SetActive(true);
            // This kills the previous pass's upward arm tween, so two Y moves don't run on the
            // pivot at once.
            machineArmPivot.transform.DOKill();
            machineArmPivot.DOLocalMoveY(machineArmMediumPos, robotMovement.duration * 0.7f).SetEase(Ease.OutBack);
            yield return gameTime.WaitForSeconds(robotMovement.duration * 0.7f);
            while (robotMovement.myTween.IsPlaying())
            {
                yield return null;
            }

            PauseBelt();
            PauseWheels();
            StartCoroutine(headAnimator.PlayAnimation("RotationLoop", 2, 0, 0.3f));

            machineArmPivot.DOLocalMoveY(machineArmHeadPos, 0.25f).SetEase(Ease.Linear).OnComplete(ActivateHeadSmoke);
            // The head animator coroutine was started with the same arguments, so waiting on the
            // hand keeps both spins in step.
            yield return machineHandAnimator.PlayAnimation("RotationLoop", 2, 0, 0.3f);

            headAnimator.PlayAnimationOnce("Idle");
            machineHandAnimator.PlayAnimationOnce("Idle");

            yield return gameTime.WaitForSeconds(0.3f);

            machineHandAnimator.PlayAnimationOnce("Open");
            headAnimator.gameObject.SetActive(false);
            headToActivate.gameObject.SetActive(true);
            // The arm rises to 1 unit above `machineArmHighestPos` over 1 second. If that move is
            // still running when the next pass starts, the next pass's `DOKill` stops it.
            machineArmPivot.DOLocalMoveY(machineArmHighestPos + 1.0f, 1).SetEase(Ease.InSine);

            yield return gameTime.WaitForSeconds(0.5f);
        }
    }

    public void ActivateHeadSmoke()
    {
        headSmoke.gameObject.SetActive(true);

    }

    public void PauseBelt()
    {
        topBelt.transform.DOPause();
        bottomBelt.transform.DOPause();
    }

    public void ResumeBelt()
    {
        topBelt.transform.DOPlay();
        bottomBelt.transform.DOPlay();
    }

    public void PauseWheels()
    {
        foreach(Rotate rot in wheels)
        {
            rot.speed = 0;
        }
    }
    public void ResumeWheels()
    {
        foreach (Rotate rot in wheels)
        {
            // 300 is the running wheel speed; `PauseWheels` sets it back to 0.
            rot.speed = 300;
        }
    }
}
