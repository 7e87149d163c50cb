/*
 * Drives a thrown grenade from activation to explosion. OnEnable records the start time, resets
 * the visuals and starts ExplosionTimer, which plays a throw sound one frame later and calls
 * SpawnExplosion after one second of game time. SpawnExplosion takes an explosion from a pool
 * chosen by the iceGranade flag and passes on the grenade's damage. It then hides or deactivates
 * the grenade according to its kind, and fire grenades also scatter fire objects through
 * InstantiateFire. Ice grenades that land in water leave a platform instead of sinking, and
 * alreadyExploded turns a second explosion of an ice grenade into a plain deactivation.
 */
using UnityEngine;
using System.Collections;
using System;

public class GranadeController : ScenarioDebris
{
    public float speed;
    public int damage;
    public PlayerInfo myPlayer;

    public bool fireGranade;
    public GameObject firePrefab;

    public GameObject icePlatformPrefab;
    public GameObject lavaPlatformPrefab;

    public ObjectPool damageExplosionPool;
    public ObjectPool iceDamageExplosionPool;

    public bool iceGranade;

    /// <summary>
    /// Time.time of the last activation, which SpawnExplosion uses to measure how long the grenade
    /// has been out.
    /// </summary>
    private float originTime;
    /// <summary>
    /// Set only by ice grenades, which stay active after exploding; OnEnable clears it.
    /// </summary>
    bool alreadyExploded;

    public Rotate myRotation;
    public GameObject mySprite;
    public GameObject myShadow;
    public GameObject myCollider;
    public DisableAfter disableAfter;

