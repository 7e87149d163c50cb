/*
 * Watches a fixed set of Torch components and, once every one reports lit, sends messageToSend to
 * messageReciever a single time. The check runs in Start as a coroutine that polls once per second
 * of game time and ends after sending.
 */
using System.Collections;
using UnityEngine;


public class TorchController : MonoBehaviour
{
    public Torch[] myTorches;
    public GameObject messageReciever;
    public string messageToSend;

    IEnumerator Start()
    {
        while (true)
        {
            // Starts true and is cleared by any unlit torch, so an empty myTorches array counts as
            // all lit and sends the message on the first pass.
            bool lits = true;
            foreach (Torch t in myTorches)
            {
                if (!t.lit)
                    lits = false;
            }
            if (lits)
            {
                if (messageReciever != null)
                    messageReciever.SendMessage(messageToSend, SendMessageOptions.DontRequireReceiver);
                // Leaving the loop ends the coroutine, so later changes to the torches are never
                // reported.
                break;
            }
            else
            {
                yield return gameTime.WaitForSeconds(1);
            }
        }
    }
}
