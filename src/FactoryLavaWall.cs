/*
 * Keeps a gradient sprite at the top or bottom edge of the wall depending on whether lava is on.
 * It checks once after being enabled and again whenever the LavaButton raises lavaChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class FactoryLavaWall : MonoBehaviour
{
    public Transform targetDegrade;
    private void OnEnable()
    {
        StartCoroutine("DelayedOnEnable");
    }

    IEnumerator DelayedOnEnable()
    {
        // Waits one frame before the first check and before subscribing to the button.
        yield return null;
        CheckStatus();
        if (PseudoSingleton<LavaButton>.instance != null)
            PseudoSingleton<LavaButton>.instance.lavaChanged += CheckStatus;
    }

    public void OnDisable()
    {
        // Unsubscribes only if the button exists and has handlers; if it was missing at enable
        // time, nothing was added.
        if (PseudoSingleton<LavaButton>.instance != null && PseudoSingleton<LavaButton>.instance.lavaChanged != null)
            PseudoSingleton<LavaButton>.instance.lavaChanged -= CheckStatus;
    }

    public void CheckStatus()
    {
        // Lava counts as on if the save says so or the current room forces it; then the sprite is
        // flipped and placed at the wall sprite's top bound, otherwise unflipped at its bottom
        // bound.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn || PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn)
        {
            targetDegrade.GetComponent<SpriteRenderer>().flipY = true;
            targetDegrade.transform.position = new Vector3(targetDegrade.position.x, GetComponent<ElevatedGroundGenerator>().wallSprite.bounds.max.y, 0);
        }
        else
        {
            targetDegrade.GetComponent<SpriteRenderer>().flipY = false;
            targetDegrade.transform.position = new Vector3(targetDegrade.position.x, GetComponent<ElevatedGroundGenerator>().wallSprite.bounds.min.y, 0);
        }
    }

}
