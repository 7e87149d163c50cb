/*
 * Fades a sprite to half opacity while any object on layer 10 or 12 touches this collider, and
 * restores it once none remain. Start stores the renderer's colour. Enter events add each distinct
 * object to collisionList; the first one fades the sprite and starts CollisionCheck. Exit events
 * and that coroutine both remove objects and restore the colour when the list empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class HideObjectTrigger : MonoBehaviour
{
    int playersInsideThisTrigger;
    public SpriteRenderer myRenderer;
    public Color originalColor;
    public List<GameObject> collisionList = new List<GameObject>();

    public void Start()
    {
        // HideObject and ShowObject both work from this stored colour, so ShowObject undoes any
        // later colour change made elsewhere.
        originalColor = myRenderer.color;
    }

    /// <summary>
    /// Makes the scenery half see-through while something stands behind it.
    /// </summary>
    public void HideObject()
    {
        // The alpha is halved from the stored colour, not the current one, so repeated calls do
        // not compound; alpha 1 becomes 0.5 every time.
        myRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, originalColor.a * 0.5f);
    }

    public void ShowObject()
    {
        myRenderer.color = originalColor;
    }
    
    private void OnCollisionEnter2D(Collision2D hit)
    {
        if (hit.gameObject.layer == 10 || hit.gameObject.layer == 12)
        {
            // Ignores an object already in the list so it cannot be counted twice.
            if (collisionList.Contains(hit.gameObject))
                return;
            collisionList.Add(hit.gameObject);
            // Only the first entry fades the sprite and starts the poller, so a single
            // CollisionCheck runs at a time.
            if(collisionList.Count == 1)
            {
                HideObject();
                StartCoroutine("CollisionCheck");
            }
        }     
    }

    /// <summary>
    /// Once a second, drops objects that have gone inactive, since they may never send an exit
    /// event. Restores the sprite and ends when the list is empty.
    /// </summary>
    IEnumerator CollisionCheck()
    {
        while (true)
        {
            // Removals are collected first because removing from collisionList inside its own
            // foreach would throw.
            List<GameObject> removeList = new List<GameObject>();
            foreach (GameObject collider in collisionList)
            {
                if (!collider.activeInHierarchy)
                {
                    removeList.Add(collider);
                }
            }

            foreach (GameObject collider in removeList)
            {
                collisionList.Remove(collider);
            }

            if (collisionList.Count <= 0)
            {
                ShowObject();
                yield break;
            }

            yield return gameTime.WaitForSeconds(1f);
        }
    }

    private void OnCollisionExit2D(Collision2D hit)
    {
        if (hit.gameObject.layer == 10 || hit.gameObject.layer == 12)
        {
            // Removing an object that is not in the list does nothing.
            collisionList.Remove(hit.gameObject);            
            if (collisionList.Count <= 0)
            {
                ShowObject();
                // Stops the poller by the same string name it was started with.
                StopCoroutine("CollisionCheck");
            }
        }        
    }
}
