/*
 * Loads scenes behind a screen transition. Before the switch it closes dialogue, blocks input and
 * clears popups, mobile controls, memory and object pools. Input is only restored after the new
 * scene's transition out has finished.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GlobalSceneManager : PseudoSingleton<GlobalSceneManager>
{
    public TransitionManager transitionManager;

    public void Start()
    {
        
    }

    public void LoadScene(string sceneName)
    {
        // Returning to the title stops the mecha idle sound, which would otherwise keep playing
        // across the load.
        if (sceneName == "TitleScreen" && PseudoSingleton<MechaController>.instance != null)
        {
            Debug.Log("Sound stopped");
            AudioController.Stop(PseudoSingleton<MechaController>.instance.idleSound);
        }

        StartCoroutine("LoadSceneCoroutine", sceneName);
    }

    IEnumerator LoadSceneCoroutine(string sceneName)
    {
        Cursor.lockState = CursorLockMode.Confined;
        // The dialogue box closes and input is blocked before the transition in, so nothing can be
        // triggered while the screen is being covered.
        yield return PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox();
        PseudoSingleton<TEventSystem>.instance.ignoreInputs = true;
        yield return StartCoroutine(transitionManager.TransitionIn(AxisDirections.MIDDLE));
        PseudoSingleton<PopupManager>.instance.ResetPopupList();

        if (PseudoSingleton<MobileControllersManager>.instance != null)
        {
            PseudoSingleton<MobileControllersManager>.instance.DeactivateMobileControllers();
        }

        PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
        
        if (ObjectPoolManager.instance != null)
            ObjectPoolManager.instance.ResetPools();    

        // SceneManager.LoadScene finishes on the next frame, so the yield below lets the new scene
        // exist before the transition out starts.
        SceneManager.LoadScene(sceneName);
        yield return null;

        yield return StartCoroutine(transitionManager.TransitionOut(AxisDirections.MIDDLE));
        PseudoSingleton<TEventSystem>.instance.ignoreInputs = false;
    }

    
}
