/*
 * Turns this object to face the first player: it snaps to the angle on enable, then every
 * frameTime seconds turns toward it by at most rotationSpeed times frameTime degrees. With no
 * players present it neither snaps nor starts turning.
 */
using UnityEngine;
using System.Collections;

public class LookAtPlayer : MonoBehaviour
{
	public float frameTime = 0.075f;
	public float rotationSpeed = 30;
	float desiredAngle;
	float currentAngle;
	Vector3 normal;

	Transform myTransform;

	void OnEnable()
	{
		myTransform = transform;

		if (PlayersManager.instance == null || PlayersManager.instance.players.Count == 0)
			return;

		normal = (PlayersManager.instance.players[0].myCharacter.myPosition - myTransform.position).normalized;
		// Atan2 of the direction gives the z angle in degrees, with zero pointing along +x.
		desiredAngle = Mathf.Rad2Deg * Mathf.Atan2(normal.y, normal.x);
		myTransform.eulerAngles = Vector3.forward * desiredAngle;

		StartCoroutine("LookCoroutine");
	}

	IEnumerator LookCoroutine()
	{
		while (true)
		{
			yield return gameTime.WaitForSeconds(frameTime);

			normal = (PlayersManager.instance.players[0].myCharacter.myPosition - myTransform.position).normalized;
			desiredAngle = Mathf.Rad2Deg * Mathf.Atan2(normal.y, normal.x);
			currentAngle = myTransform.eulerAngles.z;
			// With the defaults a step turns at most 2.25 degrees, taking the shorter way round.
			currentAngle = Mathf.MoveTowardsAngle(currentAngle, desiredAngle, rotationSpeed * frameTime);
			myTransform.eulerAngles = Vector3.forward * currentAngle;
		}
	}
}
