/*
 * Drives one card: it routes clicks to placing, tributing, sub-selecting or attacking, and it
 * animates turning the card between its face and its back. OnClick reads the card's flags
 * (cardHighlighted, opponentCard, cardOnHand, alreadyAttacked) and the modes of the shared
 * CardGamePopup to pick one action per click. HighlightToTribute subscribes CheckTributes to
 * OnCardSubSelection, so every later SubSelected call re-runs the tribute count until
 * CancelHighlight unsubscribes it. The spin coroutines store the coroutines they start in
 * coroutineList, which CancelRotation and ShowBackFace stop before they reset the face panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class CardController : CardBaseSelector {
    public Transform spriteParent;
    public bool cardOnHand = true;
    public bool cardHighlighted = false;
    public bool cardSubselected = false;
    public bool cardOnField = false;
    public GameObject subSelectionOutline;
    public CardFieldSlot currentSlot;
    public bool opponentCard = false;
    public int previousHandIndex;
    public bool alreadyAttacked = false;
    public int level;
    /// <summary>
    /// Shared by all cards; CancelHighlight sets it to 0.3 s past the current time when a card goes
    /// back to the hand.
    /// </summary>
    public static float prohibitRotationOnSelectionUntil;
    public RectTransform cardSideLeft;
    public RectTransform spritesParent;
    public RectTransform cardBack;
    public RectTransform cardSideRight1;
    public RectTransform cardSideRight2;
    public RectTransform cardSideRight3;
    public RectTransform cardSideRight4;
    public RectTransform cardSideRight5;
    public RectTransform cardSideRight6;
    public RectTransform cardSideRight7;
    public Image cardFaceLightning;
    /// <summary>
    /// Replaced by a new array at the start of each spin; CancelRotation and ShowBackFace stop each
    /// non-null entry.
    /// </summary>
    private Coroutine[] coroutineList;




    /// <summary>
    /// Fills the shared popup's info labels, then refreshes them with UpdateInfoLabels once all are
    /// set. Only the tribute count comes from this card's level; every other value is fixed text.
    /// </summary>
    public override void ShowInfoText()
    {
        CardGamePopup.instance.cardName.text = "Archer";

        CardGamePopup.instance.cardDescription.text = "";
        CardGamePopup.instance.cardDescription.text += "Requires " + level.ToString() + " tribute. \n";

        CardGamePopup.instance.cardDescription.text += "[attack] 3 [stamina] 2 \n";
        CardGamePopup.instance.cardDescription.text += "[attack] 1 [stamina] 1";

        CardGamePopup.instance.cardHealth.text = "Health: 3";
        CardGamePopup.instance.cardChipSlots.text = "Chip Slots: 2";
        CardGamePopup.instance.cardType.text = "Type: Junk/Grass";

        UpdateInfoLabels();
        return;
    }

    /// <summary>
    /// Base handling runs first, then the flags and popup modes below choose a single outcome for
    /// this click.
    /// </summary>
    public override void OnClick()
    {
        base.OnClick();

        if (cardHighlighted) { //Still selected, but it's being highlighted to be selected
            return;
        }
        else { //Already selected and waiting for an action (set on field/ use an attack)
            //Opponent's card
            if (opponentCard)
            {
                // An opponent's card only reacts in sub-selection mode, where it toggles its
                // sub-selection. This is checked before ignorePlayerInput, so it toggles even
                // while player input is ignored.
                if (CardGamePopup.instance.subSelectionMode)
                {
                    if (!cardSubselected)
                    {
                        SubSelected();
                    }
                    else
                    {
                        CancelSubSelection();
                    }
                }
                return;
            }

            if (CardGamePopup.instance.ignorePlayerInput)
            {
                return;
            }

            //If this is the player's card and they're trying to attack
            if (!opponentCard && CardGamePopup.instance.checkingForAttackTarget)
            {
                // While an attack target is being chosen, clicking one of the player's own cards
                // only plays the negative menu sound.
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
                return;
            }

            //Show set info
            if (cardOnHand)
            {
                //Check if player has enough stamina to even play this card
                if (level > CardGamePopup.instance.playersInterface[0].currentStamina)
                {
                    // For example, level 3 with 2 stamina left shakes the bar instead of
                    // highlighting, while level 2 with 2 stamina passes.
                    CardGamePopup.instance.playersInterface[0].NotEnoughStamina();
                }
                else
                {
                    HighlightToSet();
                }
            }
            else
            {
                // A card already on the field toggles its sub-selection in this mode, as an
                // opponent's card does.
                if (CardGamePopup.instance.subSelectionMode)
                {
                    if (!cardSubselected)
                    {
                        SubSelected();
                    }
                    else
                    {
                        CancelSubSelection();
                    }
                }
                else
                {
                    // The attack popup opens only while no card is highlighted for placement;
                    // otherwise the click does nothing.
                    if (CardGamePopup.instance.highlightedCard == null) 
                    {
                        // The flag stays set until ResetAttackStatus clears it.
                        if (alreadyAttacked)
                        {
                            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
                        }
                        else
                        {
                            // The moves are rebuilt on each click: move 0 deals 1 attack for 1
                            // stamina, and move 1 deals 2 attack for 3 stamina. The popup checks
                            // stamina when one is chosen.
                            UnsightedCardMove[] moves = new UnsightedCardMove[2]; //Unsighted cards only have two moves
                            moves[0] = new UnsightedCardMove();
                            moves[1] = new UnsightedCardMove();
                            moves[0].attack = 1;
                            moves[0].stamina = 1;
                            moves[1].attack = 2;
                            moves[1].stamina = 3;

                            CardGamePopup.instance.ShowAttackPopup(moves, this);
                        }
                    }
                }
            }          
        }
    }


    /// <summary>
    /// Adds this card to the shared list before raising OnCardSubSelection, so a subscribed
    /// CheckTributes sees this card as the last entry.
    /// </summary>
    public void SubSelected() {
        cardSubselected = true;
        subSelectionOutline.gameObject.SetActive(true);
        // OnClick calls this only when cardSubselected is false, so repeated clicks never add the
        // card twice.
        CardGamePopup.instance.subSelectedCards.Add(this);
        if(CardGamePopup.instance.OnCardSubSelection != null)
        {
            CardGamePopup.instance.OnCardSubSelection.Invoke();
        }
    }

    /// <summary>
    /// Raises no event, so deselecting a card does not re-run CheckTributes.
    /// </summary>
    public void CancelSubSelection() {
        if (CardGamePopup.instance.subSelectedCards.Contains(this))
        {
            CardGamePopup.instance.subSelectedCards.Remove(this);
        }
        cardSubselected = false;
        subSelectionOutline.gameObject.SetActive(false);
    }

    /// <summary>
    /// Marks the card as waiting for a field slot. With a controller, the first empty slot is
    /// pre-selected. The hand is re-laid out and the player's slots are highlighted, and a later
    /// click on an empty player slot places the card.
    /// </summary>
    public void HighlightToSet() {
        if (!CardGamePopup.instance.usingMouse) {
            CardGamePopup.instance.SelectFirstEmptySlot();
        }

        cardHighlighted = true;
        CardGamePopup.instance.HighlightCard(this);

        CardGameMessageWindow.instance.ShowMessage("Select a field slot", true);
        CardHandController.instance.CalculateTargetPositions();
        CardHandController.instance.MoveCardsToPositions();

        CardGamePopup.instance.HighlightPlayerSlots();
    }

    /// <summary>
    /// Like HighlightToSet, but it asks for tributes: it enters sub-selection mode and hooks
    /// CheckTributes to each sub-selection. CancelHighlight must run to unhook it.
    /// </summary>
    public void HighlightToTribute() {
        if (!CardGamePopup.instance.usingMouse) {
            CardGamePopup.instance.playerFieldSlots[0].Selected();
        }

        cardHighlighted = true;
        CardGamePopup.instance.HighlightCard(this);

        CardGameMessageWindow.instance.ShowMessage("Tributes needed: " + level.ToString(), true);
        CardHandController.instance.CalculateTargetPositions();
        CardHandController.instance.MoveCardsToPositions();

        CardGamePopup.instance.EnterSubSelectionMode();
        Debug.Log("Added to delegate " + gameObject.name);
        // A second call before CancelHighlight subscribes the handler again, so CheckTributes
        // would run twice per sub-selection.
        CardGamePopup.instance.OnCardSubSelection += CheckTributes;        
    }

    /// <summary>
    /// Counts the sub-selected cards. Once the count reaches level, it tributes them all and places
    /// this card in the slot of the last card picked. For example, at level 2 the first pick gives
    /// a count of 1 and nothing happens; the second pick tributes both cards and uses the second
    /// card's slot.
    /// </summary>
    public void CheckTributes() {
        Debug.Log("checking tributes");
        // Read before any tributing; the list is non-empty when this is raised from SubSelected,
        // which adds first.
        CardController mainCard = CardGamePopup.instance.subSelectedCards[CardGamePopup.instance.subSelectedCards.Count - 1].GetComponent<CardController>();
        int amount = 0;
        foreach (CardController crd in CardGamePopup.instance.subSelectedCards) {
            amount++;
        }
        if(amount >= level) {
            foreach(CardController card in CardGamePopup.instance.subSelectedCards) {
                CardGamePopup.instance.TributeCard(card);
            }
            CardGamePopup.instance.InsertCardAtSlot(this, mainCard.currentSlot);
        }
    }

    /// <summary>
    /// Undoes either kind of highlight: it drops the tribute handler, leaves sub-selection mode,
    /// clears the popup's highlighted card and slot highlights, and returns a hand card to its
    /// place.
    /// </summary>
    public void CancelHighlight() {
        // The handler is removed only while the event has at least one subscriber.
        if (CardGamePopup.instance.OnCardSubSelection != null)
        {
            Debug.Log("Removed from delegate " + gameObject.name);
            CardGamePopup.instance.OnCardSubSelection -= CheckTributes;
        }
        CardGamePopup.instance.ExitSubSelectionMode();

        cardHighlighted = false;
        CardGamePopup.instance.highlightedCard = null;
        if(cardOnHand) {
            transform.parent = CardHandController.instance.transform;
            // Restores the card's earlier position in the hand order before the layout is
            // recomputed.
            transform.SetSiblingIndex(previousHandIndex);
            CardHandController.instance.CalculateTargetPositions();
            CardHandController.instance.MoveCardsToPositions();
            prohibitRotationOnSelectionUntil = Time.time + 0.3f;
        }
        CardGamePopup.instance.CancelAllHighlightedSlots();
    }

    /// <summary>
    /// Stops a spin at any point. It halts the stored coroutines and then every coroutine on this
    /// component, kills the panel tweens and hides the side and back panels. The front face goes
    /// back to full scale at the centre with the lightning overlay transparent.
    /// </summary>
    public void CancelRotation() {

        if (coroutineList != null)
        {
            for (int i = 0; i < coroutineList.Length; i++)
            {
                if (coroutineList[i] != null)
                {
                    StopCoroutine(coroutineList[i]);
                }
            }
        }

        // This also stops any other coroutine running on this component, not only the spin.
        StopAllCoroutines();
        CancelTweens(cardSideLeft);
        CancelTweens(cardBack);
        CancelTweens(cardSideRight1);
        CancelTweens(cardSideRight2);
        CancelTweens(cardSideRight3);
        CancelTweens(cardSideRight4);
        CancelTweens(cardSideRight5);
        CancelTweens(cardSideRight6);
        CancelTweens(cardSideRight7);
        cardFaceLightning.DOKill();
        cardFaceLightning.color = new Color(0, 0, 0, 0);
        spritesParent.DOKill();
        spritesParent.anchoredPosition = Vector3.zero;
        spritesParent.localScale = Vector3.one;

    }

    /// <summary>
    /// Runs the same reset as CancelRotation, then leaves the card showing its back without any
    /// animation.
    /// </summary>
    public void ShowBackFace() { 
    
        if (coroutineList != null)
        {
            for (int i = 0; i < coroutineList.Length; i++)
            {
                if (coroutineList[i] != null)
                {
                    StopCoroutine(coroutineList[i]);
                }
            }
        }

        StopAllCoroutines();
        CancelTweens(cardSideLeft);
        CancelTweens(cardBack);
        CancelTweens(cardSideRight1);
        CancelTweens(cardSideRight2);
        CancelTweens(cardSideRight3);
        CancelTweens(cardSideRight4);
        CancelTweens(cardSideRight5);
        CancelTweens(cardSideRight6);
        CancelTweens(cardSideRight7);
        cardFaceLightning.DOKill();
        cardFaceLightning.color = new Color(0, 0, 0, 0);
        spritesParent.DOKill();
        spritesParent.anchoredPosition = Vector3.zero;
        spritesParent.localScale = Vector3.one;

        // Replaces the scale reset just above, so the front face stays collapsed to zero width.
        spritesParent.localScale = new Vector3(0, 1, 1);
        cardBack.localPosition = Vector3.zero;
        cardBack.localScale = Vector3.one;
        cardBack.gameObject.SetActive(true);

    }

    /// <summary>
    /// Kills the panel's tweens and deactivates it.
    /// </summary>
    public void CancelTweens(RectTransform target) {
        target.DOKill();
        target.gameObject.SetActive(false);
    }

    /// <summary>
    /// Dims the face with a half-transparent black overlay and sets the flag that OnClick checks
    /// before it opens the attack popup.
    /// </summary>
    public void CardAlreadyAttacked() {
        cardFaceLightning.gameObject.SetActive(true);
        cardFaceLightning.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        alreadyAttacked = true;
    }

    public void ResetAttackStatus() {
        cardFaceLightning.gameObject.SetActive(false);
        alreadyAttacked = false;
    }

    #region CardRotation

    /// <summary>
    /// Turns the card from face to back. At time 0 the left strip and the front face start; at 25%
    /// of spinDuration the back face grows; at 50% the seven right strips start, with radii from 21
    /// down to 15. For example, with spinDuration 1 the front collapses in 0.125 s, each strip
    /// takes 0.5 s, and the coroutine ends at 1.0 s.
    /// </summary>
    public IEnumerator SpinAnimation(float spinDuration) { //Card turns around to reveal its backface
        coroutineList = new Coroutine[11];
        coroutineList[0] = StartCoroutine(RotateSideFace(cardSideLeft, spinDuration * 0.5f, 21));
        coroutineList[1] = StartCoroutine(RotateFrontFace(spritesParent, spinDuration * 0.5f));
        yield return gameTime.WaitForSeconds(spinDuration * 0.25f);
        coroutineList[2] = StartCoroutine(RotateBackFace(cardBack, spinDuration * 0.5f));
        yield return gameTime.WaitForSeconds(spinDuration * 0.25f);
        coroutineList[4] = StartCoroutine(RotateSideFace(cardSideRight1, spinDuration * 0.5f, 21));
        coroutineList[5] = StartCoroutine(RotateSideFace(cardSideRight2, spinDuration * 0.5f, 20));
        coroutineList[6] = StartCoroutine(RotateSideFace(cardSideRight3, spinDuration * 0.5f, 19));
        coroutineList[7] = StartCoroutine(RotateSideFace(cardSideRight4, spinDuration * 0.5f, 18));
        coroutineList[8] = StartCoroutine(RotateSideFace(cardSideRight5, spinDuration * 0.5f, 17));
        coroutineList[9] = StartCoroutine(RotateSideFace(cardSideRight6, spinDuration * 0.5f, 16));
        coroutineList[10] = StartCoroutine(RotateSideFace(cardSideRight7, spinDuration * 0.5f, 15));
        yield return gameTime.WaitForSeconds(spinDuration * 0.5f);
    }

    /// <summary>
    /// Same timing as SpinAnimation, but it raises the back face and the card in sibling order
    /// first and runs the strips in a different order, from cardSideRight1 through to cardSideLeft.
    /// </summary>
    public IEnumerator SpinFromBackToFace(float spinDuration) {
        coroutineList = new Coroutine[11];  
        cardBack.SetAsLastSibling();
        // GetComponentInParent checks this object before its ancestors, so the nearest
        // RectTransform on or above the card is moved to the top.
        GetComponentInParent<RectTransform>().SetAsLastSibling();
        coroutineList[0] = StartCoroutine(RotateSideFace(cardSideRight1, spinDuration * 0.5f, 21));
        coroutineList[1] = StartCoroutine(RotateFrontFace(spritesParent, spinDuration * 0.5f));
        yield return gameTime.WaitForSeconds(spinDuration * 0.25f);
        coroutineList[2] = StartCoroutine(RotateBackFace(cardBack, spinDuration * 0.5f));
        yield return gameTime.WaitForSeconds(spinDuration * 0.25f);
        coroutineList[4] = StartCoroutine(RotateSideFace(cardSideRight2, spinDuration * 0.5f, 21));
        coroutineList[5] = StartCoroutine(RotateSideFace(cardSideRight3, spinDuration * 0.5f, 20));
        coroutineList[6] = StartCoroutine(RotateSideFace(cardSideRight4, spinDuration * 0.5f, 19));
        coroutineList[7] = StartCoroutine(RotateSideFace(cardSideRight5, spinDuration * 0.5f, 18));
        coroutineList[8] = StartCoroutine(RotateSideFace(cardSideRight6, spinDuration * 0.5f, 17));
        coroutineList[9] = StartCoroutine(RotateSideFace(cardSideRight7, spinDuration * 0.5f, 16));
        coroutineList[10] = StartCoroutine(RotateSideFace(cardSideLeft, spinDuration * 0.5f, 15));
        yield return gameTime.WaitForSeconds(spinDuration * 0.5f);
    }

    /// <summary>
    /// Widens the strip to 21 wide while sliding it left by rotationRadius, then narrows it to zero
    /// width while sliding it back to x 0, each half linear over time/2. For example, time 0.5 and
    /// radius 18 take 0.25 s out to x -18 and 0.25 s back.
    /// </summary>
    private IEnumerator RotateSideFace(RectTransform face, float time, float rotationRadius) {
        //Expand and contract this side to simulate rotation
        Sequence seq1 = DOTween.Sequence();
        // Height stays 31 in both halves; only the width changes.
        seq1.Append(face.DOSizeDelta(new Vector2(21, 31), time * 0.5f).SetEase(Ease.Linear))
        .Join(face.DOLocalMoveX(-rotationRadius, time * 0.5f).SetEase(Ease.Linear));

        Sequence seq2 = DOTween.Sequence();
        seq2.Append(face.DOSizeDelta(new Vector2(0, 31), time * 0.5f).SetEase(Ease.Linear))
        .Join(face.DOLocalMoveX(0, time * 0.5f).SetEase(Ease.Linear));

        Sequence seq = DOTween.Sequence();
        seq.Append(seq1).Append(seq2);
        yield return seq.WaitForCompletion();
        yield return null;
    }

    /// <summary>
    /// Squeezes the front face to zero X scale in a quarter of time while fading the lightning
    /// overlay to white at 0.8 alpha over the same span.
    /// </summary>
    private IEnumerator RotateFrontFace(RectTransform face, float time) {
        //Contract front face
        Sequence seq = DOTween.Sequence();
        seq.Append(face.DOScaleX(0, time * 0.25f).SetEase(Ease.Linear)).Join(cardFaceLightning.DOColor(new Color(1, 1, 1, 0.8f), time * 0.25f));
        yield return seq.WaitForCompletion();
        yield return null;
    }

    private IEnumerator RotateBackFace(RectTransform face, float time) {
        // The scale is set before activation, so the back face appears at zero width and then
        // grows to full X scale in a quarter of time.
        face.localScale = new Vector3(0, 1, 1);
        face.gameObject.SetActive(true);

        Sequence seq = DOTween.Sequence();
        seq.Append(face.DOScaleX(1, time * 0.25f).SetEase(Ease.Linear));
        yield return seq.WaitForCompletion();
        yield return null;
    }

    #endregion
}
