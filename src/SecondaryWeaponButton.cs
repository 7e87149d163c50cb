/*
 * Exposes a public OnClick handler whose body is empty, so calling it has no effect.
 */
using UnityEngine;

public class SecondaryWeaponButton : MonoBehaviour
{
    public void OnClick()
    {
    }
}
