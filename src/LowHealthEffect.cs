/*
 * Drives two full-screen UI tints, cables and vignette, from player health. A background loop
 * pulses them between two low-health colours while any player is at low life, and eases them back
 * to white and clear otherwise. A hit snaps them to a hit or frozen colour for 0.2 seconds, then
 * restarts that loop. Every public entry point calls StopAllCoroutines first, so at most one of
 * the two coroutines runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LowHealthEffect : PseudoSingleton<LowHealthEffect>
{
	public UnityEngine.UI.Image cables;
	public UnityEngine.UI.Image vignette;

	public Color cablesHitColor;
	public Color vignetteHitColor;

	public Color cablesLowHealthColor1;
	public Color vignetteLowHealthColor1;

	public Color cablesLowHealthColor2;
	public Color vignetteLowHealthColor2;
	
	public Color cablesFrozen;
	public Color vignetteFrozen;

	public void OnEnable()
	{
		StopAllCoroutines();
		StartCoroutine("CheckIfLowHealth");
	}

	public void HitEffect()
	{
		StopAllCoroutines();
		StartCoroutine("HitEffectCoroutine");
	}

	public void RefillHealth()
	{
		StopAllCoroutines();
		StartCoroutine("CheckIfLowHealth");
	}

	IEnumerator HitEffectCoroutine()
	{
		// Kills running colour tweens so that a pulse started by the loop cannot keep overwriting
		// the colour set here.
		cables.DOKill();
		vignette.DOKill();
		
		if(PlayerIsFrozen())
		{
			cables.color = cablesFrozen;
			vignette.color = vignetteFrozen;
		}
		else
		{
			cables.color = cablesHitColor;
			vignette.color = vignetteHitColor;
		}

		// The hit colour holds for 0.2 s; easing away from it begins on the loop's first pass.
		yield return gameTime.IndependentWaitSeconds (0.2f);
		StartCoroutine("CheckIfLowHealth");
	}

	/// <summary>
	/// Every half second of real time: while a player is at low life the tints alternate between
	/// the two low-health colours, otherwise the cables go back to white and the vignette clears.
	/// </summary>
	IEnumerator CheckIfLowHealth()
	{
		// Flips only in the low-life branch, so successive low passes target colour 1, colour 2,
		// colour 1 and so on.
		bool firstColor = true;
		while (true)
		{
			bool lowLife = false;
			if (PlayersManager.instance != null)
			{
				foreach (PlayerInfo player in PlayersManager.instance.playerObjects)
				{
					// One low player is enough to turn the pulse on; with no PlayersManager it
					// stays off.
					lowLife |= player.LowLife();
				}
			}
			if (lowLife)
			{
				// The 0.5 s tween matches the 0.5 s wait below, so each tween ends as the next
				// pass begins; SetUpdate(true) keeps it running when time scale is 0.
				cables.DOColor(firstColor ? cablesLowHealthColor1 : cablesLowHealthColor2, 0.5f).SetUpdate(true);
				vignette.DOColor(firstColor ? vignetteLowHealthColor1 : vignetteLowHealthColor2, 0.5f).SetUpdate(true);
				firstColor = !firstColor;
			}
			else
			{
				cables.DOColor(Color.white, 0.5f).SetUpdate(true);
				vignette.DOColor(Color.clear, 0.5f).SetUpdate(true);
			}
			yield return gameTime.IndependentWaitSeconds(0.5f);
		}
	}

	public bool PlayerIsFrozen()
	{
		if(PlayersManager.instance == null)
		{
			return false;
		}
		
		// Checks only the first two entries of playerObjects, and a frozen player counts only
		// while not dead.
		if((
			    PlayersManager.instance.playerObjects[0].myCharacter.freeze &&
			   !PlayersManager.instance.playerObjects[0].myCharacter.dead)
			||
			  (PlayersManager.instance.playerObjects[1].myCharacter.freeze &&
			  	!PlayersManager.instance.playerObjects[1].myCharacter.dead)
		   )
		{
			return true;
		}
		
		return false;
	}

}
