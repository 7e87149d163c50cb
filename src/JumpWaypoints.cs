/*
 * Keeps one static list of the positions of enabled instances. Disabling any instance empties the
 * whole list.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpWaypoints : MonoBehaviour {

    public static List<Vector3> jumpPointsList = new List<Vector3>();

    public void OnEnable()
    {
        jumpPointsList.Add(transform.position);
    }

    void OnDisable() {
        jumpPointsList = new List<Vector3>();
    }
}
