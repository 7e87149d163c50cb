/*
 * Opens a pair of sliding doors while anything on layer 10 or 12 touches this object, and closes
 * them when the count of contacts drops to zero. Layer-10 bodies that are guarding or parrying are
 * not counted on entry.
 */
using UnityEngine;
using DG.Tweening;

public class InteriorDoorController : MonoBehaviour
{

public Transform leftDoor;
public Transform rightDoor;

private int numberOfCollisions;

public void OnCollisionEnter2D(Collision2D hit)
{
    if(hit.gameObject.layer == 10 || hit.gameObject.layer == 12)
    {
        if(hit.gameObject.layer == 10)
        {
            // Layer-10 colliders are expected to sit under a parent holding the
            // BasicCharacterController.
            BasicCharacterController myCharacterController = hit.transform.parent.GetComponent<BasicCharacterController>();

            if (myCharacterController.beginGuarding || myCharacterController.guarding || myCharacterController.parryActive)
            {
                return;
            }
        }


        numberOfCollisions++;

        // Only the first contact opens the doors; with two bodies the count is 2, and the doors
        // stay open until both have exited.
        if(numberOfCollisions == 1)
        {
            OpenDoor();
        }
    }
}



public void OpenDoor()
{
    AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorDoorOpen, 1.5f, 1f);
    leftDoor.DOKill();
    leftDoor.DOLocalMoveX(-1.8f, 0.25f).SetEase(Ease.OutQuint);
    rightDoor.DOKill();
    rightDoor.DOLocalMoveX(1.8f, 0.25f).SetEase(Ease.OutQuint);
}

public void CloseDoor()
{
    AudioController.Play(GlobalGameManager.instance.gameSounds.elevatorDoorClose, 1.5f, 1f);
    leftDoor.DOKill();
    leftDoor.DOLocalMoveX(-0.8f, 0.25f).SetEase(Ease.OutQuint);
    rightDoor.DOKill();
    rightDoor.DOLocalMoveX(0.8f, 0.25f).SetEase(Ease.OutQuint);
}

public void OnCollisionExit2D(Collision2D hit)
{
    if(hit.gameObject.layer == 10 || hit.gameObject.layer == 12)
    {
        numberOfCollisions--;

        // Clamped at 0 because exits are counted even for guarding bodies whose entry was skipped.
        if(numberOfCollisions <= 0)
        {
            numberOfCollisions = 0;
            CloseDoor();
        }
        
    }
}
}
