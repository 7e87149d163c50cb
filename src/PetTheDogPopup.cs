/*
 * Plays a greeting sound for the pet in dogID, then gives control back when the popup is closed.
 * Start runs as a coroutine. After a one-second gameTime.IndependentWaitSeconds wait, it plays two
 * sounds for IDs 0 to 4. The dogs play the same bark twice with a short gap, and the cat plays a
 * bark and then a purr. ClosePopup undoes the popup's hold on the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PetTheDogPopup : MonoBehaviour
{
    public int dogID;

    public System.Collections.IEnumerator Start()
    {
        // An ID outside 0 to 4 plays nothing after this wait.
        yield return gameTime.IndependentWaitSeconds(1);
        if ((this.dogID == 0))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shibaBark, 1.4f, 1);
            yield return gameTime.IndependentWaitSeconds(0.27f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shibaBark, 1.4f, 1);
        }
        if ((this.dogID == 1))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.stBernardBark, 1.5f, 1);
            yield return gameTime.IndependentWaitSeconds(0.35f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.stBernardBark, 1.5f, 1);
        }
        if ((this.dogID == 2))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dobermanBark, 1.5f, 1);
            yield return gameTime.IndependentWaitSeconds(0.35f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dobermanBark, 1.5f, 1);
        }
        if ((this.dogID == 3))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.poodleBark, 1.4f, 1);
            yield return gameTime.IndependentWaitSeconds(0.27f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.poodleBark, 1.4f, 1);
        }
        if ((this.dogID == 4))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.catBark, 1.3f, 1);
            yield return gameTime.IndependentWaitSeconds(0.20f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.catPurr, 1.4f, 1);
        }
    }

    /// <summary>
    /// Closes through PopupManager, unpauses gameTime, clears the cutscene flag and reactivates
    /// IngameInputPopupManager's object. These steps restore play after the popup.
    /// </summary>
    public void ClosePopup()
    {
        PseudoSingleton<PopupManager>.instance.ClosePopup();
        gameTime.unpauseGame();
        PlayerInfo.cutscene = false;
        IngameInputPopupManager.instance.activateObject(true);
    }
}
