/*
 * Spawns pooled debris at random points inside this object's box collider, starting after delay
 * and repeating for as long as the coroutine runs. The sprite and collider are switched off, so
 * the box only serves as spawn bounds.
 */
using System.Collections;
using UnityEngine;

public class DebrisSpawningArea : MonoBehaviour
{
    public ObjectPool debrisPool;

    public float delay;

    public float intervalBetweenFalls;

    public void OnEnable()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<BoxCollider2D>().enabled = false;
        StartCoroutine("DebrisCoroutine");
    }

    private IEnumerator DebrisCoroutine()
    {
        yield return gameTime.WaitForSeconds(delay);
        while (true)
        {
            // Waits between half and all of the interval, e.g. intervalBetweenFalls 2 gives 1 to 2
            // seconds.
            yield return gameTime.WaitForSeconds(intervalBetweenFalls * 0.5f + intervalBetweenFalls * 0.5f * Random.value);
            GameObject debris = debrisPool.activateObject(false);
            debris.transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(GetComponent<BoxCollider2D>());
            if (PseudoSingleton<CameraSystem>.instance == null || PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(debris.transform.position, 0f))
            {
                debris.gameObject.SetActive(value: true);
            }
        }
    }
}
