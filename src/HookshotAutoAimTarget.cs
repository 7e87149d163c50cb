/*
 * Keeps this object's SortingObject listed in LevelController.autoAimTargets while its sprite is
 * shown and visible and its collider is enabled. OnEnable starts a coroutine that, after 0.2 s,
 * configures the SortingObject once. It then adds or removes the entry every 0.2 s, and OnDisable
 * removes it. AnyPlayerUsingHookshot separately reports whether either player slot has a hookshot
 * equipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HookshotAutoAimTarget : MonoBehaviour
{
    public SortingObject mySortingObject;
    public SpriteRenderer myRenderer;
    public BoxCollider2D myBoxCollider;

    public void OnEnable()
    {
        StartCoroutine(CheckCoroutine());
    }

    public void OnDisable()
    {
        // Guarded because the LevelController instance may be null when this object is disabled.
        if (PseudoSingleton<LevelController>.instance != null)
        {
            PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(mySortingObject);
        }
    }

    IEnumerator CheckCoroutine()
    {
        yield return gameTime.WaitForSeconds(0.2f);
        // A height or Zsize of 0 counts as unset and is filled from ElevatedGround on this object.
        if(mySortingObject.height == 0f)
        {
            mySortingObject.height = GetComponent<ElevatedGround>().height;
        }
        if (mySortingObject.Zsize == 0f)
        {
            mySortingObject.Zsize = GetComponent<ElevatedGround>().Zsize;
        }
        mySortingObject.SetDependencies();
        // SetDependencies runs once, then the SortingObject component is switched off. The object
        // itself is still what goes into the list.
        mySortingObject.enabled = false;
        // Replaces any renderer assigned in the inspector with the one on objectSprite.
        myRenderer = mySortingObject.objectSprite.GetComponent<SpriteRenderer>();
        myBoxCollider = GetComponent<BoxCollider2D>();
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.2f);
            if (myRenderer.enabled && myRenderer.isVisible && myBoxCollider.enabled)
            {
                // The Contains check stops duplicates as this runs every 0.2 s.
                if (!PseudoSingleton<LevelController>.instance.autoAimTargets.Contains(mySortingObject))
                {
                    PseudoSingleton<LevelController>.instance.autoAimTargets.Add(mySortingObject);
                }
            }
            else
            {
                if (PseudoSingleton<LevelController>.instance.autoAimTargets.Contains(mySortingObject))
                {
                    PseudoSingleton<LevelController>.instance.autoAimTargets.Remove(mySortingObject);
                }
            }
        }
    }

    /// <summary>
    /// Checks slot 0, then slot 1. A slot counts only if its object is active, its character and
    /// animations are non-null, and hookshotEquipped is set. Both slots are indexed directly.
    /// </summary>
    public bool AnyPlayerUsingHookshot()
    {
        if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].gameObject.activeInHierarchy && PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null
            && PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.myAnimations != null && PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.myAnimations.hookshotEquipped)
        {
            return true;
        }
        else if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].gameObject.activeInHierarchy && PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null
            && PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.myAnimations != null && PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.myAnimations.hookshotEquipped)
        {
            return true;
        }
        return false;
    }
}
