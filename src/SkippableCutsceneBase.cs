using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SkippableCutsceneBase : MonoBehaviour
{	
	int numberOfPresses = 0;

	/// <summary>
	/// Three skip presses, counted after a 0.3 s delay, end the cutscene. The first press shows the
	/// skip prompt.
	/// </summary>
	public IEnumerator SkipCutsceneInput()
	{
		numberOfPresses = 0;
		Lists.instance.skipCutsceneInputText.gameObject.SetActive(false);
		yield return gameTime.WaitForSeconds(0.3f);
		while(true)
		{
			yield return null;
			if(PressedButton() == true)
			{
				numberOfPresses++;

				if(numberOfPresses >= 1)
				{
					Lists.instance.skipCutsceneInputText.gameObject.SetActive(true);	
				}

				if(numberOfPresses >= 3)
				{
					EndCutscene();
					
				}
			}
		}
	}


	public virtual void EndCutscene()
	{
		// Stops this coroutine and all others on the object before the UI, camera and cutscene
		// state are reset.
		StopAllCoroutines();
		Lists.instance.skipCutsceneInputText.gameObject.SetActive(false);
		DialogueSystem.instance.CloseDialogueBoxCaller();
		CameraSystem.instance.myTransform.DOKill();
		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode();
		ActivateBools();
	}

	/// <summary>
	/// Hook for subclasses to set the flags the cutscene would have set had it played to the end.
	/// </summary>
	public virtual void ActivateBools()
	{

	}

	

	public bool PressedButton()
	{
		if(Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
		{
			return true;
		}
		return false;
	}
}
