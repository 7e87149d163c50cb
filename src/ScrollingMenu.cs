/*
 * Scrolls a grid of menu items inside a region bounded by rectTop and rectBottom, and shows an up
 * or down arrow when items lie beyond either edge. Start waits briefly and then rechecks the
 * arrows every frame. Update turns mouse-wheel input into a smoothed velocity, mouseDelta, that
 * moves the grid. SelectedButton and the wheel edge cases call AdjustScrollTo, which tweens the
 * grid until a given item is inside the bounds. The itemsAbove and itemsBelow flags are shared by
 * all of these, and CheckIfThereAreItemsOutOfScreen refreshes them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
public class ScrollingMenu : MonoBehaviour
{

    public GridLayoutGroup myGrid;
    RectTransform myRect;
    public GameObject upArrow;
    public GameObject downArrow;
    public float itemSizeMultiplier = 1;
    public Transform rectTop;
    public Transform rectBottom;

    bool mouseScrolling;
    bool allowMovement;
    float mouseDelta;
    bool itemsAbove;
    bool itemsBelow;

    IEnumerator Start()
    {
        // A zero multiplier would shrink every edge margin below to nothing, so zero is treated as
        // 1.
        if (itemSizeMultiplier == 0)
        {
            itemSizeMultiplier = 1;
        }
        myRect = GetComponent<RectTransform>();
        // Waits 0.1 s of unscaled time before the first check. Update does nothing until
        // allowMovement is set on the first frame of the loop that follows.
        yield return gameTime.IndependentWaitSeconds(0.1f);
        CheckIfThereAreItemsOutOfScreen();
        while (true)
        {
            yield return null;
            allowMovement = true;
            CheckIfThereAreItemsOutOfScreen();
        }
    }

    public void SelectedButton(GameObject button)
    {
        // Keyboard or controller selection only auto-scrolls while the wheel velocity is at rest,
        // so the two kinds of scrolling do not fight. For example, with a multiplier of 1, a
        // button at y = -2.4 and rectBottom at -3, -2.4 - 0.66 = -3.06 is below the bound, so the
        // grid scrolls up to reveal the button.
        if (mouseDelta == 0)
        {
            if (button.transform.position.y - 0.66f * itemSizeMultiplier < rectBottom.position.y)
            {
                AdjustScrollTo(button, false);
            }
            if (button.transform.position.y + 0.66f * itemSizeMultiplier > rectTop.position.y)
            {
                AdjustScrollTo(button, true);
            }
        }
    }

    public void Update()
    {
        if (!allowMovement)
        {
            return;
        }
        if (itemsAbove || itemsBelow)
        {
            // When the wheel stops after scrolling, the arrows are refreshed once.
            if (Input.mouseScrollDelta.y == 0 && mouseScrolling)
            {
                mouseScrolling = false;
                CheckIfThereAreItemsOutOfScreen();
            }

            mouseScrolling = false;
            // Wheel input counts only toward a side that still has hidden items. One notch up (+1)
            // pulls mouseDelta toward -38 at 1000 units/s. Otherwise mouseDelta decays toward 0 at
            // 150 units/s.
            if (((Input.mouseScrollDelta.y > 0 && itemsAbove) || (Input.mouseScrollDelta.y < 0 && itemsBelow)) && Input.mouseScrollDelta.y != 0)
            {
                mouseDelta = Mathf.MoveTowards(mouseDelta, -Input.mouseScrollDelta.y * 38, 1000 * Time.unscaledDeltaTime);
                mouseScrolling = true;
            }
            else
            {
                mouseDelta = Mathf.MoveTowards(mouseDelta, 0, 150 * Time.unscaledDeltaTime);
            }

            // A positive mouseDelta moves the grid up. If nothing remains below, the grid instead
            // snaps so the last child fits, and the velocity stops. The next block does the same
            // for the top edge with the first active child.
            if(mouseDelta > 0 && !itemsBelow)
            {
                AdjustScrollTo(GetLastObject(), false);
                mouseDelta = 0;
            }
            if (mouseDelta < 0 && !itemsAbove)
            {
                AdjustScrollTo(GetFirstObject(), true);
                mouseDelta = 0;
            }

            // The grid moves by velocity times unscaled delta time, so menu scrolling keeps
            // working while the game's time scale is zero.
            myGrid.transform.position += Vector3.up * mouseDelta * Time.unscaledDeltaTime;
        }
    }

    public GameObject GetFirstObject()
    {
        for(int i = 0; i < myGrid.transform.childCount; i++)
        {
            if (myGrid.transform.GetChild(i).gameObject.activeInHierarchy)
            {
                return myGrid.transform.GetChild(i).gameObject;
            }
        }
        return null;
    }
    public GameObject GetLastObject()
    {
        // Returns the last child by index whether or not it is active, and returns null when the
        // grid has no children.
        for (int i = 0; i < myGrid.transform.childCount; i++)
        {
            if (i == myGrid.transform.childCount - 1)
            {
                return myGrid.transform.GetChild(i).gameObject;
            }
        }
        return null;
    }
    public void AdjustScrollTo(GameObject button, bool itemIsAbove)
    {
        // Items above need the grid to move down, so the step is negative.
        int multiplier = 1;
        if (itemIsAbove)
        {
            multiplier = -1;
        }
        float targetHeight = 0;

        int amountIterations = 0;
        // Searches in 0.1-unit steps, up to 499 steps (49.9 units), for the smallest shift that
        // puts the item's half-size edge (0.5 × multiplier) inside the bound. If no step is
        // enough, the method returns without moving.
        for (amountIterations = 0; amountIterations < 500; amountIterations++)
        {
            targetHeight = multiplier * 0.1f * amountIterations;
            if (itemIsAbove && button.transform.position.y + 0.5f * itemSizeMultiplier + targetHeight < rectTop.position.y)
            {
                break;
            }
            else if (!itemIsAbove && button.transform.position.y - 0.5f * itemSizeMultiplier + targetHeight > rectBottom.position.y)
            {
                break;
            }
        }
        if (amountIterations == 500)
        {
            return;
        }

        // Any tween still running is killed before the new one starts. SetUpdate(true) runs the
        // 0.15 s move on unscaled time, and the arrows are rechecked when it completes.
        myGrid.transform.DOKill();
        myGrid.transform.DOMoveY(myGrid.transform.position.y + targetHeight, 0.15f).SetUpdate(true).OnComplete(CheckIfThereAreItemsOutOfScreen);
    }

    public void CheckIfThereAreItemsOutOfScreen()
    {
        itemsAbove = false;
        itemsBelow = false;
        // An item counts as outside once its centre is within 0.3 × multiplier of a bound or past
        // it. The loop stops early when both sides are known to have hidden items.
        for (int i = 0; i < myGrid.transform.childCount; i++)
        {
            if (myGrid.transform.GetChild(i).transform.position.y + 0.3f * itemSizeMultiplier > rectTop.position.y)
            {
                itemsAbove = true;
            }
            else if (myGrid.transform.GetChild(i).transform.position.y - 0.3f * itemSizeMultiplier < rectBottom.position.y)
            {
                itemsBelow = true;
            }

            if (itemsAbove && itemsBelow)
            {
                break;
            }
        }
        if (itemsAbove)
        {
            if (!upArrow.activeInHierarchy)
            {
                upArrow.SetActive(true);
            }
        }
        else
        {
            upArrow.SetActive(false);
        }
        if (itemsBelow)
        {
            if (!downArrow.activeInHierarchy)
            {
                downArrow.SetActive(true);
            }
        }
        else
        {
            downArrow.SetActive(false);
        }
    }
}
