/*
 * Breaks any ice platform that collides with this object by calling DestroyPlatform with default
 * arguments.
 */
using UnityEngine;

public class IcePlatformDisabler : MonoBehaviour
{
	public void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.GetComponent<IcePlatform>() != null)
		{
			collision.gameObject.GetComponent<IcePlatform>().DestroyPlatform();
		}
	}
}
