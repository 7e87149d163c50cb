/*
 * Plays the debug sound on Start and prints a log line.
 */
using UnityEngine;

public class ChangeGameMusic : MonoBehaviour {
    public string musicName;
	// Use this for initialization
	void Start () {
        AudioController.PlayDebugSound();
        print("[FE] USOU O CHANGEGAMEMUSIC OH NOES");
    }
}
