/*
 * Base for interactable objects: approaching shows a pooled world button that sends
 * "WorldButtonPressed" to this object by name, and leaving hides it. Subclasses override the press
 * handler.
 */
using UnityEngine;

public class WorldButtonImplementer : MonoBehaviour
{
    public Transform buttonOriginPosition;
    // button name translation, ex, "Buy", "Talk"
    public string buttonName;

    public virtual void WorldButtonPressed(PlayerInfo presser){ }

    public virtual void PlayerApproach(PlayerInfo newestPlayer)
    {
        WorldButtonController.instance.ShowButton(gameObject, "WorldButtonPressed", buttonName, buttonOriginPosition);
    }

    public virtual void PlayerLeft()
    {
        WorldButtonController.instance.HideButton(gameObject);
    }
}
