/*
 * Handles one field slot on either side. An empty slot shows its own info and takes the selection
 * cursor, while an occupied slot passes selection on to its card. Clicks turn into a direct attack
 * or a card placement through the shared CardGamePopup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardFieldSlot : CardBaseSlot {
    public bool opponentField;
    public GameObject heartIcon;

    
    public override void Selected(bool rotate = true) {
        base.Selected();
        if (currentCardOnThisField == null)
        {
            if (!CardGamePopup.instance.playingAnimation)
            {
                // The slot is raised in sibling order only while no animation is playing.
                transform.SetAsLastSibling();
            }
            CardGamePopup.instance.MoveCardSelectionTo(this);
            ShowInfoText();
        }
        else { //Highlight card on slot
            currentCardOnThisField.Selected();
        }
    }

    public void ShowHeartIcon() {
        heartIcon.gameObject.SetActive(true);
    }

    public void HideHeartIcon() {
        heartIcon.gameObject.SetActive(false);
    }

    public override void Unselect() {
        base.Unselect();
    }

    /// <summary>
    /// Only an empty slot writes the labels; an occupied slot leaves them unchanged.
    /// </summary>
    public override void ShowInfoText() {
        if (currentCardOnThisField == null)
        {
            CardGamePopup.instance.cardName.text = "Unsighted Slot";
            if (opponentField)
            {
                CardGamePopup.instance.cardDescription.text = "Opponent's card field slot.";
            }
            else {
                CardGamePopup.instance.cardDescription.text = "Empty slot for Unsighted cards";
            }            
            CardGamePopup.instance.cardHealth.text = "";
            CardGamePopup.instance.cardChipSlots.text = "";
            CardGamePopup.instance.cardType.text = "";
            UpdateInfoLabels();
        }
        return;
    }

    public override void OnClick()
    {
        base.OnClick();

        // An empty opponent slot clicked during target selection is a direct attack; this is
        // checked first and ends the click.
        if(currentCardOnThisField == null && CardGamePopup.instance.checkingForAttackTarget && opponentField)
        {
            CardGamePopup.instance.AttackDirectly(this);
            return;
        }

        // An empty slot on the player's own side places the card that HighlightToSet marked.
        if (CardGamePopup.instance.highlightedCard != null && currentCardOnThisField == null && !opponentField)
        {
            CardGamePopup.instance.InsertCardAtSlot(CardGamePopup.instance.highlightedCard, this);
        }
    }
}
