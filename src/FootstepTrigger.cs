/*
 * Handles collisions with another object's collider to drive footprints and water state. On entry
 * and exit it reads components from the colliding object's parent, and the onExit and isWater
 * flags choose which of its handlers run. Footprint handlers set a timestamp and colour on the
 * character's BasicCharacterAnimations, skipping characters that are guarding or parrying, and
 * check height overlap with myOwner when one is set. Water handlers toggle insideWater and related
 * effects on the parent's controller, with a separate path for each of layers 10, 12 and 11.
 */
using UnityEngine;

using DG.Tweening;

using FMODUnity;
using FMOD.Studio;
using FMOD;

public class FootstepTrigger : MonoBehaviour
{
    public float duration;
    public Color color;
    public SortingObject myOwner;
    public BoxCollider2D myCollider;

    /// <summary>
    /// Reverses the footprint handlers. When false, entering starts footprints and exiting does
    /// nothing to them. When true, entering ends them immediately and exiting starts them for
    /// duration seconds.
    /// </summary>
    public bool onExit;
    public bool isWater;

    void OnEnable()
    {
        myCollider = GetComponent<BoxCollider2D>();
    }
    void OnCollisionEnter2D(Collision2D hit) 
    {
        if(onExit)
        {
            StopFootstep(hit);
        }
        else
        {
            ActivateFootstep(hit);
        }
        if(isWater)
        {
            EnteredWater(hit);
        }        
    }    
    public void ActivateFootstep(Collision2D hit)
    {
        if(hit.gameObject.layer == 10)
        {
            // The SortingObject and controllers are looked up on the parent of the colliding
            // object, not on the collider's own GameObject.
            SortingObject otherCharacter = hit.transform.parent.GetComponent<SortingObject>();
            if(otherCharacter != null)
            {
                // With no owner assigned, every colliding character is accepted. Otherwise its
                // height range must overlap the owner's.
                if(myOwner == null || PseudoSingleton<Helpers>.instance.HeightIntersect(otherCharacter, myOwner))
                {
                    BasicCharacterAnimations controller = otherCharacter.GetComponent<BasicCharacterAnimations>();
                    if(controller != null && (controller.myController.beginGuarding || controller.myController.guarding || controller.myController.parryActive))
                    {
                        return;
                    }
                    if(controller != null)
                    {
                        // Footprints last until this timestamp. For example, duration 2 at time 10
                        // gives footprintTime 12.
                        controller.footprintTime = Time.time + duration;
                        controller.footprintColor = color;
                    }
                }
            }
        }
    }
    public void StopFootstep(Collision2D hit)
    {    
        if(hit.gameObject.layer == 10)
        {
            SortingObject otherCharacter = hit.transform.parent.GetComponent<SortingObject>();
            if(otherCharacter != null)
            {
                if(myOwner == null || PseudoSingleton<Helpers>.instance.HeightIntersect(otherCharacter, myOwner))
                {
                    BasicCharacterAnimations controller = otherCharacter.GetComponent<BasicCharacterAnimations>();
                    if(controller != null)
                    {
                        // Setting the timestamp to the current time ends the footprint window at
                        // once.
                        controller.footprintTime = Time.time;
                    }
                }
            }
        }
    }
    void OnCollisionExit2D(Collision2D collision) 
    {
        if(onExit)
        {
            ActivateFootstep(collision);
        }
        if(isWater)
        {
            ExitWater(collision);
        }
    }  
    public void EnteredWater(Collision2D hit)
    {
        if(hit.gameObject.layer == 10)
        {
            // On layer 10 the parent's BasicCharacterController is read with no null check, unlike
            // the enemy and shuriken branches below.
            BasicCharacterController controller = hit.transform.parent.GetComponent<BasicCharacterController>();
            if(controller.beginGuarding || controller.guarding || controller.parryActive)
            {
                return;
            }
            controller.insideWater = true;
            // The footstep sound event switches to its water variant through the "water"
            // parameter, and ExitWater sets it back to 0.
            controller.myAnimations.footstepSoundEvent.setParameterValue("water", 1);
            // One splosh particle object is created per controller and stored on it. Later entries
            // reuse it instead of creating another.
            if(controller.sploshParticles == null)
            {
                GameObject sploshParticle = Object.Instantiate(PseudoSingleton<Lists>.instance.sploshParticle);
                sploshParticle.GetComponent<WaterSploshParticles>().playerNum = controller.myInfo.playerNum;
                sploshParticle.GetComponent<FollowLight2d>().toFollow = controller.transform;
                controller.sploshParticles = sploshParticle;
                sploshParticle.GetComponent<WaterSploshParticles>().SpawnActivation();
            }
            // EnteredWater and ExitWater are nullable callbacks on the controller, so they are
            // invoked only when something has subscribed.
            if(controller.EnteredWater != null)
            {
                controller.EnteredWater();
            }
        }

        if(hit.gameObject.layer == 12)
        {
            EnemyController controller = hit.transform.parent.GetComponent<EnemyController>();
            if(controller != null)
            {
                controller.insideWater = true;
                if(controller.sploshParticles == null)
                {
                    GameObject sploshParticle = Object.Instantiate(PseudoSingleton<Lists>.instance.sploshParticle);
                    sploshParticle.GetComponent<WaterSploshParticles>().currentEnemy = controller;
                    sploshParticle.GetComponent<FollowLight2d>().toFollow = controller.transform;
                    controller.sploshParticles = sploshParticle;
                    sploshParticle.GetComponent<WaterSploshParticles>().SpawnActivation();
                }
                if(controller.EnteredWater != null)
                {
                    controller.EnteredWater();
                }
            }
        }
        if(hit.gameObject.layer == 11)
        {
            ShurikenController controller = hit.transform.parent.GetComponent<ShurikenController>();
            if(controller != null)
            {
                controller.EnableWaterParticles();
            }
        }
    }
    public void ExitWater(Collision2D hit)
    {
        if(hit.gameObject.layer == 10)
        {
            BasicCharacterController controller = hit.transform.parent.GetComponent<BasicCharacterController>();
            controller.insideWater = false;
            controller.myAnimations.footstepSoundEvent.setParameterValue("water", 0);
            if(controller.ExitWater != null)
            {
                controller.ExitWater();
            }
        }
        if(hit.gameObject.layer == 12)
        {
            EnemyController controller = hit.transform.parent.GetComponent<EnemyController>();
            if(controller != null)
            {
                controller.insideWater = false;
                if(controller.ExitWater != null)
                {
                    controller.ExitWater();
                }
            }
        }
        if(hit.gameObject.layer == 11)
        {
            ShurikenController controller = hit.transform.parent.GetComponent<ShurikenController>();
            if(controller != null)
            {
                controller.DisableWaterParticles();
            }
        }
    }
}
