/*
 * A one-time pickup that removes itself at scene start if it is already registered, or, for the
 * Syringe, if the player already holds one. ItemCollected detaches a collect effect that copies
 * this item's SortingObject, registers the pickup, hands the item to the player through
 * ShowItemPopup, can send a message to another object, and then destroys itself. ShowItemPopup
 * pauses game time, adds the item, refreshes every player's collectables, and queues the popup and
 * an optional tutorial.
 */
using UnityEngine;

public class AbilityCollectable : UniqueCollectable
{
    public SortingObject mySortingObject;
	public GameObject collectedEffect;
	public GameObject myPopup;

	public string tutorialName;

	public GameObject messageReciever;
	public string message;

    bool alreadyCollected;

	public void Start()
	{
		// Both removal checks destroy the item's SortingObject too, so no sprite is left behind.
		if (ObjectRegistred())
		{
			Destroy(gameObject);

            if (mySortingObject != null)
            {
                Destroy(mySortingObject.gameObject);
            }
		}

		if (dataName == "Syringe" && Helpers.instance.PlayerHaveItem("Syringe") > 0)
		{
			Destroy(gameObject);

			if (mySortingObject != null)
			{
				Destroy(mySortingObject.gameObject);
			}
		}

        // Destroy takes effect at the end of the frame, so these calls still run on an item that
        // was just removed.
        mySortingObject.CheckCurrentGround(true, true, false);
        mySortingObject.SetSpritesAtHeight();
    }

	public override void GetDataName()
	{
	}
	
	public void ItemCollected()
	{
        // The guard makes a second call, such as a second trigger in the same frame before the
        // deferred Destroy, do nothing.
        if (alreadyCollected == true)
        {
            return;
        }
        alreadyCollected = true;

		collectedEffect.GetComponent<SortingObject>().CopyOtherObject(mySortingObject);
		collectedEffect.gameObject.SetActive(true);
		// The effect is unparented so that, if it is a child, it outlives the Destroy at the end
		// of this method.
		collectedEffect.transform.parent = null;

		RegisterObject();

		ShowItemPopup();

		if (messageReciever != null && string.IsNullOrEmpty(message) == false)
		{
			messageReciever.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}

		Destroy(gameObject);
	}

	public void ShowItemPopup()
	{
		gameTime.pauseGame();

		Helpers.instance.AddPlayerItem(dataName);

		if (this.dataName == "Syringe")
		{
			// Both entries of currentSyringe are set to the syringe count as it stands after the
			// item was added.
			Helpers.instance.GetPlayerData().currentStats.currentSyringe[0] = Helpers.instance.PlayerHaveItem(this.dataName);
			Helpers.instance.GetPlayerData().currentStats.currentSyringe[1] = Helpers.instance.PlayerHaveItem(this.dataName);
		}
		for (int playerCollectableId = 0; playerCollectableId < PlayersManager.instance.players.Count; playerCollectableId ++)
		{
			PlayersManager.instance.players[playerCollectableId].UpdatePlayerCollectables();
		}

        PopupManager.instance.AddPopup(myPopup, gameObject);
        if (string.IsNullOrEmpty(tutorialName) == false)
        {
            TutorialController.instance.ShowTutorial(tutorialName, 12, false);
        }
	}
}
