using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;

//This script is for Characters messed around with SpriteRenderers
//If you're playing with UI Images, script will be in a different script
//This script must be in a different GameObject from the SpriteRenderer (in case of a Sprite Character) and the same GameObject for a UI Image 
[RequireComponent(typeof(SpriteAnimations))]
public class SpriteAnimator : MonoBehaviour {
    //for loops to not generate garbage on memory
    private int i;
    /// <summary>
    /// Shared index fields mean two loops running at once on this animator overwrite each other's
    /// frame; the id check stops this for PlayAnimation.
    /// </summary>
    private int i2;
    private int i3;
	//The class with all the animations
	private SpriteAnimations myAnimations;
	//The SpriteRenderer this script has control of
	public SpriteRenderer mySpriteRenderer;
	//The UI Image this script has control of (If it's in UI
	public Image myImageRenderer;
	//The main PlaySpriteAnimation Script
	private PlaySpriteAnimation myPlaySpriteAnimation;
	//The reflex of the character (for levels that have reflex)
	public SpriteRenderer myReflex;
	//The Renderer can make the reflex show its "out of sight" rendering
	[HideInInspector]
	public Transform myReflexTransform;
	[HideInInspector]
	public Transform myTransform;
	//Extra seconds to wait before native animation!
	public float extraWait;

	//debug
	public bool debug;
	public bool debugFrame;

    //Set Native Size on Image Animations?
    public bool setNativeSize = true; 

	//true only when the animation is roll/jump/dash (which includes setting the animation by the movement direction)
	private bool isRollOrJumpOrEtc;
	private BasicCharacterController myCharController;
	//Vector For Rolling and Jumping movement
	private Vector3 visualVectorForRoll;
	//Name of the animation
	private string newRollAnim;

	//PUBLICS
	//Animation last played to not play that same animation again
	[HideInInspector]
	public string lastPlayedAnimation;
	//For Coroutines
	public int currentAnimationId;

	//Functions---------------------------------------

	public void SetFlipX(bool status)
	{
		// ApplyReflex runs only on a real flip change, so repeated calls cost nothing.
		if (mySpriteRenderer.flipX != status) {
			mySpriteRenderer.flipX = status;
			ApplyReflex ();
		}
	}

	public void SetFlipY(bool status)
	{
		if (mySpriteRenderer.flipY != status) {
			mySpriteRenderer.flipY = status;
			ApplyReflex ();
		}
	}

	public void ToggleFlipX()
	{
		SetFlipX (!mySpriteRenderer.flipX);
	}

	public void ToggleFlipY()
	{
		SetFlipY (!mySpriteRenderer.flipY);
	}

	//If you changed the animation of the Sprite Renderer, call this function to update the reflex animation
	public void ApplyReflex()
	{
		if (myReflex != null && myReflex.gameObject.activeInHierarchy) {
			myReflex.sprite = mySpriteRenderer.sprite;
			myReflex.flipX = mySpriteRenderer.flipX;
		}
	}

    public void OnEnable()
    {
		// Resetting the id on enable means coroutines from before the disable cannot be told apart
		// by id.
		currentAnimationId = 0;
		GetDependencies ();
        ApplyReflex();
		//hides the reflex when it first loads 
		if (myReflex != null && myReflex.GetComponent<ReflexRenderEnabler> () != null) {
			myReflex.GetComponent<ReflexRenderEnabler> ().isReflexSurface = false;
		}
    }
    //GetDependencies()
    public void GetDependencies()
    {
        //Get Dependencies
        myAnimations = GetComponent<SpriteAnimations>();
		myPlaySpriteAnimation = GetComponent<PlaySpriteAnimation>();

		if (this.myTransform == null) {
			myTransform = transform;
		}

		if (mySpriteRenderer == null) {
			mySpriteRenderer = GetComponent<SpriteRenderer> ();
		}

		if (myImageRenderer == null) {
			myImageRenderer = GetComponent<Image> ();
		}

		if (myReflexTransform == null && myReflex != null) {
			myReflexTransform = myReflex.transform;
		}

		// The character controller is expected on the grandparent, which matches the rule that the
		// animator and the SpriteRenderer sit on different objects.
		if (myCharController == null && transform.parent != null && transform.parent.parent != null) {
			myCharController = transform.parent.parent.GetComponent<BasicCharacterController> ();
		}
	}

	//Simple function that just stop any other animation
	public void StopAllAnimations()
	{
		this.lastPlayedAnimation = "";
		// Every running loop compares its own id with this one after each frame wait and quits
		// when they differ.
		this.currentAnimationId++;
	}

