/*
 * Shows this component's text on a single in-game text object shared through PopupManager, and
 * keeps that object at this object's position every frame. Disabling this component hides the
 * shared object again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShowInGameText : MonoBehaviour
{
    public string text;

    public void OnEnable()
    {
        StartCoroutine("ShowTextCoroutine");
    }

    IEnumerator ShowTextCoroutine()
    {
        FText targetText = PopupManager.instance.neutralInGameText.GetComponent<FText>();
        // Text is typed at 0.0075 seconds per character, unless a GymMinigame instance exists, in
        // which case it appears at once.
        if (GymMinigame.instance == null)
        {
            targetText.timeBetweenChars = 0.0075f;
            targetText.descriptionWaitTime = true;
        }
        else
        {
            targetText.timeBetweenChars = 0f;
            targetText.descriptionWaitTime = false;
        }
        targetText.text = this.text;
        targetText.originalText = "";
        targetText.gameObject.SetActive(true);
        targetText.ApplyText();

        // The loop has no exit, so it keeps following this object until the coroutine is stopped.
        while (true)
        {
            targetText.transform.position = this.transform.position;
            yield return null;
        }
    }

    public void OnDisable()
    {
        PopupManager.instance.neutralInGameText.GetComponent<FText>().gameObject.SetActive(false);
    }
}
