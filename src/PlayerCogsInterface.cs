/*
 * Slides a HUD label showing the player's cog count onto the screen, updates the number, then
 * slides it away. The coroutine waits while the game is paused, checking every 0.4 seconds. It
 * first shows the count minus one, then the real count a second later, so a freshly gained cog
 * appears to tick up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerCogsInterface : PseudoSingleton<PlayerCogsInterface> {

    RectTransform myTransform;
    
    public void ShowPlayerCogs() {
        myTransform = GetComponent<RectTransform>();
        
        // Killing running tweens and coroutines first lets a repeat call restart the sequence
        // instead of overlapping it.
        myTransform.DOKill();
        StopAllCoroutines();
        StartCoroutine("PlayerCogsCoroutine");
    }

    IEnumerator PlayerCogsCoroutine() { 
        while(gameTime.paused){
            yield return gameTime.IndependentWaitSeconds(0.4f);
        }

        // Only x is animated; the current y is kept for every position set below.
        float targetY = myTransform.anchoredPosition.y;
        myTransform.anchoredPosition = Vector2.right * 2 + Vector2.up * targetY;

        GetComponent<FText>().text = "% "+ (GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].currentStats.playerCogs-1);
        GetComponent<FText>().ApplyText();

        myTransform.DOAnchorPos(Vector2.right*2+Vector2.up*targetY, 0.5f).SetUpdate(true).SetEase(Ease.OutSine);
        
        yield return gameTime.IndependentWaitSeconds(1);

        GetComponent<FText>().text = "% "+ GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].currentStats.playerCogs;
        GetComponent<FText>().ApplyText();

        yield return gameTime.IndependentWaitSeconds(1);

        // Moving to x = -48 takes the label back off its shown spot at x = 2.
        myTransform.DOAnchorPos(Vector2.right * -48 + Vector2.up * targetY, 0.5f).SetUpdate(true).SetEase(Ease.OutSine);

    }
}
