/*
 * Rotates the object about its z axis, toggling between two angles each time EyeButtonHit is
 * called. The rotation is a DOTween tween of duration seconds.
 */
using UnityEngine;

using DG.Tweening;

public class RotatablePlatform : MonoBehaviour
{
    public float startingAngle, endingAngle, duration;

    /// <summary>
    /// Starts at startingAngle, so the first hit rotates to endingAngle.
    /// </summary>
    float nextAngle;
    public RotateMode rotateMode;

    public void Start() {
        nextAngle = startingAngle;
    }

    public void EyeButtonHit() {
        // Exact comparison works because nextAngle only ever holds one of the two stored values.
        if (nextAngle == startingAngle)
            nextAngle = endingAngle;
        else
            nextAngle = startingAngle;
        // Stops any rotation still running so a quick second hit reverses at once.
        transform.DOKill();
        transform.DORotate(Vector3.forward * nextAngle, duration, rotateMode);
    }
}
