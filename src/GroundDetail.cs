/*
 * Only stores two public integer sizes, sizeX and sizeY; no behaviour.
 */
using UnityEngine;
public class GroundDetail : MonoBehaviour
{
    public int sizeX, sizeY;	
}
