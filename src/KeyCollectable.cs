/*
 * A unique key pickup. Start destroys the key and its sorting object when it is already
 * registered, and otherwise settles it on its ground. KeyCollected spawns a pooled effect, adds
 * one "Key", shows the pickup UI, registers the key, refreshes the counter and destroys the key.
 */
using UnityEngine;

//This is for keys
public class KeyCollectable : UniqueCollectable {

	public SortingObject mySortingObject;

	public void Start(){

		if (ObjectRegistred()) {
			Destroy (gameObject);
			if (mySortingObject != null) {
				Destroy (mySortingObject.gameObject);
			}
		}

		mySortingObject.CheckCurrentGround(true, true);
		mySortingObject.SetSpritesAtHeight();
	}

	public override void GetDataName(){
		dataName = "KEY";
        base.GetDataName();
	}

	public void KeyCollected(){
		ObjectPoolManager.instance.ActivateSortingObjectPool ("KeyCollected", true, mySortingObject).transform.parent = null;
		PseudoSingleton<Helpers>.instance.AddPlayerItem ("Key", 1);
		PseudoSingleton<ItemCollectUI>.instance.CollectItem ("Key", 1);
		RegisterObject ();
		PseudoSingleton<KeyInterface>.instance.UpdateBar ();
		Destroy (gameObject);
	}
}
