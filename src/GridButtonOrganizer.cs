/*
 * Links a grid button to its neighbours for directional UI navigation. After one frame it compares
 * sibling positions in the parent GridLayoutGroup and sets missing up, down, left and right links,
 * writing the reverse link on each neighbour too. After a short delay, any direction still empty
 * falls back to the closest element in that direction's hand-assigned array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GridButtonOrganizer : MonoBehaviour
{
    /// <summary>
    /// Fallback candidates. Up and down are chosen by horizontal distance, left and right by
    /// vertical distance.
    /// </summary>
    public RectTransform[] upElements;
    public RectTransform[] downElements;
    public RectTransform[] leftElements;
    public RectTransform[] rightElements;
    TButtonNavigation myButtonNavigation;

    public IEnumerator Start()
    {
        // Waiting a frame lets the sibling positions settle before they are compared.
        yield return null;

        myButtonNavigation = GetComponent<TButtonNavigation>();

        Transform parentTransform = transform.parent;
        RectTransform myRectTransform = GetComponent<RectTransform>();
        GridLayoutGroup gridLayout = parentTransform.GetComponent<GridLayoutGroup>();
        RectTransform childRectTransform;
        for (int i = 0; i < parentTransform.childCount; i++)
        {
            childRectTransform = parentTransform.GetChild(i).GetComponent<RectTransform>();
            if (childRectTransform.gameObject.activeSelf)
            {
                // With cellSize.x 100 and spacing.x 10, the right neighbour sits exactly 110
                // further along x in anchoredPosition. Only empty links are filled, and each
                // sibling it links to must have a TButtonNavigation.
                if (myButtonNavigation.onRight == null && childRectTransform.anchoredPosition == myRectTransform.anchoredPosition + Vector2.right * (gridLayout.cellSize.x + gridLayout.spacing.x))
                {
                    myButtonNavigation.onRight = childRectTransform.gameObject;
                    childRectTransform.GetComponent<TButtonNavigation>().onLeft = this.gameObject;
                }
                
                if (myButtonNavigation.onLeft == null && childRectTransform.anchoredPosition == myRectTransform.anchoredPosition - Vector2.right * (gridLayout.cellSize.x + gridLayout.spacing.x))
                {
                    myButtonNavigation.onLeft = childRectTransform.gameObject;
                    childRectTransform.GetComponent<TButtonNavigation>().onRight = this.gameObject;
                }
                
                // In anchored space up is +y, so the up neighbour sits one cell height plus
                // spacing higher.
                if (myButtonNavigation.onUp == null && childRectTransform.anchoredPosition == myRectTransform.anchoredPosition + Vector2.up * (gridLayout.cellSize.y + gridLayout.spacing.y))
                {
                    myButtonNavigation.onUp = childRectTransform.gameObject;
                    childRectTransform.GetComponent<TButtonNavigation>().onDown = this.gameObject;
                }
                
                if (myButtonNavigation.onDown == null && childRectTransform.anchoredPosition == myRectTransform.anchoredPosition - Vector2.up * (gridLayout.cellSize.y + gridLayout.spacing.y))
                {
                    myButtonNavigation.onDown = childRectTransform.gameObject;
                    childRectTransform.GetComponent<TButtonNavigation>().onUp = this.gameObject;
                }
            }
        }

        // The fallback runs only after this delay, so a link set in the meantime by a neighbour's
        // grid pass leaves that direction alone.
        yield return gameTime.WaitForSeconds(0.10f);

        if (myButtonNavigation.onUp == null)
        {
            // The huge starting distance lets the first candidate win, and an empty array leaves
            // the link null.
            float dist = 100000000f;
            for (int i = 0; i < upElements.Length; i++)
            {
                // Uses world x only. With this button at x 50 and candidates at 0 and 120, the
                // distances are 50 and 70, so the first is chosen. On a tie the earlier element is
                // kept because the test is strict.
                if(Mathf.Abs(myRectTransform.position.x - upElements[i].position.x) < dist)
                {
                    myButtonNavigation.onUp = upElements[i].gameObject;
                    dist = Mathf.Abs(myRectTransform.position.x - upElements[i].position.x);
                }
            }
            // The chosen element's onDown is overwritten to point back here, even if it already
            // held a link.
            if (myButtonNavigation.onUp != null)
                myButtonNavigation.onUp.GetComponent<TButtonNavigation>().onDown = this.gameObject;
        }
        
        if (myButtonNavigation.onDown == null)
        {
            float dist = 100000000f;
            for (int i = 0; i < downElements.Length; i++)
            {
                if (Mathf.Abs(myRectTransform.position.x - downElements[i].position.x) < dist)
                {
                    myButtonNavigation.onDown = downElements[i].gameObject;
                    dist = Mathf.Abs(myRectTransform.position.x - downElements[i].position.x);
                }
            }
            if (myButtonNavigation.onDown != null)
                myButtonNavigation.onDown.GetComponent<TButtonNavigation>().onUp = this.gameObject;
        }

        if (myButtonNavigation.onRight == null)
        {
            float dist = 100000000f;
            for (int i = 0; i < rightElements.Length; i++)
            {
                // Left and right candidates are ranked by world y distance, so the most level
                // element wins.
                if (Mathf.Abs(myRectTransform.position.y - rightElements[i].position.y) < dist)
                {
                    myButtonNavigation.onRight = rightElements[i].gameObject;
                    dist = Mathf.Abs(myRectTransform.position.y - rightElements[i].position.y);
                }
            }
            if (myButtonNavigation.onRight != null)
                myButtonNavigation.onRight.GetComponent<TButtonNavigation>().onLeft = this.gameObject;
        }

        if (myButtonNavigation.onLeft == null)
        {
            float dist = 100000000f;
            for (int i = 0; i < leftElements.Length; i++)
            {
                if (Mathf.Abs(myRectTransform.position.y - leftElements[i].position.y) < dist)
                {
                    myButtonNavigation.onLeft = leftElements[i].gameObject;
                    dist = Mathf.Abs(myRectTransform.position.y - leftElements[i].position.y);
                }
            }
            if (myButtonNavigation.onLeft != null)
                myButtonNavigation.onLeft.GetComponent<TButtonNavigation>().onRight = this.gameObject;
        }
    }
}
