/*
 * Plays the upgrade animation in a popup: smoke and a start sound for up to 1.05 seconds of
 * unscaled time, then the ending sounds and the item reveal, then closes itself through
 * PopupManager. The shop calls ApplyItem right after adding the popup, which puts the item's menu
 * icon on every weapon icon renderer.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class UpgradeWeaponAnimationPopup : MonoBehaviour
{
    public SpriteRenderer[] weaponIcons;

    public GameObject craftingSmokes;
    public GameObject itemAppear;
    [EventRef] public string goodCraftStart;
    [EventRef] public string goodCraftEnding;
    [EventRef] public string enemyAppearSound;

    public void ApplyItem(string itemName)
    {
        foreach (SpriteRenderer currentRenderer in weaponIcons)
        {
            currentRenderer.sprite = PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemMenuIcon;
        }
    }


    private IEnumerator Start()
    {
        AudioController.Play(goodCraftStart);
        // Unscaled time keeps this timer running while the game is paused.
        float endingTime = Time.unscaledTime + 1.05f;
        bool skipped = false;
        bool releasedEveryButton = false;

        craftingSmokes.gameObject.SetActive(true);

        while (Time.unscaledTime < endingTime)
        {
            // A skip counts only after both the confirm and skip buttons have been seen released,
            // so the press that confirmed the purchase does not skip at once.
            if (!PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButton() &&
                !PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
            {
                releasedEveryButton = true;
            }

            if (releasedEveryButton)
            {
                if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButton() ||
                    PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
                {
                    skipped = true;
                    break;
                }
            }

            yield return null;
        }


        AudioController.Play(enemyAppearSound, 0.7f, 0.8f);
        AudioController.Play(goodCraftEnding);
        craftingSmokes.gameObject.SetActive(false);
        itemAppear.gameObject.SetActive(true);


        // A skipped animation stops the start sound and waits 0.75 seconds instead of 1.75 before
        // closing.
        if (skipped)
        {
            AudioController.Stop(goodCraftStart);
            yield return gameTime.IndependentWaitSeconds(0.75);
        }
        else
        {
            yield return gameTime.IndependentWaitSeconds(1.75);
        }

        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }
}
