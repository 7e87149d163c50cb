/*
 * Loads a named scene on click, through GlobalSceneManager when one exists, otherwise directly
 * after freeing memory and resetting the object pools.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneButton : MonoBehaviour
{
	public string sceneName;

	public void OnClick()
	{
		if (PseudoSingleton<GlobalSceneManager>.instance != null)
		{
			PseudoSingleton<GlobalSceneManager>.instance.LoadScene(sceneName);
			return;
		}
		PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
		if (ObjectPoolManager.instance != null)
		{
			ObjectPoolManager.instance.ResetPools();
		}
		SceneManager.LoadScene(sceneName);
	}
}
