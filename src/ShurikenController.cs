using UnityEngine;
using System.Collections;
using FMODUnity;
using FMOD.Studio;

/// <summary>
/// Thrown star that steers toward the owner's aim until throwTime + shurikenDuration, then flies
/// back to its thrower. It is destroyed on touching the thrower or 12 seconds after spawnTime.
/// </summary>
public class ShurikenController : MonoBehaviour{


	public int playerNum = 0;
	public float shurikenDuration = 5;

	public TopdownPhysics myPhysics;
	public SpriteRenderer[] myRenderer;

	public Atributes myAtributes;

	Transform myTransform = null;

	[EventRef]
	public string shurikenSound;
	EventInstance soundInstance;

	public PlayerMeleeAttackCollider playerMeleeAttackCollider;
	public bool thunderShuriken = false;
	public bool iceShuriken = false;
	public bool fireShuriken = false;

	public GameObject thunderParticles;
	public GameObject iceParticles;

	public GameObject icePlatformPrefab;
	public GameObject lavaPlatformPrefab;

	public GameObject fireShurikenPrefab;
	public GameObject fireParticles;


	//Timer
	float spawnTime = 0;
	public float throwTime = 0;

	Vector3 myPosition;

	public Vector3 targetDelta;
	Vector3 currentSideAxis;
	public void SetSpriteMaterial (Material targetMaterial) {
		foreach ( SpriteRenderer sprite in myRenderer )
		{
			sprite.material = targetMaterial;
		}
	}

	public ParticleSystem sploshParticles;
	public ParticleSystem rippleParticles;

	//On disable, delete from the list
	public void OnDisable()
	{
		// The sound is only stopped here. Its release happens in DestroyShuriken.
		soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

		if(PlayerMeleeAttackCollider.meleeAttackColliders.Contains(playerMeleeAttackCollider))
		{
			PlayerMeleeAttackCollider.meleeAttackColliders.Remove(playerMeleeAttackCollider);
		}

		// Matches the increment in OnEnable, so the character's shurikensThrow count tracks live
		// stars.
		PlayersManager.instance.playerObjects[playerNum].myCharacter.shurikensThrow--;
	}


	public void BecomeFireShuriken()
	{
		if(fireShurikenPrefab == null)
		{
			return;
		}

		// Already burning: returning here keeps throwTime from being reset, which would otherwise
		// give the star a fresh steering window on every lit torch it touches.
		if(fireShuriken)
		{
			return;
		}

		for(int i = 0; i < myRenderer.Length ; i ++)
		{
			// Copies sprite and colour index by index, so the fire prefab needs at least as many
			// renderers as this star.
			myRenderer[i].sprite = fireShurikenPrefab.GetComponent<ShurikenController>().myRenderer[i].sprite;

			myRenderer[i].color = fireShurikenPrefab.GetComponent<ShurikenController>().myRenderer[i].color;
		}
		

		fireShuriken = true;

		AudioController.Play(GlobalGameManager.instance.gameSounds.shurikenLightUpSound, 1f, 1f);

	    // Resetting both timers restarts steering and the 12 second lifetime.
	    throwTime = Time.time;
	    spawnTime = Time.time;


	    myAtributes.firePossibility = 100;
	    myAtributes.freezePossibility = 0;
	    myAtributes.eletricPossibility = 0;

	    fireParticles.gameObject.SetActive(true);

	    if(iceParticles != null)
	    {
	    	iceParticles.gameObject.SetActive(false);
	    }
	    if(thunderParticles != null)
	    {
	    	thunderParticles.gameObject.SetActive(false);
	    }


	    // A fire star stops freezing water.
	    StopCoroutine("IceShurikenPlatformSpawner");
	}

    public void OnEnable()
    {
    	PlayersManager.instance.playerObjects[playerNum].myCharacter.shurikensThrow++;


    	myTransform = gameObject.transform;
    	
    	myAtributes.meleeWeaponClass = MeleeWeaponClass.Shuriken;

    	myPhysics = GetComponent<TopdownPhysics>();

	    throwTime = Time.time;
	    spawnTime = Time.time;

		DisableWaterParticles();

		ActivateSound();

		playerMeleeAttackCollider.ClearRicochetList();

		if(iceShuriken)
		{
			StartCoroutine("IceShurikenPlatformSpawner");
		}
    }


    /// <summary>
    /// Each frame, drops an ice or lava platform under the star while it flies low over deep water
    /// with no platform nearby. Stops for good once globalHeight exceeds 1.5.
    /// </summary>
    IEnumerator IceShurikenPlatformSpawner()
    {
    	while(true)
    	{
    		yield return null;

    		if(myPhysics.globalHeight > 1.5f)
    		{
    			yield break;
    		}

    		if(AnyPointOverlapPlatform(0.25f) == false)
    		{
	    		ElevatedGround targetGround = Helpers.instance.HighestGround(transform.position, false, true);
	    		if(targetGround.deepWater)
	    		{
	    			GameObject myPlatform = null;

	    			if(targetGround.lava)
	    			{
	    				myPlatform = Instantiate(lavaPlatformPrefab) as GameObject;
	    			}

	    			else
	    			{
	    				myPlatform = Instantiate(icePlatformPrefab) as GameObject;
	    			}
	    			
	    			// Platforms dropped along the path keep each other instead of clearing earlier
	    			// ones.
	    			myPlatform.GetComponent<IcePlatform>().destroyOtherPlatforms = false;
	    			myPlatform.transform.position = transform.position;
	    		}
    		}
    	}
    }


