/*
 * Drives a wandering NPC: it walks a loop of waypoints taken from the children of pathParent,
 * hides itself depending on the time of day, and lets either of two players start a random
 * dialogue line when they stand close. Start gathers the waypoints, clones the animator object as
 * a hidden anchor for the interaction balloon, and starts MoveAlongPath, which owns the position
 * and the shared waypoint index i. Becoming visible registers the NPC with RandomNPCController and
 * starts the animation and input loops, and becoming invisible stops them. duringInteraction is
 * set on every sibling NPC during a dialogue and pauses their walking. The Harpie and escape
 * routines stop every coroutine first, so MoveBackToPositionCoroutine must restart the walking,
 * animation and input loops itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using FMODUnity;

public class RandomNPCObject : MonoBehaviour
{
    public bool dontAddToNpcList;
    public string npcName;
    /// <summary>
    /// Hour budget passed to GetRemainingTimeInHoursFromAStartingNPCTime: below 10 remaining hours
    /// the NPC is deactivated. It is also handed to the dialogue, and InteractionCoroutine
    /// overwrites it for harpieNPCFriends.
    /// </summary>
    public int totalTime;
    public GameObject portrait;
    [HideInInspector]
    public bool duringInteraction;
    public SpriteAnimator myAnimator;
    public SpriteRenderer myShadow;
    public Transform pathParent;
    [HideInInspector]
    public Transform[] path;
    public float speed;
    public int startingPathId;
    /// <summary>
    /// Index of the waypoint currently walked toward. MoveAlongPath advances it, WaitForDay resets
    /// it to 1 after reappearing, and FaceNextPath reads it.
    /// </summary>
    int i;
    public float waitBetweenPaths;
    [HideInInspector]
    public List<int> pathsIdToWait;
    [HideInInspector]
    public Transform balloonPosition;
    [HideInInspector]
    public int height = 2;
    public bool endingCutsceneVersion;
    public GameObject myBalloon;
    public string dialogueNpcName = "RandomNPCDialogue";
    public int dialogueRange = 15;
    public string dependentNPC;
    public bool dontStayAtNight;
    public bool onlyGoOutAtNight;
    public SpriteRenderer shadow;
    [EventRef]
    public string jumpSound;
    public GameObject exclamationSign;
    public Transform centerPos;
    public Transform harpieNPC;
    public Transform escapeScenePosition;
    
    bool visible;
    bool isWalking;
    /// <summary>
    /// Last walking state BasicAnimations acted on, so a clip is only restarted when isWalking
    /// changes.
    /// </summary>
    bool  previousStatus;
    /// <summary>
    /// Time.time of the last balloon hide. DeactivateHUD ignores calls within 0.4 s of it.
    /// </summary>
    public float lastTimeDeactivated;

    /// <summary>
    /// Blocks NearPlayer, so no balloon or input is handled while a scripted move runs.
    /// </summary>
    [HideInInspector]
    public bool cantInteract;
    public bool harpieNPCFriends;

    public void Start()
    {
        if(!endingCutsceneVersion)
        {
            // In these two scenes the NPC is forced to hide at night, unless it is a night-only
            // NPC.
            if(PseudoSingleton<MapManager>.instance.playerRoom != null && !onlyGoOutAtNight)
            {
                if(PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "GardenVillage" ||
                    PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "IndustriesVillage")
                {
                    dontStayAtNight = true;
                }
            }
        }

        if(!endingCutsceneVersion)
        {
            // The early return comes before path is built and before any coroutine starts.
            if(PseudoSingleton<Helpers>.instance.GetRemainingTimeInHoursFromAStartingNPCTime(totalTime) < 10)
            {
                gameObject.SetActive(false);
                return;
            }

            if(!string.IsNullOrEmpty(dependentNPC))
            {
                // Hides this NPC while the named NPC has fewer than 24 remaining hours.
                if(PseudoSingleton<Helpers>.instance.GetNPCData(dependentNPC).remainingHours < 24)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }
        }

        path = new Transform[pathParent.childCount];
        pathsIdToWait = new List<int>();
        // Instantiate copies the whole animator object under the same parent. With the default
        // height of 2, the copy sits at local (0.5, 2, 0) above the sprite.
        balloonPosition = Instantiate(myAnimator.gameObject, myAnimator.transform.parent).transform;
        balloonPosition.gameObject.SetActive(false);
        balloonPosition.transform.localPosition = (Vector3.up * height) + (Vector3.right * 0.5f);

        for(int i = 0; i < pathParent.childCount; i++)
        {            
            path[i] = pathParent.GetChild(i);
            // Waits are only recorded when a pause length is set. For example, a child named
            // "Stop" (4 characters) is listed, while "Waypoint" (8 characters) is not.
            if(waitBetweenPaths > 0)
            {
                if(path[i].gameObject.name.Length < 7)
                {
                    pathsIdToWait.Add(i);
                }
            }
        }        

        StartCoroutine(MoveAlongPath());

        // StartCoroutine cannot run on an inactive object, so the visibility poll is started only
        // when active.
        if(!endingCutsceneVersion && gameObject.activeInHierarchy)
        {
            StartCoroutine("CheckVisibility");
        }

        if(endingCutsceneVersion)
        {
            // The cutscene version skips OnBecameVisible's work, so its walk and idle switching is
            // started here instead.
            StartCoroutine("BasicAnimations");
        }

    }

    /// <summary>
    /// Handles only the change to visible, polling once a second. Going invisible is handled by
    /// OnBecameInvisible, which clears visible so this poll can fire again.
    /// </summary>
    IEnumerator CheckVisibility()
    {
        yield return gameTime.WaitForSeconds(0.2f);
        while(true)
        {
            if(myAnimator.mySpriteRenderer.isVisible)
            {
                if(!visible)
                {
                    OnBecameVisible();
                }
            }
            yield return gameTime.WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Looks at the first two children of the animator's parent and takes as shadow one whose
    /// SpriteRenderer is not the animator's. If both qualify, child 1 wins because it is checked
    /// last. Fewer than two children leaves shadow unset.
    /// </summary>
    public void GetShadow()
    {
        if(shadow == null)
        {
            if(myAnimator.transform.parent != null)
            {
                if(myAnimator.transform.parent.childCount > 1)
                {
                    if(myAnimator.transform.parent.GetChild(0).GetComponent<SpriteRenderer>() != myAnimator.mySpriteRenderer)
                    {
                        shadow = myAnimator.transform.parent.GetChild(0).GetComponent<SpriteRenderer>();
                    }

                    if(myAnimator.transform.parent.GetChild(1).GetComponent<SpriteRenderer>() != myAnimator.mySpriteRenderer)
                    {
                        shadow = myAnimator.transform.parent.GetChild(1).GetComponent<SpriteRenderer>();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Blocks while the current day stage is not allowed, keeping the sprite, shadow and balloon
    /// hidden. Hiding the sprite also makes NearPlayer return false.
    /// </summary>
    public IEnumerator WaitForDay()
    {
        if(endingCutsceneVersion)
        {
            yield break;
        }

        if(shadow == null)
        {
            GetShadow();
        }

        if(dontStayAtNight)
        {
            while(PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night)
            {                
                DeactivateHUD();
                myAnimator.mySpriteRenderer.enabled = false;
                if(shadow != null)
                    shadow.enabled = false;

                if(npcName == "SpiderNPC")
                {                    
                    gameObject.SetActive(false);
                    yield break;
                }

                // Random.Range with ints excludes the upper bound, so the recheck comes after 11
                // to 44 seconds.
                float time = 10 + (UnityEngine.Random.Range(1, 35));
                yield return gameTime.WaitForSeconds(time);
            }
        }

        if(onlyGoOutAtNight)
        {
            while(PseudoSingleton<Helpers>.instance.GetCurrentDayStage() != DayStages.Night)
            {
                DeactivateHUD();
                myAnimator.mySpriteRenderer.enabled = false;
                if(shadow != null)
                    shadow.enabled = false;

                if(npcName == "SpiderNPC")
                {                    
                    gameObject.SetActive(false);
                    yield break;
                }

                // Recheck after 6 to 39 seconds.
                float time = 5 + (UnityEngine.Random.Range(1, 35));
                yield return gameTime.WaitForSeconds(time);
            }
        }

        //time to rise        
        if(!myAnimator.mySpriteRenderer.enabled)
        {
            myAnimator.mySpriteRenderer.enabled = true;
            if(shadow != null)
                shadow.enabled = true;
            if(npcName == "SpiderNPC")
            {
                transform.position = path[startingPathId].transform.position;
            }
            else
            {
                transform.position = path[0].transform.position;
            }

            i = 1;
        }        
    }
    
    /// <summary>
    /// Main walk loop. Each frame it steps toward path[i]; on arrival it may pause, then advances
    /// i. After the last waypoint it snaps back to path[0] and continues toward waypoint 1.
    /// </summary>
    public IEnumerator MoveAlongPath()
    {
		isWalking = true;
        
        transform.position = path[startingPathId].transform.position;
        i = startingPathId;

        // The day-stage check runs again each time the NPC stands at path[0], so hiding by time of
        // day only starts at the loop's start point.
        yield return WaitForDay();

        while(i < path.Length)
        {
            if(Vector3.Distance(transform.position, path[0].transform.position) < 0.2f)
            {
                yield return WaitForDay();                
            }

            FaceNextPath();

            while(Vector3.Distance(transform.position, path[i].transform.position) > 0.2f)
            {
                // Moves speed × deltaTime per frame. For example, speed 3 at 60 fps moves 0.05
                // units per frame until within 0.2 units of the target.
                transform.position += (path[i].transform.position - transform.position).normalized * speed * Time.deltaTime;

                // isWalking drops to false while paused, so BasicAnimations switches to Idle.
                // Facing is recomputed afterward because the interaction turned the NPC toward the
                // player.
                if(duringInteraction)
                {
                    while(duringInteraction)
                    {
                        isWalking = false;
                        yield return gameTime.WaitForSeconds(0.3f);
                        isWalking = true;
                    }

                    FaceNextPath();
                }
                               
                yield return null;
            }

            if(waitBetweenPaths > 0)
            {
                // Never pauses at the first or last waypoint. With 5 waypoints, only indices 1 to
                // 3 can pause.
                if(i != 0 && i != path.Length - 1)
                {
                    // A null or empty list means every intermediate waypoint pauses.
                    if(pathsIdToWait == null || pathsIdToWait.Count == 0 || pathsIdToWait.Contains(i))
                    {
                        isWalking = false;
                        yield return gameTime.WaitForSeconds(waitBetweenPaths);

                        while(duringInteraction)
                        {
                            yield return gameTime.WaitForSeconds(0.3f);
                        }

                        isWalking = true;
                    }
                }
            }

            i++;
            yield return null;

            if(i >= path.Length)
            {
                // End of the loop is the point where the NPC's hour budget and dependency are
                // rechecked. With a single waypoint, i = 1 ends the while condition and the
                // coroutine finishes.
                if(PseudoSingleton<Helpers>.instance.GetRemainingTimeInHoursFromAStartingNPCTime(totalTime) < 10)
                {
                    DeactivateHUD();
                    gameObject.SetActive(false);
                    yield break;
                }

                if(!string.IsNullOrEmpty(dependentNPC))
                {
                    if(PseudoSingleton<Helpers>.instance.GetNPCData(dependentNPC).remainingHours < 24)
                    {
                        gameObject.SetActive(false);
                        yield break;
                    }
                }

                transform.position = path[0].transform.position;
                i = 1;
                yield return null;
            }            
        }
    }

    /// <summary>
    /// Stops walking and every other loop; nothing resumes until MoveBackToPosition is called.
    /// </summary>
    public void HarpieNPCFriendsMoveToCenter()
    {
        StopAllCoroutines();
        
        StartCoroutine("HarpieNPCFriendsMoveToCenterCoroutine");
    }

    public IEnumerator HarpieNPCFriendsMoveToCenterCoroutine()
    {        
        cantInteract = true;
        if(centerPos.transform.position.x < transform.position.x)
        {
            myAnimator.SetFlipX(true);
        }
        else
        {
            myAnimator.SetFlipX(false);
        }
        myAnimator.PlayAnimationLoop("Walk2");
        yield return gameTime.WaitForSeconds(0.2f);

        // The tween starts after a 0.2 s delay and lasts 0.5 s; the wait below matches its length
        // before interaction is re-enabled.
        transform.DOMove(centerPos.transform.position, 0.5f).SetEase(Ease.InBack);
        yield return gameTime.WaitForSeconds(0.5f);

        cantInteract = false;
    }

    public void MoveBackToPosition()
    {
        StopAllCoroutines();
        StartCoroutine("MoveBackToPositionCoroutine");
    }

    /// <summary>
    /// Walks back to the starting waypoint over 1.5 s, then restarts all loops that
    /// StopAllCoroutines killed.
    /// </summary>
    public IEnumerator MoveBackToPositionCoroutine()
    {        
        cantInteract = true;
        if(path[startingPathId].transform.position.x < transform.position.x)
        {
            myAnimator.SetFlipX(true);
        }
        else
        {
            myAnimator.SetFlipX(false);
        }
        myAnimator.PlayAnimationLoop("Walk");

        transform.DOMove(path[startingPathId].transform.position, 1.5f).SetEase(Ease.Linear);

        yield return gameTime.WaitForSeconds(1.5f);

        myAnimator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(0.25f);

        isWalking = false;
        // MoveAlongPath sets isWalking back to true and snaps to path[startingPathId], the point
        // the tween just reached.
        StartCoroutine(MoveAlongPath());

        // Stop-then-start by name ensures only one copy of each loop runs. BasicAnimations
        // reinitialises previousStatus so its first tick plays a clip.
        StopCoroutine("CheckVisibility");
        StopCoroutine("BasicAnimations");
        StartCoroutine("CheckVisibility");
        StartCoroutine("BasicAnimations");

        StopCoroutine("InputDetection");
        StartCoroutine("InputDetection");

        cantInteract = false;
    }

    public void EscapeScene()
    {
        StopAllCoroutines();
        // A coroutine cannot start on an inactive object, so an already hidden NPC just stays
        // hidden.
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine("EscapeSceneCoroutine");
        }
    }

    public IEnumerator EscapeSceneCoroutine()
    {
        myAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(0.1f);

        // Holds the reaction until any running cutscene ends, checking every 0.1 s.
        while(PlayerInfo.cutscene)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        cantInteract = true;
        if(harpieNPC.transform.position.x < transform.position.x)
        {
            myAnimator.SetFlipX(true);
        }
        else
        {
            myAnimator.SetFlipX(false);
        }
        exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound, 1, 1);
        // Two Yoyo loops of 0.15 s make a single hop up to local Y 1.5 and back down in 0.3 s.
        myAnimator.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo);

        yield return gameTime.WaitForSeconds(0.6f);

        // Always runs off facing right, whatever side the Harpie is on. The object is deactivated
        // once the 1 s tween has had time to finish.
        myAnimator.SetFlipX(false);
        myAnimator.PlayAnimationLoop("Walk2");
        yield return gameTime.WaitForSeconds(0.2f);

        transform.DOMove(escapeScenePosition.transform.position, 1f).SetEase(Ease.InBack);
        yield return gameTime.WaitForSeconds(1);

        gameObject.SetActive(false);
    }

    public void HarpieNPCFriendsSurprised()
    {
        StopAllCoroutines();
        StartCoroutine("HarpieNPCFriendsSurprisedCoroutine");        
    }

    public IEnumerator HarpieNPCFriendsSurprisedCoroutine()
    {
        cantInteract = true;
        if(harpieNPC.transform.position.x < transform.position.x)
        {
            myAnimator.SetFlipX(true);
        }
        else
        {
            myAnimator.SetFlipX(false);
        }
        exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound, 1, 1);
        // Same hop as the escape reaction, but the NPC stays in place, and interaction is
        // re-enabled after 0.4 s.
        myAnimator.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo);
        myAnimator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(0.4f);        
        cantInteract = false;
    }

    /// <summary>
    /// The sprite faces right unflipped. A target at exactly the same x counts as left, so the
    /// sprite is flipped.
    /// </summary>
    public void FaceNextPath()
    {
        if(path[i].transform.position.x > transform.position.x)
        {
            myAnimator.SetFlipX(false);
        }
        else
        {
            myAnimator.SetFlipX(true);
        }
    }

    public void FaceNearestPlayer()
    {
        if(PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position.x > transform.position.x)
        {
            myAnimator.SetFlipX(false);
        }
        else
        {
            myAnimator.SetFlipX(true);
        }
    }

    /// <summary>
    /// visible is set before the early returns, so the visibility poll stops calling this even when
    /// nothing else happens.
    /// </summary>
    public void OnBecameVisible()
    {
        visible = true;

        if(cantInteract && harpieNPCFriends)
        {
            return;
        }

        if(endingCutsceneVersion)
        {
            return;
        }

        if(!dontAddToNpcList)
        {
            // The Contains check keeps the NPC from being added to the controller list twice.
            if(!PseudoSingleton<RandomNPCController>.instance.npcs.Contains(this))
            {
                PseudoSingleton<RandomNPCController>.instance.npcs.Add(this);
            }
        }

        myAnimator.StopAllAnimations();

        // Stopping before starting prevents duplicate animation and input loops when this is
        // called again.
        StopCoroutine("BasicAnimations");
        StopCoroutine("InputDetection");

        StartCoroutine("BasicAnimations");
        StartCoroutine("InputDetection");
    }

    public void OnBecameInvisible()
    {
        if(endingCutsceneVersion)
        {
            return;
        }

        visible = false;

        if(!dontAddToNpcList)
        {
            if(PseudoSingleton<RandomNPCController>.instance.npcs.Contains(this))
            {
                PseudoSingleton<RandomNPCController>.instance.npcs.Remove(this);
            }
        }

        myAnimator.StopAllAnimations();

        StopCoroutine("BasicAnimations");
        StopCoroutine("InputDetection");
    }

    IEnumerator BasicAnimations()
    {
        // Starting previousStatus opposite to isWalking forces a clip to play on the first tick.
        previousStatus = !isWalking;
        while(true)
        {                        
            yield return gameTime.WaitForSeconds(0.075f);

            if(isWalking != previousStatus)
            {
                previousStatus = isWalking;
                if(isWalking)
                {                    
                    myAnimator.PlayAnimationLoop("Walk");
                }
                else
                {                
                    myAnimator.PlayAnimationLoop("Idle");
                }
            }
        }
    }

    /// <summary>
    /// While any player is within 12 units, this runs every frame: it reads both players' input and
    /// shows the balloon for the first player in range, giving player 0 priority. Otherwise it
    /// sleeps 0.5 s between checks.
    /// </summary>
    IEnumerator InputDetection()
    {
        if(endingCutsceneVersion)
            yield break;

        while(true)
        {
            while(NearPlayer())
            {
                yield return null;
                GetInput(0);
                GetInput(1);

                if(ReallyNearPlayer(0) && (!duringInteraction))
                {                
                    ShowHUD(0);
                }
                else if(ReallyNearPlayer(1) && (!duringInteraction))
                {
                    ShowHUD(1);
                }
                else
                {
                    DeactivateHUD();
                }
            }

            DeactivateHUD();

            yield return gameTime.WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Does nothing while any input popup, cutscene or UI popup is up. It only requests a new
    /// balloon when none is held or the held one went inactive, so calling it every frame does not
    /// respawn it.
    /// </summary>
    public void ShowHUD(int playerNum)
    {
        if(IngameInputPopupManager.instance.AtLeastOneActive())
        {
            return;
        }

        if(PlayerInfo.cutscene || PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            return;
        }

        if(myBalloon == null || !myBalloon.gameObject.activeInHierarchy)
        {
            myBalloon = IngameInputPopupManager.instance.activateObject(true);
            myBalloon.GetComponent<IngameInputPopup>().ShowButton(playerNum, "interact", balloonPosition);
        }
    }

    public void DeactivateHUD()
    {
        // Hides are throttled: if the balloon was hidden at Time.time 10.0, a call at 10.3 does
        // nothing and the balloon stays shown.
        if(myBalloon != null && myBalloon.gameObject.activeInHierarchy && Time.time > lastTimeDeactivated + 0.4f)
        {
            myBalloon.GetComponent<IngameInputPopup>().HideButton();
            lastTimeDeactivated = Time.time;            
            myBalloon = null;
        }
    }

    /// <summary>
    /// Coarse 12-unit range check against both player slots, so playerObjects must hold at least
    /// two entries. Returns false during scripted moves or while the sprite is hidden.
    /// </summary>
    public bool NearPlayer()
    {
        if(cantInteract)
        {
            return false;
        }

        if(!myAnimator.mySpriteRenderer.enabled)
        {
            return false;
        }

        if(Vector3.Distance(transform.position, PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position) < 12)
        {
            return true;
        }
        else if(Vector3.Distance(transform.position, PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position) < 12)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Interaction range is 2.25 units. The player must also be free for interaction, at a
    /// globalHeight below 2, and not riding a spinner.
    /// </summary>
    public bool ReallyNearPlayer(int playerNum)
    {
        if(Vector3.Distance(transform.position, PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].transform.position) < 2.25f)
        {
            if(PlayerAvailable(playerNum))
            {
                if(PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.myPhysics.globalHeight < 2f &&
                    !PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.ridingSpinner)
                {
                    return true;                
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }                
        }
        else
        {            
            return false;
        }
    }

    /// <summary>
    /// The interact press only counts while this NPC's balloon is shown. Range and availability are
    /// checked again at the moment of the press, and the press is ignored while p1PetHud is open.
    /// </summary>
    public void GetInput(int playerNum)
    {
        if(!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].gameObject.activeInHierarchy)
        {
            return;
        }

        if(myBalloon != null && myBalloon.gameObject.activeInHierarchy)
        {      
            if(ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(playerNum).interact))
            {
                if(ReallyNearPlayer(playerNum))
                {
                    if(PlayerAvailable(playerNum))
                    {
                        if(!PseudoSingleton<PetInteractionHUD>.instance.p1PetHud.gameObject.activeInHierarchy)
                        {
                            StartCoroutine("InteractionCoroutine");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only when the character is active and none of these apply: holding an object, being
    /// near a holdable object, nearNPC, carryingRaquel, climbing, fishing or usingShovel.
    /// </summary>
    public bool PlayerAvailable(int playerNum)
    {
        if(!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.gameObject.activeInHierarchy)
        {
            return false;
        }

        if(!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.holdingObject)
        {
            if(PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.NearAHoldableObject() == null)
            {
                if(!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.nearNPC)
                {
                    if(!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.carryingRaquel)
                    {
                        if(!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.climbing)
                        {
                            if(!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.fishing)
                            {
                                if(!PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.usingShovel)
                                {
                                    return true;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        
        return false;
    }

    IEnumerator InteractionCoroutine()
    {
        PlayerInfo.cutscene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        // Time.timeScale is forced to 1 so the scaled waits in the dialogue run at normal speed.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Time.timeScale = 1;

        // Turning toward the player first makes flipX pick the portrait side: a flipped sprite
        // (player on the left) uses RightPortrait.
        FaceNearestPlayer();

        duringInteraction = true;        
        StopEntirePack();

        PortraitType currentPortraitDirection = PortraitType.LeftPortrait;

        if(myAnimator.mySpriteRenderer.flipX)
        {
            currentPortraitDirection = PortraitType.RightPortrait;
        }

        if(harpieNPCFriends)
        {
            // The overwritten totalTime also drives the end-of-loop hour check in MoveAlongPath
            // afterward.
            totalTime = (PseudoSingleton<Helpers>.instance.GetNPCData("HarpieNPC").remainingHours) + 24;
        }        

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // Integer Random.Range excludes its upper bound, so with dialogueRange 15 the line key is
        // "1" to "14".
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(dialogueNpcName, UnityEngine.Random.Range(1, dialogueRange).ToString(), gameObject, currentPortraitDirection, portrait, "Idle", true, false, false, npcName, totalTime));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        duringInteraction = false;
        ResumeEntirePack();

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PlayerInfo.cutscene = false;
        Time.timeScale = 1;        
    }

    /// <summary>
    /// Marks every sibling under the same parent, including this NPC, as interacting. Without a
    /// parent only the flag set by InteractionCoroutine applies.
    /// </summary>
    public void StopEntirePack()
    {
        if(transform.parent == null)
        {
            return;
        }

        for(int i = 0; i < transform.parent.childCount; i++)
        {
            if(transform.parent.GetChild(i).GetComponent<RandomNPCObject>() != null)
            {
                transform.parent.GetChild(i).GetComponent<RandomNPCObject>().duringInteraction = true;
            }
        }
    }

    public void ResumeEntirePack()
    {
        if(transform.parent == null)
        {
            return;
        }

        for(int i = 0; i < transform.parent.childCount; i++)
        {
            if(transform.parent.GetChild(i).GetComponent<RandomNPCObject>() != null)
            {
                transform.parent.GetChild(i).GetComponent<RandomNPCObject>().duringInteraction = false;
            }
        }
    }
}
