/*
 * Turns UI pointer presses into simulated key input by placing myKey in ButtonSystem's forced key
 * collections. It also swaps the default sprite for the highlight while pressed. The down and up
 * entries are removed again at end of frame, while the held entry stays until release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualControllerButton : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
{
	public void OnEnable()
	{
		// Enabling resets the button to released, clearing any held entry for the key.
		this.ButtonUp();
	}

	public void OnPointerDown(PointerEventData currentEvent)
	{
		base.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		this.ButtonDown();
	}

	public void ButtonDown()
	{
		// Removing before adding keeps a single entry per key, even across repeated presses.
		ButtonSystem.forceGetKeyDown.Remove(this.myKey);
		ButtonSystem.forceGetKeyDown.Add(this.myKey);
		ButtonSystem.forceGetKey.Remove(this.myKey);
		ButtonSystem.forceGetKey.Add(this.myKey);
		base.StartCoroutine("KeyDownCoroutine");
		if (this.defaultSprite != null)
		{
			this.defaultSprite.enabled = false;
		}
		if (this.myHighlight != null)
		{
			this.myHighlight.enabled = true;
		}
	}

	public IEnumerator KeyDownCoroutine()
	{
		// The down entry survives only until end of frame, so input read during this frame sees a
		// single press.
		yield return new WaitForEndOfFrame();
		ButtonSystem.forceGetKeyDown.Remove(this.myKey);
		yield break;
	}

	public void OnPointerUp(PointerEventData currentEvent)
	{
		this.ButtonUp();
	}

	public void ButtonUp()
	{
		// Release removes the held entry and raises a one-frame up entry, mirroring ButtonDown.
		ButtonSystem.forceGetKey.Remove(this.myKey);
		ButtonSystem.forceGetKeyUp.Remove(this.myKey);
		ButtonSystem.forceGetKeyUp.Add(this.myKey);
		base.StartCoroutine("KeyUpCoroutine");
		if (this.defaultSprite != null)
		{
			this.defaultSprite.enabled = true;
		}
		if (this.myHighlight != null)
		{
			this.myHighlight.enabled = false;
		}
	}

	public IEnumerator KeyUpCoroutine()
	{
		yield return new WaitForEndOfFrame();
		ButtonSystem.forceGetKeyUp.Remove(this.myKey);
		yield break;
	}

	public KeyCode myKey;

	public Image defaultSprite;

	public Image myHighlight;
}
