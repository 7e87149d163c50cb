/*
 * Counts colliders on the listed layers that are touching this object. The first contact calls
 * PlayerApproach with that character's info, and when the count falls back to zero PlayerLeft is
 * called.
 */
using UnityEngine;

public class WorldButtonTrigger : MonoBehaviour
{

    public Layers[] layersArray;
    int[] layers;

    public WorldButtonImplementer myImplementer;
    [HideInInspector]
    public int playersCount = 0;
    public void Start()
    {
        layers = Helpers.LayerArrayToInt(layersArray);
    }

    public void OnCollisionEnter2D(Collision2D hit)
    {
        if (Helpers.ArrayContains<int>(layers, hit.gameObject.layer))
        {
            playersCount++;
            if(playersCount == 1)
            {                
                // The first contact without a BasicCharacterCollider still counts but calls no
                // approach.
                if (hit.gameObject.GetComponent<BasicCharacterCollider>() != null)
                    myImplementer.PlayerApproach(hit.gameObject.GetComponent<BasicCharacterCollider>().myController.myInfo);
            }
        }
    }

    public void OnCollisionExit2D(Collision2D hit)
    {
        if (Helpers.ArrayContains<int>(layers, hit.gameObject.layer))
        {
            playersCount--;
            if (playersCount <= 0)
            {
                // Clamping at zero keeps extra exit events from driving the count below zero.
                playersCount = 0;
                
                myImplementer.PlayerLeft();
            }
        }
    }
}
