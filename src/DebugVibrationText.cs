/*
 * Singleton that caches its own TextMesh in Start.
 */
using UnityEngine;

public class DebugVibrationText : PseudoSingleton<DebugVibrationText>
{
	public TextMesh myText;

	private void Start()
	{
		myText = GetComponent<TextMesh>();
	}
}
