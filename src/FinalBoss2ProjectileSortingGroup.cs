/*
 * Raises a projectile's sorting order while it stays near the boss and lowers it once it leaves a
 * box around bossCenter. On enable, a named coroutine sets order 7, waits one frame, clears the
 * parent SortingObject's elevation data, recenters the object and then checks its position each
 * frame. OnDisable stops the coroutine by the same name.
 */
using UnityEngine;

public class FinalBoss2ProjectileSortingGroup : MonoBehaviour
{
    public Transform bossCenter;

    public void OnEnable()
    {
        StartCoroutine("OrderCoroutine");
    }

    private System.Collections.IEnumerator OrderCoroutine()
    {
        GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 7;
        yield return null;
        transform.parent.GetComponent<SortingObject>().currentElevatedGround = null;
        transform.parent.GetComponent<SortingObject>().height = 0f;
        transform.localPosition = Vector3.zero;
        var flag = false;
        do
        {
            yield return null;
            // The exit box is relative to bossCenter: more than 6.5 units sideways, more than 12
            // above or more than 1 below. For example, an x offset of 7 ends the loop.
            if (Mathf.Abs(transform.position.x - bossCenter.transform.position.x) > 6.5f)
            {
                flag = true;
            }

            if (transform.position.y - bossCenter.transform.position.y > 12f)
            {
                flag = true;
            }

            if (transform.position.y - bossCenter.transform.position.y < -1f)
            {
                flag = true;
            }
        } while (!flag);

        GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 0;
    }

    public void OnDisable()
    {
        StopCoroutine("OrderCoroutine");
    }
}
