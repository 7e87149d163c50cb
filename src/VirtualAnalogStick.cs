/*
 * Turns a touch held on an on-screen stick into digital direction keys and an analog vector.
 * Entering the pointer starts a per-frame coroutine that moves the knob to the touch, derives a
 * direction axis and a scaled analog value, and then has ApplyAnalogButtons add or remove the
 * matching keys in ButtonSystem.forceGetKey and recolor the border images. Leaving the pointer
 * stops that coroutine, and ExitAllButtons recenters the knob and releases all four keys.
 * ButtonEnter and ButtonExit fake a press or release by holding a key in forceGetKeyDown or
 * forceGetKeyUp for one frame. An optional tutorial object is hidden while the stick is held and
 * is shown again 2.5 seconds after release.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualAnalogStick : PseudoSingleton<VirtualAnalogStick>, IPointerEnterHandler, IPointerExitHandler
{
    public KeyCode upKey;
    public KeyCode downKey;
    public KeyCode rightKey;
    public KeyCode leftKey;
    /// <summary>
    /// Unit direction from the knob angle, with each component scaled by the clamped offset over
    /// the radius, so each axis stays within -1..1; for example a knob at (30, 0) with radius 60
    /// gives (0.5, 0).
    /// </summary>
    public Vector3 realAnalogValue;
    /// <summary>
    /// When set, axis.x is always 1 or -1 while held and axis.y stays 0.
    /// </summary>
    public bool horizontalOnly;

    public RectTransform analogStickCenter;
    RectTransform myTransform;
    /// <summary>
    /// Applied to each axis separately, so the knob moves inside a square rather than a circle.
    /// </summary>
    public float analogMovementRadius;

    public Image topBorder;
    public Image leftBorder;
    public Image rightBorder;
    public Image downBorder;

    public Color defaultBorderColor;
    public Color highlightBorderColor;

    public GameObject myTutorial;
    bool tutorialEnabled = false;
    /// <summary>
    /// Makes repeated enter events leave the running coroutine alone, and makes exit act only after
    /// an enter.
    /// </summary>
    bool pressed = false;
    Vector2 analogCenterPosition;
    /// <summary>
    /// Each component is -1, 0 or 1 and decides which keys ApplyAnalogButtons holds.
    /// </summary>
    Vector2 axis;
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
        // Stopping by name before starting keeps a single timer running; stopping by string only
        // affects coroutines that were started by string.
        StopCoroutine("TutorialCoroutine");
        StartCoroutine("TutorialCoroutine");
        tutorialEnabled = true;
        myTutorial.SetActive(true);
    }

    public void DisableTutorial()
    {
        tutorialEnabled = false;
        StopCoroutine("TutorialCoroutine");
        myTutorial.SetActive(false);
    }

    public IEnumerator TutorialCoroutine()
    {
        yield return gameTime.WaitForSeconds(2.5f);
        myTutorial.SetActive(true);
    }

    public void OnPointerEnter(PointerEventData currentEvent = null)
    {
        if (pressed)
            return;

        pressed = true;
        StopCoroutine("AnalogStickCoroutine");
        // The event object is kept and its position is read again on every frame of the coroutine.
        StartCoroutine("AnalogStickCoroutine", currentEvent);
    }

    IEnumerator AnalogStickCoroutine(PointerEventData currentEvent)
    {
        if(tutorialEnabled)
        {            
            StopCoroutine("TutorialCoroutine");
            myTutorial.gameObject.SetActive(false);
        }

        while(true)
        {
            // Converts the touch from screen to world space, and the next line drops z so the knob
            // stays on the z = 0 plane.
            analogStickCenter.position = CameraSystem.instance.cameraView.ScreenToWorldPoint(currentEvent.position);
            analogStickCenter.position = (Vector3.right * analogStickCenter.position.x) + (Vector3.up * analogStickCenter.position.y);
            // The anchored position is the knob's offset from its anchor; normalizing it keeps
            // only the direction for the sector tests.
            analogCenterPosition = analogStickCenter.anchoredPosition;
            analogCenterPosition = analogCenterPosition.normalized;

            if (horizontalOnly)
            {
                axis.y = 0;
                if (analogCenterPosition.x > 0)
                    axis.x = 1;
                else
                    axis.x = -1;
            }
            else
            {
                axis.y = 0;
                axis.x = 0;
                // Diagonal test: if |x| and |y| of the unit direction differ by less than 0.33,
                // both axes are set. For example (0.8, 0.6) differs by 0.2 and counts as diagonal,
                // while (0.95, 0.31) differs by 0.64 and sets only x.
                if (Mathf.Abs(Mathf.Abs(analogCenterPosition.normalized.x) - Mathf.Abs(analogCenterPosition.normalized.y)) < 0.33f)
                {
                    // A 5-unit dead zone on the raw offset leaves that axis at 0 when the touch is
                    // near the anchor.
                    if (Mathf.Abs(analogStickCenter.anchoredPosition.y) > 5)
                        axis.y = Mathf.Sign(analogCenterPosition.y);
                    if (Mathf.Abs(analogStickCenter.anchoredPosition.x) > 5)
                        axis.x = Mathf.Sign(analogCenterPosition.x);
                }
                else if (Mathf.Abs(analogCenterPosition.y) > Mathf.Abs(analogCenterPosition.x))
                {
                    if (Mathf.Abs(analogStickCenter.anchoredPosition.y) > 5)
                        axis.y = Mathf.Sign(analogCenterPosition.y);
                }
                else
                {
                    if (Mathf.Abs(analogStickCenter.anchoredPosition.x) > 5)
                        axis.x = Mathf.Sign(analogCenterPosition.x);
                }
                
            }

            realAnalogValue = Vector3.zero;
            // Atan2 followed by Cos and Sin gives a unit direction; at zero offset Atan2 returns
            // 0, giving (1, 0), which the scaling below then turns into zero.
            realAnalogValue.x = Mathf.Cos(Mathf.Atan2(analogStickCenter.anchoredPosition.y , analogStickCenter.anchoredPosition.x));
            realAnalogValue.y = Mathf.Sin(Mathf.Atan2(analogStickCenter.anchoredPosition.y, analogStickCenter.anchoredPosition.x));

            // Clamping each axis and writing the result back keeps the knob within the radius
            // square even when the finger moves further.
            analogCenterPosition.x = Mathf.Clamp(analogStickCenter.anchoredPosition.x, -analogMovementRadius, analogMovementRadius);
            analogCenterPosition.y = Mathf.Clamp(analogStickCenter.anchoredPosition.y, -analogMovementRadius, analogMovementRadius);

            analogStickCenter.anchoredPosition = analogCenterPosition;

            // Uses the clamped offset, so full deflection on an axis gives magnitude 1 on that
            // axis.
            realAnalogValue.x *= Mathf.Abs(analogCenterPosition.x / analogMovementRadius);
            realAnalogValue.y *= Mathf.Abs(analogCenterPosition.y / analogMovementRadius);

            ApplyAnalogButtons();

            yield return null;
        }
    }
    
    /// <summary>
    /// The Contains checks mean a key is added and its border highlighted only when the direction
    /// starts, and removed and reset only when it ends. With axis at zero, all four keys are
    /// released.
    /// </summary>
    public void ApplyAnalogButtons()
    {
        if (axis.x > 0)
        {
            if (!ButtonSystem.forceGetKey.Contains(rightKey))
            {
                ButtonSystem.forceGetKey.Add(rightKey);
                rightBorder.color = highlightBorderColor;
            }
        }
        else if (ButtonSystem.forceGetKey.Contains(rightKey))
        {
            ButtonSystem.forceGetKey.Remove(rightKey);
            rightBorder.color = defaultBorderColor;
        }


        if (axis.x < 0)
        {
            if (!ButtonSystem.forceGetKey.Contains(leftKey))
            {
                ButtonSystem.forceGetKey.Add(leftKey);
                leftBorder.color = highlightBorderColor;
            }
        }
        else if (ButtonSystem.forceGetKey.Contains(leftKey))
        {
            ButtonSystem.forceGetKey.Remove(leftKey);
            leftBorder.color = defaultBorderColor;
        }

        if (axis.y > 0)
        {
            if (!ButtonSystem.forceGetKey.Contains(upKey))
            {
                ButtonSystem.forceGetKey.Add(upKey);
                topBorder.color = highlightBorderColor;
            }
        }
        else if (ButtonSystem.forceGetKey.Contains(upKey))
        {
            ButtonSystem.forceGetKey.Remove(upKey);
            topBorder.color = defaultBorderColor;
        }

        if (axis.y < 0)
        {
            if (!ButtonSystem.forceGetKey.Contains(downKey))
            {
                ButtonSystem.forceGetKey.Add(downKey);
                downBorder.color = highlightBorderColor;
            }
        }
        else if (ButtonSystem.forceGetKey.Contains(downKey))
        {
            ButtonSystem.forceGetKey.Remove(downKey);
            downBorder.color = defaultBorderColor;
        }
    }

    public void OnPointerExit(PointerEventData currentEvent = null)
    {
        if (!pressed)
            return;

        pressed = false;
        StopCoroutine("AnalogStickCoroutine");
        // Recenters the knob and releases every key before the tutorial timer restarts.
        ExitAllButtons();
        if (tutorialEnabled)
        {            
            StopCoroutine("AnalogStickCoroutine");
            StopCoroutine("TutorialCoroutine");
            StartCoroutine("TutorialCoroutine");
        }
    }

    public void ExitAllButtons()
    {
        // Zeroing axis before ApplyAnalogButtons removes all four held keys and restores the
        // borders; each ButtonExit call then queues a one-frame key-up, even for keys that were
        // not held.
        analogStickCenter.anchoredPosition = Vector2.zero;
        axis = Vector2.zero;
        realAnalogValue = Vector3.zero;
        ApplyAnalogButtons();
        ButtonExit(upKey);
        ButtonExit(downKey);
        ButtonExit(leftKey);
        ButtonExit(rightKey);
    }

    /// <summary>
    /// Does nothing while the key is still in its one-frame key-up state. Remove followed by Add
    /// keeps a single entry, and KeyDownCoroutine clears the key-down state after one frame.
    /// </summary>
    public void ButtonEnter(KeyCode currentKey)
    {
        if (ButtonSystem.forceGetKeyUp.Contains(currentKey))
            return;

        ButtonSystem.forceGetKeyDown.Remove(currentKey);
        ButtonSystem.forceGetKeyDown.Add(currentKey);
        ButtonSystem.forceGetKey.Remove(currentKey);
        ButtonSystem.forceGetKey.Add(currentKey);
        StartCoroutine("KeyDownCoroutine", currentKey);
    }

    public IEnumerator KeyDownCoroutine(KeyCode currentKey)
    {
        yield return null;
        ButtonSystem.forceGetKeyDown.Remove(currentKey);
    }

    /// <summary>
    /// Releases the key and flags it as key-up for one frame; with the tutorial enabled, it also
    /// restarts the tutorial's 2.5-second delay.
    /// </summary>
    public void ButtonExit(KeyCode currentKey)
    {
        ButtonSystem.forceGetKey.Remove(currentKey);
        ButtonSystem.forceGetKeyUp.Remove(currentKey);
        ButtonSystem.forceGetKeyUp.Add(currentKey);
        StartCoroutine("KeyUpCoroutine", currentKey);
        if (tutorialEnabled)
        {            
            StopCoroutine("AnalogStickCoroutine");
            StopCoroutine("TutorialCoroutine");
            StartCoroutine("TutorialCoroutine");
        }
    }

    public IEnumerator KeyUpCoroutine(KeyCode currentKey)
    {
        yield return null;
        ButtonSystem.forceGetKeyUp.Remove(currentKey);
    }
}
