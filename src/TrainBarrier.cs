/*
 * Drives a barrier that toggles between on (collider enabled, blocking) and off. SetStatus plays
 * the matching animations and shadow tween for turnedOn. EyeButtonHit flips the state, either
 * directly or through a short camera cutscene. With saveAndKeepOpen, a hit records a per-scene
 * flag, and Start then forces the barrier off on later loads.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class TrainBarrier : MonoBehaviour
{
    public bool turnedOn;
    public SpriteAnimator barrierAnimator;
    public SpriteAnimator lightsAnimator;
    public Transform shadow;
    public BoxCollider2D boxCollider;
    public bool cutscene;
    public bool saveAndKeepOpen;
    bool duringCutscene;

    [FMODUnity.EventRef]
    public string barrierSound;

    public void Start()
    {
        // A saved flag only ever turns the barrier off. It never forces it on.
        if (saveAndKeepOpen)
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetDataString()))
                turnedOn = false;

        // Start passes false so the barrier sound does not play when the room loads.
        SetStatus(false);
    }

    public void SetStatus(bool playSound = true)
    {
        if (playSound)
            AudioController.Play(barrierSound);

        if (turnedOn)
            TurnOn();
        else
            TurnOff();
    }

    public string GetDataString()
    {
        // Save key is the object name, the scene name and "Open!", e.g. "Barrier" + "Room1" gives
        // "BarrierRoom1Open!".
        return gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName + "Open!";
    }

    public void EyeButtonHit()
    {
        // The flag is recorded on every hit, including one ignored because a cutscene is already
        // running.
        if (saveAndKeepOpen)
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetDataString()))
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(GetDataString());

        if (cutscene)
        {
            // Hits arriving while BarrierCutscene runs are dropped, so one cutscene can't overlap
            // another.
            if (duringCutscene)
                return;

            StartCoroutine("BarrierCutscene");
        }
        else
        {
            turnedOn = !turnedOn;
            SetStatus(true);
        }
    }

    IEnumerator BarrierCutscene()
    {
        duringCutscene = true;
        yield return gameTime.WaitForSeconds(0.3f);
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        // The camera moves to the barrier's position with z pulled back by 15, over the same 0.5 s
        // the next wait covers.
        PseudoSingleton<CameraSystem>.instance.transform.DOMove(barrierAnimator.transform.position + Vector3.forward * -15, 0.5f);

        yield return gameTime.WaitForSeconds(0.5f);
        turnedOn = !turnedOn;
        SetStatus(true);
        // The 0.6 s wait matches the shadow's 0.6 s scale tween in TurnOn/TurnOff before control
        // returns to the player.
        yield return gameTime.WaitForSeconds(0.6f);

        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        duringCutscene = false;
    }

    public void TurnOn()
    {
        barrierAnimator.PlayAnimationOnce("BarrierOn");
        lightsAnimator.PlayAnimationLoop("LightsOn");
        // Killing the running shadow tween first keeps a rapid toggle from leaving two scale
        // tweens fighting over the same transform.
        shadow.DOKill();
        shadow.DOScaleY(1f, 0.6f).SetEase(Ease.OutBounce);
        boxCollider.enabled = true;
    }

    public void TurnOff()
    {
        barrierAnimator.PlayAnimationOnce("BarrierOff");
        lightsAnimator.PlayAnimationLoop("LightsOff");
        shadow.DOKill();
        shadow.DOScaleY(0f, 0.6f).SetEase(Ease.OutBounce);
        boxCollider.enabled = false;
    }
}
