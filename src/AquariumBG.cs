/*
 * On start, enables all children of this object, then puts the foam and bubbles objects on layer 0
 * if tube is set, otherwise on layer 22.
 */
using UnityEngine;

public class AquariumBG : MonoBehaviour
{
    public bool tube;
    public GameObject lakeFoam;
    public GameObject bubbles;

    void Start()
    {

        Helpers.EnableAllChild(this.transform);

        // Both lakeFoam and bubbles must be assigned, since whichever branch runs reads each of
        // them.
        if( tube == true )
        {
            this.lakeFoam.gameObject.layer = 0;
        }

        if( tube == true )
        {
            this.bubbles.gameObject.layer = 0;
        }

        if( tube == false )
        {
            this.lakeFoam.gameObject.layer = 22;
        }

        if( tube == false )
        {
            this.bubbles.gameObject.layer = 22;
        }

    }
}