    /// <summary>
    /// Samples the centre and the four diagonal corners at ±platformSize. The second group of four
    /// checks repeats the same corners in a different order.
    /// </summary>
    public bool AnyPointOverlapPlatform(float platformSize)
    {
    	if(
    		OverlappingPlatform(transform.position) == true ||
    		OverlappingPlatform(transform.position + (Vector3.up * platformSize) + (Vector3.right * platformSize)) == true ||
    		OverlappingPlatform(transform.position + (-Vector3.up * platformSize) + (Vector3.right * platformSize)) == true ||
    		OverlappingPlatform(transform.position + (Vector3.up * platformSize) + (-Vector3.right * platformSize)) == true ||
    		OverlappingPlatform(transform.position + (-Vector3.up * platformSize) + (-Vector3.right * platformSize)) == true ||

    		OverlappingPlatform(transform.position + (Vector3.right * platformSize) + (-Vector3.up * platformSize)) == true ||
    		OverlappingPlatform(transform.position + (-Vector3.right * platformSize) + (-Vector3.up * platformSize)) == true ||
    		OverlappingPlatform(transform.position + (Vector3.right * platformSize) + (Vector3.up * platformSize)) == true ||
    		OverlappingPlatform(transform.position + (-Vector3.right * platformSize) + (Vector3.up * platformSize)) == true 




    		)
    	{
    		return true;
    	}


    	return false;
    }
 

    /// <summary>
    /// 256 is the layer mask, meaning layer 8 only. A hit counts when it is non-deep-water ground
    /// lower than 2.0.
    /// </summary>
    public bool OverlappingPlatform(Vector3 position)
    {

		Collider2D[] allColliders = null;
		allColliders = Physics2D.OverlapPointAll(position, 256);

		foreach(Collider2D col in allColliders)
		{
			if(col.gameObject != gameObject)
			{
				ElevatedGround ground = col.transform.GetComponent<ElevatedGround>();

				if(ground != null)
				{
					if(ground.deepWater == false)
					{
						if(ground.height < 2.0f)
						{
							return true;
						}
					}
				}
			}
		}

		//if there's no colliders at all, return true, since we don't want to spawn over the void
		if(allColliders.Length == 0)
		{
			return true;
		}

		return false;
    }

    public void Update()
    {
		// Steering window: for keyboard and mouse, aim at the cursor; for a pad, aim with a stick
		// pushed past 0.3. Otherwise the last direction is kept.
		if(Time.time < (throwTime + shurikenDuration))
		{
			if(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(playerNum).myInputType == InputType.Keyboard)
			{
				targetDelta = (MouseController.instance.playerAimInterface[playerNum].mouseCursor.transform.position - myPhysics.objectSprite.transform.position);
				targetDelta.z = 0;
			}


			else
			{
				currentSideAxis = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(playerNum).GetSideAxis();
				if(Vector3.Magnitude(currentSideAxis) > 0.3f)
				{
					targetDelta = currentSideAxis.normalized;
					targetDelta.z = 0;
				}
			}
		}

		else
		{
			// After the window, always head back to the owner.
			targetDelta = (PlayersManager.instance.playerObjects[playerNum].myCharacter.myTransform.position - myTransform.position);
			targetDelta.z = 0;
		}

		// Constant speed 15, turning at up to 40 units/s². For example, a full reversal from +15
		// to -15 takes 0.75 s.
		targetDelta = targetDelta.normalized * 15f;

		myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, targetDelta, Time.deltaTime * 40f);


		

		myPhysics.SetHeightDelta(false);


		myPosition = myTransform.position;

		//Move this object
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;

