/*
 * Plays a timed crafting sequence each time the object is enabled. The idle spiders swap for smoke
 * while the start sound plays three times, then the smoke clears, the spiders return and the chip
 * reward appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using DG.Tweening;
using XInputDotNetPure;
using TMPro;

public class ChipCopyRoomEnding : MonoBehaviour
{
    public GameObject idleSpiders;
    public GameObject smokes;

    public GameObject chipReward;

    [EventRef]
    public string goodCraftStart;
    [EventRef]
    public string goodCraftEnding;

    [EventRef]
    public string enemyAppearSound;

    public void OnEnable()
    {
        // Started by string name, so StopCoroutine("AnimationCoroutine") can cancel it.
        StartCoroutine("AnimationCoroutine");
    }

    IEnumerator AnimationCoroutine()
    {
        // The waits run on gameTime and total 2.75 + 0.7 + 0.7 + 1.1 = 5.25 seconds before the
        // reward shows.
        yield return gameTime.WaitForSeconds(2.75f);
        idleSpiders.gameObject.SetActive(false);
        smokes.gameObject.SetActive(true);
        // The third argument steps 1, 1.1 and 1.2 across the three plays.
        AudioController.Play(goodCraftStart, 1f, 1f);
        yield return gameTime.WaitForSeconds(0.7f);
        AudioController.Play(goodCraftStart, 1f, 1.1f);
        yield return gameTime.WaitForSeconds(0.7f);
        AudioController.Play(goodCraftStart, 1f, 1.2f);
        yield return gameTime.WaitForSeconds(1.1f);
        // The start sound is stopped before the ending sounds play.
        AudioController.Stop(goodCraftStart);
        AudioController.Play(enemyAppearSound, 0.7f, 0.8f);
        AudioController.Play(goodCraftEnding, 1f, 1f);
        smokes.gameObject.SetActive(false);
        idleSpiders.gameObject.SetActive(true);
        chipReward.gameObject.SetActive(true);
    }
}
