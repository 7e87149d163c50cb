/*
 * A popup that loads a named scene, and that can skip the intro cutscene by resetting the cutscene
 * state and loading skipCutsceneName.
 */
using UnityEngine;

public class IntroPopup : MonoBehaviour {

    public string nextSceneName;

	public void LoadNextScene()
	{
		PseudoSingleton<GlobalSceneManager>.instance.LoadScene(nextSceneName);
	}

    public string skipCutsceneName = "2D Platformer Test Scene";

    public virtual void SkipCutscene()
    {
		// The cutscene flag, the pause and the dialogue box are all cleared before nextSceneName
		// is replaced and the scene loads.
		PlayerInfo.cutscene = false;
		gameTime.unpauseGame ();
        PseudoSingleton<DialogueSystem>.instance.introCutsceneMode = false;
        PseudoSingleton<DialogueSystem>.instance.StartCoroutine("CloseDialogueBox");
		nextSceneName = skipCutsceneName;

		LoadNextScene ();
    }
}