	//Function that is used to not generate garbage in the memory
	public void PlayAnimationCaller(string animationName, int maxLoops = -1, int startingFrame = 0, float speed = 1.0f, bool timeIndependent = false) {
		StopAllAnimations ();
		// StartCoroutine throws on an inactive object, so the call is skipped there.
		if (gameObject.activeInHierarchy) {
			StartCoroutine (PlayAnimation (animationName, maxLoops, startingFrame, speed, timeIndependent));
		}
	}

	//Play an animation without searching for it in your "Animation List"
	public void PlayAnimationCaller(Sprite[] sprites, float timeBetweenFrames = 0.075f, int maxLoops = -1, bool timeIndependent = false) {
		StopAllAnimations ();
		StartCoroutine (PlayGenericAnimation (sprites, timeBetweenFrames, maxLoops, timeIndependent));
	}

	//Play the animation forever, until you stop it
	public void PlayAnimationLoop(string animationName) {
		this.PlayAnimationCaller (animationName, -1);
	}

	//play the animation forever, until you stop it, but playing a Time Independent version (ignoring gameplay effects in time)
    public void PlayAnimationLoop(string animationName, bool timeIndependent = false) {
        // Speed is passed as 1, which keeps each frame time unchanged.
        this.PlayAnimationCaller(animationName, -1,0,1,timeIndependent);
    }

	public void PlayAnimationOnceTimeIndependent(string animationName) {
		this.PlayAnimationOnce (animationName, true);
	}

	//play the animation until it ends, and then play the next animation if you assigned one
	public void PlayAnimationOnce(string animationName) {
		this.PlayAnimationOnce (animationName, false);
	}

	public void PlayAnimationOnce(string animationName, bool timeIndependent = false) {
		this.PlayAnimationCaller (animationName, 1,0,1, timeIndependent);
	}

	//Check if a animation named exists
    public bool AnimationExists(string animationName)
    {
		GetDependencies ();

		foreach (SpriteAnimations.SpriteAnimationObject thisAnimation in this.myAnimations.animationList) {
			if (thisAnimation.animationName == animationName) {
				return true;
			}
		}
		return false;
	}

	//Return the Sprite Array from the animation name
	public Sprite[] GetAnimationSheet(string animationName) {
		GetDependencies ();

		foreach (SpriteAnimations.SpriteAnimationObject thisAnimation in this.myAnimations.animationList) {
			if (thisAnimation.animationName == animationName) {
				return thisAnimation.sprites;
			}
		}
		return null;
    }

	//Return the Animation Class from the animation name
    public SpriteAnimations.SpriteAnimationObject GetAnimation(string animationName)
    {
		GetDependencies ();

		foreach (SpriteAnimations.SpriteAnimationObject thisAnimation in this.myAnimations.animationList) {
			if (thisAnimation.animationName == animationName) {
				return thisAnimation;
			}
		}
		return null;
	}

