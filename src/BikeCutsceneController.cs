/*
 * Runs a timed bike-ride background sequence from downtown through a tunnel into the desert. It
 * first shows or hides raquel and the cat from save data. It then slides a tunnel mask along local
 * x, first to 30 and then to 80. The scene parents are switched on or off at set points in the
 * timing.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class BikeCutsceneController : MonoBehaviour
{
	public Transform tunnelMaskTransform;

	public GameObject downtownParent;
	public GameObject tunnelParent;
	public GameObject desertParent;
	public GameObject lensFlare;

	public float downtownTime;
	public float tunnelTweenTime;
	public float tunnelTime;
    public GameObject raquel;
    public GameObject cat;

    IEnumerator Start()
    {
        if(PseudoSingleton<GlobalGameData>.instance.currentData.lastFinalCutsceneLevel == FinalCutsceneLevel.SavedRaquel)
        {
			raquel.gameObject.SetActive(true);
        }
        else
        {
			raquel.gameObject.SetActive(false);
        }
        // The cat appears only if dog data 4 is rescued and has not left the player.
        if (PseudoSingleton<Helpers>.instance.GetDogData(4).rescued && !PseudoSingleton<Helpers>.instance.GetDogData(4).leftPlayer)
        {
            cat.gameObject.SetActive(true);
        }
        else
        {
            cat.gameObject.SetActive(false);
        }
        yield return gameTime.WaitForSeconds(downtownTime);

		tunnelParent.gameObject.SetActive(true);
		tunnelMaskTransform.gameObject.SetActive(true);
		// The downtown parent is hidden only after this tween's full duration, so it stays visible
		// behind the mask while the mask moves in.
		tunnelMaskTransform.DOLocalMoveX(30, tunnelTweenTime)
			.SetEase(Ease.Linear);

		yield return gameTime.WaitForSeconds(tunnelTweenTime);

		downtownParent.gameObject.SetActive(false);

		yield return gameTime.WaitForSeconds(tunnelTime);

		desertParent.gameObject.SetActive(true);
		tunnelMaskTransform.DOLocalMoveX(80, tunnelTweenTime)
			.SetEase(Ease.Linear);

		// The lens flare turns on 60% of the way through the second tween and the tunnel turns off
		// at its end. With tunnelTweenTime 2, that is at 1.2 s and 2.0 s.
		yield return gameTime.WaitForSeconds(tunnelTweenTime * 0.6f);

		lensFlare.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(tunnelTweenTime * 0.4f);

		tunnelParent.gameObject.SetActive(false);
	}
}
