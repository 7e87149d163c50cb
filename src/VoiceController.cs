/*
 * Holds a character's voice pitch and interval settings as plain data.
 */
using UnityEngine;

public class VoiceController : MonoBehaviour
{
	public float voicePitch = 1f;
	
	public int voiceIntervals = 10;
}
