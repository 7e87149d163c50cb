/*
 * Holds a static debugMode flag and lastTime, and its enable hook, reset and coroutine do nothing.
 */
using System.Collections;
using UnityEngine;

public class DebugModeDetector : MonoBehaviour
{
    public static bool debugMode;

    public float lastTime;

    public void OnEnable()
    {
    }

    public void ResetCoroutine()
    {
    }

    private IEnumerator DetectCheat()
    {
        yield break;
    }
}
