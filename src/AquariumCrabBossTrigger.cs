/*
 * Starts the crab boss fight when a player touches this trigger. Start reads the boss's dataName
 * from the CrabBossController on the boss object's first child. If the loaded save slot holds that
 * name, both doors and this trigger are turned off and the boss object is shown, so the intro is
 * skipped. Otherwise a collision on layer 10 disables the collider, gathers all players at the
 * contact point and runs BossIntro. BossIntro pans the camera to the entrance door, waits for it
 * to close, pans back and then activates the boss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AquariumCrabBossTrigger : MonoBehaviour
{

    public BarrierDoor entranceDoor;
    public BarrierDoor finalDoor;

    public GameObject bossObject;

    // Start is called before the first frame update
    public void Start()
    {

        if(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(bossObject.transform.GetChild(0).GetComponent<CrabBossController>().dataName))
        {
            entranceDoor.gameObject.SetActive(false);
            finalDoor.gameObject.SetActive(false);
            this.gameObject.SetActive(false);
            bossObject.gameObject.SetActive(true);
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {

        int playerLayer = 10;

        if (collision.gameObject.layer == playerLayer)
        {
            // Disabling the collider keeps a second contact from starting the intro again.
            this.GetComponent<BoxCollider2D>().enabled = false;

            PseudoSingleton<PlayersManager>.instance.MoveAllPlayersNextTo(collision.gameObject.transform.position);

            this.StartCoroutine("BossIntro");


        }
    }

    IEnumerator BossIntro()
    {
        LevelController.playerInteractedWithScene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The door position pushed to z -15 is the camera target.
        Vector3 cameraPos = entranceDoor.transform.position+(Vector3.forward * -15);
        cameraPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos);
        // The pan moves at 15 units per second; a 30 unit distance gives 2 s, and the same time is
        // used for the pan back.
        float time = Vector3.Distance(originalPos, cameraPos) / 15f;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos, time).SetEase(Ease.OutSine).SetUpdate(true);


        yield return gameTime.IndependentWaitSeconds(time);

        // Yielding the door's coroutine waits until CloseDoor has finished.
        yield return this.entranceDoor.StartCoroutine("CloseDoor");
        yield return gameTime.IndependentWaitSeconds(1f);


        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalPos, time).SetEase(Ease.OutSine).SetUpdate(true);

        yield return gameTime.IndependentWaitSeconds(time);


        bossObject.gameObject.SetActive(true);

        // Players are stopped and the cutscene flag set again right after the boss appears, for
        // one more second.
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;

        yield return gameTime.WaitForSeconds(1);
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

    }
}