	//Playing the animation
	public IEnumerator PlayAnimation(string animationName, int maxLoops =-1, int startingFrame =0,float speed=1, bool timeIndependent = false, bool activateDebug = false)
    {
		//Coroutine control
		this.currentAnimationId++;
		int thisAnimationId = this.currentAnimationId;

        debugFrame = false;

        if (debugFrame || activateDebug) {
			Debug.Log ("tocando animacao!!");
		}

		if (myCharController != null) {
			// Rolling and Jump animations, except JumpUpward and wall variants, are redrawn each
			// frame from the matching eight-direction sheet.
			if (animationName.Contains("Rolling")||animationName.Contains("Jump")) {
				if (animationName != "JumpUpward" && !animationName.Contains("Wall")) {
					isRollOrJumpOrEtc = true;
				}else {
					isRollOrJumpOrEtc = false;
				}
			} else {
				isRollOrJumpOrEtc = false;
			}
		}

        lastPlayedAnimation = animationName;

		//If myAnimations is null, get dependencies!
		if (myAnimations == null) {
			myAnimations = GetComponent<SpriteAnimations> ();
		}

		//When the animation is not finished, the loop shouldn't be finished too
		int currentLoop = 0;

		//Check if the animation name exists
		for (i = 0; i < myAnimations.animationList.Length; i++) {
			if (myAnimations.animationList [i].animationName == animationName) {
                //set starting frame. Configurable.
                i2 = startingFrame;
				while (true) {
					//If mySpriteRenderer isn't null, apply the animation into the Sprite Renderer
					if (mySpriteRenderer != null) {
						mySpriteRenderer.sprite = myAnimations.animationList [i].sprites [i2];

						if (myCharController != null && isRollOrJumpOrEtc) {

							newRollAnim = "";

							visualVectorForRoll = myCharController.myDirection;

							if (visualVectorForRoll.x < 0) {
								SetFlipX (true);
							} else {
								SetFlipX (false);
							}

							// Direction x is made positive after flipping, so only right-facing
							// sheets are needed; for example, (-1,1) flips the sprite and looks up
							// the sheet for (1,1).
							visualVectorForRoll.x = Mathf.Abs (visualVectorForRoll.x);

							if (animationName.Contains ("Rolling")) {
								newRollAnim = "Rolling" + Helpers.Get8AxisDirection (visualVectorForRoll).ToString ();
							} else {
								newRollAnim = "Jump" + Helpers.Get8AxisDirection (visualVectorForRoll).ToString ();
							}

							foreach (SpriteAnimations.SpriteAnimationObject newAnimation in myAnimations.animationList) {
								if (newAnimation.animationName == newRollAnim) {
									if (i2 >= newAnimation.sprites.Length) {
										// The directional sheet may be shorter than the base one,
										// so the index is clamped to its last frame, and the
										// clamped value also carries over to the next frame.
										i2 = newAnimation.sprites.Length - 1;
									}

									mySpriteRenderer.sprite = newAnimation.sprites [i2];
								}
							}

						}

						//Applies the Reflex
						ApplyReflex ();

					}
					//If myImageRenderer isn't null, apply the animation into the UI Image
					if (myImageRenderer != null) {
						myImageRenderer.sprite = myAnimations.animationList [i].sprites [i2];
                        if(myImageRenderer.type == Image.Type.Simple && setNativeSize) {
                            myImageRenderer.SetNativeSize();
                        }
					}
					if (myAnimations.animationList [i].myFrameEvents != null) {
						for (i3 = 0; i3 < myAnimations.animationList [i].myFrameEvents.Length; i3++) {
							if (myAnimations.animationList [i].myFrameEvents [i3].frameNumber == i2) {
								myAnimations.animationList [i].myFrameEvents [i3].myEvent.Invoke ();
							}
						}
					}


					//Activate debug, if is needed
					if (activateDebug) {
						Debug.Log ("animation frame = " + i2);
					}
					//Wait the amount of time this frame should stay on screen
					yield return StartCoroutine (WaitSeconds (myAnimations.animationList [i].frameTimes [i2] * speed, timeIndependent));
					// A newer animation started during the wait, so this one exits without
					// touching the sprite.
					if (thisAnimationId != this.currentAnimationId) {
						yield break;
					}
					//Go to the next frame
					i2++;
					if (i2 >= myAnimations.animationList [i].sprites.Length) {
						i2 = 0;
						currentLoop++;
                        if (debugFrame)
                        {
                            Debug.Log("Max loops = " + maxLoops);
                        }
						//If the animation ended...check loops before
						if (currentLoop >= maxLoops && maxLoops >= 0) {
							//If this animation should call another animation when it ends....
							if (myAnimations.animationList [i].nextAnimation != null) {
								//Receive this new animation name and call it
								SpriteAnimations.AnimationFinishObject myExtraAnimation = myAnimations.animationList [i].nextAnimation;

								if (myExtraAnimation!=null && myExtraAnimation.animationFinishEvent != null) {
									// The finish event fires before the follow-up starts, even
									// when no follow-up name is set.
									myExtraAnimation.animationFinishEvent.Invoke ();
								}

								if (!string.IsNullOrEmpty(myExtraAnimation.animationName)){
									// PlayAnimationCaller bumps the id, but this loop exits right
									// away through the yield break that follows.
									PlayAnimationCaller (myExtraAnimation.animationName, myExtraAnimation.maxLoops,myExtraAnimation.startingFrame, myExtraAnimation.speed, myExtraAnimation.timeIndependent);
								}
							}

							//exit code finishing the animation coroutine
							yield break;

						} else if(myPlaySpriteAnimation != null){
							//sends a SpriteAnimation callback
							if (maxLoops == -1) {
								//If the animation ended forever, that means an unexpected cutscene ended
								if (myPlaySpriteAnimation.animationFinishEvent != null) {
									myPlaySpriteAnimation.animationFinishEvent.Invoke ();
								}
							}
						}
					}
				}
			}
		}
	}

