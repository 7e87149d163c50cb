using UnityEngine;

/// <summary>
/// Sits in a boss intro that is replayed as the boss's death scene in the final-boss version.
/// Setup hands it the dead boss before the scene is switched on.
/// </summary>
public class DeadBossCutscene : MonoBehaviour
{
	public GameObject deadBoss;

	public void Setup(GameObject boss)
	{
		deadBoss = boss;
	}
}
