/*
 * Opens a barrier door once every BlockButton is active and remembers the solve in player data
 * under a key built from the object name and scene name. Unsolved puzzles poll the buttons once a
 * second; solved ones hide the door and show the lab pipes on load. Start records each block's
 * starting position and hides every block. Blocks therefore appear only through RestartBlocks,
 * which EyeButtonHit triggers.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class IcePuzzle : MonoBehaviour
{
	public Transform[] pushableBlocks;

	private Vector3[] pushableBlocksStartingPos;

	public BlockButton[] myBlockButtons;

	public BarrierDoor myBarrierDoor;

	public GameObject blockAppearEffect;

	[FMODUnity.EventRef]
	public string blockAppearSound;

	public Transform[] labPipesToAppear;

	public BoxCollider2D eyeSpinBoxCollider;

	private bool effect;

	public IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IcePuzzleSolved" + base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
		{
			StartCoroutine("CheckForSolution");
		}
		else
		{
			myBarrierDoor.gameObject.SetActive(false);
			foreach (Transform pipe in labPipesToAppear)
			{
				pipe.gameObject.SetActive(true);
			}
		}
		// Positions are stored by index, matching pushableBlocks.
		pushableBlocksStartingPos = new Vector3[pushableBlocks.Length];
		int i = 0;
		foreach (Transform block in pushableBlocks)
		{
			pushableBlocksStartingPos[i] = block.position;
			block.gameObject.SetActive(false);
			i++;
		}
		// eyeSpinBoxCollider is read one frame later; if present and enabled, the pipes show even
		// for an unsolved puzzle.
		yield return null;
		if (eyeSpinBoxCollider != null && eyeSpinBoxCollider.enabled)
		{
			foreach (Transform pipe in labPipesToAppear)
			{
				pipe.gameObject.SetActive(true);
			}
		}
	}

	private IEnumerator CheckForSolution()
	{
		while (true)
		{
			// An empty myBlockButtons counts as solved on the first pass.
			bool anyButtonInactive = false;
			foreach (BlockButton blockButton in myBlockButtons)
			{
				if (!blockButton.active)
				{
					anyButtonInactive = true;
				}
			}
			if (!anyButtonInactive)
			{
				// The saved key keeps CheckForSolution from starting on later loads.
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IcePuzzleSolved" + base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
				myBarrierDoor.OpenDoorCaller();
				break;
			}
			yield return gameTime.WaitForSeconds(1.0);
		}
	}

	public void RestartBlocks()
	{
		int i = 0;
		foreach (Transform block in pushableBlocks)
		{
			effect = false;
			// A moved or hidden block gets an appear effect and sound at its old spot and another
			// effect at its start; after Start hides all blocks, the first call plays both for
			// every block.
			if (block.transform.position != pushableBlocksStartingPos[i] || !block.gameObject.activeInHierarchy)
			{
				GameObject oldSpotEffect = UnityEngine.Object.Instantiate(blockAppearEffect, base.transform);
				oldSpotEffect.transform.position = block.transform.position + Vector3.up * 1.5f;
				oldSpotEffect.gameObject.SetActive(true);
				AudioController.Play(blockAppearSound);
				effect = true;
			}
			block.GetComponent<PushableObject>().delta = Vector3.zero;
			block.transform.position = pushableBlocksStartingPos[i];
			block.gameObject.SetActive(true);
			if (effect)
			{
				GameObject newSpotEffect = UnityEngine.Object.Instantiate(blockAppearEffect, base.transform);
				newSpotEffect.transform.position = block.transform.position + Vector3.up * 1.5f;
				newSpotEffect.gameObject.SetActive(true);
			}
			i++;
		}
		foreach (Transform pipe in labPipesToAppear)
		{
			// Hidden pipes grow from zero to full scale over 0.25 s.
			if (!pipe.gameObject.activeInHierarchy)
			{
				pipe.transform.localScale = Vector3.zero;
				pipe.gameObject.SetActive(true);
				pipe.DOScale(1f, 0.25f);
			}
		}
	}

	public void EyeButtonHit()
	{
		RestartBlocks();
	}
}
