/*
 * Captures a rolling ball at a matching height, saves itself as energized and notifies linked
 * objects. On first contact it pulls the ball to its center, pauses the game and pans the camera
 * over on unscaled time. It then destroys the ball, plays its receive animation, sends
 * RollingBallRecieved and tells the room puzzle controller. On Start, an already registered
 * receiver restores the energized state without the cutscene.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RollingBallReciever : UniqueCollectable {
	/// <summary>
	/// Guards OnCollisionEnter2D so later contacts or balls never restart the capture.
	/// </summary>
	public bool energyzed;
    public SpriteAnimator myAnimator;
    public GameObject[] messageRecievers;

    // Use this for initialization
    public void Start () {
        GetComponent<SortingObject>().stickToGround = true;
        GetComponent<SortingObject>().CheckCurrentGround(false, true, true);
        GetComponent<SortingObject>().SetSpritesAtHeight();

        // Restore path for a save slot that already holds this receiver; messageRecievers needs at
        // least one element here, and a BarrierDoor first in the list is hidden at once.
        if(ObjectRegistred()) {
            SpotlightController.ActivateSpotlight(GetComponent<SortingObject>().objectSprite, 1, false, true);
            SendOnMessage();
            energyzed = true;
            myAnimator.StopAllAnimations();
            myAnimator.PlayAnimationOnce("LightIdle");
            if(messageRecievers[0].GetComponent<BarrierDoor>() != null) {
                messageRecievers[0].gameObject.SetActive(false);
            }
        }
    }

    public void OnCollisionEnter2D (Collision2D hit) {
        if(energyzed)
            return;

        // Accepts the hit only when the collider has a parent, its Atributes owner's name contains
        // "Rolling", and the height difference is under 1.5.
        if(hit.transform.parent != null && hit.transform.GetComponent<Atributes>().myOwner.gameObject.name.Contains("Rolling") && Mathf.Abs(Helpers.instance.HeightDistance(hit.transform.GetComponent<Atributes>().myOwner, GetComponent<SortingObject>())) < 1.5f) {
            // Set before the coroutine so contacts during the half-second pull are ignored.
            energyzed = true;
            StartCoroutine("WaitForBall", hit.transform.GetComponent<Atributes>().myOwner.gameObject);
        }
    }

    public void SendOnMessage() {
        foreach(GameObject obj in messageRecievers) {
            // Null entries are skipped, and targets without a RollingBallRecieved method are
            // passed over without error.
            if(obj != null)
                obj.SendMessage("RollingBallRecieved", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    IEnumerator WaitForBall(GameObject ballObject) {
        myCollider.enabled = false;
        // reachedEntrance with zero speed stops RollingBall.Update from driving or reversing the
        // ball while the tween moves it.
        ballObject.GetComponent<RollingBall>().reachedEntrance = true;
        ballObject.GetComponent<RollingBall>().direction = Vector3.zero;
        ballObject.GetComponent<RollingBall>().myPhysics.delta = Vector3.zero;
        ballObject.GetComponent<RollingBall>().speed = 0;
        ballObject.transform.DOMove(transform.position, 0.5f);
        yield return gameTime.WaitForSeconds(0.5f);

        SpotlightController.ActivateSpotlight(GetComponent<SortingObject>().objectSprite, 1f, false, true);
        RegisterObject();

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // With timeScale at 0 the camera tween runs via SetUpdate(true) and the waits are
        // unscaled; timeScale returns to 1 only at the end of this coroutine.
        Time.timeScale = 0;

        Vector3 camStart = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The camera target is the receiver's position 15 units back on z, then clamped to the
        // camera's bounds.
        Vector3 camMove = transform.position + Vector3.forward * -15;
        camMove = PseudoSingleton<CameraSystem>.instance.ClampPosition(camMove);
        float distance = Vector3.Distance(camStart, camMove);
        // Pan time is distance over 25, so 50 units of travel take 2 seconds.
        float cameraMoveTime = distance / 25;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(camMove, cameraMoveTime).SetEase(Ease.OutSine).SetUpdate(true);

        yield return gameTime.IndependentWaitSeconds(cameraMoveTime);

        Destroy(ballObject);

        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationOnce("Recieving", true);
        AudioController.Play(GlobalGameManager.instance.gameSounds.energySound);

        yield return gameTime.IndependentWaitSeconds(0.75f);

        SendOnMessage();
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        Time.timeScale = 1;

        if(PseudoSingleton<RoomPuzzleController>.instance != null) {
            PseudoSingleton<RoomPuzzleController>.instance.EveryPlatformEnergized();
        }
    }
}
