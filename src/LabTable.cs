/*
 * A table broken by a DarkMonster or GhoulBeastController.
 */
using UnityEngine;


public class LabTable : MonoBehaviour
{
	public GameObject destroyedTablePrefab;
	public BoxCollider2D myBoxCollider;
	public SpriteRenderer mySpriteRenderer;
	public Sprite myDestroyedSprite;
	public int destroyedTableDirection = 1;
	/// <summary>
	/// When set, the broken state is saved under "TableDestroyed" + parent object name + room scene
	/// name, e.g. parent "T1" in scene "Lab" gives "TableDestroyedT1Lab".
	/// </summary>
	public bool saveStatus;

	public void Start()
	{
		if(saveStatus && Helpers.instance.GetPlayerData().dataStrings.Contains("TableDestroyed" + transform.parent.gameObject.name + MapManager.instance.playerRoom.sceneName))
		{
			myBoxCollider.enabled = false;
			mySpriteRenderer.sprite = myDestroyedSprite;

			// On reload the parent is raised 1 unit and the destroyed sprite is shown in place of
			// the spawned prefab.
			transform.parent.position += Vector3.up * 1;
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		// Only colliders with a parent are checked, because the monster components sit on that
		// parent.
		if(collision.transform.parent != null)
		{
			if(collision.transform.parent.GetComponent<DarkMonster>() != null || collision.transform.parent.GetComponent<GhoulBeastController>() != null)
			{
				myBoxCollider.enabled = false;
				mySpriteRenderer.enabled = false;
				GameObject myDestroyedTableFX = Instantiate(destroyedTablePrefab);
				myDestroyedTableFX.transform.position = transform.parent.position;
				myDestroyedTableFX.transform.parent = transform.parent.parent;
				// X scale comes from destroyedTableDirection, so -1 mirrors the debris.
				myDestroyedTableFX.transform.localScale = new Vector3(destroyedTableDirection, 1, 1);

				// Two pooled effects, each shifted by a whole number from -2 to 2 on x and y,
				// since the int Random.Range excludes its maximum.
				for (int i = 0; i < 2; i++)
				{
					Component destroyFX = ObjectPoolManager.instance.ActivateSortingObjectPool("CrateDestroyEffect", false, transform.parent.GetComponent<SortingObject>());
					destroyFX.transform.position += Vector3.up * Random.Range(-2, 3);
					destroyFX.transform.position += Vector3.right * Random.Range(-2, 3);
					destroyFX.gameObject.SetActive(true);
				}

				if(saveStatus)
				{
					Helpers.instance.GetPlayerData().dataStrings.Add("TableDestroyed" + transform.parent.gameObject.name + MapManager.instance.playerRoom.sceneName);
				}
			}
		}
	}
}
