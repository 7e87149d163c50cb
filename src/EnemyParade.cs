/*
 * On Start, activates every direct child and puts each child's EnemyController at rest: statuses
 * and coroutines stopped, spawner disabled, Idle looping. Each child needs an EnemyController.
 */
using UnityEngine;

public class EnemyParade : MonoBehaviour
{
	private void Start()
	{
		int i = 0;
		while (i < base.transform.childCount)
		{
			base.transform.GetChild(i).gameObject.SetActive(true);
			base.transform.GetChild(i).GetComponent<EnemyController>().StopAllStatus();
			base.transform.GetChild(i).GetComponent<EnemyController>().StopAllCoroutines();
			base.transform.GetChild(i).GetComponent<EnemyController>().mySpawner.enabled = false;
			base.transform.GetChild(i).GetComponent<EnemyController>().myAnimator.PlayAnimationLoop("Idle");
			i++;
		}
	}
}
