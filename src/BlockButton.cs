/*
 * Acts as a floor switch that pushable blocks on layer 8 hold down. BlockCollision and BlockExit
 * keep a count of the blocks on it: the first block starts a timed confirmation, and the last one
 * leaving cancels it and turns the switch off. Once the wait passes, active is set and every
 * receiver gets a BlockButtonActivated message.
 */
using UnityEngine;
using System.Collections;

public partial class BlockButton : MonoBehaviour
{
    public BoxCollider2D myCollider;
    /// <summary>
    /// Number of blocks currently on the switch; only the step from 0 to 1 turns it on, and the
    /// count is clamped back to 0 whenever it would drop below.
    /// </summary>
    private int numberOfBlocks = 0;
    public float timeForConfirmation = 0.4f;
    public bool active;
    public GameObject[] messageRecievers;

    [FMODUnity.EventRef]
    public string onSound;
    [FMODUnity.EventRef]
    public string offSound;

    void OnEnable()
    {
        myCollider = GetComponent<BoxCollider2D>();
    }

    void OnCollisionEnter2D(Collision2D hit)
    {
        BlockCollision(hit);
    }

    public void BlockCollision(Collision2D hit)
    {
        if (hit.gameObject.layer == 8)
        {
            if (hit.transform.GetComponent<PushableObject>() != null)
            {
                numberOfBlocks += 1;

                // The highlight tween on the first child of the block's sprite runs while the
                // block sits on the switch; on exit it stops and the colour is reset to white.
                if (hit.gameObject.GetComponent<SortingObject>().objectSprite.GetChild(0).GetComponent<TweenColor>() != null)
                {
                    hit.gameObject.GetComponent<SortingObject>().objectSprite.GetChild(0).GetComponent<TweenColor>().enabled = true;
                }

                // Example: two blocks enter, the count goes to 1 then 2, and activation happens
                // once; one leaves and the count is 1, so the switch stays on; the second leaves,
                // the count is 0 and it turns off.
                if (numberOfBlocks == 1)
                {
                    ActivateButton();
                }

            }
        }
    }

    void OnCollisionExit2D(Collision2D hit)
    {
        BlockExit(hit);
    }

    public void BlockExit(Collision2D hit)
    {
        if (hit.gameObject.layer == 8)
        {
            if (hit.transform.GetComponent<PushableObject>() != null)
            {
                numberOfBlocks -= 1;

                if (hit.gameObject.GetComponent<SortingObject>().objectSprite.GetChild(0).GetComponent<TweenColor>() != null)
                {
                    hit.gameObject.GetComponent<SortingObject>().objectSprite.GetChild(0).GetComponent<TweenColor>().enabled = false;
                    hit.gameObject.GetComponent<SortingObject>().objectSprite.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
                }

                if (numberOfBlocks <= 0)
                {
                    numberOfBlocks = 0;
                    DeactivateButton();
                }

            }
        }
    }

    /// <summary>
    /// A block came to rest on the switch: it clicks on and confirms after timeForConfirmation.
    /// </summary>
    public void ActivateButton()
    {
        AudioController.Play(onSound);
        // Started by name so DeactivateButton can stop it by name if the block leaves during the
        // wait.
        StartCoroutine("WaitForBlockToStop");
    }

    /// <summary>
    /// The last block left: a pending confirmation is cancelled and the switch is off again.
    /// </summary>
    public void DeactivateButton()
    {
        // StopCoroutine with a string only stops coroutines that were started with the same
        // string, as here.
        StopCoroutine("WaitForBlockToStop");
        AudioController.Play(offSound);
        active = false;
    }

    IEnumerator WaitForBlockToStop()
    {
        yield return gameTime.WaitForSeconds(timeForConfirmation);
        active = true;
        foreach (GameObject messageObject in messageRecievers)
        {
            messageObject.SendMessage("BlockButtonActivated");
        }
    }
}
