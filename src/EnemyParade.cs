using UnityEngine;

public class EnemyParade : MonoBehaviour
{
	/// <summary>
	/// Wakes every child enemy and puts it into a looping Idle with status effects, coroutines and
	/// its spawner stopped, so the enemies stand still for display.
	/// </summary>
	private void Start()
	{
		int num = 0;
		while (num < base.transform.childCount)
		{
			base.transform.GetChild(num).gameObject.SetActive(true);
			base.transform.GetChild(num).GetComponent<EnemyController>().StopAllStatus();
			base.transform.GetChild(num).GetComponent<EnemyController>().StopAllCoroutines();
			// Assumes every child has an EnemyController with mySpawner and myAnimator assigned; a
			// child without one throws and stops the loop for the rest.
			base.transform.GetChild(num).GetComponent<EnemyController>().mySpawner.enabled = false;
			base.transform.GetChild(num).GetComponent<EnemyController>().myAnimator.PlayAnimationLoop("Idle");
			num++;
		}
	}
}
