/*
 * On Start, adds this object to the level controller's UILights list, creating the list if needed,
 * but only when a LevelController instance exists and the object is on layer 5, Unity's built-in
 * UI layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddToLightList : MonoBehaviour
{
    // Start is called before the first frame update
    public void Start()
    {
        if (PseudoSingleton<LevelController>.instance != null)
        {
            if (PseudoSingleton<LevelController>.instance.UILights == null)
            {
                PseudoSingleton<LevelController>.instance.UILights = new List<GameObject>();
            }
            if (this.gameObject.layer == 5)
            {
                PseudoSingleton<LevelController>.instance.UILights.Add(this.gameObject);
            }
        }
    }
}
