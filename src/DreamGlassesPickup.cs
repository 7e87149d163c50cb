using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class DreamGlassesPickup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        OpenHat();
    }

    public void OpenHat()
    {
        // Adds 80 degrees on Y each second and loops forever.
        transform.DOLocalRotate(new Vector3(0,80,0), 1f, RotateMode.LocalAxisAdd).SetLoops(-1);
    }
}
