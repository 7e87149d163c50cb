/*
 * Plays a timed sequence of colours on whichever renderers the object has: SpriteRenderer,
 * TextMesh, Text, Image or the MeshRenderer material. OnEnable caches any of these not yet cached,
 * then starts the Cycle coroutine. Cycle applies each colour, fires that step's side event and
 * waits for the step's time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;

public class ColorAnimation :MonoBehaviour{
	TextMesh myTextRenderer;
	Text myText;
	SpriteRenderer myRenderer;
	MeshRenderer myMeshRenderer;
	Image imageRenderer;
	public ColorAnimationObject[] myColors;
	public int maxLoops = -1;
	public UnityEvent onComplete;
	public bool timeIndependent = false;
	public bool debug;

	void OnEnable()
	{
		if(imageRenderer == null)
		{
			imageRenderer = GetComponent<Image>();
		}

		if(myRenderer == null)
		{
			myRenderer = GetComponent<SpriteRenderer>();
		}
		if(myTextRenderer == null)
		{
			myTextRenderer = GetComponent<TextMesh>();
		}
		if(myMeshRenderer == null)
		{
			myMeshRenderer = GetComponent<MeshRenderer>();
		}
		if(myText == null)
		{
			myText = GetComponent<Text>();
		}

		StartCoroutine("Cycle");
	}

	/// <summary>
	/// Counts colour steps, not passes. The limit is checked only between passes. With 3 colours
	/// and maxLoops 2, one pass leaves i at 3 and the loop stops.
	/// </summary>
	public int i = 0;
	IEnumerator Cycle()
	{
		// The counter is reset each time the coroutine starts, so re-enabling the object starts
		// the sequence over.
		i = 0;
		while(maxLoops < 0 || i < maxLoops)
		{
			// An empty sequence never advances i. Unless maxLoops is 0, it waits one frame at a
			// time without end.
			if(myColors.Length == 0)
			{
				yield return null;
				continue;
			}
			foreach(ColorAnimationObject myColor in myColors)
			{
				if(myRenderer != null)
				{
					myRenderer.color = myColor.currentColor;
				}
				if(myTextRenderer != null)
				{
					myTextRenderer.color = myColor.currentColor;
				}
				if(myText != null)
				{
					myText.color = myColor.currentColor;
				}
				if(imageRenderer != null)
				{
					imageRenderer.color = myColor.currentColor;
				}
				if(myMeshRenderer != null)
				{
					myMeshRenderer.material.color = myColor.currentColor;
				}
				if(myColor.sideEvent != null)
				{
					myColor.sideEvent.Invoke();
				}
				if(timeIndependent)
				{
					// When timeIndependent is set, the wait goes through
					// gameTime.IndependentWaitSeconds; otherwise it uses scaled WaitForSeconds.
					yield return StartCoroutine(gameTime.IndependentWaitSeconds(myColor.time));
				} else
				{
					yield return new WaitForSeconds(myColor.time);
				}
				
				i++;
			}
		}
		// Runs once, after the step count reaches maxLoops; with maxLoops 0 it runs immediately.
		onComplete.Invoke();
	}

	[System.Serializable]
	public class ColorAnimationObject
	{
		public Color currentColor;
		public UnityEvent sideEvent;
		public float time;
	}
}
