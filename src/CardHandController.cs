/*
 * Lays out the cards parented under this object in a horizontal row and wires up their selector
 * navigation. DrawCard spawns a card at the popup's draw origin, then recomputes the x offsets,
 * tweens every child to its offset and rebuilds the navigation links. Left and right links join
 * neighbouring cards, and up and down links join cards to the card game popup's player field
 * slots. The shared positions array is rebuilt from the current child count, and
 * MoveCardsToPositions indexes children by it, so it must be recalculated after any card is added
 * or removed.
 */
using UnityEngine;
using DG.Tweening;

public class CardHandController : PseudoSingleton<CardHandController>
{
	private float[] positions;

	public void DrawCard()
	{
		GameObject objectManaged = Instantiate(PseudoSingleton<CardGamePopup>.instance.cardPrefab, this.transform);
		objectManaged.transform.SetParent(transform);
		objectManaged.transform.position = PseudoSingleton<CardGamePopup>.instance.drawCardOrigin.transform.position;
		objectManaged.transform.localScale = Vector3.one;

		// Runs after the new card is parented, so the new card is counted in the layout.
		CalculateTargetPositions();
		MoveCardsToPositions();

		StartCoroutine(objectManaged.GetComponent<CardController>().SpinAnimation(0.4f));
	}

	public void SelectFirstCard()
	{
		if(transform.childCount > 0)
		{
			transform.GetChild(0).GetComponent<CardController>().Selected(false);
		}
	}

	/// <summary>
	/// Recalculates the layout and returns the x offset of the given child, or 0 if it is not a
	/// child of this hand.
	/// </summary>
	public float GetPositionFor(Transform targetCard)
	{
		CalculateTargetPositions();
		for(int i = 0; i < transform.childCount; i++)
		{
			if(transform.GetChild(i) == targetCard)
			{
				return positions[i];
			}
		}
		return 0;
	}

	/// <summary>
	/// Cards sit 44 apart (42 wide plus 2 padding). If the row is wider than this RectTransform,
	/// card i moves left by ceil(overflow / (count - 1)) * i. For example, 5 cards in a width of
	/// 150 start at 0, 44, 88, 132 and 176; the row ends at 218, so the overflow is 68 and the step
	/// is 17, which gives 0, 27, 54, 81 and 108, and the last card ends exactly at 150.
	/// </summary>
	public void CalculateTargetPositions()
	{
		int supposedCardWidth = 42;
		int cardPadding = 2;

		float cardsWidth = 0;
		float targetWidth = GetComponent<RectTransform>().sizeDelta.x;

		positions = new float[transform.childCount];
		// An empty hand leaves an empty array, so MoveCardsToPositions then moves nothing.
		if(positions.Length == 0)
		{
			return;
		}
		for(int i = 0; i < positions.Length; i++)
		{
			positions[i] = (i * supposedCardWidth) + (cardPadding * i);
		}

		cardsWidth = positions[positions.Length - 1] + supposedCardWidth - targetWidth;

		float amountToSubtractFromEveryCard = 0;
		if(cardsWidth > 0)
		{
			amountToSubtractFromEveryCard = Mathf.CeilToInt(cardsWidth / (positions.Length - 1));
		}

		for(int i = 0; i < positions.Length; i++)
		{
			positions[i] = positions[i] - (amountToSubtractFromEveryCard * i);
		}
	}

	public void MoveCardsToPositions()
	{
		for(int i = 0; i < positions.Length; i++)
		{
			// SetUpdate(true) makes the DOTween tween ignore Time.timeScale, so cards still slide
			// while the game is paused.
			transform.GetChild(i).GetComponent<RectTransform>().DOAnchorPos(Vector2.right * positions[i], 0.3f).SetUpdate(true);
		}
		AdjustButtonNavigation();
	}


	public void AdjustButtonNavigation()
	{
		//Left and right
		for(int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).GetComponent<CardBaseSelector>().onLeft = null;
			transform.GetChild(i).GetComponent<CardBaseSelector>().onRight = null;

			if(i > 0)
			{
				transform.GetChild(i).GetComponent<CardBaseSelector>().onLeft = transform.GetChild(i-1).gameObject;
			}
			if(i < transform.childCount - 1)
			{
				transform.GetChild(i).GetComponent<CardBaseSelector>().onRight = transform.GetChild(i+1).gameObject;
			}
		}



		//Up and down
		PseudoSingleton<CardGamePopup>.instance.ClearDownNavigationOfField();

		if(transform.childCount > 0)
		{
			// Splits the cards evenly over the field slots. For example, 7 cards and 3 slots give
			// ceil(7/3) = 3, so cards 0 to 2 point up to slot 0, cards 3 to 5 to slot 1 and card 6
			// to slot 2.
			int cardsPerSlot = Mathf.CeilToInt((float)transform.childCount / PseudoSingleton<CardGamePopup>.instance.playerFieldSlots.Length);

			int currentSlot = 0;
			int countOfCardsForCurrentSlot = 0;

			int currentCard = 0;
			int totalMax = PseudoSingleton<CardHandController>.instance.transform.childCount;
			// The loop runs the larger of card count and slot count. With fewer cards than slots,
			// the card index stops at the last card, so every remaining slot still gets a down
			// link. For example, 2 cards and 3 slots map slot 2 to card 1.
			if(PseudoSingleton<CardGamePopup>.instance.playerFieldSlots.Length > totalMax)
			{
				totalMax = PseudoSingleton<CardGamePopup>.instance.playerFieldSlots.Length;
			}
			int i = 0;
			for(; i < totalMax; i++)
			{
				//Up and down
				transform.GetChild(currentCard).GetComponent<CardBaseSelector>().onUp = PseudoSingleton<CardGamePopup>.instance.playerFieldSlots[currentSlot].gameObject;
				if(PseudoSingleton<CardGamePopup>.instance.playerFieldSlots[currentSlot].onDown == null) //Let no one else change the onDown of that slot
				{
					PseudoSingleton<CardGamePopup>.instance.playerFieldSlots[currentSlot].onDown = transform.GetChild(currentCard).gameObject;
				}

				currentCard++;
				if(currentCard > transform.childCount - 1)
				{
					currentCard = transform.childCount - 1;
				}
				countOfCardsForCurrentSlot++;

				if(countOfCardsForCurrentSlot >= cardsPerSlot)
				{
					currentSlot++;
					// Keeps extra iterations on the last slot instead of indexing past the array.
					if(currentSlot > PseudoSingleton<CardGamePopup>.instance.playerFieldSlots.Length - 1)
					{
						currentSlot = PseudoSingleton<CardGamePopup>.instance.playerFieldSlots.Length - 1;
					}
					countOfCardsForCurrentSlot = 0;
				}
			}
			if(i > 180)
			{
				Debug.Log("DEU BUGU");
			}
		}

		// Runs after the slots' down links are rebuilt, so the cards placed on the field take the
		// new links.
		PseudoSingleton<CardGamePopup>.instance.CopyFieldNavigationToCardsOnItsSlots();
	}
}