		// Hard lifetime of 4 * 3 = 12 seconds after spawn or relight, whether or not the star has
		// returned.
		if(Time.time > spawnTime + 4 * 3)
		{
			DestroyShuriken();
		}
		

    }
     
    public void OnCollisionEnter2D(Collision2D collision)
    {

		// The 0.125 s grace stops the star from being caught by its thrower at the moment it is
		// thrown.
		if(collision.transform.GetComponent<BasicCharacterCollider>() != null && Time.time > throwTime + 0.125f)
		{
			BasicCharacterCollider targetCollider = collision.transform.GetComponent<BasicCharacterCollider>();

			if(targetCollider.myController.myInfo.playerNum == playerNum)
			{
				DestroyShuriken();
			}
		}
    }

    public void DestroyShuriken()
    {

		if(sploshParticles != null) 
		{
			// Particles are detached before Destroy so they can finish and disable themselves
			// instead of vanishing with the star.
			sploshParticles.transform.parent = null;
			sploshParticles.GetComponent<DisableAfter>().enabled = true;
		}
		
	    if(iceParticles != null)
	    {
	    	iceParticles.transform.parent = null;
	    	iceParticles.GetComponent<DisableAfter>().enabled = true;
	    }

	    if(thunderParticles != null)
	    {
	    	thunderParticles.transform.parent = null;
	    	thunderParticles.GetComponent<DisableAfter>().enabled = true;
	    }

		if(fireParticles.gameObject.activeInHierarchy == true)
		{
			fireParticles.transform.parent = null;
	    	fireParticles.GetComponent<DisableAfter>().enabled = true;
		}

		soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		soundInstance.release();


		Destroy(gameObject);
    }

    public void CollisionWithPlatform(ElevatedGround targetGround)
    {
    	// Torches never bounce the star. A lit torch ignites the star, and a burning star lights
    	// an unlit torch.
    	if(targetGround.GetComponent<Torch>() != null)
    	{
    		if(targetGround.GetComponent<Torch>().lit == true)
    		{
    			BecomeFireShuriken();
    		}

    		else
    		{
    			if(fireShuriken)
    			{
    				targetGround.GetComponent<Torch>().SetTorchLit(true);
    			}
    		}

    		return;
    	}



	   	// Ground shorter than 1.1 is ignored. This makes the later 0.75 check unreachable.
	   	if(targetGround.Zsize < 1.1f)
	   	{
	   		return;
	   	}

    	if(targetGround.GetComponent<BambooController>() != null)
    	{
    		return;
    	}

    	if(targetGround.GetComponent<Handcar>() != null)
    	{
    		return;
    	}


    	//If the ground is too small, doesn't count
   		if(targetGround.Zsize < 0.75f)
   		{
   			return;
   		}

    	if(targetGround.gameObject.name == "PlantArmPlatform" && fireShuriken)
    	{
    		return;
    	}



    	// Bounce when the ground is a wall or its height span overlaps the star's height span.
    	// Zeroing throwTime ends steering so the star heads home at once.
    	if(targetGround.infinityWall || (targetGround.height <= myPhysics.globalHeight + myPhysics.Zsize && targetGround.height + targetGround.Zsize > myPhysics.globalHeight))
	    {
	    	ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", (Vector3.one * 0.75f), true).transform.position = myPhysics.myTransform.position + (Vector3.up * myPhysics.globalHeight);
	    	AudioController.Play(GlobalGameManager.instance.gameSounds.spinnerWallHitSound, 1, 1);
	    	throwTime = 0;
			myPhysics.delta = (PlayersManager.instance.playerObjects[playerNum].myCharacter.myTransform.position - myTransform.position);
			myPhysics.delta = myPhysics.delta.normalized * 15f;

			targetDelta = myPhysics.delta;

			// A bounce within 2 units of the owner counts as a catch.
			if(Vector3.Distance(PlayersManager.instance.playerObjects[playerNum].myCharacter.myTransform.position, transform.position) < 2)
			{
				DestroyShuriken();
			}
	    }

    }

    public void EnableWaterParticles()
    {
    	var em = sploshParticles.emission;
		em.enabled = true;

		var em2 = rippleParticles.emission;
		em2.enabled = true;
    }

    public void DisableWaterParticles()
    {
    	var em = sploshParticles.emission;
		em.enabled = false;

		var em2 = rippleParticles.emission;
		em2.enabled = false;
    }

    public void ActivateSound()
    {
    	soundInstance = RuntimeManager.CreateInstance(shurikenSound);
    	soundInstance.start();
    	// Volume 2 is above unity gain.
    	soundInstance.setVolume(2);
    	StartCoroutine("ElementalSound");
    }

    /// <summary>
    /// Plays the element loop every 0.4 s. Ice wins over fire, and fire wins over lightning, when
    /// several possibilities are set.
    /// </summary>
    IEnumerator ElementalSound()
    {
    	while(true)
    	{
    		yield return gameTime.WaitForSeconds(0.2f);
    		if(myAtributes.freezePossibility > 0)
    		{
    			AudioController.Play(GlobalGameManager.instance.gameSounds.iceThrower, 0.75f, 1.5f);
    		}

    		else if(myAtributes.firePossibility > 0)
    		{
    			AudioController.Play(GlobalGameManager.instance.gameSounds.flameThrower, 0.75f, 1f);
    		}

    		else if(myAtributes.eletricPossibility > 0)
    		{
    			AudioController.Play(GlobalGameManager.instance.gameSounds.thunderElemental, 1f, 1f);
    		}

    		yield return gameTime.WaitForSeconds(0.2f);
		}
    }

    public void ShurikenBecameInvisible()
    {
    	// Ends the steering window, so the star starts returning.
    	shurikenDuration = 0;
    }
}
