/*
 * Each enable sets the z rotation to a random whole angle from 0 to 359 degrees, since the integer
 * Random.Range excludes 360.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour
{
    private void OnEnable()
    {
        transform.eulerAngles = (Vector3.forward * Random.Range(0, 360));
    }
}
