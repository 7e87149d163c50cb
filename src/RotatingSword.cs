/*
 * Drives a spinning sword projectile that bounces around a room, trails fire, and sticks into a
 * wall on its second bounce. OnEnable resets speed, children, bounce count, collider and spin
 * sound and restarts the flame and sound-check coroutines. Update raycasts ahead each frame and
 * mirrors whichever movement axis points into the wall it hits. CollisionWithWall counts bounces
 * and, on the second, shows one of three wall-sword objects at the hit point, stops movement and
 * fire, and pauses the spin sound. The object disables itself once no player is alive, and
 * OnDisable stops and releases the sound instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotatingSword : MonoBehaviour
{
    public Vector3 movement;
    public float speed;
    public GameObject firePrefab;
    public GameObject topSword;
    public GameObject sideSword;
    public GameObject bottomSword;
    public BoxCollider2D myCollider;
    [FMODUnity.EventRef]
    public string swordBounceSound;
    [FMODUnity.EventRef]
    public string swordSpinSound;
    FMOD.Studio.EventInstance swordSpinSoundInstance;

    /// <summary>
    /// Reset at the start of each Update, so a corner hit that flips both axes still counts as a
    /// single collision.
    /// </summary>
    bool collidedThisFrame;
    RaycastHit2D currentWall;
    /// <summary>
    /// Bounces since the last enable; reaching exactly 2 embeds the sword.
    /// </summary>
    public int numberOfCollisions;

    public void OnEnable()
    {
        speed = 30;
        GetComponent<SortingObject>().SetDependencies();
        EnableAllChild();
        numberOfCollisions = 0;
        // Stopping before starting keeps a re-enable from running two copies of the coroutine.
        StopCoroutine("FlameCoroutine");
        StartCoroutine("FlameCoroutine");
        myCollider.enabled = true;
        swordSpinSoundInstance = AudioController.Play(swordSpinSound);
        StopCoroutine("SoundCheckCoroutine");
        StartCoroutine("SoundCheckCoroutine");
    }

    /// <summary>
    /// Polls every 0.1 s of unscaled time; disabling the object when no player is alive also runs
    /// OnDisable, which stops the spin sound.
    /// </summary>
    IEnumerator SoundCheckCoroutine()
    {
        while(true)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
            if (!PlayerInfo.AtLeastOnePlayerAlive())
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void OnDisable()
    {
        swordSpinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        swordSpinSoundInstance.release();
    }

    /// <summary>
    /// Children that carry an AddCameraAnchor are skipped here and in EnableAllChild, so those
    /// children are left in whatever state they already have.
    /// </summary>
    public void DisableAllChild()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<AddCameraAnchor>() == null)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void EnableAllChild()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if(transform.GetChild(i).GetComponent<AddCameraAnchor>() == null)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Every 0.1 s spawns four fire objects around the sword, 1.4 units left and right and 0.7 up
    /// and down, each pushed 1 unit along z, setting damage 2 on the Atributes of child index 3 and
    /// passing a 1.5 s delay to FireObject. The loop runs until CollisionWithWall stops it or the
    /// object is deactivated.
    /// </summary>
    IEnumerator FlameCoroutine()
    {
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.1f);
            float fireDelay = 1.5f;
            GameObject nextProjectile = GameObject.Instantiate(firePrefab);
            nextProjectile.transform.GetChild(3).GetComponent<Atributes>().damage = 2;
            nextProjectile.transform.position = transform.position + Vector3.right * 1.4f;
            nextProjectile.transform.position += Vector3.forward * 1;
            nextProjectile.GetComponent<FireObject>().SetDelay(fireDelay);
            nextProjectile = GameObject.Instantiate(firePrefab);
            nextProjectile.transform.GetChild(3).GetComponent<Atributes>().damage = 2;
            nextProjectile.transform.position = transform.position - Vector3.right * 1.4f;
            nextProjectile.transform.position += Vector3.forward * 1;
            nextProjectile.GetComponent<FireObject>().SetDelay(fireDelay);
            nextProjectile = GameObject.Instantiate(firePrefab);
            nextProjectile.transform.GetChild(3).GetComponent<Atributes>().damage = 2;
            nextProjectile.transform.position = transform.position + Vector3.up * 0.7f;
            nextProjectile.transform.position += Vector3.forward * 1;
            nextProjectile.GetComponent<FireObject>().SetDelay(fireDelay);
            nextProjectile = GameObject.Instantiate(firePrefab);
            nextProjectile.transform.GetChild(3).GetComponent<Atributes>().damage = 2;
            nextProjectile.transform.position = transform.position - Vector3.up * 0.7f;
            nextProjectile.transform.position += Vector3.forward * 1;
            nextProjectile.GetComponent<FireObject>().SetDelay(fireDelay);
        }
    }

    void Update()
    {
        if (speed == 0)
            return;

        collidedThisFrame = false;
        // Ray length is 1 plus this frame's travel distance, so a wall is found before the sword
        // steps into it; e.g. movement (1,1), speed 30 and deltaTime 0.016 give 1 + 1.414 × 30 ×
        // 0.016 ≈ 1.68.
        currentWall = PseudoSingleton<Helpers>.instance.WorldRaycast(transform.position, movement.normalized, 0.5f, 1 + movement.magnitude * speed * Time.deltaTime, false);
        // Hits at fraction 0, at the very start of the cast, are ignored.
        if (currentWall.collider != null && currentWall.fraction != 0f)
        {
            // An axis flips only when its movement sign opposes the wall normal, i.e. the sword is
            // heading into the wall: moving right (x > 0) into a normal of (-1, 0) turns x
            // negative.
            if (currentWall.normal.x != 0 && Mathf.Sign(movement.x) == -Mathf.Sign(currentWall.normal.x))
            {
                if(!collidedThisFrame)
                {
                    CollisionWithWall();
                }
                movement.x *= -1;
            }
            if (currentWall.normal.y != 0 && Mathf.Sign(movement.y) == -Mathf.Sign(currentWall.normal.y))
            {
                if (!collidedThisFrame)
                {
                    CollisionWithWall();
                }
                movement.y *= -1;
            }
        }
        // Normalizing means speed alone sets the distance per second, whatever the length of
        // movement.
        transform.position += movement.normalized * speed * Time.deltaTime;
    }

    public void CollisionWithWall()
    {
        collidedThisFrame = true;
        ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one, true).transform.position = currentWall.point;
        AudioController.Play(swordBounceSound);
        numberOfCollisions++;
        // Only the second bounce embeds the sword; the first just reflects it.
        if(numberOfCollisions == 2)
        {
            // topSword is the default, a normal with positive y picks bottomSword, and any
            // horizontal component overrides both with sideSword, which is mirrored on x when the
            // normal points left.
            GameObject objectToEnable = topSword;
            if(currentWall.normal.y > 0)
            {
                objectToEnable = bottomSword;
            }
            if(currentWall.normal.x != 0)
            {
                objectToEnable = sideSword;
            }
            if(currentWall.normal.x < 0)
            {
                objectToEnable.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                objectToEnable.transform.localScale = new Vector3(1, 1, 1);
            }
            objectToEnable.transform.position = currentWall.point;
            objectToEnable.gameObject.SetActive(true);
            // Zero speed makes Update return early, so the sword stays put until OnEnable sets
            // speed back to 30.
            speed = 0;
            DisableAllChild();
            StopCoroutine("FlameCoroutine");
            myCollider.enabled = false;
            // The spin sound is only paused here; OnDisable later stops and releases it.
            swordSpinSoundInstance.setPaused(true);
        }
    }

    /// <summary>
    /// Hides all three wall-sword objects that CollisionWithWall can show.
    /// </summary>
    public void DisableAllWallSwords()
    {
        bottomSword.gameObject.SetActive(false);
        sideSword.gameObject.SetActive(false);
        topSword.gameObject.SetActive(false);
    }
}
