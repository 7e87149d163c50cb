/*
 * Flips this sprite every frame to face the nearest player; flipX is false when that player is to
 * the right.
 */
using UnityEngine;

public class DogLookAtPlayer : MonoBehaviour
{
	void Update ()
	{
		if (PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position.x > transform.position.x)
		{
			GetComponent<SpriteRenderer>().flipX = false;
		}
		else
		{
			GetComponent<SpriteRenderer>().flipX = true;
		}
	}
}
