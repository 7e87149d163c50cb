/*
 * MonoBehaviour whose Start and Update bodies are empty, so it does nothing at runtime.
 */
using UnityEngine;

public class SmoothGrid : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
