/*
 * A puzzle in which bulb buttons must be lit in a target order. OnEnable can shuffle the buttons
 * and stamps each one's pad number and targetOrderedIndex. EveryBulbLit compares every bulb's
 * myOrderIndex with its target. A match shows green, saves the flag and sends the message; a
 * mismatch resets the static BulbButton.orderIndex, turns the bulbs off and shows red. When the
 * saved flag is already present, DelayedOnEnable relights the bulbs and locks them on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderedButtonsPuzzle : MonoBehaviour
{

    public List<ButtonAndPad> buttons = new List<ButtonAndPad>();
    public Sprite[] numberedPadsSprite;

    public bool randomOrder = true;

    public GameObject messageReciever;

    public string message;

    public bool showTutorial;

    public string puzzleSolvedData;

    public bool disableBulbsIfSolved;

    /// <summary>
    /// Counts failed attempts; the tutorial fires only on exactly the second one.
    /// </summary>
    int timesWrong;

    public GameObject bunnyPortrait;

    public void OnEnable()
    {
        if (randomOrder)
        {
            // The shuffle empties the old list, so the field is replaced by the result.
            // numberedPadsSprite needs at least buttons.Count entries. For example, a shuffle to
            // [C,A,B] gives C sprite 0 and target 0, and A sprite 1 and target 1.
            buttons = shuffleButtonList(buttons);

            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i] != null)
                {
                    if (buttons[i].myPad != null)
                    {
                        buttons[i].myPad.sprite = numberedPadsSprite[i];
                    }
                    if (buttons[i].myButton != null)
                    {
                        buttons[i].myButton.targetOrderedIndex = i;
                    }
                }
            }
        }

        StartCoroutine("DelayedOnEnable");
    }

    IEnumerator DelayedOnEnable()
    {
        yield return gameTime.WaitForSeconds(.4f);
        // If the slot already holds the solved flag, every bulb is lit and cannot be turned off.
        // With disableBulbsIfSolved, the bulbs are also moved 1000 units up.
        if (!string.IsNullOrEmpty(puzzleSolvedData) && GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].dataStrings.Contains(puzzleSolvedData))
        {
            foreach (BulbButton mybulb in BulbButton.bulbList)
            {
                mybulb.TurnOnBulb();
                mybulb.canBeTurnedOff = false;
            }

            MakeBulbsDestroyable();

            if (disableBulbsIfSolved)
            {
                foreach (BulbButton mybulb in BulbButton.bulbList)
                {
                    mybulb.transform.position += Vector3.up * 1000;
                }
            }
        }
    }
    public void EveryBulbLit()
    {
        foreach (BulbButton mybulb in BulbButton.bulbList)
        {
            // One mismatched bulb fails the whole attempt; an empty bulbList counts as correct.
            if (mybulb.myOrderIndex != mybulb.targetOrderedIndex)
            {
                WrongBulbOrder();
                return;
            }
        }

        CorrectBulbOrder();
    }

    public void CorrectBulbOrder()
    {
        PlayBulbColors(Color.green);
        AudioController.Play("event:/level/puzzleSolved");
        if (!string.IsNullOrEmpty(puzzleSolvedData))
        {
            // The flag added here is what DelayedOnEnable looks for on later enables.
            GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].dataStrings.Add(puzzleSolvedData);
        }
        messageReciever.SendMessage(message, SendMessageOptions.DontRequireReceiver);

        MakeBulbsDestroyable();
    }

    public void MakeBulbsDestroyable()
    {
        foreach (BulbButton mybulb in BulbButton.bulbList)
        {
            // Only bulbs whose enemy hit box has a CollisionTrigger change: the trigger is enabled
            // and the box collider size doubled.
            if (((BulbButton)mybulb).myEnemyHitBox.GetComponent<CollisionTrigger>() != null)
            {
                ((BulbButton)mybulb).myEnemyHitBox.GetComponent<CollisionTrigger>().enabled = true;
                ((BulbButton)mybulb).myEnemyHitBox.GetComponent<BoxCollider2D>().size *= 2;
            }
        }
    }

    public void WrongBulbOrder()
    {
        timesWrong++;
        AudioController.Play(GlobalGameManager.instance.gameSounds.negativeSound);
        // The tutorial needs showTutorial, the "Iris" data string and exactly the second failure.
        if (timesWrong == 2 && showTutorial && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            StartCoroutine("TutorialCoroutine");
        }
        // Resets the shared press counter, so the next lit bulb counts as first again.
        BulbButton.orderIndex = 0;
        foreach (BulbButton mybulb in BulbButton.bulbList)
        {
            mybulb.TurnOffBulb();
        }
        PlayBulbColors(Color.red);
    }

    IEnumerator TutorialCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        // Players are stopped and the cutscene flag is held for the two dialogue lines, then
        // cleared.
        PlayersManager.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "ButtonOrderTutorial", gameObject, PortraitType.LeftPortrait, bunnyPortrait, "Neutral", true));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "ButtonOrderTutorial2", gameObject, PortraitType.LeftPortrait, bunnyPortrait, "Idle", true));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        PlayerInfo.cutscene = false;
    }

    public void PlayBulbColors(Color targetColor)
    {
        foreach (BulbButton mybulb in BulbButton.bulbList)
        {
            mybulb.PlayBulbColor(targetColor);
        }
    }

    /// <summary>
    /// Picks a random remaining index each pass and moves that item across, giving a random
    /// permutation. For example, from [A,B,C], picking 1 takes B and leaves [A,C]. The input list
    /// ends empty.
    /// </summary>
    public List<ButtonAndPad> shuffleButtonList(List<ButtonAndPad> originalList)
    {

        List<ButtonAndPad> toBeReturned = new List<ButtonAndPad>();

        while (originalList.Count > 0)
        {
            int chosenIndex = UnityEngine.Random.Range(0, originalList.Count);
            toBeReturned.Add(originalList[chosenIndex]);
            originalList.RemoveAt(chosenIndex);
        }

        return toBeReturned;
    }
}
[System.Serializable]
public class ButtonAndPad
{
    /// <summary>
    /// Either member may be null; OnEnable skips the missing one.
    /// </summary>
    public BulbButton myButton;
    public SpriteRenderer myPad;
}
