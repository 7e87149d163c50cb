/*
 * A component whose Start and Update methods have empty bodies.
 */
using UnityEngine;
using DG.Tweening;

public class MoveDoorTriggerOnEnable : MonoBehaviour
{

	void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
