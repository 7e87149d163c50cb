/*
 * Drives one rescuable dog. On enable, IdleCoroutine waits a frame, registers the dog and hides it
 * unless it is rescued and not yet taken, then shows the sprite for dogID and keeps it facing the
 * nearest player. TakeDogCoroutine either shows a refusal or opens the take popup; if this dog is
 * chosen, all dogs are removed, this one is marked taken and a new dog spawns here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//TakeDogController
public class TakeDogController : MonoBehaviour
{
    //Variables
    public int dogID;
    [HideInInspector]
    public SpriteAnimator myAnimator;
    public SpriteAnimator dog0;
    public SpriteAnimator dog1;
    public SpriteAnimator dog2;
    public SpriteAnimator dog3;
    public SpriteAnimator dog4;

    public InteractionTrigger myInteractionTrigger;
    public GameObject takeDogPopup;

    public void OnEnable()
    {
        StartCoroutine(IdleCoroutine());
    }
    public void VerifyIfAlive()
    {
        if (TakeDogsList.instance != null)
        {
            if (TakeDogsList.instance.dogs == null)
                TakeDogsList.instance.dogs = new List<TakeDogController>();

            // The Contains check keeps repeated calls from registering the same dog twice.
            if (!TakeDogsList.instance.dogs.Contains(this))
            {
                TakeDogsList.instance.dogs.Add(this);
            }
        }

        
        if(!Helpers.instance.GetDogData(dogID).rescued)
        {
            gameObject.SetActive(false);
            return;
        }
        if(Helpers.instance.GetDogData(dogID).taken)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            // Reached when a hidden dog has become rescued and untaken, for example when
            // TakeDogCoroutine re-checks every dog.
            if(!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
                StartCoroutine(IdleCoroutine());
            }
        }
    }

    public IEnumerator IdleCoroutine()
    {
        // Waits one frame before checking, then stops if VerifyIfAlive hid the dog.
        yield return null;
        VerifyIfAlive();

        if (!gameObject.activeInHierarchy)
            yield break;
        dog0.gameObject.SetActive(false);
        dog1.gameObject.SetActive(false);

        // dogID is expected to be 0 to 4, selecting one of the five animators.
        if (dogID == 0)
            myAnimator = dog0;
        if (dogID == 1)
            myAnimator = dog1;
        if (dogID == 2)
            myAnimator = dog2;
        if (dogID == 3)
            myAnimator = dog3;
        if (dogID == 4)
            myAnimator = dog4;

        
        myAnimator.gameObject.SetActive(true);
        myAnimator.PlayAnimationLoop("Idle");

        while (true)
        {
            // Faces right when the nearest player is to the right of the dog and flips otherwise;
            // this is rechecked every 0.4 seconds while the dog stays active.
            if (Helpers.instance.GetNearestPlayer(transform.position).transform.position.x > transform.position.x)
            {
                myAnimator.mySpriteRenderer.flipX = false;
            }
            else
            {
                myAnimator.mySpriteRenderer.flipX = true;
            }

            yield return gameTime.WaitForSeconds(0.4f);
        }
    }

    public void Interaction(PlayerInfo targetPlayer)
    {
        StartCoroutine(TakeDogCoroutine());
    }

    public IEnumerator TakeDogCoroutine()
    {
        // A dog that left the player refuses. After the message closes, the camera, cutscene mode
        // and time scale are restored, and the trigger and balloon return so the dog can be asked
        // again.
        if(Helpers.instance.GetDogData(dogID).leftPlayer)
        {
            DogRescue.newDog = Helpers.instance.GetDogData(dogID).dogName;
          

            PopupManager.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("DogMenu", "DontWantToTalk"), true);

            while (PopupManager.instance.currentPopups.Count > 0)
            {
                yield return null;
            }

            CameraSystem.instance.scriptedMovement = false;

            CutsceneController.instance.ExitCutsceneMode();

            Time.timeScale = 1;
            myInteractionTrigger.RestoreTrigger();
            myInteractionTrigger.myBalloon.gameObject.SetActive(true);
            yield break;
           
        }

        // Static fields tell the popup which dog to show and that it is the take variant.
        // chosenLastDog is cleared so only a choice made in this popup counts.
        PetStatsPopup.currentStatsDogID = dogID;
        PetStatsPopup.takeDogVersion = true;

        TakeDogsList.instance.chosenLastDog = false;

        PopupManager.instance.AddPopup(takeDogPopup, this.gameObject);

        while (PopupManager.instance.currentPopups.Count > 0)
        {
            yield return null;
        }

        if (TakeDogsList.instance.chosenLastDog)
        {
            Helpers.instance.RemoveAllDogs();

            Helpers.instance.GetDogData(dogID).taken = true;

            // One frame passes after removing the dogs and marking this one taken, before the new
            // dog spawns at this position.
            yield return null;

            SpawnNewDog();

            CameraSystem.instance.scriptedMovement = false;
            CutsceneController.instance.ExitCutsceneMode();

            Time.timeScale = 1;

            // Re-checking every registered dog hides this taken one and reveals any other rescued
            // dog that has not been taken.
            foreach (TakeDogController dog in TakeDogsList.instance.dogs)
            {
                dog.VerifyIfAlive();
            }
        }
        else
        {
            CameraSystem.instance.scriptedMovement = false;
            CutsceneController.instance.ExitCutsceneMode();
            Time.timeScale = 1;
            myInteractionTrigger.RestoreTrigger();
            myInteractionTrigger.myBalloon.gameObject.SetActive(true);
        }
    }

    public void SpawnNewDog()
    {
        GameObject dog = LevelController.instance.SpawnDogs();

        dog.transform.position = transform.position;
    }
}
