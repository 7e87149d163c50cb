/*
 * Keeps one static list of reflective sprite renderers, shared by all instances, and sets each
 * activator's reflexObject active exactly when that list is non-empty. Activators subscribe to the
 * static ReflexUpdate delegate while enabled. Adding or removing a surface that really changes the
 * list invokes the delegate, so every enabled activator checks again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReflexActivator : MonoBehaviour
{
    public GameObject reflexObject;
    public delegate void VoidDelegate();
    public static VoidDelegate ReflexUpdate;

    public void OnEnable()
    {
        ReflexUpdate += CheckThisReflection;
    }

    public void OnDisable()
    {
        ReflexUpdate -= CheckThisReflection;
    }

    public void CheckThisReflection()
    {
        // SetActive is called only when the state actually differs, so repeated notifications
        // cause no extra toggles.
        if (reflexSurfaces.Count <= 0)
        {
            if (reflexObject.activeSelf)
            {
                reflexObject.SetActive(false);
            }
        }


        if (reflexSurfaces.Count > 0)
        {
            if (!reflexObject.activeSelf)
            {
                reflexObject.SetActive(true);
            }
        }
    }

    public static List<SpriteRenderer> reflexSurfaces = new List<SpriteRenderer>();

    public static void AddReflexSurface(SpriteRenderer target)
    {
        // A duplicate add, or removing a target that isn't listed, changes nothing and sends no
        // notification.
        if (!reflexSurfaces.Contains(target))
        {
            reflexSurfaces.Add(target);
            
            if (ReflexUpdate != null)
            {
                ReflexUpdate();
            }
        }
    }

    public static void RemoveReflexSurface(SpriteRenderer target)
    {
        if (reflexSurfaces.Contains(target))
        {
            reflexSurfaces.Remove(target);
            
            if (ReflexUpdate != null)
            {
                ReflexUpdate();
            }
        }
    }
}
