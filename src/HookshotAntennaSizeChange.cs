/*
 * While enabled, resizes this BoxCollider2D every 0.4 s. When the nearest player is within 4
 * units, the box is a flat 1.1 by 0.6. Farther away, the box is larger, and its size and offset
 * depend on whether the scene name contains "Exterior". OnEnable starts the loop afresh each time
 * the object is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HookshotAntennaSizeChange : MonoBehaviour
{
    public void OnEnable()
    {
        StartCoroutine(CheckCoroutine());
    }
    IEnumerator CheckCoroutine()
    {
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.4f);
            // Exactly 4 units counts as near, because only a distance strictly above 4 picks the
            // larger box.
            if (Vector3.Distance(PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position, transform.position) > 4f)
            {
                if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName.Contains("Exterior"))
                {
                    GetComponent<BoxCollider2D>().size = new Vector2(1.4f, 1.9f);
                    GetComponent<BoxCollider2D>().offset = new Vector2(0, 0f);
                }
                else
                {
                    GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.5f);
                    GetComponent<BoxCollider2D>().offset = new Vector2(0, .2f);
                }
            }
            else
            {
                GetComponent<BoxCollider2D>().size = new Vector2(1.1f, 0.6f);
                GetComponent<BoxCollider2D>().offset = new Vector2(0, 0f);
            }
        }
    }
}
