/*
 * At Start, toggles target by whether any current weapon is a meteor weapon. With deactivate
 * false, target is shown only when one is found; deactivate true inverts the result.
 */
using UnityEngine;

public partial class OnlyActivateIfPlayerHaveMeteorWeapon : MonoBehaviour
{
    public GameObject target;

    public bool deactivate;

    public void Start()
    {
        foreach (EquipmentData equipmentData in PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons)
        {
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(equipmentData.equipmentName).meteorWeapon)
            {
                target.gameObject.SetActive(!deactivate);
                return;
            }
        }
        // Reached when no weapon matched, which includes an empty weapon list.
        target.gameObject.SetActive(deactivate);
    }
}
