/*
 * An area title card that moves itself under the popup manager's parent, slides its text and line
 * to the centre in one second, holds, then slides them out to the mirrored side and destroys
 * itself. SetUpdate(true) runs the tweens on unscaled time, so the card animates while the game is
 * paused.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AreaTitleCard : MonoBehaviour
{
	public Transform textImage;
	public Transform line;

	public void Start()
	{
		StartCoroutine("TitleAnimation");
	}

	IEnumerator TitleAnimation()
	{
		GetComponent<RectTransform>().SetParent(PopupManager.instance.transform.parent);
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;

		float startPosition = textImage.localPosition.x;
		float lineStartPosition = line.localPosition.x;
		textImage.DOLocalMoveX(0, 1).SetEase(Ease.OutSine).SetUpdate(true);
		line.DOLocalMoveX(0, 1).SetEase(Ease.OutSine).SetUpdate(true);
		// This two-second wait includes the one-second slide in, so the title holds still for
		// about one second.
		yield return gameTime.IndependentWaitSeconds(2);

		// The exit target is the negated start x; a card that entered from x = 500 leaves toward x
		// = -500.
		textImage.DOLocalMoveX(-startPosition, 1).SetEase(Ease.OutSine).SetUpdate(true);
		line.DOLocalMoveX(-lineStartPosition, 1).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(1);

		Destroy(gameObject);
	}
}
