/*
 * Loads a boss scene when an object on layer 10 touches this collider, with a static flag allowing
 * one teleport at a time across all instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


//TeleportToBossRoom
public class TeleportToBossRoom : MonoBehaviour
{
    //Variables
    public string sceneName;
    public static bool teleporting;

    public void Start()
    {
        // The flag is static and shared by every instance, and it is reset here on Start.
        teleporting = false;
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {

        if (teleporting)
            return;

        if(collision.gameObject.layer == 10)
        {
            teleporting = true;
            StartCoroutine("TeleportCoroutine", sceneName);
        }
    }

    IEnumerator TeleportCoroutine(string nextSceneName)
    {
        // The transition runs in parallel while this coroutine waits one second; then memory and
        // pools are cleared and scene flags reset before the load.
        StartCoroutine(GlobalSceneManager.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));
        yield return gameTime.IndependentWaitSeconds(1);

        GlobalGameManager.instance.CleanMemory();
        if (ObjectPoolManager.instance != null)
            ObjectPoolManager.instance.ResetPools();

        LevelController.playerInteractedWithScene = false;

        PopupManager.instance.DisableInGameTexts();
        SceneManager.LoadScene(nextSceneName);
    }
}
