/*
 * Plays the game's ending as one long coroutine that runs a fixed chain of captioned scenes and
 * ends with a branching scene at a cliff. Start flags the cutscene, blacks out the screen through
 * fadeSprite, starts the ending music and spawns a caption overlay on the global canvas. It then
 * runs the scene coroutines one after another. Most scenes follow one pattern: enable a scenario
 * object, FadeIn, show a translated top caption and then a bottom caption, wait, HideAllText,
 * FadeOut back to black, and disable the object. Which scenes play, and which caption or dialogue
 * variant is shown, depends on CraterTowerExplosionCutscene.myLevel and on save data read through
 * Helpers: NPC remainingHours and affinity, dog flags, player dataStrings and items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class EndingCutscene : MonoBehaviour
{
    /// <summary>
    /// Tweened between opaque black (FadeOut) and transparent black (FadeIn). Between scenes it
    /// stays black, so scenario objects can be swapped without being seen.
    /// </summary>
    public SpriteRenderer fadeSprite;
    /// <summary>
    /// Prefab spawned once in Start under the global canvas; it must carry an EndingCutsceneText
    /// component with topText and bottomText, which every caption method reads.
    /// </summary>
    public GameObject endingCutsceneText;
    /// <summary>
    /// The spawned overlay. It is null until Start runs and is destroyed at the end of Start or in
    /// OnDisable, so ApplyTopText, ApplyBottomText and HideAllText only work between those points.
    /// </summary>
    private GameObject endingCutsceneTextInstance;

    /// <summary>
    /// Shared backdrop that raquelAlmaReturning, villageRebuild, gabiJoana and anaAriel are shown
    /// on top of; each scene that enables it disables it again after its FadeOut, so the next scene
    /// can reuse it.
    /// </summary>
    public GameObject gardenScenario;
    public GameObject raquelAlmaReturning;
    public GameObject villageRebuild;

    /// <summary>
    /// Scenario roots, each enabled by exactly one scene coroutine while the screen is black and
    /// disabled again after that scene's FadeOut.
    /// </summary>
    public GameObject downtownScenario;
    public GameObject museumScenario;
    public GameObject aquariumScenario;
    public GameObject railsScenario;
    public GameObject factoryScenario;
    public GameObject petShopScenario;
    public GameObject fairyScenario;
    public GameObject gabiJoana;
    public GameObject anaAriel;
    public GameObject cavesScenario;
    public GameObject gym;
    public GameObject chipCopyRoom;

    /// <summary>
    /// Roots for the two dialogue scenes near the end: the optional tombstone scene and the closing
    /// cliff scene.
    /// </summary>
    public GameObject tombstoneScene;
    public GameObject cliffScene;

    /// <summary>
    /// Portrait objects passed to DialogueSystem.ShowDialogue as the speaker, or assigned to
    /// voiceOnlyPortrait for lines spoken over a black screen.
    /// </summary>
    public GameObject vanaPortrait;
    public GameObject olgaPortrait;
    public GameObject raquelPortrait;
    public GameObject almaPortrait;
    public GameObject ghoulPortrait;
    public GameObject archerPortrait;

    //Sprites
    public GameObject bikeSprite;
    /// <summary>
    /// Characters placed on the cliff; CliffScene enables only the ones its branch needs, and none
    /// are disabled before cliffScene itself is turned off.
    /// </summary>
    public GameObject vanaSprite;
    public GameObject olgaSprite;
    public GameObject irisSprite;
    public GameObject raquelSprite;
    public GameObject almaSprite;
    public GameObject ghoulSprite;
    public GameObject archerSprite;

    /// <summary>
    /// nearCliffPos is where the waiting character stands; npcStartingPos is where the arriving
    /// character appears, and npcWalkPos is where that character stops after a 2 second walk.
    /// </summary>
    public Transform nearCliffPos;
    public Transform npcWalkPos;
    public Transform npcStartingPos;

    /// <summary>
    /// Shown on the cliff only when dog 4 was rescued and has not left the player; otherwise it is
    /// disabled explicitly.
    /// </summary>
    public GameObject cat;
    /// <summary>
    /// Played in reverse after a 1 second delay at the end of CliffScene, for every level except
    /// Nobody and OnlyVana.
    /// </summary>
    public TweenPosition cliffCameraTween;
    /// <summary>
    /// FMOD event played when Start begins and stopped once the cliff scene has faded in.
    /// </summary>
    [EventRef]
    public string endingMusic;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the whole ending advances frame by frame
    /// from here. Scenes with unmet conditions return without fading, so the screen stays black and
    /// the chain moves straight to the next scene. As an example, DowntownUnsighteds lasts 1
    /// (FadeIn) + 1 + 2 + 5 + 1.5 (FadeOut) = 10.5 seconds.
    /// </summary>
    IEnumerator Start()
    {
        PseudoSingleton<CutsceneController>.instance.duringCutscene = true;
        // Starting fully black means the first FadeIn is what reveals the first scene; every later
        // scene relies on the previous FadeOut having left the screen black again.
        fadeSprite.color = Color.black;
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(endingMusic);
        // The overlay must exist before the first ApplyTopText in DowntownUnsighteds; it is
        // parented to the global canvas, not to this object, so it is removed explicitly.
        endingCutsceneTextInstance = Instantiate(endingCutsceneText, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
        yield return gameTime.WaitForSeconds(1f);
        // Collection is forced while the screen is black, after the first second of darkness,
        // rather than during a visible scene.
        PseudoSingleton<GlobalGameManager>.instance.ForceGarbageCollect();
        // The Raquel-and-Alma return scene plays only for levels SavedRaquel and OnlyAlma. For
        // every other level the opening monologue follows straight after the first second of black.
        if (CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.SavedRaquel || CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.OnlyAlma)
        {
            yield return RaquelAlmaReturning();
        }
        yield return gameTime.WaitForSeconds(1f);
        // The monologue uses this object as the speaker and passes no portrait object; the box is
        // opened before and closed after, as in every other dialogue here.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "Monologue", this.gameObject, PortraitType.LeftPortrait, null, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(1f);
        PseudoSingleton<GlobalGameManager>.instance.ForceGarbageCollect();
        // Fixed scene order. Downtown, village, museum, aquarium, caves, rails and factory always
        // play; the others test their own conditions and may be skipped.
        yield return DowntownUnsighteds();
        yield return VillageRebuild();
        yield return MuseumScene();
        yield return AnaArielScene();
        yield return AquariumScene();
        yield return GymScene();
        yield return TombstoneScene();
        yield return CavesScene();
        yield return RailsScene();
        yield return ChipCopyScene();
        yield return FactoryScene();
        yield return PetShopScene();
        yield return FairyScene();
        yield return GabiJoanaScene();
        yield return gameTime.WaitForSeconds(1f);
        // CliffScene is always last; after it the overlay and this object are both destroyed.
        yield return CliffScene();
        if (endingCutsceneTextInstance != null)
        {
            Destroy(endingCutsceneTextInstance.gameObject);
        }
        // Destroying this object also ends its coroutines, so nothing after this line in the chain
        // runs.
        Destroy(this.gameObject);
    }
   
    /// <summary>
    /// If this object is deactivated or destroyed before Start finishes, Unity stops its
    /// coroutines, so the cleanup at the end of Start never runs; this removes the overlay from the
    /// global canvas in that case too.
    /// </summary>
    public void OnDisable()
    {
        if (endingCutsceneTextInstance != null)
        {
            Destroy(endingCutsceneTextInstance.gameObject);
        }
    }
    /// <summary>
    /// Final scene. For levels Nobody and OnlyVana, one of four pairs meets at the cliff, chosen by
    /// whether Olga and Vana have remainingHours above zero. For every other level, Alma with her
    /// bike (and optionally the cat, Iris, Raquel, Olga and Vana) holds a conversation. The
    /// branches differ only in who speaks and in the order of lines.
    /// </summary>
    IEnumerator CliffScene()
    {
        PseudoSingleton<GlobalGameManager>.instance.ForceGarbageCollect();
        // The cliff is enabled while still black, then revealed by FadeIn; the music stops only
        // after the reveal.
        cliffScene.gameObject.SetActive(true);
        yield return FadeIn();
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        // Nobody and OnlyVana take the meeting branches; any other level, including SavedRaquel
        // and OnlyAlma, takes the Alma branch below.
        if (CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.Nobody ||
            CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.OnlyVana)
        {
            // Both Olga and Vana present: Vana waits at the cliff and Olga walks in.
            if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0 &&
                PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
            {
                vanaSprite.gameObject.SetActive(true);
                // Vana starts on the IdleBack loop and only switches to Idle just before her own
                // lines.
                vanaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("IdleBack");
                vanaSprite.GetComponent<SpriteRenderer>().flipX = false;
                vanaSprite.transform.position = nearCliffPos.transform.position;
                olgaSprite.gameObject.SetActive(true);
                olgaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
                // The arriving character starts at npcStartingPos with flipX set and the Walk loop
                // playing.
                olgaSprite.transform.position = npcStartingPos.transform.position;
                olgaSprite.GetComponent<SpriteRenderer>().flipX = true;
                // Timing: she waits 6 seconds, then walks for 2 seconds. The 2 second wait matches
                // the DOMove duration, so Idle begins on arrival (8 seconds after the fade-in),
                // and dialogue opens 1 second later.
                yield return gameTime.WaitForSeconds(6f);
                olgaSprite.transform.DOMove(npcWalkPos.position, 2).SetEase(Ease.Linear);
                yield return gameTime.WaitForSeconds(2f);
                olgaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(1f);
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                // The arrival speaks first from the right; after the box closes, the waiting
                // character turns and answers from the left.
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadHeyVana", null, PortraitType.RightPortrait, olgaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadLate", null, PortraitType.RightPortrait, olgaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return gameTime.WaitForSeconds(0.25f);
                // The 0.25 second pauses around this switch let the turn be seen between the two
                // dialogue boxes.
                vanaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(0.25f);
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadSorry", null, PortraitType.LeftPortrait, vanaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadAlma", null, PortraitType.LeftPortrait, vanaPortrait, "EyesClosed"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                // The last line is played after fading to black. voiceOnlyPortrait supplies the
                // speaker, because the portrait argument is null.
                yield return FadeOut();
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = vanaPortrait;
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadAnima",null, PortraitType.LeftPortrait, null, "EyesClosed"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            else if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
            {
                // Only Olga present: Olga takes the waiting role and the archer walks in, with the
                // same 6 + 2 + 1 second timing and the same line order as above.
                olgaSprite.gameObject.SetActive(true);
                olgaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("IdleBack");
                olgaSprite.GetComponent<SpriteRenderer>().flipX = false;
                olgaSprite.transform.position = nearCliffPos.transform.position;
                archerSprite.gameObject.SetActive(true);
                archerSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
                archerSprite.transform.position = npcStartingPos.transform.position; 
                archerSprite.GetComponent<SpriteRenderer>().flipX = true;
                yield return gameTime.WaitForSeconds(6f);
                archerSprite.transform.DOMove(npcWalkPos.position, 2).SetEase(Ease.Linear);
                yield return gameTime.WaitForSeconds(2f);
                archerSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(1f);
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                // Although Olga waits here, the archer's opening key is AlmaDeadHeyOlga rather
                // than the AlmaDeadHeyVana used by the other two arrivals.
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadHeyOlga", null, PortraitType.RightPortrait, archerPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadLate", null, PortraitType.RightPortrait, archerPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return gameTime.WaitForSeconds(0.25f);
                olgaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(0.25f);
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadSorry", null, PortraitType.LeftPortrait, olgaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadAlma", null, PortraitType.LeftPortrait, olgaPortrait, "Sad"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return FadeOut();
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = olgaPortrait;
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadAnima",null, PortraitType.LeftPortrait, null, "EyesClosed"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            else if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
            {
                // Only Vana present (Olga has no remainingHours left): Vana waits and the archer
                // walks in, using the same dialogue keys as the Olga-arrives branch.
                vanaSprite.gameObject.SetActive(true);
                vanaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("IdleBack");
                vanaSprite.GetComponent<SpriteRenderer>().flipX = false;
                vanaSprite.transform.position = nearCliffPos.transform.position;
                archerSprite.gameObject.SetActive(true);
                archerSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
                archerSprite.transform.position = npcStartingPos.transform.position;
                archerSprite.GetComponent<SpriteRenderer>().flipX = true;
                yield return gameTime.WaitForSeconds(6f);
                archerSprite.transform.DOMove(npcWalkPos.position, 2).SetEase(Ease.Linear);
                yield return gameTime.WaitForSeconds(2f);
                archerSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(1f);
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","AlmaDeadHeyVana", null, PortraitType.RightPortrait, archerPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","AlmaDeadLate", null, PortraitType.RightPortrait, archerPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return gameTime.WaitForSeconds(0.25f);
                vanaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(0.25f);
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","AlmaDeadSorry", null, PortraitType.LeftPortrait, vanaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","AlmaDeadAlma", null, PortraitType.LeftPortrait, vanaPortrait, "EyesClosed"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return FadeOut();
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = vanaPortrait;
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","AlmaDeadAnima",null, PortraitType.LeftPortrait, null, "EyesClosed"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            else
            {
                // Neither Olga nor Vana present: the ghoul waits with Idle and flipX true, and the
                // archer walks in; the ghoul turns by clearing flipX instead of changing
                // animation.
                ghoulSprite.gameObject.SetActive(true);
                ghoulSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                ghoulSprite.GetComponent<SpriteRenderer>().flipX = true;
                ghoulSprite.transform.position = nearCliffPos.transform.position;
                archerSprite.gameObject.SetActive(true);
                archerSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
                archerSprite.transform.position = npcStartingPos.transform.position;
                archerSprite.GetComponent<SpriteRenderer>().flipX = true;
                yield return gameTime.WaitForSeconds(6f);
                archerSprite.transform.DOMove(npcWalkPos.position, 2).SetEase(Ease.Linear);
                yield return gameTime.WaitForSeconds(2f);
                archerSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(1f);
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadRandom", null, PortraitType.RightPortrait, archerPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadLate", null, PortraitType.RightPortrait, archerPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return gameTime.WaitForSeconds(0.25f);
                ghoulSprite.GetComponent<SpriteRenderer>().flipX = false;
                yield return gameTime.WaitForSeconds(0.25f);
                // The ghoul and the archer alternate lines from opposite sides, and the ghoul
                // speaks the closing line over black.
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadRandom2", null, PortraitType.LeftPortrait, ghoulPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadRandom3",null, PortraitType.RightPortrait, archerPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadRandom4",null, PortraitType.LeftPortrait, ghoulPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return FadeOut();
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = ghoulPortrait;
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                    "AlmaDeadRandom5",null, PortraitType.LeftPortrait, null, "EyesClosed"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
        }
        else
        {
            // Levels other than Nobody and OnlyVana: Alma and the bike always appear at the cliff.
            bikeSprite.gameObject.SetActive(true);
            almaSprite.gameObject.SetActive(true);
            // Dog 4 is the only one that gates the cat; it must be rescued and not have left the
            // player. The else branch disables it explicitly, so the cat's state in the scene does
            // not matter.
            if (PseudoSingleton<Helpers>.instance.GetDogData(4).rescued && !PseudoSingleton<Helpers>.instance.GetDogData(4).leftPlayer)
            {
                cat.gameObject.SetActive(true);
            }
            else
            {
                cat.gameObject.SetActive(false);
            }

            // The "Iris" data string is the flag for Iris being with the player; the same test
            // later decides whether IrisGoodbye runs.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                irisSprite.gameObject.SetActive(true);
            }

            if (CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.SavedRaquel)
            {
                // SavedRaquel always adds Raquel; the talk then depends on whether Olga or Vana
                // can join.
                raquelSprite.gameObject.SetActive(true);
                if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0 || PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
                {
                    // Olga or Vana present: whoever is present is shown, and after 5 seconds Alma
                    // thanks Olga if Olga is present and Vana otherwise; Raquel's NewAutomatons
                    // line sits between the replies.
                    almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                    {
                        olgaSprite.gameObject.SetActive(true);
                    }

                    if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
                    {
                        vanaSprite.gameObject.SetActive(true);
                    }

                    yield return gameTime.WaitForSeconds(5f);
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","ThankYouCapsuleOlga", null, PortraitType.LeftPortrait, almaPortrait, "Happy"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","NoProblemCapsule", null, PortraitType.RightPortrait, olgaPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","NewAutomatons", null, PortraitType.LeftPortrait,raquelPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","YoureRightAnima", null, PortraitType.RightPortrait, olgaPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    }
                    else
                    {
                        // This branch runs only when Olga has no remainingHours left, and because
                        // the enclosing test passed, Vana must be present.
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","ThankYouCapsuleVana", null, PortraitType.LeftPortrait, almaPortrait, "Happy"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","NoProblemCapsule", null, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","NewAutomatons", null, PortraitType.LeftPortrait, raquelPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","YoureRightAnima", null, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    }

                    if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0 || PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
                    {
                        // GoodbyeDialogue chooses its lines from the same Olga and Vana checks,
                        // and IrisGoodbye follows when the Iris flag is set.
                        yield return GoodbyeDialogue();
                    }

                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                    {
                        yield return IrisGoodbye();
                    }
                }
                else
                {
                    // Only Raquel and Alma: Alma starts on IdleBack, turns with Idle and flipX
                    // after the first exchange, and they trade four pairs of lines with short
                    // pauses between boxes.
                    almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("IdleBack");
                    yield return gameTime.WaitForSeconds(6f);
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                        "OnlyRaquelAlma", null, PortraitType.LeftPortrait, almaPortrait, "Idle"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                        "OnlyRaquelRaquel", null, PortraitType.LeftPortrait, raquelPortrait, "Idle"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    yield return gameTime.WaitForSeconds(0.25f);
                    almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                    almaSprite.GetComponent<SpriteRenderer>().flipX = true;
                    yield return gameTime.WaitForSeconds(0.25f);
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                        "OnlyRaquelAlma2", null, PortraitType.RightPortrait, almaPortrait, "EyesClosed"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue",
                        "OnlyRaquelRaquel2", null, PortraitType.LeftPortrait, raquelPortrait, "HappySad"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    yield return gameTime.WaitForSeconds(0.25f);
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "OnlyRaquelAlma3", null, PortraitType.RightPortrait, almaPortrait, "Idle"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","OnlyRaquelRaquel3", null, PortraitType.LeftPortrait, raquelPortrait, "EyesClosed"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    yield return gameTime.WaitForSeconds(0.5f);
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","OnlyRaquelAlma4", null, PortraitType.RightPortrait, almaPortrait, "HappySad"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","OnlyRaquelRaquel4", null, PortraitType.LeftPortrait, raquelPortrait, "HappySad"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                    {
                        yield return IrisGoodbye();
                    }
                }
            }
            else
            {
                // Levels other than SavedRaquel and other than Nobody/OnlyVana (OnlyAlma, for
                // example): no Raquel. These sprites were already enabled above, so enabling them
                // again changes nothing.
                bikeSprite.gameObject.SetActive(true);
                almaSprite.gameObject.SetActive(true);
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                {
                    irisSprite.gameObject.SetActive(true);
                }

                // With no Olga, no Vana and no Iris, Alma speaks three lines alone, facing away
                // the whole time.
                if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours <= 0 &&
                    PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours <= 0 &&
                    !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                {
                    almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("IdleBack");
                    yield return gameTime.WaitForSeconds(6f);
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquel", null, PortraitType.LeftPortrait, almaPortrait, "EyesClosed"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquel4", null, PortraitType.LeftPortrait, almaPortrait, "Idle"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquel5", null, PortraitType.LeftPortrait, almaPortrait, "EyesClosed"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
                else
                {
                    // Someone is present to answer. Each reply slot prefers Vana, then Olga, and
                    // otherwise uses Iris's portrait from Lists. Example: Olga present and Vana
                    // absent gives olgaPortrait with Sad for NoRaquelOtherNPC, then Idle for
                    // NoRaquelOtherNPC2.
                    almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("IdleBack");
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                    {
                        olgaSprite.gameObject.SetActive(true);
                    }
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
                    {
                        vanaSprite.gameObject.SetActive(true);
                    }
                    yield return gameTime.WaitForSeconds(6f);
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquel", null, PortraitType.LeftPortrait, almaPortrait, "EyesClosed"));
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquelOtherNPC", null, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                    }
                    else if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquelOtherNPC", null, PortraitType.RightPortrait, olgaPortrait, "Sad"));
                    }
                    else
                    {
                        // Reached only when Olga and Vana are both absent, which with the test
                        // above means the Iris flag is set.
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquelOtherNPC", null, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                    }
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    yield return gameTime.WaitForSeconds(0.30f);
                    almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(0.30f);
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquel2", null, PortraitType.LeftPortrait, almaPortrait, "EyesSide"));
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquelOtherNPC2", null, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                    }
                    else if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquelOtherNPC2", null, PortraitType.RightPortrait, olgaPortrait, "Idle"));
                    }
                    else
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquelOtherNPC2", null, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                    }
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquel3", null, PortraitType.LeftPortrait, almaPortrait, "Happy"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquel4", null, PortraitType.LeftPortrait, almaPortrait, "Idle"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    yield return gameTime.WaitForSeconds(0.5f);
                    // Alma turns away again for her last line, then the goodbyes follow the same
                    // Olga/Vana and Iris checks as in the SavedRaquel branch.
                    almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("IdleBack");
                    yield return gameTime.WaitForSeconds(1f);
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue", "NoRaquel5", null, PortraitType.LeftPortrait, almaPortrait, "CryEyesSide"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0 || PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
                    {
                        yield return GoodbyeDialogue();
                    }
                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                    {
                        yield return IrisGoodbye();
                    }
                }
            }
        }

        // The reversed camera tween runs only on the Alma branches. The 5 second wait covers its 1
        // second delay and gives the move time to play before the fade.
        if (CraterTowerExplosionCutscene.myLevel != FinalCutsceneLevel.Nobody &&
            CraterTowerExplosionCutscene.myLevel != FinalCutsceneLevel.OnlyVana)
        {
            cliffCameraTween.delay = 1f;
            cliffCameraTween.PlayReverseTween();
            yield return gameTime.WaitForSeconds(5f);
        }
        // Fade to black first, then disable the cliff, so the end of the ending is not seen being
        // taken apart.
        yield return FadeOut();
        cliffScene.gameObject.SetActive(false);
    }

    /// <summary>
    /// Alma's farewell. Her opening line depends on who is present: MissYouAll if both, MissVana if
    /// only Vana, MissOlga if only Olga. Both reply lines come from Vana when she is present and
    /// from Olga otherwise, so Olga never replies when both are there. If neither is present, only
    /// YouCanCountOnIt plays; callers only invoke this when at least one is present.
    /// </summary>
    IEnumerator GoodbyeDialogue()
    {
        yield return gameTime.WaitForSeconds(0.5f);
        // Alma is turned to face forward only if she is active; the extra 0.25 second pause
        // happens only in that case.
        if (almaSprite.gameObject.activeInHierarchy)
        {
            almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
            almaSprite.GetComponent<SpriteRenderer>().flipX = false;
            yield return gameTime.WaitForSeconds(0.25f);
        }

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MissYouAll", null, PortraitType.LeftPortrait, almaPortrait, "HappySad"));
        }
        else if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MissVana", null, PortraitType.LeftPortrait, almaPortrait, "HappySad"));
        }
        else if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MissOlga", null, PortraitType.LeftPortrait, almaPortrait, "HappySad"));
        }

        if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MissMeToo", null, PortraitType.RightPortrait, vanaPortrait, "EyesClosed"));
        }
        else if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MissMeToo", null, PortraitType.RightPortrait, olgaPortrait, "Sad"));
        }

        if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MissMeToo2", null, PortraitType.RightPortrait, vanaPortrait, "Idle"));
        }
        else if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MissMeToo2", null, PortraitType.RightPortrait, olgaPortrait, "Idle"));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","YouCanCountOnIt", null, PortraitType.LeftPortrait, almaPortrait, "Happy"));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Iris and Alma exchange one line each. Iris's portrait comes from the Lists singleton, not
    /// from a field here, and Alma is turned forward without the pause GoodbyeDialogue adds.
    /// </summary>
    IEnumerator IrisGoodbye()
    {
        yield return gameTime.WaitForSeconds(0.5f);
        if (almaSprite.gameObject.activeInHierarchy)
        {
            almaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
            almaSprite.GetComponent<SpriteRenderer>().flipX = false;
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","ByeIrisIris", null, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "HappySad"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","ByeIrisAlma", null, PortraitType.LeftPortrait, almaPortrait, "HappySad"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);
    }

    /// <summary>
    /// The tombstone is skipped only when Olga and Vana are both gone and the level is neither
    /// OnlyAlma nor SavedRaquel.
    /// </summary>
    IEnumerator TombstoneScene()
    {
        if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0 ||
            PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0 ||
            CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.OnlyAlma ||
            CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.SavedRaquel)
        {
            // Enabled while black and revealed by FadeIn; 5.5 seconds of silence pass before
            // anyone speaks.
            tombstoneScene.gameObject.SetActive(true);
            yield return FadeIn();
            yield return gameTime.WaitForSeconds(5.5f);
            // On Nobody and OnlyVana the speaker is Olga when she is present, otherwise Vana; the
            // outer test guarantees that at least one of them is.
            if (CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.Nobody ||
                CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.OnlyVana)
            {
                if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    // Inside this branch Olga's remainingHours are above zero, so the OlgaDead
                    // test below is false and the IWishTheyWereHere path is the one taken.
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","DoctorDead", null, PortraitType.LeftPortrait, olgaPortrait, "Sad"));
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours <= 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","OlgaDead", null, PortraitType.LeftPortrait, olgaPortrait, "Sad"));
                    }
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","AlmaDead", null, PortraitType.LeftPortrait, olgaPortrait, "Sad"));
                    if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","IWishTheyWereHere", null, PortraitType.LeftPortrait, olgaPortrait, "Sad"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                        yield return gameTime.WaitForSeconds(0.5f);
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        // MeToo is answered with Vana's portrait in a fresh box after a 0.5 second
                        // pause.
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MeToo", null, PortraitType.RightPortrait, vanaPortrait, "Idle"));

                    }
                    else
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","ImGoingToMakeYouProud", null, PortraitType.LeftPortrait, olgaPortrait, "Idle"));
                    }
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
                else
                {
                    // Reached when Olga has no remainingHours left, so Vana is present; her lines
                    // always include OlgaDead.
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","DoctorDead", null, PortraitType.RightPortrait, vanaPortrait, "EyesClosed"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","OlgaDead", null, PortraitType.RightPortrait, vanaPortrait, "EyesClosed"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","AlmaDead", null, PortraitType.RightPortrait, vanaPortrait, "EyesClosed"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","ImGoingToMakeYouProud", null, PortraitType.RightPortrait, vanaPortrait, "Idle"));

                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
            }
            else
            {
                // Other levels: Alma speaks, and VanaDead and OlgaDead are added only for
                // whichever of them has no remainingHours left. Example: Vana present and Olga
                // absent gives DoctorDead, OlgaDead, EveryoneDead.
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","DoctorDead", null, PortraitType.RightPortrait, almaPortrait, "SilenceCry"));
                if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours <= 0)
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","VanaDead", null, PortraitType.RightPortrait, almaPortrait, "SilenceCry"));
                }
                if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours <= 0)
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","OlgaDead", null, PortraitType.RightPortrait, almaPortrait, "SilenceCry"));
                }
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","EveryoneDead", null, PortraitType.RightPortrait, almaPortrait, "SilenceCry"));
                // IWishTheyWereHere needs someone to answer MeToo. Raquel answers at level
                // SavedRaquel, otherwise Vana, then Olga. With no one to answer, Alma says
                // ImGoingToMakeYouProud instead.
                if (CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.SavedRaquel ||
                    PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0 ||
                    PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","IWishTheyWereHere", null, PortraitType.RightPortrait, almaPortrait, "CryEyesSide"));
                    if (CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.SavedRaquel)
                    {
                        // Each responder branch closes the box, pauses half a second and reopens
                        // it, so MeToo starts in a separate box from Alma's line.
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                        yield return gameTime.WaitForSeconds(0.5f);
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MeToo", null, PortraitType.LeftPortrait, raquelPortrait, "Idle"));
                    }
                    else if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                        yield return gameTime.WaitForSeconds(0.5f);
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MeToo", null, PortraitType.LeftPortrait, vanaPortrait, "Idle"));
                    }
                    else if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                        yield return gameTime.WaitForSeconds(0.5f);
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","MeToo", null, PortraitType.LeftPortrait, olgaPortrait, "Sad"));

                    }
                }
                else
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("EndingDialogue","ImGoingToMakeYouProud", null, PortraitType.RightPortrait, almaPortrait, "CryEyesSide"));

                }
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            }
            // A 1.5 second hold after the last line, then fade to black before the tombstone is
            // disabled.
            yield return gameTime.WaitForSeconds(1.5f);
            yield return FadeOut();
            tombstoneScene.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Workshop caption scene. It plays only when all five conditions hold: the
    /// InsideWorkshopCutscene and Iris data strings are set, IrisNPC has remainingHours left, and
    /// the level is neither Nobody nor OnlyVana. Otherwise it returns at once and the screen stays
    /// black.
    /// </summary>
    IEnumerator FairyScene()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("InsideWorkshopCutscene") &&
            PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") &&
            CraterTowerExplosionCutscene.myLevel != FinalCutsceneLevel.Nobody &&
            CraterTowerExplosionCutscene.myLevel != FinalCutsceneLevel.OnlyVana)
        {
            fairyScenario.gameObject.SetActive(true);
            yield return FadeIn();
            yield return gameTime.WaitForSeconds(1f);
            ApplyTopText("EndingFairyWorkshop");
            yield return gameTime.WaitForSeconds(2f);
            ApplyBottomText("EndingFairyWorkshopPhrase");
            yield return gameTime.WaitForSeconds(5f);
            HideAllText();
            yield return FadeOut();
            fairyScenario.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pet shop caption scene. It needs at least one rescued dog other than dog 4, a level other
    /// than Nobody and OnlyVana, and either Tobias gone or dog 0 rescued. Example: Tobias has 3
    /// remainingHours and dog 0 is not rescued, so the scene is skipped even if other dogs were
    /// rescued.
    /// </summary>
    IEnumerator PetShopScene()
    {
        if (NumberOfDogsRescued() > 0 && CraterTowerExplosionCutscene.myLevel != FinalCutsceneLevel.Nobody &&
            CraterTowerExplosionCutscene.myLevel != FinalCutsceneLevel.OnlyVana &&
            (PseudoSingleton<Helpers>.instance.GetNPCData("TobiasNPC").remainingHours <= 0 ||
             PseudoSingleton<Helpers>.instance.GetDogData(0).rescued))
        {
            petShopScenario.gameObject.SetActive(true);
            yield return FadeIn();
            // With Tobias present and dog 0 rescued, two barks replace the wait; 0.3 + 0.7 = 1
            // second, the same as the else branch, so the caption timing does not change.
            if (PseudoSingleton<Helpers>.instance.GetNPCData("TobiasNPC").remainingHours > 0 &&
                PseudoSingleton<Helpers>.instance.GetDogData(0).rescued)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shibaBark, 0.8f, 1.3f);
                yield return gameTime.WaitForSeconds(0.3f);
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shibaBark, 0.8f, 1.3f);
                yield return gameTime.WaitForSeconds(0.7f);
            }
            else
            {
                yield return gameTime.WaitForSeconds(1f);
            }

            ApplyTopText("EndingPetShop");
            // The second bark pair is 1 + 0.3 + 0.7 = 2 seconds, again matching the plain 2 second
            // wait.
            if (PseudoSingleton<Helpers>.instance.GetNPCData("TobiasNPC").remainingHours > 0 &&
                PseudoSingleton<Helpers>.instance.GetDogData(0).rescued)
            {
                yield return gameTime.WaitForSeconds(1f);
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shibaBark, 0.8f, 1.3f);
                yield return gameTime.WaitForSeconds(0.3f);
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shibaBark, 0.8f, 1.3f);
                yield return gameTime.WaitForSeconds(0.7f);
            }
            else
            {
                yield return gameTime.WaitForSeconds(2f);
            }

            // The same Tobias and dog 0 test chooses the bottom phrase, so barks and
            // EndingPetShopPhrase1 always go together.
            if (PseudoSingleton<Helpers>.instance.GetNPCData("TobiasNPC").remainingHours > 0 &&
                PseudoSingleton<Helpers>.instance.GetDogData(0).rescued)
            {
                ApplyBottomText("EndingPetShopPhrase1");
            }
            else
            {
                ApplyBottomText("EndingPetShopPhrase2");
            }

            yield return gameTime.WaitForSeconds(6f);
            HideAllText();
            yield return FadeOut();
            petShopScenario.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counts rescued entries in the player's dog list, skipping dogID 4, which is handled
    /// separately as the cat. A null list gives 0, as does an empty one; each matching entry counts
    /// once. Example: dog 0 rescued, dog 4 rescued and dog 2 not rescued gives 1.
    /// </summary>
    public int NumberOfDogsRescued()
    {
        int rescued = 0;
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs == null) return 0;
        foreach (PlayerDogData p in PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs)
        {
            if (p.dogID != 4)
            {
                if (p.rescued)
                {
                    rescued+=1;
                }    
            }
        }

        return rescued;
    }

    /// <summary>
    /// Always plays, with a 2 second lead before the top caption and 3 seconds before the bottom
    /// one. The bottom phrase depends on Elisa and Clara: both present gives 1, only Clara gives 2,
    /// only Elisa gives 3, and neither gives 4.
    /// </summary>
    IEnumerator FactoryScene()
    {
        factoryScenario.gameObject.SetActive(true);
        yield return FadeIn();
        yield return gameTime.WaitForSeconds(2f);
        ApplyTopText("EndingIndustries");
        yield return gameTime.WaitForSeconds(3f);
        if (PseudoSingleton<Helpers>.instance.GetNPCData("ElisaNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").remainingHours > 0)
        {
            ApplyBottomText("EndingIndustriesPhrase1");
        }
        else if (PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").remainingHours > 0)
        {
            ApplyBottomText("EndingIndustriesPhrase2");
        }
        else if (PseudoSingleton<Helpers>.instance.GetNPCData("ElisaNPC").remainingHours > 0)
        {
            ApplyBottomText("EndingIndustriesPhrase3");
        }
        else
        {
            ApplyBottomText("EndingIndustriesPhrase4");
        }

        yield return gameTime.WaitForSeconds(6f);
        HideAllText();
        yield return FadeOut();
        factoryScenario.gameObject.SetActive(false);
    }

    /// <summary>
    /// Always plays. Phrase 1 needs both blacksmith NPCs to have remainingHours left; losing either
    /// one gives phrase 2.
    /// </summary>
    IEnumerator RailsScene()
    {
        railsScenario.gameObject.SetActive(true);
        yield return FadeIn();
        yield return gameTime.WaitForSeconds(1f);
        ApplyTopText("EndingHighways");
        yield return gameTime.WaitForSeconds(2f);
        if (PseudoSingleton<Helpers>.instance.GetNPCData("BlacksmithNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetNPCData("Blacksmith2NPC").remainingHours > 0)
        {
            ApplyBottomText("EndingHighwaysPhrase1");
        }
        else
        {
            ApplyBottomText("EndingHighwaysPhrase2");
        }

        yield return gameTime.WaitForSeconds(5f);
        HideAllText();
        yield return FadeOut();
        railsScenario.gameObject.SetActive(false);
    }

    /// <summary>
    /// Always plays. Phrase 1 needs DrillNPC present and a nonzero count of TreasurePhotos from
    /// PlayerHaveItem; otherwise phrase 2.
    /// </summary>
    IEnumerator CavesScene()
    {
        cavesScenario.gameObject.SetActive(true);
        yield return FadeIn();
        yield return gameTime.WaitForSeconds(1f);
        ApplyTopText("EndingCaves");
        yield return gameTime.WaitForSeconds(2f);
        if (PseudoSingleton<Helpers>.instance.GetNPCData("DrillNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.PlayerHaveItem("TreasurePhotos") > 0)
        {
            ApplyBottomText("EndingCavesPhrase1");
        }
        else
        {
            ApplyBottomText("EndingCavesPhrase2");
        }

        yield return gameTime.WaitForSeconds(5f);
        HideAllText();
        yield return FadeOut();
        cavesScenario.gameObject.SetActive(false);
    }

    /// <summary>
    /// Always plays; the bottom phrase depends only on FishNPC having remainingHours left.
    /// </summary>
    IEnumerator AquariumScene()
    {
        aquariumScenario.gameObject.SetActive(true);
        yield return FadeIn();
        yield return gameTime.WaitForSeconds(1f);
        ApplyTopText("EndingAquarium");
        yield return gameTime.WaitForSeconds(2f);
        if (PseudoSingleton<Helpers>.instance.GetNPCData("FishNPC").remainingHours > 0)
        {
            ApplyBottomText("EndingAquariumPhrase1");
        }
        else
        {
            ApplyBottomText("EndingAquariumPhrase2");
        }

        yield return gameTime.WaitForSeconds(5f);
        HideAllText();
        yield return FadeOut();
        aquariumScenario.gameObject.SetActive(false);
    }

    /// <summary>
    /// Always plays; the bottom phrase depends only on Vana having remainingHours left.
    /// </summary>
    IEnumerator MuseumScene()
    {
        museumScenario.gameObject.SetActive(true);
        yield return FadeIn();
        yield return gameTime.WaitForSeconds(1f);
        ApplyTopText("EndingMuseum");
        yield return gameTime.WaitForSeconds(2f);
        if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours > 0)
        {
            ApplyBottomText("EndingMuseumPhrase1");
        }
        else
        {
            ApplyBottomText("EndingMuseumPhrase2");
        }

        yield return gameTime.WaitForSeconds(5f);
        HideAllText();
        yield return FadeOut();
        museumScenario.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays when the GabiReturned data string is set and both Gabi and Joana have remainingHours
    /// left. It shows gabiJoana on the shared garden backdrop and disables both afterwards.
    /// </summary>
    IEnumerator GabiJoanaScene()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GabiReturned") &&
            PseudoSingleton<Helpers>.instance.GetNPCData("GabiNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetNPCData("JoanaNPC").remainingHours > 0)
        {
            gardenScenario.gameObject.SetActive(true);
            gabiJoana.gameObject.SetActive(true);
            yield return FadeIn();
            yield return gameTime.WaitForSeconds(1f);
            ApplyTopText("EndingGearVillage");
            yield return gameTime.WaitForSeconds(2f);
            ApplyBottomText("EndingGabiJoana");
            yield return gameTime.WaitForSeconds(5f);
            HideAllText();
            yield return FadeOut();
            gardenScenario.gameObject.SetActive(false);
            gabiJoana.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays only when AvatarNPC has remainingHours left and an affinity of at least 4.
    /// </summary>
    IEnumerator GymScene()
    {
        if (PseudoSingleton<Helpers>.instance.GetNPCData("AvatarNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetNPCData("AvatarNPC").affinity >= 4)
        {
            gym.gameObject.SetActive(true);
            yield return FadeIn();
            yield return gameTime.WaitForSeconds(1f);
            ApplyTopText("EndingAvatar");
            yield return gameTime.WaitForSeconds(2f);
            ApplyBottomText("EndingAvatar2");
            yield return gameTime.WaitForSeconds(5f);
            HideAllText();
            yield return FadeOut();
            gym.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Needs Chip and Harpie both present, either of them at affinity 4 or more, and Harpie met;
    /// failing any of these skips the scene without fading.
    /// </summary>
    IEnumerator ChipCopyScene()
    {
        if (PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetNPCData("HarpieNPC").remainingHours > 0)
        {
            if (PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").affinity >= 4 ||
                PseudoSingleton<Helpers>.instance.GetNPCData("HarpieNPC").affinity >= 4)
            {
                if (PseudoSingleton<Helpers>.instance.GetNPCData("HarpieNPC").met)
                {
                    chipCopyRoom.gameObject.SetActive(true);
                    yield return FadeIn();
                    yield return gameTime.WaitForSeconds(1f);
                    ApplyTopText("EndingChip");
                    yield return gameTime.WaitForSeconds(2f);
                    ApplyBottomText("EndingChip2");
                    yield return gameTime.WaitForSeconds(5f);
                    HideAllText();
                    yield return FadeOut();
                    chipCopyRoom.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Needs both shop NPCs present and the general shop NPC at affinity 4 or more; its bottom
    /// caption is held 4 seconds instead of the usual 5.
    /// </summary>
    IEnumerator AnaArielScene()
    {
        if (PseudoSingleton<Helpers>.instance.GetNPCData("WeaponShopNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetNPCData("GeneralShopNPC").remainingHours > 0 &&
            PseudoSingleton<Helpers>.instance.GetNPCData("GeneralShopNPC").affinity >= 4)
        {
            gardenScenario.gameObject.SetActive(true);
            anaAriel.gameObject.SetActive(true);
            yield return FadeIn();
            yield return gameTime.WaitForSeconds(1f);
            ApplyTopText("EndingGearVillage");
            yield return gameTime.WaitForSeconds(2f);
            ApplyBottomText("EndingGeneralShop2");
            yield return gameTime.WaitForSeconds(4f);
            HideAllText();
            yield return FadeOut();
            gardenScenario.gameObject.SetActive(false);
            anaAriel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays only on SavedRaquel and OnlyAlma (the check is in Start): a 6 second garden shot with
    /// no captions.
    /// </summary>
    IEnumerator RaquelAlmaReturning()
    {
        gardenScenario.gameObject.SetActive(true);
        raquelAlmaReturning.gameObject.SetActive(true);
        yield return FadeIn();
        yield return gameTime.WaitForSeconds(6f);
        yield return FadeOut();
        gardenScenario.gameObject.SetActive(false);
        raquelAlmaReturning.gameObject.SetActive(false);
    }

    /// <summary>
    /// First captioned scene and always played; it is the first use of the overlay spawned in
    /// Start.
    /// </summary>
    IEnumerator DowntownUnsighteds()
    {
        downtownScenario.gameObject.SetActive(true);
        yield return FadeIn();
        yield return gameTime.WaitForSeconds(1f);
        ApplyTopText("EndingDowntown");
        yield return gameTime.WaitForSeconds(2f);
        ApplyBottomText("EndingDowntownPhrase");
        yield return gameTime.WaitForSeconds(5f);
        HideAllText();
        yield return FadeOut();
        downtownScenario.gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks up the key in the Terms table of TranslationSystem. originalText is cleared before the
    /// new text is set and applied, and the caption object is reactivated after any HideAllText. It
    /// depends on endingCutsceneTextInstance, so it only works while the overlay exists.
    /// </summary>
    public void ApplyTopText(string textKey)
    {
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().topText.gameObject.SetActive(true);
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().topText.originalText = "";
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().topText.text = TranslationSystem.FindTerm("Terms", textKey, false);
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().topText.ApplyText();
    }


    /// <summary>
    /// Same steps as ApplyTopText for bottomText; scenes call it after the top caption, usually 2
    /// seconds later.
    /// </summary>
    public void ApplyBottomText(string textKey)
    {
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().bottomText.gameObject.SetActive(true);
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().bottomText.originalText = "";
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().bottomText.text = TranslationSystem.FindTerm("Terms", textKey, false);
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().bottomText.ApplyText();
    }
    /// <summary>
    /// Deactivates both captions; each scene calls this before its FadeOut, and the next Apply call
    /// activates the caption again.
    /// </summary>
    public void HideAllText()
    {
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().topText.gameObject.SetActive(false);
        endingCutsceneTextInstance.GetComponent<EndingCutsceneText>().bottomText.gameObject.SetActive(false);

    }

    /// <summary>
    /// Always plays on the garden backdrop; the bottom phrase depends on Olga having remainingHours
    /// left.
    /// </summary>
    IEnumerator VillageRebuild()
    {
        gardenScenario.gameObject.SetActive(true);
        villageRebuild.gameObject.SetActive(true);
        yield return FadeIn();
        yield return gameTime.WaitForSeconds(1f);
        ApplyTopText("EndingGearVillage");
        yield return gameTime.WaitForSeconds(2f);
        if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
        {
            ApplyBottomText("EndingGearVillagePhrase1");
        }
        else
        {
            ApplyBottomText("EndingGearVillagePhrase2");
        }

        yield return gameTime.WaitForSeconds(5f);
        HideAllText();
        yield return FadeOut();
        gardenScenario.gameObject.SetActive(false);
        villageRebuild.gameObject.SetActive(false);
    }

    /// <summary>
    /// Tweens to opaque black over 1 second, waits for the tween, then holds black for another 0.5
    /// seconds, 1.5 seconds in all. Callers disable their scenario only after this returns, so the
    /// swap is never visible.
    /// </summary>
    IEnumerator FadeOut()
    {
        fadeSprite.DOColor(Color.black, 1);
        yield return gameTime.WaitForSeconds(1f);
        yield return gameTime.WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Tweens alpha to zero over 1 second and waits the same time, so caption delays in each scene
    /// count from a fully revealed picture.
    /// </summary>
    IEnumerator FadeIn()
    {
        fadeSprite.DOColor(new Color(0f, 0f, 0f, 0f), 1);
        yield return gameTime.WaitForSeconds(1f);
    }
}
