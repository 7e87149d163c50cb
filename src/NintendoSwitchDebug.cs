using UnityEngine;

/// <summary>
/// Logs a single line when it starts, to show that this build's scene is running.
/// </summary>
public class NintendoSwitchDebug : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		Debug.Log("I'm Switch!");
	}
}
