/*
 * Controls an eagle object whose ground colliders carry the players, whose head animates screams,
 * and which runs a timed electric-spark attack with an FMOD loop. Start plays an entry cutscene
 * only for the object marked firstEagle. That cutscene places the players on the eagle and slides
 * it in from 20 units to the right. The other public methods are hooks that toggle colliders,
 * hookshot settings, the camera anchor and the laser objects. duringSparks reports whether a spark
 * attack is running; it is cleared when the attack ends or by Death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using DG.Tweening;

public class Eagle : MonoBehaviour
{
    public GameObject sparksWarning;
    public GameObject preSparks;
    public GameObject fullSparksObject;
    public GameObject laserObject;

    public Rotate rotationAxis;
    public SpriteAnimator headAnimator;

    public BoxCollider2D[] groundColliders;
    public ColoredPole myPole;
    public bool firstEagle;
    public Transform p1Position;
    public Transform p2Position;

    [EventRef] public string crySound;
    [EventRef] public string electricitySound;
    [EventRef] public string chargeSound;

    /// <summary>
    /// Created in every OnEnable and stopped and released in OnDisable, so each enable has one live
    /// instance that the spark attack starts and stops.
    /// </summary>
    public FMOD.Studio.EventInstance electricityEvent;

    [HideInInspector] public bool duringSparks;

    public void OnEnable()
    {
        // rotationAxis is optional; when present it gets a random speed from 120 to 179, since the
        // integer overload excludes 180.
        if (rotationAxis != null)
        {
            rotationAxis.speed = UnityEngine.Random.Range(120, 180);
        }

        electricityEvent = FMODUnity.RuntimeManager.CreateInstance(electricitySound);
    }

    public void OnDisable()
    {
        electricityEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        electricityEvent.release();
    }

    IEnumerator Start()
    {
        if (firstEagle)
        {
            PlayerInfo.cutscene = true;
            yield return gameTime.WaitForSeconds(0.2f);
            // Shifted 20 units right so that the later MoveTo brings it back to its placed
            // position.
            transform.position += Vector3.right * 20;
            if (PseudoSingleton<LevelController>.instance.currentDogs != null && PseudoSingleton<LevelController>.instance.currentDogs.Count > 0)
            {
                PseudoSingleton<LevelController>.instance.currentDogs[0].transform.position = p2Position.transform.position;
            }
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = p1Position.position;
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = p2Position.position;
            // Parenting both players to the colliders' parent makes them move with the eagle as it
            // slides in.
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.parent = groundColliders[0].transform.parent;
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.parent = groundColliders[0].transform.parent;
            PseudoSingleton<LevelController>.instance.irisBot.transform.position = p1Position.position;
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.safePosition = new Vector3(-20, -17.5f);
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.safePosition = new Vector3(-20, -17.5f);
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.safeHeight = 0;
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.safeHeight = 0;
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

            PlayerInfo.cutscene = true;
            float startingTime = Time.time;
            // For one second, StopAllPlayers and the cutscene flag are reapplied every 0.1
            // seconds, keeping the players stopped even if something else clears the flag in
            // between.
            while (Time.time < startingTime + 1f)
            {
                yield return gameTime.WaitForSeconds(0.1f);
                PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
                PlayerInfo.cutscene = true;
            }
            PlayerInfo.cutscene = true;
            // The tween runs 5 seconds and the loop below waits the same time, so the dialogue
            // starts once the eagle has arrived.
            MoveTo(transform.position - Vector3.right * 20, 5f);
            startingTime = Time.time;
            while (Time.time < startingTime + 5f)
            {
                yield return gameTime.WaitForSeconds(0.1f);
                PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
                PlayerInfo.cutscene = true;
            }

            if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
            {
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                {
                    // The CarrierShock flag is added before the dialogue, so this exchange plays
                    // only once per save.
                    if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CarrierShock"))
                    {
                        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CarrierShock");
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("SolShock", "Iris", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("SolShock", "Alma", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    }
                }
            }
            // Reached only on the firstEagle path; other eagles never change the cutscene flag.
            PlayerInfo.cutscene = false;
        }
    }

    public void EnableCameraAnchor()
    {
        GetComponent<AddCameraAnchor>().enabled = true;
    }

    public void DisableCameraAnchor()
    {
        GetComponent<AddCameraAnchor>().enabled = false;
    }

    public void MoveTo(Vector3 pos, float time)
    {
        transform.DOMove(pos, time, false).SetEase(Ease.InOutSine);
    }

    public void DeactivateGroundColliders()
    {
        foreach(BoxCollider2D myCollider in groundColliders)
        {
            myCollider.enabled = false;
        }
    }

    public void ActivateGroundColliders()
    {
        foreach (BoxCollider2D myCollider in groundColliders)
        {
            myCollider.enabled = true;
        }
    }

    public void DisableHookshot()
    {
        foreach (BoxCollider2D myCollider in groundColliders)
        {
            myCollider.GetComponent<ElevatedGround>().ignoreHookshotAfter = -1;
        }
    }

    public void EnableHookshot()
    {
        foreach (BoxCollider2D myCollider in groundColliders)
        {
            myCollider.GetComponent<ElevatedGround>().ignoreHookshotAfter = 0;
        }
    }

    /// <summary>
    /// fullSparksObject is shared with the spark attack, so DeactivateLaser also hides the sparks
    /// if an attack is running.
    /// </summary>
    public void ActivateLaser()
    {
        fullSparksObject.gameObject.SetActive(true);
        laserObject.gameObject.SetActive(true);
    }

    public void DeactivateLaser()
    {
        fullSparksObject.gameObject.SetActive(false);
        laserObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Compares by reference against groundColliders, letting callers ask whether a given collider
    /// belongs to this eagle.
    /// </summary>
    public bool HaveThisCollider(Collider2D target)
    {
        foreach (BoxCollider2D myCollider in groundColliders)
        {
            if (myCollider == target)
            {
                return true;
            }
        }
        return false;
    }

    public void SparksCaller()
    {
        // The flag is set here as well as in the coroutine, so it already reads true in the same
        // frame as this call; the coroutine is started by name.
        duringSparks = true;
        StartCoroutine("SparksCoroutine");
    }

    /// <summary>
    /// Timeline: the charge sound and preSparks start first, and the warning appears after 0.5 s.
    /// After 2 more seconds come the full sparks, the electricity loop and a scream. Everything
    /// turns off after 2 more seconds, and duringSparks is cleared after a final 0.5 s, about 5
    /// seconds in total.
    /// </summary>
    IEnumerator SparksCoroutine()
    {
        duringSparks = true;
        AudioController.Play(chargeSound);
        preSparks.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(0.5f);
        sparksWarning.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(2f);
        preSparks.gameObject.SetActive(false);
        electricityEvent.start();
        fullSparksObject.gameObject.SetActive(true);
        BeginScream(true);
        yield return gameTime.WaitForSeconds(2f);
        electricityEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        EndScream();
        fullSparksObject.gameObject.SetActive(false);
        yield return gameTime.WaitForSeconds(0.5f);
        duringSparks = false;
    }

    public void Death()
    {
        // Stops every coroutine on the eagle, including a running spark attack and the entry
        // cutscene, then hides the spark objects and clears duringSparks before the final scream.
        StopAllCoroutines();
        sparksWarning.gameObject.SetActive(false);
        fullSparksObject.gameObject.SetActive(false);
        preSparks.gameObject.SetActive(false);
        duringSparks = false;
        BeginScream();
    }

    /// <summary>
    /// The cry sound is optional, but the head animation always restarts from BeginScream;
    /// EndScream plays the matching closing animation.
    /// </summary>
    public void BeginScream(bool scream = true)
    {
        if (scream)
        {
            AudioController.Play(crySound);
        }
        headAnimator.StopAllAnimations();
        headAnimator.PlayAnimationOnce("BeginScream");
    }

    public void EndScream()
    {
        headAnimator.StopAllAnimations();
        headAnimator.PlayAnimationOnce("EndScream");
    }
}
