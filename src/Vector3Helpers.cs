/*
 * Shared diagonal directions in the XY plane; they are not normalized, so each has a length of
 * about 1.414.
 */
using UnityEngine;

public class Vector3Helpers
{
	public static Vector3 upRight = new Vector3(1f, 1f, 0f);

	public static Vector3 upLeft = new Vector3(-1f, 1f, 0f);

	public static Vector3 downRight = new Vector3(1f, -1f, 0f);

	public static Vector3 downLeft = new Vector3(-1f, -1f, 0f);
}
