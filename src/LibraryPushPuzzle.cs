/*
 * Shows either the pushed or the original arrangement of a push puzzle according to the
 * LibraryPushPuzzle flag. The flag is recorded the first time an object on physics layer 10
 * collides with this one; later collisions return early.
 */
using UnityEngine;

public class LibraryPushPuzzle : MonoBehaviour
{
    public GameObject pushedObjects;
    public GameObject originalObjects;
    public void Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("LibraryPushPuzzle"))
        {
            pushedObjects.gameObject.SetActive(true);
            
        }
        else
        {
            originalObjects.gameObject.SetActive(true);
        }


    }

    public void OnCollisionEnter2D(Collision2D hit)
    {
        Debug.Log(hit.gameObject);

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("LibraryPushPuzzle"))
        {
            return;
        }


        if (hit.gameObject.layer == 10)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("LibraryPushPuzzle");
        }

    }

}
