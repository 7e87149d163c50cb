using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps this label in the translation list only while the object exists, from Start until
/// OnDestroy.
/// </summary>
public class AddToLabelList : MonoBehaviour
{
    public FText myFtext;
    // Start is called before the first frame update
    public void Start()
    {
        myFtext = GetComponent<FText>();
        TranslationSystem.labelsList.Add(myFtext);
    }

    public void OnDestroy()
    {
        TranslationSystem.labelsList.Remove(myFtext);
    }
}
