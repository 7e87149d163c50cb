/*
 * Draws one player's life bar from PlayersManager data. UpdateBar compares current life with the
 * last value it saw: a gain grows the tint bar first and the fill after a delay, a loss snaps the
 * fill and lets the tint shrink later. All tweens run on unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LifeBarController : MonoBehaviour
{
	public int playerNum;
	int lastRegistredLife;
	public RectTransform barContainer;
	public RectTransform barTint;
	public RectTransform barFill;
	Tween barFillTween;
	Tween barTintTween;
	public Image barTintImage;
	public Sprite barIncreaseTintSprite;
	public Sprite barDecreaseTintSprite;
	public Image barFillRenderer;

	PlayerInfo myPlayerInfo;

	public void OnEnable()
	{
		barFillRenderer = barFill.GetComponent<Image>();
	}

	public void Start()
	{
		VerifyBarExistance();
	}

	public void VerifyBarExistance()
	{
		// Hides the bar when playerNum is beyond the joined players, e.g. player 1 in a one-player
		// game, or when no PlayersManager exists.
		if ((GlobalInputManager.instance.inputData.numberOfPlayers - 1) < playerNum || PlayersManager.instance == null)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Flashes the bar red twice on unscaled time.
	/// </summary>
	public void FlashBar()
	{
		barFillRenderer.DOKill();
		barFillRenderer.color = Color.white;
		barFillRenderer.DOColor(Color.red, 0.125f).SetLoops(4, LoopType.Yoyo).SetUpdate(true);
	}

	public void UpdateBar()
	{
		VerifyBarExistance();

		if (!gameObject.activeInHierarchy)
			return;

		if (myPlayerInfo == null)
		{
			myPlayerInfo = PlayersManager.instance.playerObjects[playerNum];
		}

		barFillRenderer.color = Color.white;

		// Equal lives keep the previous tint sprite.
		if (lastRegistredLife < myPlayerInfo.currentLife)
		{
			barTintImage.sprite = barIncreaseTintSprite;
		}
		else if (lastRegistredLife > myPlayerInfo.currentLife)
		{
			barTintImage.sprite = barDecreaseTintSprite;
		}

		// Width is 14 for the first point plus 8 for each further one, height 8; 3 total life
		// gives 30 by 8.
		barContainer.sizeDelta = (Vector3.right * (14 + (myPlayerInfo.totalLife - 1) * 8) + Vector3.up * 8);


		if (myPlayerInfo.currentLife > lastRegistredLife)
		{
			Vector2 newFillPos = (Vector3.right * (14 + (myPlayerInfo.currentLife - 1) * 8) + Vector3.up * 8);

			//Aumentar a vida
			if (barTintTween != null)
			{
				barTintTween.Kill(false);
			}
			barTintTween = barTint.DOSizeDelta(newFillPos, 0.4f).SetEase(Ease.OutSine).SetUpdate(true);

			if (barFillTween != null)
			{
				barFillTween.Kill(false);
			}
			// On completion UpdateBar runs again; life then matches lastRegistredLife, so nothing
			// changes unless life moved meanwhile.
			barFillTween = barFill.DOSizeDelta(newFillPos, 0.5f).SetDelay(0.5f).SetUpdate(true).OnComplete(UpdateBar);
		}
		else if (myPlayerInfo.currentLife < lastRegistredLife)
		{
			if (barFillTween != null)
			{
				barFillTween.Kill(false);
			}

			// Zero or negative life sets both bars to zero width at once, with no tween.
			if (myPlayerInfo.currentLife <= 0)
			{
				barFill.sizeDelta = (Vector3.right * 0 + Vector3.up * 8);
			}
			else
			{
				barFill.sizeDelta = (Vector3.right * (14 + (myPlayerInfo.currentLife - 1) * 8) + Vector3.up * 8);
			}

			if (barTintTween != null)
			{
				barTintTween.Kill(false);
			}

			if (myPlayerInfo.currentLife <= 0)
			{
				barTint.sizeDelta = barFill.sizeDelta;
			}
			else
			{
				barTintTween = barTint.DOSizeDelta(barFill.sizeDelta, 0.5f).SetDelay(0.5f).SetUpdate(true);
			}
		}

		lastRegistredLife = myPlayerInfo.currentLife;
	}
}
