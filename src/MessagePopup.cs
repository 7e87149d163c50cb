/*
 * Holds one public FText field, questionLabel, and defines no methods.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : MonoBehaviour
{
    public FText questionLabel;
}
