/*
 * Moves a platform back and forth between its starting local position and destinyPos with a
 * bouncing DOTween. Each call to EyeButtonHit or IndependentBulbLit flips the target. Once more
 * than 2 seconds have passed since scene load, a move plays alternating rising and lowering
 * sounds. With playCutscene, the move runs as a frozen-time cutscene instead.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class TriggerPlatform : MonoBehaviour {
    public Vector3 destinyPos;
    private Vector3 originalPos;
    /// <summary>
    /// Starts at Vector3.zero, so the first flip targets destinyPos unless destinyPos is zero.
    /// </summary>
    private Vector3 currentTargetPos;
    public float duration;

    public bool startPressed;
    public bool playCutscene;
    public Tween currentTween;
    /// <summary>
    /// Alternates the sounds: false plays rising next, true plays lowering.
    /// </summary>
    private bool alreadyPlayedSound;
    public float cameraSpeed = 26f;
    public Transform cameraTarget;
    public void Start()
    {
        if(GetComponent<ElevatedGround>() != null)
        {
            GetComponent<ElevatedGround>().movableGround = true;
        }
        originalPos = transform.localPosition;
        // A pre-pressed platform moves to destinyPos in 0.1 s.
        if (startPressed)
        {
            AnimatePlatform(0.1f);
        }
    }
    public void EyeButtonHit()
    {
        AnimatePlatform(duration);
    }
    public void IndependentBulbLit()
    {
        AnimatePlatform(duration);
    }
    public void AnimatePlatform(float animationDuration)
    {
        if (currentTargetPos == destinyPos)
        {
            currentTargetPos = originalPos;
        }
        else
        {
            currentTargetPos = destinyPos;
        }
        // Within the first 2 seconds after scene load, the platform just tweens, with no sound or
        // cutscene.
        if (gameTime.timeSinceSceneLoad > 2)
        {
            if(playCutscene)
            {
                // Cutscene always moves to destinyPos, even though currentTargetPos has already
                // flipped.
                StartCoroutine(Cutscene());
                return;
            }
            else if (alreadyPlayedSound)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformLowering);
                alreadyPlayedSound = false;
            }
            else
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformRising);
                alreadyPlayedSound = true;
            }
        }
        // Kills any running tween so two moves never fight over the position.
        transform.DOKill();
        currentTween = transform.DOLocalMove(currentTargetPos, animationDuration).SetEase(Ease.OutBounce);
    }
    private IEnumerator Cutscene()
    {
        AudioController.Play("event:/level/puzzleSolved");
        yield return gameTime.IndependentWaitSeconds(0.2f);
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;
        // Time is frozen, so the tweens below use SetUpdate(true) to run on unscaled time.
        Time.timeScale = 0;
        // When global light alpha is 1 or more, a dialogue is shown instead of the camera pan.
        if (WorldLightController.globalLightColor.a >= 1)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DarkRoomTween", "1", gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            transform.DOKill();
            currentTween = transform.DOLocalMove(destinyPos, duration).SetEase(Ease.OutBounce).SetUpdate(true);
        }
        else
        {
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
            Vector3 newPosition = cameraTarget.position;
            newPosition = PseudoSingleton<CameraSystem>.instance.ClampPosition(newPosition);
            newPosition.z = PseudoSingleton<CameraSystem>.instance.myTransform.position.z;
            float distance = Vector3.Distance(originalCameraPosition, newPosition);
            // A 13-unit pan at the default speed of 26 takes 0.5 s; the return pan reuses the same
            // time.
            float time = distance / cameraSpeed;
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(newPosition, time).SetEase(Ease.OutBounce).SetUpdate(true);
            yield return gameTime.IndependentWaitSeconds(time);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformRising);
            transform.DOKill();
            currentTween = transform.DOLocalMove(destinyPos, duration).SetEase(Ease.OutBounce).SetUpdate(true);
            yield return gameTime.IndependentWaitSeconds(duration);
            // The return pan is started without waiting, so time scale and camera control are
            // restored while it is still moving.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalCameraPosition, time).SetEase(Ease.OutBounce).SetUpdate(true);
        }
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        Time.timeScale = 1;
    }
}
