/*
 * Lays out the opponent's face-down hand as child cards of this transform. DrawCard adds a new
 * card child, and SetCard passes the first child to InsertCardAtSlot. Both then call
 * CalculateTargetPositions, which sizes positions from the current child count, and then
 * MoveCardsToPositions, which tweens each child to its entry. That pair must run in this order
 * after any change to the hand.
 */
using DG.Tweening;
using UnityEngine;

public partial class OpponentCardHandController : PseudoSingleton<OpponentCardHandController>
{
    public Transform p2DrawCardOrigin;

    /// <summary>
    /// Anchored x position for each child index, rebuilt on every recalculation; its indices follow
    /// the child order.
    /// </summary>
    private float[] positions;

    public void DrawCard()
    {
        GameObject card = Instantiate<GameObject>(PseudoSingleton<CardGamePopup>.instance.cardPrefab, base.transform);
        card.transform.SetParent(base.transform);
        card.transform.position = this.p2DrawCardOrigin.position;
        card.transform.localScale = Vector3.one;
        card.GetComponent<CardController>().opponentCard = true;
        card.GetComponent<CardController>().ShowBackFace();
        this.CalculateTargetPositions();
        this.MoveCardsToPositions();
    }

    // try to force a card at first Empty space
    public void SetCard()
    {
        if (PseudoSingleton<CardGamePopup>.instance.TheresEmptySlots(1))
        {
            PseudoSingleton<CardGamePopup>.instance.InsertCardAtSlot(base.transform.GetChild(0).GetComponent<CardController>(), PseudoSingleton<CardGamePopup>.instance.FindEmptySlot(1));
            this.CalculateTargetPositions();
            this.MoveCardsToPositions();
        }
    }

    public void CalculateTargetPositions()
    {
        int cardSize = 42;
        int spacingBetweenCards = 2;
        float width = base.GetComponent<RectTransform>().sizeDelta.x;
        this.positions = new float[base.transform.childCount];
        if (this.positions.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < this.positions.Length; i++)
        {
            // Cards fill leftward from the right edge, 42 wide with 2 between. With width 200,
            // child 0 lands at 158, child 1 at 114 and child 2 at 70.
            this.positions[i] = width - cardSize * (i + 1) - spacingBetweenCards * i;
        }
    }

    // Tween to next positions
    public void MoveCardsToPositions()
    {
        for (int i = 0; i < this.positions.Length; i++)
        {
            // SetUpdate(true) makes the 0.3-second tween ignore Time.timeScale.
            base.transform.GetChild(i).GetComponent<RectTransform>().DOAnchorPos(Vector2.right * this.positions[i], 0.3f, false).SetUpdate(true);
        }
    }
}
