/*
 * On-screen analog stick for pointer input. While the pointer is over it, a coroutine turns the
 * pointer's screen offset from the stick into a unit direction and lights each border image whose
 * axis passes 0.25. Entering turns off raycasts on hideButtons so they do not catch the pointer;
 * exiting turns them back on and resets the value and the borders. The optional tutorial object is
 * hidden during use and shown again 3 seconds after release.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GenericAnalogStick : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	/// <summary>
	/// A unit direction from the stick to the pointer, or zero when released; z is always zero.
	/// </summary>
	public Vector3 realAnalogValue;

	public RectTransform analogStickCenter;

	private RectTransform myTransform;

	public float analogMovementRadius;

	public Image topBorder;

	public Image leftBorder;

	public Image rightBorder;

	public Image downBorder;

	public Color defaultBorderColor;

	public Color highlightBorderColor;

	public Image[] hideButtons;

	public GameObject myTutorial;

	private bool tutorialEnabled;

	public bool pressed;

	private Vector2 analogCenterPosition;

	/// <summary>
	/// The value from the last ApplyAnalogButtons call; borders change only when an axis crosses a
	/// threshold compared with it.
	/// </summary>
	private Vector3 previousAxis;

	public IEnumerator Start()
	{
		myTransform = GetComponent<RectTransform>();
		yield return gameTime.WaitForSeconds(0.1f);
		ExitAllButtons();
	}

	public void OnEnable()
	{
		ExitAllButtons();
	}

	public void EnableTutorial()
	{
		StopCoroutine("TutorialCoroutine");
		StartCoroutine("TutorialCoroutine");
		tutorialEnabled = true;
		myTutorial.SetActive(value: true);
	}

	public void DisableTutorial()
	{
		tutorialEnabled = false;
		StopCoroutine("TutorialCoroutine");
		myTutorial.SetActive(value: false);
	}

	public IEnumerator TutorialCoroutine()
	{
		yield return gameTime.WaitForSeconds(3.0);
		myTutorial.SetActive(value: true);
	}

	public void OnPointerEnter(PointerEventData currentEvent = null)
	{
		if (!pressed)
		{
			pressed = true;
			foreach (Image image in hideButtons)
			{
				image.raycastTarget = false;
			}
			StopCoroutine("AnalogStickCoroutine");
			// The coroutine reads currentEvent.position each frame from this same object.
			StartCoroutine("AnalogStickCoroutine", currentEvent);
		}
	}

	private IEnumerator AnalogStickCoroutine(PointerEventData currentEvent)
	{
		if (tutorialEnabled)
		{
			StopCoroutine("TutorialCoroutine");
			myTutorial.gameObject.SetActive(value: false);
		}
		// The stick's screen position is computed once per press with the main camera.
		Vector3 myPositionAtScreen = Camera.main.WorldToScreenPoint(myTransform.position);
		while (true)
		{
			realAnalogValue = (Vector3)currentEvent.position - myPositionAtScreen;
			realAnalogValue.z = 0f;
			// Only the direction is kept: a pointer offset of (30,40) becomes (0.6,0.8), which
			// lights the right and top borders.
			realAnalogValue = realAnalogValue.normalized;
			ApplyAnalogButtons();
			yield return null;
		}
	}

	public void ApplyAnalogButtons()
	{
		// Each border lights when its axis passes ±0.25 and goes back to default when the axis
		// falls back, or when the value drops to zero from nonzero.
		if (realAnalogValue.x > 0.25f && previousAxis.x <= 0.25f)
		{
			rightBorder.color = highlightBorderColor;
		}
		else if ((previousAxis != Vector3.zero && realAnalogValue == Vector3.zero) || (previousAxis.x > 0.25f && realAnalogValue.x <= 0.25f))
		{
			rightBorder.color = defaultBorderColor;
		}
		if (realAnalogValue.x < -0.25f && previousAxis.x >= -0.25f)
		{
			leftBorder.color = highlightBorderColor;
		}
		else if ((previousAxis != Vector3.zero && realAnalogValue == Vector3.zero) || (previousAxis.x < -0.25f && realAnalogValue.x >= -0.25f))
		{
			leftBorder.color = defaultBorderColor;
		}
		if (realAnalogValue.y > 0.25f && previousAxis.y <= 0.25f)
		{
			topBorder.color = highlightBorderColor;
		}
		else if ((previousAxis != Vector3.zero && realAnalogValue == Vector3.zero) || (previousAxis.y > 0.25f && realAnalogValue.y <= 0.25f))
		{
			topBorder.color = defaultBorderColor;
		}
		if (realAnalogValue.y < -0.25f && previousAxis.y >= -0.25f)
		{
			downBorder.color = highlightBorderColor;
		}
		else if ((previousAxis != Vector3.zero && realAnalogValue == Vector3.zero) || (previousAxis.y < -0.25f && realAnalogValue.y >= -0.25f))
		{
			downBorder.color = defaultBorderColor;
		}
		previousAxis = realAnalogValue;
	}

	public void OnPointerExit(PointerEventData currentEvent = null)
	{
		if (pressed)
		{
			pressed = false;
			foreach (Image image in hideButtons)
			{
				image.raycastTarget = true;
			}
			StopCoroutine("AnalogStickCoroutine");
			ExitAllButtons();
			if (tutorialEnabled)
			{
				StopCoroutine("AnalogStickCoroutine");
				StopCoroutine("TutorialCoroutine");
				StartCoroutine("TutorialCoroutine");
			}
		}
	}

	public void ExitAllButtons()
	{
		// Recentres the knob; with previousAxis nonzero, applying a zero value resets every lit
		// border.
		analogStickCenter.anchoredPosition = Vector3.zero;
		realAnalogValue = Vector3.zero;
		ApplyAnalogButtons();
	}
}
