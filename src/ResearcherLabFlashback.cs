/*
 * Animates a researcher who paces between two points and writes, and provides a coroutine that
 * interrupts this. Start begins an endless patrol loop. UnsightedAttack stops that loop and plays
 * a glass-break sound. It then freezes the researcher in fear and walks the p1, p2 and p3
 * transforms to their positions with their CallSpotlight components enabled.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class ResearcherLabFlashback : MonoBehaviour
{
	public void Start()
	{
		base.StartCoroutine("IdleResearcherMovement");
	}

	private IEnumerator IdleResearcherMovement()
	{
		// One cycle lasts 6 s: 2 s of writing at P1, a 1 s walk to P2, 2 s of writing, and a 1 s
		// walk back. Snapping to P1 at the start of each cycle removes any drift left by the
		// tweens.
		for (;;)
		{
			this.researcher.transform.position = this.researcherP1.position;
			this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Writing");
			yield return gameTime.WaitForSeconds(2f);
			this.researcher.transform.localScale = new Vector3(-1f, 1f, 1f);
			this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
			this.researcher.transform.DOMove(this.researcherP2.position, 1f, false).SetEase(Ease.Linear);
			yield return gameTime.WaitForSeconds(1f);
			this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Writing");
			yield return gameTime.WaitForSeconds(2f);
			this.researcher.transform.localScale = new Vector3(1f, 1f, 1f);
			this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
			this.researcher.transform.DOMove(this.researcherP1.position, 1f, false).SetEase(Ease.Linear);
			yield return gameTime.WaitForSeconds(1f);
		}
	}

	public IEnumerator UnsightedAttack()
	{
		AudioController.Play(this.glassBreakSound, 1f, 1f);
		// Stopping by name works only because Start began the loop by the same string.
		base.StopCoroutine("IdleResearcherMovement");
		this.researcher.transform.localScale = new Vector3(-1f, 1f, 1f);
		this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Fear");
		this.researcher.GetChild(0).transform.DOLocalMoveY(0.5f, 0.15f, false).SetEase(Ease.InCubic).SetLoops(2, LoopType.Yoyo);
		this.researcher.GetChild(1).gameObject.SetActive(true);
		// Kills only tweens on the researcher's own transform, which halts a walk in progress
		// where it is. The hop above targets child 0's transform, so it keeps playing.
		DOTween.Kill(this.researcher.transform, false);
		yield return gameTime.WaitForSeconds(0.5f);
		this.p1.GetComponent<CallSpotlight>().enabled = true;
		this.p1.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walking");
		this.p1.DOMove(this.p1pos.position, 1.2f, false).SetEase(Ease.Linear);
		this.p2.GetComponent<CallSpotlight>().enabled = true;
		this.p2.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walking");
		this.p2.DOMove(this.p2pos.position, 1.2f, false).SetEase(Ease.Linear);
		this.p3.GetComponent<CallSpotlight>().enabled = true;
		this.p3.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walking");
		this.p3.DOMove(this.p3pos.position, 1.2f, false).SetEase(Ease.Linear);
		// Matches the 1.2 s walk tweens, so the idle poses begin on arrival.
		yield return gameTime.WaitForSeconds(1.2f);
		this.p1.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
		this.p2.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
		this.p3.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
		yield break;
	}

	public Transform cameraPos;

	public Transform researcher;

	public Transform p1;

	public Transform p2;

	public Transform p3;

	public Transform p1pos;

	public Transform p2pos;

	public Transform p3pos;

	public Transform researcherP1;

	public Transform researcherP2;

	/// <summary>
	/// Marks the string as an FMOD event reference for the inspector; AudioController.Play receives
	/// it as given.
	/// </summary>
	[EventRef]
	public string glassBreakSound;
}
