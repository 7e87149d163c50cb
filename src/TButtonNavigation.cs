/*
 * Drives gamepad and keyboard navigation for a UI button that has links to up to four neighbours.
 * When TEventSystem sends it OnSelect, it highlights its image, plays a short punch-scale tween
 * and starts CheckInput. CheckInput polls the input profile of the shared player index every
 * frame. Confirm sends OnClick through TEventSystem.ClickOn, cancel sends OnNegativeClick to this
 * object, and an axis direction asks TEventSystem to select a neighbour. That neighbour's OnSelect
 * deselects this button first, which stops its polling. Pointer clicks and hovers go through the
 * same TEventSystem calls.
 */
using UnityEngine;
using XInputDotNetPure;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class TButtonNavigation : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    /// <summary>
    /// Shared by every button: picks which input profile CheckInput reads.
    /// </summary>
    public static int myPlayer;

    public bool startSelected;

    public GameObject onUp;
    public GameObject onDown;
    public GameObject onRight;
    public GameObject onLeft;
    public Image targetImage;
    protected Vector3 originalScale;

    /// <summary>
    /// Written by OnPointerClick just before the click is forwarded, so OnClick receivers can read
    /// where the pointer was.
    /// </summary>
    public static Vector3 lastInterfaceTouchPosition;

    [HideInInspector]
    public Sprite originalSprite;
    public Sprite pressedSprite;

    public Color normalColor = Color.white;
    public Color highlightColor = Color.yellow;

    public bool useDefaultHighlightColor = true;
    public bool useDefaultNormalColor = true;

    /// <summary>
    /// When true, OnSelect writes this object into each neighbour's opposite link, so links become
    /// two-way after a selection. For example, if A.onDown is B, selecting A sets B.onUp to A.
    /// </summary>
    public bool reafirmNeighboors = true;

    /// <summary>
    /// OnSelect returns at once, so the object is never recorded as selected and never polls input.
    /// </summary>
    public bool impossibleToSelect;

    /// <summary>
    /// Set by OnDisable when this button held the selection, and read by OnEnable to restore it.
    /// </summary>
    private bool previouslySelected;

    /// <summary>
    /// Last axis values read by CheckInput, refreshed every frame while selected.
    /// </summary>
    [HideInInspector]
    public float axisY;
    [HideInInspector]
    public float axisX;

    /// <summary>
    /// Unscaled time at which CheckInput started; it caps the initial wait-for-release loops at 0.5
    /// seconds.
    /// </summary>
    private float startedToCheckInputsTime;

    public bool allowMouseClick;

    void Awake()
    {
        // Set to true on every Awake, whatever the inspector value, so pointer clicks are accepted
        // unless other code clears it later.
        allowMouseClick = true;

        // Rest size used by ResetScale, captured before any tween can change it.
        originalScale = transform.localScale;
        // Falls back to this object's own Image; the lines below read targetImage.sprite, so one
        // of the two must exist.
        if (targetImage == null && GetComponent<Image>() != null)
        {
            targetImage = GetComponent<Image>();
        }

        // With no pressed sprite assigned, the pressed sprite is the normal sprite.
        if (pressedSprite == null)
        {
            pressedSprite = targetImage.sprite;
        }

        originalSprite = targetImage.sprite;

        // When the default flags are set, the inspector colours are replaced with fixed Color32
        // values.
        if (useDefaultHighlightColor)
        {
            highlightColor = new Color32(0, 255, 0, 57);
        }

        if (useDefaultNormalColor)
        {
            normalColor = new Color32(23, 37, 64, 155);
        }

        targetImage.color = normalColor;
    }

    public void Start()
    {
        // On mobile, selection is skipped because TEventSystem ignores selection there anyway.
        if (startSelected == true && GlobalGameManager.instance.mobile == false)
        {
            TEventSystem.instance.SelectObject(gameObject);
        }
    }

    public void OnEnable()
    {
        if (previouslySelected == true && GlobalGameManager.instance.mobile == false)
        {
            TEventSystem.instance.SelectObject(gameObject);
        }

        // Restores the rest size in case OnDisable killed a punch tween halfway.
        ResetScale();
    }

    public void OnDisable()
    {
        // Remembers the selection so OnEnable can give it back.
        if (TEventSystem.instance.selectedObject == gameObject)
        {
            previouslySelected = true;
        }

        // Kills the running scale and colour tweens and drops the highlight, so the button
        // reappears unhighlighted.
        transform.DOKill();
        targetImage.DOKill();

        targetImage.color = normalColor;
    }

    public virtual void OnDeselect()
    {
        // The flag is cleared only while active, so a deselect that comes while disabled keeps the
        // remembered selection.
        if (gameObject.activeInHierarchy)
        {
            previouslySelected = false;
        }

        // Clears the shared selection; OnSelect sets the new one only after this runs.
        TEventSystem.instance.selectedObject = null;
        if (highlightColor != normalColor)
        {
            targetImage.color = normalColor;
        }

        // Ends CheckInput, so a deselected button stops reading input.
        StopAllCoroutines();
    }

    public virtual void OnSelect()
    {
        if (impossibleToSelect == true)
        {
            return;
        }

        // When a card popup exists, its card selection is cleared and it is told which interface
        // button now has focus.
        if (CardGamePopup.instance != null)
        {
            CardGamePopup.instance.DeselectCurrentCard();

            CardGamePopup.instance.SelectedDefaultInterfaceButton(this.gameObject);
        }

        // Order matters: DeselectCurrentObject sends OnDeselect, which nulls selectedObject, so
        // this object is stored afterwards. Reselecting the same button deselects and restarts it.
        TEventSystem.instance.DeselectCurrentObject();
        TEventSystem.instance.selectedObject = gameObject;
        if (highlightColor != normalColor)
        {
            targetImage.color = highlightColor;
        }

        // Stops any earlier CheckInput before starting a fresh one by name, so only one polling
        // loop runs per button.
        StopAllCoroutines();

        StartCoroutine("CheckInput");

        // The scale is reset first so repeated selections don't stack punches. The punch adds 0.05
        // over 0.1 seconds with 10 vibrations, runs independently of Time.timeScale and calls
        // ResetScale when done.
        ResetScale();
        transform.localScale = originalScale;
        if (transform.localScale == originalScale)
        {
            transform.DOPunchScale(Vector3.one * 0.05f, 0.1f, 10, 1).SetUpdate(true).OnComplete(ResetScale);
        }

        // Each linked neighbour needs a TButtonNavigation component, because its link is written
        // through GetComponent.
        if (reafirmNeighboors == true)
        {
            if (onUp != null)
            {
                onUp.GetComponent<TButtonNavigation>().onDown = this.gameObject;
            }

            if (onDown != null)
            {
                onDown.GetComponent<TButtonNavigation>().onUp = this.gameObject;
            }

            if (onLeft != null)
            {
                onLeft.GetComponent<TButtonNavigation>().onRight = this.gameObject;
            }

            if (onRight != null)
            {
                onRight.GetComponent<TButtonNavigation>().onLeft = this.gameObject;
            }
        }
    }

    /// <summary>
    /// A zero originalScale is treated as not captured, and the scale is left alone.
    /// </summary>
    public void ResetScale()
    {
        if (originalScale != Vector3.zero)
        {
            transform.localScale = originalScale;
        }
    }

    /// <summary>
    /// Runs while this button is selected. After one frame it waits for the vertical axis, then the
    /// horizontal axis, then confirm and cancel to be released, with all four waits bounded by 0.5
    /// seconds from the start. This stops the input that moved the selection here from acting again
    /// at once. Holding down therefore moves one step, then another step about every 0.5 seconds.
    /// </summary>
    public virtual IEnumerator CheckInput()
    {
        startedToCheckInputsTime = Time.unscaledTime;
        yield return null;

        while (GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).VerticalAxisInterface() != 0 && Time.unscaledTime < startedToCheckInputsTime + 0.5f)
        {
            yield return null;
        }

        while (GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).HorizontalAxisInterface() != 0 && Time.unscaledTime < startedToCheckInputsTime + 0.5f)
        {
            yield return null;
        }

        while (GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).PositiveInterfaceButton() && Time.unscaledTime < startedToCheckInputsTime + 0.5f)
        {
            yield return null;
        }

        while (GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).NegativeInterfaceButtonDown() && Time.unscaledTime < startedToCheckInputsTime + 0.5f)
        {
            yield return null;
        }

        // Main polling loop. Every action is ignored while TEventSystem.ignoreInputs is set, and
        // confirm also accepts Space or Enter on the keyboard.
        while (true)
        {
            if (GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).PositiveInterfaceButtonDown(detectSpaceAndEnterOnKeyboard: true) && !TEventSystem.instance.ignoreInputs)
            {
                TEventSystem.instance.ClickOn(this.gameObject);
            }
            if (GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).NegativeInterfaceButtonDown() && !TEventSystem.instance.ignoreInputs)
            {
                // Sent with the default SendMessage options, which require a receiver; the virtual
                // OnNegativeClick below provides one.
                gameObject.SendMessage("OnNegativeClick");
            }

            axisY = GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).VerticalAxisInterface();
            axisX = GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).HorizontalAxisInterface();

            // If the neighbour is inactive, its own neighbour in the same direction is tried
            // instead, one step only. For example, with a hidden onDown, onDown.onDown is
            // selected.
            if (axisY < 0 && onDown != null && !TEventSystem.instance.ignoreInputs)
            {
                if (onDown.activeInHierarchy)
                {
                    AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1, 1);
                    TEventSystem.instance.SelectObject(onDown);
                }
                else
                {
                    if (onDown.GetComponent<TButtonNavigation>() != null)
                    {
                        if (onDown.GetComponent<TButtonNavigation>().onDown != null)
                        {
                            TEventSystem.instance.SelectObject(onDown.GetComponent<TButtonNavigation>().onDown);
                            AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1f, 1);
                        }
                    }
                }
            }

            // Same as the down case, for up.
            if (axisY > 0 && onUp != null && !TEventSystem.instance.ignoreInputs)
            {
                if (onUp.activeInHierarchy)
                {
                    AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1, 1);
                    TEventSystem.instance.SelectObject(onUp);
                }
                else
                {
                    if (onUp.GetComponent<TButtonNavigation>() != null)
                    {
                        if (onUp.GetComponent<TButtonNavigation>().onUp != null)
                        {
                            TEventSystem.instance.SelectObject(onUp.GetComponent<TButtonNavigation>().onUp);
                            AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1f, 1);
                        }
                    }
                }
            }

            // Same as the down case, for left.
            if (axisX < 0 && onLeft != null && !TEventSystem.instance.ignoreInputs)
            {
                if (onLeft.activeInHierarchy)
                {
                    AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1, 1);
                    TEventSystem.instance.SelectObject(onLeft);
                }
                else
                {
                    if (onLeft.GetComponent<TButtonNavigation>() != null)
                    {
                        if (onLeft.GetComponent<TButtonNavigation>().onLeft != null)
                        {
                            TEventSystem.instance.SelectObject(onLeft.GetComponent<TButtonNavigation>().onLeft);
                            AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1f, 1);
                        }
                    }
                }
            }

            // Same as the down case, for right.
            if (axisX > 0 && onRight != null && !TEventSystem.instance.ignoreInputs)
            {
                if (onRight.activeInHierarchy)
                {
                    AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1, 1);
                    TEventSystem.instance.SelectObject(onRight);
                }
                else
                {
                    if (onRight.GetComponent<TButtonNavigation>() != null)
                    {
                        if (onRight.GetComponent<TButtonNavigation>().onRight != null)
                        {
                            TEventSystem.instance.SelectObject(onRight.GetComponent<TButtonNavigation>().onRight);
                            AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1f, 1);
                        }
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Puts back the sprite captured in Awake and the rest scale.
    /// </summary>
    public void ResetSprite()
    {
        targetImage.sprite = originalSprite;
        ResetScale();
    }

    /// <summary>
    /// Hook for subclasses; it is empty here, so cancel does nothing by default.
    /// </summary>
    public virtual void OnNegativeClick()
    {

    }

    public void OnPointerClick(PointerEventData data)
    {
        // A click is accepted when mouse clicks are allowed or on mobile, and only while inputs
        // aren't ignored.
        if (allowMouseClick || GlobalGameManager.instance.mobile)
        {
            if (!TEventSystem.instance.ignoreInputs)
            {
                lastInterfaceTouchPosition = data.position;
                TEventSystem.instance.ClickOn(gameObject);
            }
        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
        // Hover selects only while someone uses the keyboard, so moving the mouse moves the
        // highlight and plays the select sound.
        if ((GlobalInputManager.instance.isSomeoneUsingKeyboard) && !TEventSystem.instance.ignoreInputs)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect, 1, 1);
            TEventSystem.instance.SelectObject(gameObject);
        }
    }
}
