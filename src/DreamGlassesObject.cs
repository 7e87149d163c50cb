/*
 * Inspector-set references for dream glasses: a wardrobe controller, three part popups, a fragment
 * effect and an FMOD event.
 */
using FMODUnity;
using UnityEngine;

public class DreamGlassesObject : MonoBehaviour
{
    public WardrobeController dreamGlasses;
    public GameObject firstPartPopup;
    public GameObject secondPartPopup;
    public GameObject thirdPartPopup;

    public GameObject fragmentEffect;

    [EventRef]
    public string gainFragment;
}
