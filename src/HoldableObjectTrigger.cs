/*
 * Tracks characters on layer 10 that touch a holdable object and adds the object to or removes it
 * from each character's nearHoldingObjects list, along with showing or hiding the hold tutorial. A
 * count of nearby players starts and stops a coroutine that polls every 0.1 s for a player
 * standing on a breakable object's platform. Enabling registers the trigger as the object's
 * myTrigger, which HoldableObject uses to switch this GameObject on and off.
 */
using System.Collections;
using UnityEngine;

public class HoldableObjectTrigger : MonoBehaviour
{
    public HoldableObject myHoldableObject;
    public bool showTutorial;
    public int numberOfPlayersNearby;

    public void OnEnable()
    {
        // Only the first trigger enabled is registered; later ones leave the existing reference in
        // place.
        if (myHoldableObject.myTrigger == null)
            myHoldableObject.myTrigger = this;
    }

    public void OnCollisionEnter2D(Collision2D myCollider)
    {
        if (myCollider.gameObject.layer == 10)
        {
            // The landing poll starts only when the first player arrives, so a single coroutine
            // runs per trigger. Every arrival counts, as every exit does, even one that returns
            // below without being offered the object.
            if (numberOfPlayersNearby == 0 && myHoldableObject.breakable && !myHoldableObject.destroyed)
                StartCoroutine("CheckForPlayerLanding");

            numberOfPlayersNearby++;

            if (!myCollider.gameObject.GetComponent<BasicCharacterCollider>().myController.nearHoldingObjects
                .Contains(myHoldableObject))
            {
                // A breakable object is not offered to a character in hookshot movement whose
                // height overlaps it, nor to one guarding or parrying. These returns come after
                // the count was raised.
                if (myHoldableObject.breakable)
                    if (myCollider.gameObject.GetComponent<BasicCharacterCollider>().myController.hookshotMovement)
                        if (PseudoSingleton<Helpers>.instance.HeightIntersect(myHoldableObject.myPhysics,
                            myCollider.gameObject.GetComponent<BasicCharacterCollider>().myController.myPhysics))
                            return;

                BasicCharacterController currentController =
                    myCollider.transform.GetComponent<BasicCharacterCollider>().myController;

                if (currentController.beginGuarding || currentController.guarding || currentController.parryActive)
                    return;

                // The hold prompt is shown only while the object is not lifted and the character
                // is not already holding something.
                if (showTutorial && !myHoldableObject.lifted && !myCollider.gameObject.GetComponent<BasicCharacterCollider>().myController.holdingObject)
                    PseudoSingleton<TutorialController>.instance.ShowTutorial("HoldTutorial",12);

                if (!myCollider.gameObject.GetComponent<BasicCharacterCollider>().myController.nearHoldingObjects
                    .Contains(myHoldableObject))
                    myCollider.gameObject.GetComponent<BasicCharacterCollider>().myController.nearHoldingObjects
                        .Add(myHoldableObject);
                
            }
        }
    }

    /// <summary>
    /// Loops until a player with physics stands at height 0 on this object's platform, holds
    /// nothing, and the object is not stacked. OnCollisionExit2D also stops it by name when the
    /// count returns to zero.
    /// </summary>
    private IEnumerator CheckForPlayerLanding()
    {
        while (true)
        {
            foreach (var myPlayer in PseudoSingleton<PlayersManager>.instance.playerObjects)
            {
                if (myPlayer.myCharacter != null &&
                    myPlayer.myCharacter.myPhysics != null &&
                    myPlayer.myCharacter.myPhysics.currentElevatedGround == myHoldableObject.myPlatform &&
                    myPlayer.myCharacter.myPhysics.height == 0 &&
                    !CheckIfPartOfStair() &&
                    !myPlayer.myCharacter.holdingObject)
                    yield break;
            }


            yield return gameTime.WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// The object counts as stacked when its parent carries a HoldableCratePlatform, or when any
    /// child of its own platform is a HoldableCrate.
    /// </summary>
    public bool CheckIfPartOfStair()
    {
        if (myHoldableObject.transform.parent != null &&
            myHoldableObject.transform.parent.GetComponent<HoldableCratePlatform>() != null)
            return true;

        if (myHoldableObject.myPlatform != null)
            for (int i = 0; i < myHoldableObject.myPlatform.transform.childCount; i++)
                if (myHoldableObject.myPlatform.transform.GetChild(i).GetComponent<HoldableCrate>() != null)
                    return true;

        return false;
    }


    public void OnCollisionExit2D(Collision2D myCollider)
    {
        if (myCollider.gameObject.layer == 10)
        {
            if (myCollider.gameObject.GetComponent<BasicCharacterCollider>().myController.nearHoldingObjects.Contains(
                myHoldableObject))
            {
                if (showTutorial) PseudoSingleton<TutorialController>.instance.HideTutorial();

                myCollider.gameObject.GetComponent<BasicCharacterCollider>().myController.nearHoldingObjects.Remove(
                    myHoldableObject);
            }

            // Every layer-10 exit lowers the count, including characters that were never added to
            // the list.
            numberOfPlayersNearby--;

            if (numberOfPlayersNearby == 0 && myHoldableObject.breakable)
                StopCoroutine("CheckForPlayerLanding");
        }
    }


    /// <summary>
    /// Clears the count and removes the object from the lists of the first two players, so a
    /// disabled object is no longer offered. It returns early when no PlayersManager instance
    /// exists.
    /// </summary>
    public void OnDisable()
    {
        numberOfPlayersNearby = 0;
        if (showTutorial) PseudoSingleton<TutorialController>.instance.HideTutorial();
        if (PseudoSingleton<PlayersManager>.instance == null) return;
        
        if(PseudoSingleton<PlayersManager>.instance.players.Count>0)
        {
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.nearHoldingObjects.Remove(myHoldableObject);
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.nearHoldingObjects.Remove(myHoldableObject);
        }
        if(PseudoSingleton<PlayersManager>.instance.players.Count>1)
        {
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.nearHoldingObjects.Remove(myHoldableObject);
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.nearHoldingObjects.Remove(myHoldableObject);
        }

    }
}
