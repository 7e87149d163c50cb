/*
 * Relays the renderer's visibility callbacks to the Torch two levels up the hierarchy, turning its
 * burning sound on and off as it enters and leaves view.
 */
using UnityEngine;

public class TorchSound : MonoBehaviour
{

    public Torch parentTorch;

    public void Start()
    {
        // Expects the Torch on the grandparent transform. A different hierarchy leaves parentTorch
        // null.
        parentTorch = transform.parent.parent.GetComponent<Torch>();
    }

    public void OnBecameVisible()
    {
        parentTorch.enableBurningSound();
    }

    public void OnBecameInvisible()
    {
        parentTorch.disableBurningSound();
    }
}