	/// <summary>
	/// Ice grenades spawn a platform at the landing spot: a lava platform when the current elevated
	/// ground is marked lava, otherwise an ice platform. Every other grenade uses the base water
	/// behaviour.
	/// </summary>
	public override void FallOnWater ()
	{
        if (iceGranade)
        {
            GameObject end = null;

            if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.lava)
            {
                end = Instantiate(lavaPlatformPrefab).gameObject;
            }
            else
            {
                end = Instantiate(icePlatformPrefab).gameObject;
            }

            end.GetComponent<IcePlatform>().destroyOtherPlatforms = true;
            // The platform sits 0.4 units below the grenade's position.
            end.transform.position = transform.position + Vector3.up * -0.4f;
            end.GetComponent<IcePlatform>().AppearSound();
        }
        else
        {
            base.FallOnWater();
        }
        
	}

    public void SpawnExplosion()
    {
        // An ice grenade that has already exploded is only switched off, so it never spawns a
        // second explosion.
        if (alreadyExploded)
        {
            gameObject.SetActive(false);
            return;
        }

        // Each pool is looked up by name the first time its kind is needed and is then cached in
        // the field.
        if (damageExplosionPool == null && !iceGranade)
        {
            damageExplosionPool = ObjectPoolManager.instance.GetPoolByName("DamageExplosionPool");
        }

        if (iceDamageExplosionPool == null && iceGranade)
        {
            iceDamageExplosionPool = ObjectPoolManager.instance.GetPoolByName("IceExplosionPool");
        }


        SortingObject end = null;

        if (!iceGranade)
        {
            end = damageExplosionPool.activateSortingObject(false, GetComponent<SortingObject>(), false, false);
        }
        else
        {
            end = iceDamageExplosionPool.activateSortingObject(false, GetComponent<SortingObject>(), false, false);
        }

        

        // Child 2 receives the grenade's damage below, and child 3 starts disabled and is switched
        // on only in the cases that follow.
        end.transform.GetChild(2).gameObject.SetActive(true);
        end.transform.GetChild(3).gameObject.SetActive(false);

        // Child 3 turns on when more than 0.5 seconds have passed since OnEnable and no player is
        // set. For example, a grenade enabled at 10.0 and exploding at 10.6 with myPlayer null
        // turns it on, while one exploding at 10.4 leaves it off.
        if ((Time.time - originTime > 0.5f) && (myPlayer == null))
        {
           end.transform.GetChild(3).gameObject.SetActive(true);
        }

       

        end.transform.GetChild(2).GetComponent<Atributes>().damage = damage;
        end.gameObject.SetActive(true);

		if (fireGranade)
		{
			// Fire grenades that have a rotation component keep their object but hide the sprite,
			// shadow and collider, and leave removal to DisableAfter. StopAllCoroutines keeps a
			// still-running ExplosionTimer from exploding a second time after a KickedOnGround
			// explosion.
			if (myRotation != null) {
			    end.transform.GetChild(3).gameObject.SetActive(true);
			    myRotation.enabled = false;
			    mySprite.gameObject.SetActive(false);
			    myShadow.gameObject.SetActive(false);
			    myCollider.gameObject.SetActive(false);
			    disableAfter.enabled = true;

			    InstantiateFire();
			} 
			StopAllCoroutines();
		} else if (iceGranade) {
			// Ice grenades only hide their sprites and mark themselves exploded, so the object
			// stays active until a later SpawnExplosion call turns it off.
			alreadyExploded = true;
			myPhysics.shadowSprite.gameObject.SetActive (false);
			myPhysics.objectSprite.gameObject.SetActive (false);
		} else {
        	gameObject.SetActive(false);		
		}
    }

    public void InstantiateFire()
    {
        // The start angle is a whole number of degrees from 0 to 359, because the integer overload
        // of Random.Range excludes its maximum, and it is then converted to radians.
        float angleAux = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;

        // Five fire objects each copy this grenade's sorting state. The first is given a zero
        // direction vector, and the other four get the unit vector for the current angle scaled by
        // 8.
        for(int i = 0; i < 5; i++)
        {
            GameObject end = Instantiate(firePrefab);
            end.GetComponent<SortingObject>().CopyOtherObject(myPhysics, false);

            ScenarioDebris auxDebris = end.GetComponent<ScenarioDebris>();

            if (i == 0)
            {
                auxDebris.ApplyMovement(4f, Vector3.zero, Vector3.zero);
            }
            else
            {
                Vector3 finalDirection = new Vector3(Mathf.Cos(angleAux), Mathf.Sin(angleAux), 0);

                auxDebris.ApplyMovement(4f, finalDirection * 8, Vector3.zero);
            }

            angleAux += 60;
        }
    }

    /// <summary>
    /// This runs on every activation, so a reused grenade restarts with a fresh timestamp, a
    /// cleared explosion flag, its visuals shown and a new timer.
    /// </summary>
    public void OnEnable()
    {
        originTime = Time.time;
        alreadyExploded = false;

        myPhysics.shadowSprite.gameObject.SetActive(true);
        myPhysics.objectSprite.gameObject.SetActive(true);

        if (myRotation != null)
        {
            myRotation.enabled = true;
            disableAfter.enabled = false;
            mySprite.gameObject.SetActive(true);
            myShadow.gameObject.SetActive(true);
            myCollider.gameObject.SetActive(true);
        }

        
        StartCoroutine("ExplosionTimer");
    }

    IEnumerator ExplosionTimer()
    {
        // The sound plays one frame after activation, and the explosion follows one second of game
        // time later.
        yield return null;

       
        if (iceGranade)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.iceGrenadeSound);
        }
        else
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.grenadeSound);
        }

        yield return gameTime.WaitForSeconds(1.0);
        SpawnExplosion();
    }

    /// <summary>
    /// delta is scaled by -0.5, so (4, 2, 0) becomes (-2, -1, 0). The height motion and jumpDelta
    /// each keep 75 percent.
    /// </summary>
    public void KickBack()
    {
        myPhysics.delta *= -0.5f;
        myPhysics.heightDelta *= 0.75f;
        jumpDelta *= 0.75f;
    }

    /// <summary>
    /// Fire grenades explode as soon as they are kicked on the ground instead of waiting for the
    /// timer.
    /// </summary>
    public override void KickedOnGround()
    {
        base.KickedOnGround();
       
        if (fireGranade)
        {
            SpawnExplosion();
        }
    }

}
