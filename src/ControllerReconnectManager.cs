/*
 * Pauses the game behind a "reconnect controller" window and restores it afterwards. When
 * ControllerAvailable reports false outside a global pause, a coroutine saves the time scale,
 * cutscene flag and input-ignore flag, forces all three into a paused state and shows the window.
 * It loops once per frame until ControllerReconnected reports true. Changes that other code makes
 * during the pause are recorded and applied on close instead of the saved values.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using XInputDotNetPure;

public class ControllerReconnectManager : PseudoSingleton<ControllerReconnectManager>
{
	public bool duringControllerDisconnectedScreen;
	GameObject screenInstance;
	float previousTimeScale;
	bool previousCutsceneValue;
	bool previousIgnoreInput;

	/// <summary>
	/// These future values and their use flags keep changes made by other code while the window is
	/// open.
	/// </summary>
	float futureTimeScale;
	bool futureCutscene;
	bool futureIgnoreInput;

	bool useFutureTimeScale;
	bool useFutureCutscene;
	bool useFutureIgnoreInput;

	/// <summary>
	/// Reports false only on the frame F5 is pressed down.
	/// </summary>
	public bool ControllerAvailable (){
		if (Input.GetKeyDown(KeyCode.F5)){
			return false;
		}else{
			return true;
		}
	}
	public bool ControllerReconnected (){
		if (Input.GetKeyDown(KeyCode.F5)){
			return true;
		}else{
			return false;
		}
	}
	public void OnControllerReconnectScreen (){
		Debug.Log ("I'm in the controller reconnect screen");
	}
	public void Update (){
		if (!ControllerAvailable()){
			ControllerDisconnected();
		}
	}
	public void ControllerDisconnected (){
		// The guard keeps a second window from starting while one is already shown or the game is
		// globally paused.
		if (!duringControllerDisconnectedScreen && !GlobalGameManager.instance.globalPaused){
			StopCoroutine("ControllerDisconnectedScreen");
			StartCoroutine("ControllerDisconnectedScreen");
		}
	}
	IEnumerator ControllerDisconnectedScreen() {
		duringControllerDisconnectedScreen = true;
		SetGameplayBooleans(true);
		ShowScreen();
		do {
			 // This runs before the values are forced back each frame, so any unpause made by
			 // other code in the last frame is seen first.
			 CheckIfBooleansChanged();
			SetGameplayBooleans(false);
			yield return 0;
			OnControllerReconnectScreen();
		} while (!(ControllerReconnected()));
		CloseControllerDisconnectedScreen();
		
	}
	public void CloseControllerDisconnectedScreen (){
		// This clears the global pause whatever its state was before the window opened.
		GlobalGameManager.instance.globalPaused = false;
		duringControllerDisconnectedScreen = false;
		StopCoroutine("ControllerDisconnectedScreen");
		// Restoring the values must happen before the window is destroyed and after the coroutine
		// is stopped.
		ReturnToPreviousGameplayBooleans();
		DeleteScreen();
	}
	public void ShowScreen (){
		// DeleteScreen destroys the old window, and the field is then overwritten with the new
		// one.
		if (screenInstance != null){
			DeleteScreen();
		}
		screenInstance = GameObject.Instantiate(Lists.instance.questDatabase.reconnectControllerWindow);
		screenInstance.transform.SetParent(GlobalGameManager.instance.globalCanvas.transform);
		screenInstance.transform.SetAsLastSibling();
		screenInstance.transform.localScale = Vector3.one;
		screenInstance.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
	}
	public void DeleteScreen (){
		if (screenInstance == null){
			return;
		}
		Destroy(screenInstance.gameObject);
	}
	/// <summary>
	/// Only the first call (savePrevious true) stores the values to restore and clears the recorded
	/// changes; later calls just force the paused state again.
	/// </summary>
	public void SetGameplayBooleans (bool savePrevious){
		if (savePrevious){
			previousTimeScale = Time.timeScale;
			previousCutsceneValue = PlayerInfo.cutscene;
			previousIgnoreInput = PseudoSingleton<TEventSystem>.instance.ignoreInputs;

			useFutureCutscene = false;
			useFutureTimeScale = false;
			useFutureIgnoreInput= false;
		}
		Time.timeScale = 0;
		PlayerInfo.cutscene = true;
		PseudoSingleton<TEventSystem>.instance.ignoreInputs= true;
	}
	/// <summary>
	/// Saved values come first, then any recorded change overrides them. For example, if timeScale
	/// was 1 and other code set it to 0.5 while the window was open, it ends at 0.5.
	/// </summary>
	public void ReturnToPreviousGameplayBooleans (){
		Time.timeScale = previousTimeScale;
		PlayerInfo.cutscene = previousCutsceneValue;
		PseudoSingleton<TEventSystem>.instance.ignoreInputs = previousIgnoreInput;

		if (useFutureTimeScale){
			Time.timeScale = futureTimeScale;
		}
		if (useFutureIgnoreInput){
			PseudoSingleton<TEventSystem>.instance.ignoreInputs = futureIgnoreInput;
		}
		if (useFutureCutscene){
			PlayerInfo.cutscene = futureCutscene;
		}
		Debug.Log ("Returned to booleans");
	}
	/// <summary>
	/// These checks can only ever record false for cutscene and ignoreInputs, since that is the
	/// changed state they test for.
	/// </summary>
	public void CheckIfBooleansChanged (){
		if (Time.timeScale != 0){
			Debug.Log ("Time changed");
			useFutureTimeScale = true;
			futureTimeScale = Time.timeScale;
		}
		if (!PlayerInfo.cutscene){
			Debug.Log ("Cutscene changed");
			useFutureCutscene = true;
			futureCutscene = PlayerInfo.cutscene;
		}
		if (!PseudoSingleton<TEventSystem>.instance.ignoreInputs){
			Debug.Log ("Ignore input changed");
			useFutureIgnoreInput = true;
			futureIgnoreInput = PseudoSingleton<TEventSystem>.instance.ignoreInputs;
		}
	}
}
