/*
 * A collectable ball that a player picks up by touching it. A collision from a character on layer
 * 10 runs ItemCollected, which shows a popup, drops coins, plays two sounds, blanks the player's
 * ball record, then shrinks the shadow for 0.4 seconds and deactivates the object. The
 * alreadyCollected flag blocks a second pickup during that fade, and OnEnable clears it so a
 * re-enabled ball can be collected again. Animate is a separate entry that reveals the ball with a
 * scale-in pop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;

public class ParafusoBallCollectable : MonoBehaviour {
	public int value;
	public GameObject parafusoCollectedAnimation;
	public GameObject popupPrefab;
    public GameObject parafusoSprite;
    bool alreadyCollected = false;

    public void OnCollisionEnter2D(Collision2D hit) {
        if (alreadyCollected)
            return;

        if (hit.transform.gameObject.layer == 10 && hit.transform.GetComponent<BasicCharacterCollider>() != null) {
            ItemCollected(hit.transform.GetComponent<BasicCharacterCollider>().myController.myInfo);
        }
    }

    public void OnEnable() {
        alreadyCollected = false;
    }

    /// <summary>
    /// A dead character cannot collect; the flag stays false so a later touch still works.
    /// </summary>
    public void ItemCollected(PlayerInfo myPlayer) {
        if (myPlayer.myCharacter.dead)
            return;

		alreadyCollected = true;

        GameObject popup = Instantiate(popupPrefab, PopupManager.instance.transform.parent); ;
        popup.transform.localScale = Vector3.one;
        popup.transform.localPosition = Vector3.zero;

        // Turning the collider off stops further collisions while the fade coroutine runs.
        GetComponent<BoxCollider2D>().enabled = false;

        parafusoCollectedAnimation.gameObject.SetActive(true);
        Helpers.instance.DropCoins(value);
        AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle);
        AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollected, 1.5f);
        // Replaces the player's stored ball data with an empty record: blank strings, a zero
        // vector and zero.
        myPlayer.currentPlayerStats.parafusoBallData = new ParafusoBallData("", "", Vector3.zero, 0);
        StartCoroutine("Disable");

    }

    IEnumerator Disable() {
        GetComponent<SortingObject>().shadowSprite.transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack);
        yield return gameTime.WaitForSeconds(0.4f);
        gameObject.SetActive(false);
    }

    public void Animate() {
        GetComponent<SortingGroup>().sortingOrder = 23;
        GetComponent<BoxCollider2D>().enabled = false;
        gameObject.SetActive(true);
        parafusoSprite.gameObject.SetActive(true);
        GetComponent<SortingObject>().objectSprite.transform.localScale = Vector3.zero;
        // SetUpdate(true) makes the pop run on unscaled time, so it plays even while time is
        // paused.
        GetComponent<SortingObject>().objectSprite.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetUpdate(true);
    }

}
