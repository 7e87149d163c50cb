/*
 * Turns this object's sprite renderer on or off from the global reflections setting. For surfaces,
 * it also registers the renderer in ReflexActivator's shared list. Setup runs 0.2 seconds after
 * enable. Objects that are not surfaces first make sure their parent has a ReflexActivator
 * pointing at them, then wait another 0.1 seconds. After that it subscribes to graphics-setting
 * changes and applies the current value, and disable unsubscribes and unregisters the surface.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReflexRenderEnabler : MonoBehaviour
{
    SpriteRenderer myRenderer;

    MeshRenderer myMeshRenderer;

    public bool isReflexSurface = true;

    public void OnEnable()
    {
        StartCoroutine("DelayedOnEnable");
    }

    IEnumerator DelayedOnEnable()
    {
        yield return new WaitForSeconds(0.2f);

        // For a reflection object, the parent's activator sets this object active only while at
        // least one surface is registered.
        if (!isReflexSurface)
        {
            if (transform.parent.GetComponent<ReflexActivator>() == null)
            {
                if (!isReflexSurface)
                {
                    //No reflex activator, it adds a new one
                    transform.parent.gameObject.AddComponent(typeof(ReflexActivator));

                    transform.parent.gameObject.GetComponent<ReflexActivator>().reflexObject = this.gameObject;
                }
            }

            transform.parent.gameObject.GetComponent<ReflexActivator>().CheckThisReflection();
        
            yield return new WaitForSeconds(0.1f);    
        }

        GlobalGraphicsSettings.instance.graphicsSettingsChanged += UpdateRenderStatus;
        UpdateRenderStatus();
    }

    public void UpdateRenderStatus()
    {
        //Stores the renderer of this gameobject
        if (myRenderer == null)
        {
            myRenderer = GetComponent<SpriteRenderer>();
        }

        //Enables this reflexion in the game object
        if (GlobalGraphicsSettings.instance.reflections == 1)
        {
            if (myRenderer != null)
            {
                myRenderer.enabled = true;
            }
            
            if (isReflexSurface)
            {
                ReflexActivator.AddReflexSurface(myRenderer);
            }   
        }

        else 
        {
            if (isReflexSurface)
            {
                ReflexActivator.RemoveReflexSurface(myRenderer);
            }      

            if (myRenderer != null)
            {
                myRenderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Removing a handler that was never added, as when disable comes before the delayed setup,
    /// leaves the event unchanged.
    /// </summary>
    public void OnDisable()
    {
        GlobalGraphicsSettings.instance.graphicsSettingsChanged -= UpdateRenderStatus;

        if (isReflexSurface)
        {
            ReflexActivator.RemoveReflexSurface(myRenderer);
        }
    }
}