	//Call animation that isn't on this Sprite Animations
	//Used to fill the Animations with Player Color
	public IEnumerator PlayGenericAnimation(Sprite[] spriteSheet, float timeBetweenFrames = 0.075f, int maxLoops = 1, bool timeIndependent = false, UnityEvent eventAfter = null)
	{
		//Coroutine control
		this.currentAnimationId++;
		int thisAnimationId = this.currentAnimationId;

		if (myAnimations == null) {
			myAnimations = GetComponent<SpriteAnimations> ();
		}
			
		int currentLoop = 0;
		i = 0;

		while (true) {
			//Apply animations to Sprite Renderer or Image
			if (mySpriteRenderer != null && mySpriteRenderer.sprite != spriteSheet [i]) {
				mySpriteRenderer.sprite = spriteSheet [i];
				ApplyReflex ();
			}
			if (myImageRenderer != null) {
				myImageRenderer.sprite = spriteSheet [i];
				if (myImageRenderer.type == Image.Type.Simple && setNativeSize) {
                    myImageRenderer.SetNativeSize();
                }
			}
			//Wait for frame to end
			yield return StartCoroutine (WaitSeconds (timeBetweenFrames, timeIndependent));
			if (thisAnimationId != this.currentAnimationId) {
				yield break;
			}
			//Go to next frame, and if ended, count the loops
			i++;
			if (i >= spriteSheet.Length) {
				i = 0;
				currentLoop++;
				if (currentLoop >= maxLoops && maxLoops >= 0) {
					break;
				}
			}
		}

		if (eventAfter != null) {
			eventAfter.Invoke ();
		}
	}

	//Call animation that isn't on this Sprite Animations, but analyse player direction to choose between front animation or back animation
	//in this function you have to give the front spritesheet AND the back spritesheet
	public IEnumerator PlayFrontOrBackAnimation(Sprite[] spriteSheet, Sprite[] spriteSheetBack, BasicCharacterController controller, float timeBetweenFrames = 0.075f, int maxLoops = 1, bool timeIndependent = false, UnityEvent eventAfter = null) {
		// This loop checks its id after each frame wait, so StopAllAnimations stops it too.
		this.currentAnimationId++;
		int thisAnimationId = this.currentAnimationId;
		if (myAnimations == null) {
			myAnimations = GetComponent<SpriteAnimations> ();
		}

		int currentLoop = 0;
		i = 0;

		while (true) {
			//Choose the animation depending on direction
			if (mySpriteRenderer != null && mySpriteRenderer.sprite != spriteSheet [i]) {
				// Facing up (y > 0) shows the back sheet, and both sheets need at least as many
				// frames as spriteSheet.
				if (controller.myDirection.y > 0) {
					mySpriteRenderer.sprite = spriteSheetBack [i];
				} else {
					mySpriteRenderer.sprite = spriteSheet [i];
				}
				ApplyReflex ();
			}
			//Wait for frames to end
			yield return StartCoroutine (WaitSeconds (timeBetweenFrames, timeIndependent));
			if (thisAnimationId != this.currentAnimationId) {
				yield break;
			}
			i++;
			if (i >= spriteSheet.Length) {
				i = 0;
				currentLoop++;
				if (currentLoop >= maxLoops && maxLoops >= 0) {
					break;
				}
			}
		}
		if (eventAfter != null) {
			eventAfter.Invoke ();
		}
	}

	//Return Sprite, to get the reference of the sprite using a frame and a specified animation name 
	//Used to fill the Animations with Player Color
	public Sprite getSprite(string animationName, int spriteNum = 0) {
		for (int j = 0; j < myAnimations.animationList.Length; j++) {
			if (myAnimations.animationList [j].animationName == animationName) {
				// spriteNum is not range-checked, so an index past the end throws.
				return myAnimations.animationList [j].sprites [spriteNum];
			}
		}
		return null;
	}

	//Simple Function that will do a gametime.waitseconds or gameTime.IndependentWaitSeconds, depending on parameters
	//If extraWait>0, it will wait some more seconds. Used to match animations with gameplay (for example, thief being backstabbed)
	public IEnumerator WaitSeconds(float time, bool timeIndependent) {

		if (timeIndependent) {
			yield return gameTime.IndependentWaitSeconds (time);
		} else {
			yield return gameTime.WaitForSeconds (time);
		}

		if (extraWait > 0) {
			float initialTime = Time.time;
			// Any extraWait above 50 waits forever; values up to 50 add that many scaled seconds
			// after every frame.
			while (Time.time - initialTime < extraWait || extraWait > 50) {
				yield return null;
			}
		}
	}
}
