/*
 * Runs a two-player card match. Start resets both players' stats and launches GameCoroutine, which
 * deals the opening hands and then alternates PlayerTurn and OpponentTurn. CheckInputs, started in
 * OnEnable, polls controller buttons and axes each frame to move the selection and activate cards.
 * The player's turn lasts until EndTurn clears playerTurn, while the opponent's turn is scripted
 * to hit empty player slots with fixed 1-cost moves. An attack is set up by SelectAttackTarget,
 * which stores the move and attacker and subscribes AttackTargetChosen to OnCardSubSelection;
 * CardAttack then plays the hit and applies the stamina and life changes. The shared flags
 * ignorePlayerInput and playingAnimation gate input during draws, animations and the opponent's
 * turn.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardGamePopup : PseudoSingleton<CardGamePopup>
{
    public RectTransform cardSelection;
    public FText cardName;
    public FText cardDescription;
    public FText cardType;
    public FText cardChipSlots;
    public FText cardHealth;
    public Transform highlightContainer;
    public CardController highlightedCard;
    public bool subSelectionMode;
    /// <summary>
    /// Cards picked while in sub-selection mode. AttackTargetChosen reads element 0 as the attack
    /// target, and ExitSubSelectionMode empties the list.
    /// </summary>
    public List<CardController> subSelectedCards;
    public GameObject cardPrefab;
    public Transform drawCardOrigin;
    /// <summary>
    /// Slots that ShowHighlightedSlots lights up. Each Highlight method replaces this list rather
    /// than adding to it.
    /// </summary>
    public List<CardBaseSlot> highlightedSlots;
    public CardFieldSlot[] playerFieldSlots;
    public CardFieldSlot[] opponentFieldSlots;
    public CardGameAttackPopup attackPopup;
    /// <summary>
    /// When false, controller navigation is in use, and several methods then preselect a card or
    /// slot so navigation has a starting point.
    /// </summary>
    public bool usingMouse;
    public bool popupActive;
    public CardGamePlayerInterface[] playersInterface;
    public GameObject endTurnButton;
    public bool playerTurn;
    public bool opponentTurn;
    /// <summary>
    /// Blocks EndTurn. It is raised during the opening draw, during attack animations and for the
    /// whole opponent turn.
    /// </summary>
    public bool ignorePlayerInput;
    public bool playingAnimation;
    public FText damageText;
    /// <summary>
    /// While true, the cancel button aborts attack targeting instead of dropping the card
    /// highlight.
    /// </summary>
    public bool checkingForAttackTarget;

    public void OnEnable()
    {
        // Starts in mouse mode. CheckInputs is started by its name, so it can only be stopped by
        // name or by StopAllCoroutines.
        usingMouse = true;
        PlayersManager.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;
        StartCoroutine("CheckInputs");
        CameraSystem.instance.scriptedMovement = true;
    }


    /// <summary>
    /// Move and attacker saved by SelectAttackTarget for the later AttackTargetChosen or
    /// AttackDirectly calls. Inside CardAttack, the parameter with the same name hides this field.
    /// </summary>
    private UnsightedCardMove lastSelectedMove;
    private CardController attackingCard;
    public GameObject hitParticle;
    // Start is called before the first frame update
    void Start()
    {
        // Stats are reset before the game loop starts, so the first stamina fill begins from zero.
        SetBaseStats();
        StartCoroutine(GameCoroutine());
    }

    /// <summary>
    /// Moves the selection frame onto the slot.
    /// </summary>
    public void MoveCardSelectionTo(CardBaseSlot slot)
    {
        cardSelection.position = slot.transform.position;
    }

    /// <summary>
    /// Puts the card from the hand onto the field slot; both keep a reference to each other.
    /// </summary>
    public void InsertCardAtSlot(CardController card, CardFieldSlot slot)
    {
        // Reparenting comes first, so the card already sits under the slot in the hierarchy while
        // the 0.3 s tween slides it into place.
        card.transform.SetParent(slot.transform);
        card.transform.DOMove(slot.transform.position, 0.3f).SetEase(Ease.OutSine);
        card.cardOnHand = false;
        card.cardOnField = true;
        card.currentSlot = slot;
        slot.currentCardOnThisField = card;
    }

    public void SetBaseStats()
    {
        for (int i = 0; i < playersInterface.Length; i++)
        {
            // Each player starts at 20 life with current and maximum stamina at 0. Both displays
            // are then refreshed so the bars match these values.
            playersInterface[i].currentLife = 20;
            playersInterface[i].currentStamina = 0;
            playersInterface[i].maxStamina = 0;
            playersInterface[i].ShowCurrentLife();
            playersInterface[i].ShowCurrentStamina();
        }
    }

    public IEnumerator GameCoroutine()
    {
        // Input stays blocked through the opening draw. PlayerTurn releases it once the turn's own
        // card has been drawn.
        ignorePlayerInput = true;
        yield return FirstDraw();

        // The loop has no exit of its own: turns alternate until the coroutine is stopped, for
        // example when the object is disabled.
        while (true)
        {
            yield return PlayerTurn();
            yield return OpponentTurn();

        }

    }

    public IEnumerator FirstDraw()
    {
        yield return gameTime.WaitForSeconds(0.2f);
        // Five rounds, each dealing one card to each side and then waiting 0.2 s, so the deal
        // takes about 1.2 s counting the first wait.
        for (int i = 0; i < 5; i++)
        {
            CardHandController.instance.DrawCard();
            OpponentCardHandController.instance.DrawCard();
            yield return gameTime.WaitForSeconds(0.2f);
        }
    }

    public IEnumerator PlayerTurn()
    {
        yield return CardGameTurnMessage.instance.ShowMessageCoroutine("Your Turn!");
        // Show end button
        ShowEndTurnButton();

        // EndTurn clears this flag, and the wait loop below holds the turn open until it does.
        playerTurn = true;
        yield return playersInterface[0].FillStaminaBar();
        yield return gameTime.WaitForSeconds(0.15f);
        CardHandController.instance.DrawCard();
        yield return gameTime.WaitForSeconds(0.4f);
        ignorePlayerInput = false;

        // With a controller, the first hand card is preselected so navigation has a starting
        // point.
        if (usingMouse == false)
        {
            CardHandController.instance.SelectFirstCard();
        }

        while (playerTurn == true)
        {
            yield return null;
        }

        // Cards on both fields are cleared of their attacked state, and input is blocked before
        // the opponent moves.
        ClearAllCardAttackStatus();
        ignorePlayerInput = true;
    }


    public void EndTurn()
    {
        // Ignored while input is blocked, so the turn cannot end mid-draw or mid-animation.
        if (ignorePlayerInput == true)
        {
            return;
        }
        playerTurn = false;
        HideEndTurnButton();
    }

    IEnumerator OpponentTurn()
    {
        yield return CardGameTurnMessage.instance.ShowMessageCoroutine("Opponent's Turn!");
        opponentTurn = true;
        yield return playersInterface[1].FillStaminaBar();
        yield return gameTime.WaitForSeconds(0.15f);
        OpponentCardHandController.instance.DrawCard();

        yield return gameTime.WaitForSeconds(0.5f);

        // Each pass attacks the first empty player slot with a fixed move that costs 1 stamina and
        // deals 1. The loop needs more than 1 stamina and an empty player slot, so
        // FindEmptySlot(0) finds a slot here. Stamina left at exactly 1 goes to the card-set step
        // below.
        while (playersInterface[1].currentStamina > 1 && TheresEmptySlots(0))
        {

            CardController card = GetOpponentCardThatHaventAttacked();
            if (card == null)
            {
                // With no card left able to attack, the attack loop ends and the turn continues
                // to the card set, the final wait, the attack-status reset and opponentTurn = false.
                break;
            }
            UnsightedCardMove move = new UnsightedCardMove();
            move.stamina = 1;
            move.attack = 1;
            yield return CardAttack(card, FindEmptySlot(0), move);
            // A 0.3 s pause between attacks; CardAttack has already waited out its own animation.
            yield return gameTime.WaitForSeconds(0.25f + 0.05f);
        }
        // A card is set only when exactly 1 stamina remains and the opponent's own field has an
        // empty slot.
        if (playersInterface[1].currentStamina == 1 && TheresEmptySlots(1))
        {
            OpponentCardHandController.instance.SetCard();
            yield return gameTime.WaitForSeconds(0.5f);
        }
        yield return gameTime.WaitForSeconds(0.5f);
        ClearAllCardAttackStatus();
        opponentTurn = false;

    }

    /// <summary>
    /// Scans the slots in order and returns the first card on the field that hasn't attacked, or
    /// null when none is left. That null ends the opponent's attack loop.
    /// </summary>
    public CardController GetOpponentCardThatHaventAttacked()
    {
        for (int i = 0; i < opponentFieldSlots.Length; i++)
        {
            if (opponentFieldSlots[i].currentCardOnThisField != null)
            {
                if (opponentFieldSlots[i].currentCardOnThisField.alreadyAttacked == false)
                {
                    return opponentFieldSlots[i].currentCardOnThisField;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Both fields are reset, whichever side's turn just ended.
    /// </summary>
    public void ClearAllCardAttackStatus()
    {
        for (int i = 0; i < opponentFieldSlots.Length; i++)
        {
            if (opponentFieldSlots[i].currentCardOnThisField != null)
            {
                opponentFieldSlots[i].currentCardOnThisField.ResetAttackStatus();
            }
        }

        for (int i = 0; i < playerFieldSlots.Length; i++)
        {
            if (playerFieldSlots[i].currentCardOnThisField != null)
            {
                playerFieldSlots[i].currentCardOnThisField.ResetAttackStatus();
            }
        }
    }

    /// <summary>
    /// Slides the button to x 62 and keeps its y, while ShowEndTurnButton uses x -62. It also
    /// clears the event system's current selection.
    /// </summary>
    public void HideEndTurnButton()
    {
        float yPos = endTurnButton.GetComponent<RectTransform>().anchoredPosition.y;
        endTurnButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(62, yPos), 0.3f);

        TEventSystem.instance.DeselectCurrentObject();
    }
    public void ShowEndTurnButton()
    {
        float yPos = endTurnButton.GetComponent<RectTransform>().anchoredPosition.y;
        endTurnButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-62, yPos), 0.3f);
    }

    #region Selection
    /// <summary>
    /// Parks the selection frame under this popup, kills its tweens, hides the image on the
    /// grandchild and clears its particles. The child indices must match the frame's layout.
    /// </summary>
    public void HideSelection()
    {
        CardGamePopup.instance.cardSelection.transform.parent = CardGamePopup.instance.transform;
        CardGamePopup.instance.cardSelection.GetComponent<RectTransform>().DOKill(false);
        CardGamePopup.instance.cardSelection.transform.GetChild(0).transform.GetChild(1).GetComponent<Image>().enabled = false;
        CardGamePopup.instance.cardSelection.transform.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().Clear();
    }
    #endregion

    #region Attack Popup
    public void ShowAttackPopup(UnsightedCardMove[] moves, CardController card)
    {
        attackPopup.ShowPopup(moves, card);
    }
    #endregion

    #region
    public void SelectAttackTarget(UnsightedCardMove move, CardController currentCard)
    {
        // The end-turn button stays hidden while a target is chosen; CancelAttackTarget shows it
        // again.
        HideEndTurnButton();
        lastSelectedMove = move;
        attackingCard = currentCard;

        // With a controller, the first opponent slot is preselected as the starting target.
        if (CardGamePopup.instance.usingMouse == false)
        {
            CardGamePopup.instance.opponentFieldSlots[0].Selected(true);
        }

        CardGameMessageWindow.instance.ShowMessage("Select an Attack Target - "+  move.GetMoveString(), false);
        CardGamePopup.instance.EnterSubSelectionMode();
        // Subscribed here and removed in CancelAttackTarget, so a sub-selection made while
        // targeting starts the attack.
        CardGamePopup.instance.OnCardSubSelection += AttackTargetChosen;
        CardGamePopup.instance.HighlightOpponentSlots();

        // Hearts mark empty opponent slots, where a hit in CardAttack takes life from the player
        // instead of striking a card.
        ShowOpponentFieldHearts();

        checkingForAttackTarget = true;
    }

    public void ShowOpponentFieldHearts()
    {
        foreach (var slot in opponentFieldSlots)
        {
            if(slot.currentCardOnThisField == null)
            {
                slot.ShowHeartIcon();
            }
        }
    }

    public void ShowDamageText(string text, Vector3 position)
    {
        damageText.transform.position = position;
        // Turning the object off and on again re-runs its enable callbacks, so the text restarts
        // for each hit.
        damageText.gameObject.SetActive(false);
        damageText.gameObject.SetActive(true);
        damageText.text = text;
        damageText.originalText = "";
        damageText.ApplyText();
    }

    public void HideAllFieldHearts()
    {
        foreach (var slot in opponentFieldSlots)
        {
            slot.HideHeartIcon();
        }
        foreach (var slot in playerFieldSlots)
        {
            slot.HideHeartIcon();
        }
    }

    public void AttackTargetChosen()
    {
        // The target is read before CancelAttackTarget runs, because that call replaces
        // subSelectedCards with an empty list.
        StartCoroutine(CardAttack(attackingCard, subSelectedCards[0].currentSlot, lastSelectedMove));
        CancelAttackTarget();

    }

    public void AttackDirectly(CardFieldSlot targetSlot)
    {
        StartCoroutine(CardAttack(attackingCard, targetSlot, lastSelectedMove));
        CancelAttackTarget();
        HideAllFieldHearts();
    }

    public void CancelAttackTarget()
    {
        CardGamePopup.instance.ExitSubSelectionMode();
        // Removing the handler keeps a later sub-selection from starting another attack with the
        // stored move.
        if (CardGamePopup.instance.OnCardSubSelection != null)
        {
            CardGamePopup.instance.OnCardSubSelection -= AttackTargetChosen;

        }
        ShowEndTurnButton();

        CardGamePopup.instance.CancelAllHighlightedSlots();
        CardGameMessageWindow.instance.HideMessage();
        checkingForAttackTarget = false;
        HideAllFieldHearts();
    }
    #endregion

    /// <summary>
    /// Charges the move's stamina, lunges the card at the target, shows the hit effects and bounces
    /// the card back. move.attack is taken from the defender's life only when the target slot is
    /// empty. For example, an opponent move with attack 1 on an empty player slot calls
    /// playersInterface[0].DepletLife(1). The target must carry a CardFieldSlot component.
    /// </summary>
    public IEnumerator CardAttack(CardController attackingCard, CardBaseSlot targetSlot,UnsightedCardMove move)
    {
        // Stamina is charged to the attacker's owner: index 1 for opponent cards and 0 for the
        // player's cards.
        if(attackingCard.opponentCard == true)
        {
            CardGamePopup.instance.playersInterface[1].DepletStamina(move.stamina);
        }
        else
        {
            CardGamePopup.instance.playersInterface[0].DepletStamina(move.stamina);
        }
        ignorePlayerInput = true;
        playingAnimation = true;
        // Set card as last child to make it go above others
        // Set target slot as first child to make it behind the card that will animate

        targetSlot.transform.SetAsFirstSibling();
        attackingCard.currentSlot.transform.SetAsLastSibling();



        // Saved so the card can return to exactly where it started.
        Vector3 cachedCardLocation = attackingCard.transform.position;
        // Card Animation Move
        attackingCard.transform.DOMove(targetSlot.GetComponent<CardFieldSlot>().slotLight.transform.position, 0.3f).SetEase(Ease.InBack);
        
        // This wait matches the 0.3 s lunge, so the effects fire on contact.
        yield return gameTime.WaitForSeconds(0.25f + 0.05f);

        // HIT EFFECT
        // Camera Shake
        // Particle Effect
        hitParticle.transform.position = attackingCard.spriteParent.transform.position;
        hitParticle.gameObject.SetActive(true);
        ShowDamageText("-" + move.attack.ToString(), hitParticle.transform.position);
        // Heart particles play for the defending side only when the hit lands on an empty slot.
        if(targetSlot.currentCardOnThisField == null)
        {
            if (targetSlot.GetComponent<CardFieldSlot>().opponentField)
            {
                playersInterface[1].heartParticles.Play();
            }
            else
            {
                playersInterface[0].heartParticles.Play();
            }
        }
        
        ShakeCamera();
        HideAllFieldHearts();

        // bounce card back
        attackingCard.transform.DOMove(cachedCardLocation, 0.6f).SetEase(Ease.OutSine);
        // Life is taken only after the 0.6 s return, so the life change follows the animation.
        yield return gameTime.WaitForSeconds(0.6f);
        // hit player with damage

        if (targetSlot.currentCardOnThisField == null)
        {
            if (targetSlot.GetComponent<CardFieldSlot>().opponentField)
            {
                playersInterface[1].DepletLife(move.attack);
            }
            else
            {
                playersInterface[0].DepletLife(move.attack);
            }
        }
        yield return gameTime.WaitForSeconds(0.2f);
        // Called after all the effects, so the card counts as having attacked only once its
        // animation is done.
        attackingCard.CardAlreadyAttacked();

        // Input is released only on the player's turn; during the opponent's turn it stays
        // blocked.
        ignorePlayerInput = opponentTurn;
        playingAnimation = false;
    }

    /// <summary>
    /// Treats child 0 as the screen root. Its tweens are killed and its position is zeroed first,
    /// so repeated shakes don't pile up offsets. The shake lasts 0.3 s with strength 10, vibrato 50
    /// and randomness 90, and RestoreScreenPosition zeroes the position again when it completes.
    /// Both players' particle objects are turned off beforehand.
    /// </summary>
    public void ShakeCamera()
    {
        playersInterface[0].particles.gameObject.SetActive(false);
        playersInterface[1].particles.gameObject.SetActive(false);
        transform.GetChild(0).DOKill(false);
        transform.GetChild(0).localPosition = Vector3.zero;

        transform.GetChild(0).DOShakePosition(0.3f, 10, 50, 90, false).OnComplete(RestoreScreenPosition);
    }

    public void RestoreScreenPosition()
    {
        transform.GetChild(0).localPosition = Vector3.zero;
    }

    public void HighlightOpponentSlots()
    {
        // A fresh list replaces the old one, so only opponent slots end up highlighted.
        highlightedSlots = new List<CardBaseSlot>();
        for (int i = 0; i < opponentFieldSlots.Length; i++)
        {
            highlightedSlots.Add(opponentFieldSlots[i]);
        }
        ShowHighlightedSlots();
    }
    public void CancelAllHighlightedSlots()
    {
        // An empty list makes ShowHighlightedSlots only clear the highlights.
        highlightedSlots = new List<CardBaseSlot>();
        ShowHighlightedSlots();
    }
    public void HighlightPlayerSlots()
    {
        highlightedSlots = new List<CardBaseSlot>();
        for (int i = 0; i < playerFieldSlots.Length; i++)
        {
            highlightedSlots.Add(playerFieldSlots[i]);
        }
        ShowHighlightedSlots();
    }

    public void ShowHighlightedSlots()
    {

        // Every slot on both fields is unhighlighted first and then only the listed slots are lit,
        // so the result depends solely on highlightedSlots.
        foreach (var item in playerFieldSlots)
        {

            item.CancelHighlight();
        }
        foreach (var item in opponentFieldSlots)
        {

            item.CancelHighlight();
        }
        foreach (var item in highlightedSlots)
        {
            item.ActivateHighlight();
        }
    }


    public void SelectFirstEmptySlot()
    {
        foreach (var item in playerFieldSlots)
        {
            if(item.currentCardOnThisField == null)
            {
                item.Selected(true);
                return;
            }
        }

        // When the player's field is full, slot 0 is selected as a fallback.
        playerFieldSlots[0].Selected(true);
    }

    #region Selection Feedback
    /// <summary>
    /// Acts only while this object is active and no popup is open. The frame glides to the button
    /// over 0.3 s, its image is hidden and child 0 tilts to 70 degrees on x, after which
    /// HideSelection parks the frame. RestoreSelectionRotation undoes the tilt.
    /// </summary>
    public void SelectedDefaultInterfaceButton(GameObject targetButton)
    {
        if (gameObject.activeInHierarchy == true && popupActive == false)
        {
            if (popupActive == false)
            {
                CardGamePopup.instance.cardSelection.DOMove(targetButton.transform.position, 0.3f);
            }
            CardGamePopup.instance.cardSelection.transform.GetChild(0).transform.GetChild(1).GetComponent<Image>().enabled = false;
            CardGamePopup.instance.cardSelection.transform.GetChild(0).DORotate(new Vector3(70, 0, 0), 0.3f).OnComplete(HideSelection);
        }
    }

    public void RestoreSelectionRotation()
    {
        CardGamePopup.instance.cardSelection.transform.GetChild(0).DORotate(new Vector3(0, 0, 0), 0.3f);
    }
#endregion


    /// <summary>
    /// Last polled interface axes, read again each frame by CheckInputs.
    /// </summary>
    float axisX;
    float axisY;
    /// <summary>
    /// Polls the first input profile every frame. Cancel aborts attack targeting or drops the
    /// highlight, confirm clicks the current CardBaseSelector, and a direction moves to that
    /// selector's neighbour. Each handled action is followed by a 0.2 s wait that acts as a repeat
    /// delay.
    /// </summary>
    public IEnumerator CheckInputs()
    {
        GameObject nextButton = null;
        CardBaseSelector targetCardComponent = null;
        while (true)
        {
            if (GlobalInputManager.instance.inputData.GetInputProfile(0).NegativeInterfaceButtonDown() == true && TEventSystem.instance.ignoreInputs == false)
            {
                if (checkingForAttackTarget == true)
                {
                    CancelAttackTarget();
                    yield return gameTime.WaitForSeconds(0.2f);
                }
                else
                {
                    CancelHighlight();
                    yield return gameTime.WaitForSeconds(0.2f);
                }
            }
            // Card navigation runs only while a card selector is current and no popup is open.
            // Otherwise, if a regular UI object holds focus, the loop waits for that focus to
            // clear.
            if (CardBaseSelector.currentCard != null && popupActive == false)
            {
                if (GlobalInputManager.instance.inputData.GetInputProfile(0).PositiveInterfaceButtonDown() == true && TEventSystem.instance.ignoreInputs == false)
                {
                    // Execute Selected button
                    GlobalInputManager.instance.WeakVibration(0, 0.05f);
                    if(CardBaseSelector.currentCard != null && TEventSystem.instance.ignoreInputs == false)
                    {
                        CardBaseSelector.currentCard.gameObject.GetComponent<CardBaseSelector>().OnClick();
                    }
                    yield return gameTime.WaitForSeconds(0.2f);
                }

                axisY = GlobalInputManager.instance.inputData.GetInputProfile(0).VerticalAxisInterface();
                axisX = GlobalInputManager.instance.inputData.GetInputProfile(0).HorizontalAxisInterface();
                nextButton = null;
                if (CardBaseSelector.currentCard != null && TEventSystem.instance.ignoreInputs == false)
                {
                    // Vertical input wins: with both axes held, only onUp or onDown is followed.
                    if (axisY < 0)
                    {
                        nextButton = CardBaseSelector.currentCard.onDown;
                    }
                    else if (axisY > 0)
                    {
                        nextButton = CardBaseSelector.currentCard.onUp;
                    }
                    else if (axisX < 0)
                    {
                        nextButton = CardBaseSelector.currentCard.onLeft;
                    }
                    else if (axisX > 0)
                    {
                        nextButton = CardBaseSelector.currentCard.onRight;
                    }

                    if (nextButton != null)
                    {
                        targetCardComponent = nextButton.GetComponent<CardBaseSelector>();
                    }

                    if (nextButton != null && nextButton.activeInHierarchy == true)
                    {
                        // This is gonna check if the current card target has null directions
                        // If so, this code will automatically set its navigation to the selected card
                        // Fixes visual bugs with unity navigation, also avoids player from getting stuck
                        // when attempting to use controller navigation and they dont return to the prefered card

                        if (targetCardComponent != null)
                        {
                            // A card sitting in a field slot is linked through its slot, so the
                            // back link points at the slot rather than at the card.
                            GameObject currentSelection = CardBaseSelector.currentCard.gameObject;
                            if (currentSelection.GetComponent<CardController>() != null)
                            {
                                if (currentSelection.GetComponent<CardController>().currentSlot != null)
                                {
                                    currentSelection = currentSelection.GetComponent<CardController>().currentSlot.gameObject;
                                }
                            }


                            // Each nonzero axis writes the opposite link. For example, moving down
                            // from A to B sets B.onUp to A, so pressing up returns to A.
                            if (axisY < 0)
                            {
                                targetCardComponent.onUp = currentSelection;
                            }

                            if (axisY > 0)
                            {
                                targetCardComponent.onDown = currentSelection;
                            }

                            if (axisX < 0)
                            {
                                targetCardComponent.onRight = currentSelection;
                            }
                            if (axisX > 0)
                            {
                                targetCardComponent.onLeft = currentSelection;
                            }
                        }

                        // Move selection to targetbutton
                        AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect);
                        GlobalInputManager.instance.WeakVibration(0, 0.05f);
                        // Regular UI buttons are selected through the event system, while card
                        // selectors select themselves.
                        if (nextButton.GetComponent<TButtonNavigation>() != null)
                        {
                            TEventSystem.instance.SelectObject(nextButton);
                        }
                        else if (nextButton.GetComponent<CardBaseSelector>() != null)
                        {
                            nextButton.GetComponent<CardBaseSelector>().Selected(true);

                        }
                        yield return gameTime.WaitForSeconds(0.2f);
                    }
                }
            }
            else if (TEventSystem.instance.selectedObject != null)
            {
                // Waits until the UI selection is released, then 0.3 s more before card input
                // resumes.
                while (TEventSystem.instance.selectedObject != null)
                {
                    yield return null;
                }
                yield return gameTime.WaitForSeconds(0.3f);
            }

            yield return null;
        }
    }

    public void DeselectCurrentCard()
    {
        if (CardBaseSelector.currentCard != null)
        {
            CardBaseSelector.currentCard.Unselect();
        }
    }

    #region Attack
    /// <summary>
    /// Records the hand position of a card still in hand and previews its stamina cost from the
    /// card's level. It then unhighlights any other card and moves this one to the highlight
    /// container at local zero over 0.4 s.
    /// </summary>
    public void HighlightCard(CardController card)
    {
        if (card.cardOnHand)
        {
            card.previousHandIndex = card.transform.GetSiblingIndex();
        }

        playersInterface[0].ShowStaminaDepletion(card.level);

        if (highlightedCard != card)
        {
            if (highlightedCard != null)
            {
                if(highlightSpinCoroutine != null)
                {
                    StopCoroutine(highlightSpinCoroutine);
                }
                highlightedCard.CancelRotation();
                highlightedCard.StopAllCoroutines();
                highlightedCard.CancelHighlight();
            }
        }


        if (usingMouse == true)
        {
            HideSelection();
        }

        highlightedCard = card;
        // Running tweens on the card are killed so they don't fight the move into the container.
        card.GetComponent<RectTransform>().DOKill(false);
        card.transform.DOKill(false);

        card.transform.parent = highlightContainer;
        card.transform.DOLocalMove(Vector3.zero, 0.4f);

        if (highlightSpinCoroutine != null)
        {
            StopCoroutine(highlightSpinCoroutine);
        }
        // The spin loop is stopped and restarted by name because it was started by name; stopping
        // by name affects only coroutines started with a string.
        StopCoroutine("CardHighlightSpin");
        StartCoroutine("CardHighlightSpin");
        // Holds off selection-triggered rotation for the next 0.3 s of Time.time.
        CardController.prohibitRotationOnSelectionUntil = Time.time + 0.3f;
    }

    /// <summary>
    /// Handle of the current card spin, kept so HighlightCard and CancelHighlight can stop it.
    /// </summary>
    private Coroutine highlightSpinCoroutine;
    /// <summary>
    /// Restarts the highlighted card's 2-second spin every 2 s until the highlight is cleared.
    /// </summary>
    IEnumerator CardHighlightSpin()
    {
        while (highlightedCard != null)
        {
            highlightedCard.CancelRotation();
            highlightSpinCoroutine = StartCoroutine(highlightedCard.SpinAnimation(2));
            yield return gameTime.WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Stops the spin, resets the stamina preview to 0 and hides the message. With a controller, it
    /// also calls Selected(false) on the card that was highlighted.
    /// </summary>
    public void CancelHighlight()
    {
        if (highlightedCard != null)
        {
            if (highlightSpinCoroutine != null)
            {
                StopCoroutine(highlightSpinCoroutine);
            }
            highlightedCard.CancelRotation();
            CardController cachedCard = highlightedCard;
            highlightedCard.CancelHighlight();
            playersInterface[0].ShowStaminaDepletion(0);
            if (usingMouse == false)
            {
                cachedCard.Selected(false);

            }

            CardGameMessageWindow.instance.HideMessage();
            highlightedCard = null;
        }
    }

    public void EnableSelectionSprite()
    {
        CardGamePopup.instance.cardSelection.transform.GetChild(0).transform.GetChild(1).GetComponent<Image>().enabled = true;
    }
    #endregion

    #region SubSelection
    /// <summary>
    /// Clears the down link of every player slot.
    /// </summary>
    public void ClearDownNavigationOfField()
    {
        foreach (var slot in playerFieldSlots)
        {
            slot.onDown = null;

        }
    }

    /// <summary>
    /// Each slot passes its navigation links on to the card it holds.
    /// </summary>
    public void CopyFieldNavigationToCardsOnItsSlots()
    {
        foreach (var slot in playerFieldSlots)
        {
            slot.CopyNavigationToCard();
        }
        foreach (var slot in opponentFieldSlots)
        {
            slot.CopyNavigationToCard();
        }
    }
    #endregion
    IEnumerator DelayedCardSelection(float delay, CardBaseSelector card)
    {

        yield return gameTime.IndependentWaitSeconds(0.3f);
        card.Selected();
    }

    #region Destroy Animation
    /// <summary>
    /// The selection frame is parked first because the card under it is about to shrink away.
    /// </summary>
    public void TributeCard(CardController card)
    {
        HideSelection();
        StartCoroutine(TributeCardAnimation(card));
    }
    private IEnumerator TributeCardAnimation(CardController card)
    {
        card.Unselect();
        // The slot is emptied at once, so slot checks treat it as free before the 0.3 s shrink
        // finishes.
        card.currentSlot.currentCardOnThisField = null;
        card.transform.DOScale(Vector3.zero, 0.3f);
        card.beingDestroyed = true;
        yield return gameTime.IndependentWaitSeconds(0.3f);
        Destroy(card.gameObject);
    }
    #endregion


    #region SlotSelector
    /// <summary>
    /// A leftover selection that isn't empty is cancelled first, so those cards get
    /// CancelSubSelection before the list is replaced.
    /// </summary>
    public void EnterSubSelectionMode()
    {
        if(subSelectedCards != null && subSelectedCards.Count > 0)
        {
            ExitSubSelectionMode();
        }
        subSelectionMode = true;
        subSelectedCards = new List<CardController>();
    }

    public void ExitSubSelectionMode()
    {
        subSelectionMode = false;
        // Not the best way, bugged code with this loop easily breaks, atk 1 2 3 gave issues with while
        for (int i = 0; subSelectedCards.Count > 0 && i < 20; i++)
        {
            // Always cancels index 0, and stops when the list is empty or after 20 calls. The list
            // is replaced afterwards either way.
            subSelectedCards[0].CancelSubSelection();
        }

        subSelectedCards = new List<CardController>();
    }
    /// <summary>
    /// SelectAttackTarget adds AttackTargetChosen to OnCardSubSelection, and CancelAttackTarget
    /// removes it.
    /// </summary>
    public delegate void VoidDelegate();
    public VoidDelegate OnCardSubSelection;
    #endregion

    #region Misc

    /// <summary>
    /// playerNum 1 checks the opponent's field and any other value checks the player's. Returns
    /// true if any slot is empty.
    /// </summary>
    public bool TheresEmptySlots(int playerNum)
    {
        CardFieldSlot[] slots = playerFieldSlots;
        if (playerNum == 1)
        {
            slots = opponentFieldSlots;
        }
        foreach (var item in slots)
        {
            if(item.currentCardOnThisField == null)
            {
                return true;
            }
        }

        return false;

    }

    /// <summary>
    /// Uses the same side mapping. Returns the first empty slot in array order, or null if the
    /// field is full.
    /// </summary>
    public CardFieldSlot FindEmptySlot(int playerNum)
    {
        CardFieldSlot[] slots = playerFieldSlots;
        if (playerNum == 1)
        {
            slots = opponentFieldSlots;
        }
        foreach (var item in slots)
        {
            if(item.currentCardOnThisField == null)
            {
                return item;
            }
        }

        return null;

    }

    #endregion
}
