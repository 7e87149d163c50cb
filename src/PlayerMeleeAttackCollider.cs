/*
 * Turns a player's melee hitbox into a bullet deflector. While it is enabled, a coroutine pulses
 * the box collider on and off, except for shuriken attacks and while the parent character rides a
 * spinner. When the collider meets an object on layer 11 or 19, it finds the bullet behind that
 * object, checks height and ricochet eligibility, and hands the bullet to Ricocheted. Ricocheted
 * disables the incoming bullet and spawns a replacement from that bullet's ricochet pool, aimed
 * for the new owner. A static registry of colliders, each with its own list of handled bullets,
 * keeps the same bullet from being deflected twice.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerMeleeAttackCollider : MonoBehaviour
{
    /// <summary>
    /// Only ClearRicochetList adds entries, and only registered colliders are scanned by the static
    /// lookups, so an unregistered collider's list is never checked.
    /// </summary>
    public static List<PlayerMeleeAttackCollider> meleeAttackColliders = new List<PlayerMeleeAttackCollider>();
    private BoxCollider2D myCollider;
    /// <summary>
    /// Holds both the deflected bullet and its spawned replacement, so neither can be deflected
    /// again by any registered collider.
    /// </summary>
    public List<SortingObject> repeatedBulletColliders = new List<SortingObject>();
    public ObjectPool ricochetedBulletPool;

    private void OnEnable()
    {
        if (myCollider == null)
        {
            myCollider = GetComponent<BoxCollider2D>();
        }

        // A missing parent, or a parent without a character controller, also starts the pulse.
        if (transform.parent == null || transform.parent.GetComponent<BasicCharacterController>() == null ||
            !transform.parent.GetComponent<BasicCharacterController>().ridingSpinner) //if spinner, keep colliders active
        {
            StartCoroutine(ColliderAnimation());
        }
    }

    /// <summary>
    /// Scans every registered collider's list; true if any of them already handled this bullet.
    /// </summary>
    public static bool BulletAlreadyRicocheted(SortingObject bullet)
    {
        foreach (var item in meleeAttackColliders)
        {
            if (item.repeatedBulletColliders.Contains(bullet))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// After this, BulletAlreadyRicocheted returns false for the bullet, so it can be deflected
    /// again.
    /// </summary>
    public static void RemoveFromRicochetLists(SortingObject bullet)
    {
        foreach (var item in meleeAttackColliders)
        {
            if (item.repeatedBulletColliders.Contains(bullet))
            {
                item.repeatedBulletColliders.Remove(bullet);
            }
        }
    }

    /// <summary>
    /// Registers this collider on its first call and replaces its list with a new empty one, so
    /// bullets it handled earlier can be deflected again.
    /// </summary>
    public void ClearRicochetList()
    {
        if (!meleeAttackColliders.Contains(this))
        {
            meleeAttackColliders.Add(this);
        }

        repeatedBulletColliders = new List<SortingObject>();
    }

    IEnumerator ColliderAnimation()
    {
        yield return null; //begin delayed to send parent and atributes and stuff
        // A shuriken attack never pulses and leaves the collider in its current state.
        if (GetComponent<Atributes>().meleeWeaponClass == MeleeWeaponClass.Shuriken)
        {
            yield break;
        }

        // Each cycle lasts about 0.045 seconds: enabled for 0.03, then disabled for 0.015.
        while (true)
        {
            myCollider.enabled = true;
            yield return gameTime.WaitForSeconds(0.03f);
            myCollider.enabled = false;
            yield return gameTime.WaitForSeconds(0.015f);
        }
    }

    public void OnCollisionEnter2D(Collision2D hit)
    {
        // Only objects on layers 11 and 19 are considered at all.
        if (hit.gameObject.layer == 11 || hit.gameObject.layer == 19)
        {
            //ignore spinner ricochet until it gets closer
            if (transform.parent != null && transform.parent.GetComponent<BasicCharacterController>() != null &&
                transform.parent.GetComponent<BasicCharacterController>().ridingSpinner &&
                !transform.parent.GetComponent<BasicCharacterController>().spinnerAttacking)
            {
                return; //don't detect collider ricoche
            }

            SortingObject hitBullet = null;
            // The bullet is taken from the hit object's Atributes owner when it has one, otherwise
            // from the hit transform's parent.
            if (hit.gameObject.GetComponent<Atributes>() != null)
            {
                hitBullet = hit.gameObject.GetComponent<Atributes>().myOwner;
            }
            else
            {
                hitBullet = hit.transform.parent.GetComponent<SortingObject>(); //granade parent has the sorting object
            }

            if (hitBullet != null)
            {
                // Only objects that carry a BulletRaycaster go on to the ricochet checks.
                if (hitBullet.GetComponent<BulletRaycaster>() == null)
                {
                    return;
                }

                // The heights must differ by less than 2 units: a bullet at height 3 against a
                // parent at 1.5 (difference 1.5) goes on, while one at 4 (difference 2.5) does
                // not.
                if (Mathf.Abs(hitBullet.globalHeight - transform.parent.GetComponent<SortingObject>().globalHeight) <
                    2f)
                {
                    //only ricochet exactly same plane, no jammities
                    if (BulletAlreadyRicocheted(hitBullet))
                    {
                        return;
                    }

                    // A bullet with no ricochet pool cannot produce a replacement, so the hit is
                    // ignored.
                    if (hitBullet.GetComponent<BulletRaycaster>().ricochetBulletPool == null)
                    {
                        //if can't ricochet ignore bullet
                        return;
                    }

                    if (hitBullet.GetComponent<BulletRaycaster>() == null &&
                        hitBullet.GetComponent<GranadeController>() == null)
                    {
                        return;
                    }

                    // Notifies the bullet's own components and places a smaller hit particle at
                    // the contact point, raised by the bullet's height, before the replacement is
                    // spawned.
                    hitBullet.SendMessage("Ricocheted", SendMessageOptions.DontRequireReceiver);
                    ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f)
                        .transform.position =
                        hit.transform.position + Vector3.up * hitBullet.globalHeight;
                    Ricocheted(hitBullet);
                }
            }
        }
    }

    public void Ricocheted(SortingObject bulletBeingRicocheted)
    {
        // Grenades are not replaced: a falling grenade (negative heightDelta) has its movement
        // reversed using its current jump value, and every grenade returns right after.
        if (bulletBeingRicocheted.GetComponent<GranadeController>() != null)
        {
            if (bulletBeingRicocheted.heightDelta < 0)
            {
                bulletBeingRicocheted.GetComponent<GranadeController>().ApplyMovement(
                    bulletBeingRicocheted.GetComponent<GranadeController>().jumpDelta,
                    -bulletBeingRicocheted.GetComponent<TopdownPhysics>().delta, Vector3.zero);
            }

            return; //granade is bouncing, it's not movement
        }

        if (bulletBeingRicocheted.GetComponent<BulletRaycaster>() == null)
        {
            return; //error, not a bullet
        }

        if (bulletBeingRicocheted.GetComponent<BulletRaycaster>().mechaMissile)
        {
            return; //not ricocheting mecha misiles
        }

        if (bulletBeingRicocheted.GetComponent<ActivateTrail>() != null)
        {
            bulletBeingRicocheted.GetComponent<ActivateTrail>().StopTrail();
        }

        // The incoming bullet is deactivated and replaced from its own ricochet pool rather than
        // turned around; both objects go into repeatedBulletColliders so neither triggers another
        // deflection.
        bulletBeingRicocheted.gameObject.SetActive(false);
        ricochetedBulletPool = bulletBeingRicocheted.GetComponent<BulletRaycaster>().ricochetBulletPool;
        SortingObject ricochetedBullet =
            ricochetedBulletPool.activateSortingObject(true, bulletBeingRicocheted, false, false);
        repeatedBulletColliders.Add(bulletBeingRicocheted);
        repeatedBulletColliders.Add(ricochetedBullet);
        ricochetedBullet.CopyOtherObject(bulletBeingRicocheted, false);
        // The owner defaults to the character behind this attack's Atributes owner; for shurikens
        // it is instead looked up in PlayersManager by the shuriken's playerNum.
        BasicCharacterController newOwner = GetComponent<Atributes>().myOwner.GetComponent<BasicCharacterController>();
        if (GetComponent<Atributes>() != null && GetComponent<Atributes>().meleeWeaponClass == MeleeWeaponClass.Shuriken)
        {
            newOwner = PlayersManager.instance.playerObjects[GetComponent<Atributes>().myOwner.GetComponent<ShurikenController>().playerNum].myCharacter;
        }

        Vector3 newAimDirection = Vector3.zero;
        // Parrying, guarding, riding a spinner or a shuriken sends the bullet straight back along
        // its reversed movement, so an incoming (10, 0) gives an aim of (-1, 0); otherwise the
        // bullet follows the owner's fire direction.
        if (newOwner.parryActive || GetComponent<Atributes>().meleeWeaponClass == MeleeWeaponClass.Shuriken || newOwner.ridingSpinner || newOwner.guarding || newOwner.beginGuarding)
        {
            newAimDirection = -bulletBeingRicocheted.GetComponent<Move>().movement.normalized;
        } else if (newOwner != null) {
            newAimDirection = newOwner.fireDirection.normalized;
        }
        // Guard deflections are reported to the gym minigame when one exists.
        if (newOwner.guarding || newOwner.beginGuarding)  {
            if (GymMinigame.instance != null)
            {
                GymMinigame.instance.BulletDeflected();
            }
        }
        ricochetedBullet.GetComponent<BulletRaycaster>().myPlayer = newOwner.myInfo;
        // The sprite turns around Z to the aim's angle in degrees: an aim of (0, 1) gives 90 and
        // (-1, 0) gives 180.
        ricochetedBullet.GetComponent<BulletRaycaster>().spriteTransform.eulerAngles = Mathf.Atan2(newAimDirection.y, newAimDirection.x) * Mathf.Rad2Deg * Vector3.forward;
        // Keeps the incoming speed clamped to 22..99: an incoming speed of 10 leaves at 22, 150
        // leaves at 99, and 40 stays 40.
        ricochetedBullet.GetComponent<Move>().movement = newAimDirection.normalized * Mathf.Clamp(bulletBeingRicocheted.GetComponent<Move>().movement.magnitude, 22, 99);
        ricochetedBullet.GetComponent<Move>().enabled = true;
        ricochetedBullet.SetSpritesAtHeight();
        // Damage is set to 7 whatever the incoming bullet's damage was.
        ricochetedBullet.GetComponent<BulletRaycaster>().myAtributes.damage = 7;
    }
}
