using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Door opens once every button is pressed; the solved state is stored per object name and scene.
/// </summary>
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
		// The key joins the object name and scene name, so two puzzles with the same name in
		// different scenes are tracked separately.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IcePuzzleSolved" + base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
		{
			StartCoroutine("CheckForSolution");
		}
		else
		{
			myBarrierDoor.gameObject.SetActive(false);
			Transform[] array = labPipesToAppear;
			foreach (Transform transform in array)
			{
				transform.gameObject.SetActive(true);
			}
		}
		// Starting positions are captured before the blocks are hidden, so RestartBlocks can put
		// them back. The blocks stay hidden until the first restart.
		pushableBlocksStartingPos = new Vector3[pushableBlocks.Length];
		int num = 0;
		Transform[] array2 = pushableBlocks;
		foreach (Transform transform2 in array2)
		{
			pushableBlocksStartingPos[num] = transform2.position;
			transform2.gameObject.SetActive(false);
			num++;
		}
		// Waits a frame so the eye-spin collider state is settled before it is read.
		yield return null;
		if (eyeSpinBoxCollider != null && eyeSpinBoxCollider.enabled)
		{
			Transform[] array3 = labPipesToAppear;
			foreach (Transform transform3 in array3)
			{
				transform3.gameObject.SetActive(true);
			}
		}
	}

	private IEnumerator CheckForSolution()
	{
		while (true)
		{
			// Having no buttons counts as solved right away.
			bool flag = false;
			BlockButton[] array = myBlockButtons;
			foreach (BlockButton blockButton in array)
			{
				if (!blockButton.active)
				{
					flag = true;
				}
			}
			if (!flag)
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IcePuzzleSolved" + base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
				myBarrierDoor.OpenDoorCaller();
				break;
			}
			yield return gameTime.WaitForSeconds(1.0);
		}
	}

	public void RestartBlocks()
	{
		int num = 0;
		Transform[] array = pushableBlocks;
		foreach (Transform transform in array)
		{
			// Blocks that moved or were hidden get the appear effect at the old spot and at the
			// new spot.
			effect = false;
			if (transform.transform.position != pushableBlocksStartingPos[num] || !transform.gameObject.activeInHierarchy)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(blockAppearEffect, base.transform);
				gameObject.transform.position = transform.transform.position + Vector3.up * 1.5f;
				gameObject.gameObject.SetActive(true);
				AudioController.Play(blockAppearSound);
				effect = true;
			}
			// The push delta is cleared so a block caught mid-push does not carry on after the
			// teleport.
			transform.GetComponent<PushableObject>().delta = Vector3.zero;
			transform.transform.position = pushableBlocksStartingPos[num];
			transform.gameObject.SetActive(true);
			if (effect)
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate(blockAppearEffect, base.transform);
				gameObject2.transform.position = transform.transform.position + Vector3.up * 1.5f;
				gameObject2.gameObject.SetActive(true);
			}
			num++;
		}
		Transform[] array2 = labPipesToAppear;
		foreach (Transform transform2 in array2)
		{
			// Hidden pipes pop in by scaling from zero over 0.25 seconds.
			if (!transform2.gameObject.activeInHierarchy)
			{
				transform2.transform.localScale = Vector3.zero;
				transform2.gameObject.SetActive(true);
				transform2.DOScale(1f, 0.25f);
			}
		}
	}

	public void EyeButtonHit()
	{
		RestartBlocks();
	}
}
