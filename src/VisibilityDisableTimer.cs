/*
 * Deactivates the object once it has stayed out of every camera's view for disappearTime seconds
 * of game time. Coming back into view first cancels the pending countdown.
 */
using UnityEngine;
using System.Collections;
public class VisibilityDisableTimer : MonoBehaviour
{

    public float disappearTime = 10;
    public void OnBecameInvisible()
    {
        if (!enabled)
        {
            return;
        }
        // Starting a coroutine needs an active object, so invisibility on an inactive object
        // starts no countdown.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DisappearCoroutine());
        }
    }

    IEnumerator DisappearCoroutine()
    {
        yield return gameTime.WaitForSeconds(disappearTime);
        gameObject.SetActive(false);
    }

    public void OnBecameVisible()
    {
        if (!enabled)
        {
            return;
        }
        // Stops every coroutine on this component, which includes any countdown in progress.
        StopAllCoroutines();
    }
}
