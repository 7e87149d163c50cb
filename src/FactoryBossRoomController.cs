/*
 * Runs the factory boss room as a coroutine that takes one of two paths based on saved player
 * data. If the mecha is recorded as destroyed, or the game is not the main story, both buttons
 * start pressed. Unless the boss is already recorded as defeated, the coroutine then waits for a
 * player to climb into the arena and plays a fade cutscene that seals the door and starts phase 2
 * with its music. Otherwise it shows the buttons and enables phase 1 only after the mecha has
 * pressed both. BattleEnded saves the victory and starts a delayed follow-up.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class FactoryBossRoomController : PseudoSingleton<FactoryBossRoomController>
{
    [FMODUnity.EventRef]
    public string bossMusicPhase1;
    [FMODUnity.EventRef]
    public string bossMusicPhase2;
    [FMODUnity.EventRef]
    public string bossAmbiance;
    public FactoryButton button1;
    public FactoryButton button2;

    public Transform positionToActivateBoss;

    public SpriteRenderer overlay;

    public GameObject doorOpen;
    public GameObject doorClosed;

    public GameObject bossPhase1;
    public GameObject bossPhase2;

    public GameObject bossFX;

    public GameObject mechaCorpse;

    public Transform cameraPos;

    public CrystalAppear myCrystal;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so every wait below suspends only this setup
    /// and does not block the scene.
    /// </summary>
    private IEnumerator Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaDestroyed") || PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            // Other game types also reach this branch without the MechaDestroyed flag, so the
            // wreck is shown only in the main story.
            if ((PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory))
            {
                mechaCorpse.gameObject.SetActive(true);
            }

            // ButtonPressed sets pressedByMecha and disables each platform collider without saving
            // anything, so the room opens as if the mecha fight had already happened.
            button1.ButtonPressed();
            button2.ButtonPressed();

            button1.gameObject.SetActive(true);
            button2.gameObject.SetActive(true);
            // Once FactoryBossDefeated is saved, the room stays open with no encounter, and the
            // coroutine ends here.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryBossDefeated"))
            {
                yield break;
            }

            while (true)
            {
                yield return gameTime.WaitForSeconds(0.1f);
                // Checks both players every 0.1 s; either one rising above the marker starts the
                // fight. Indices 0 and 1 are read directly, so playerObjects must hold two
                // entries.
                if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position.y > positionToActivateBoss.transform.position.y || PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position.y > positionToActivateBoss.transform.position.y)
                {
                    break;
                }
            }

            // The music controller is null-checked here and below, so the encounter still runs
            // without it.
            if (PseudoSingleton<FmodMusicController>.instance != null)
            {
                PseudoSingleton<FmodMusicController>.instance.StopMusic();
            }
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
            Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            yield return gameTime.WaitForSeconds(0.5f);
            PseudoSingleton<GlobalGameManager>.instance.ForceGarbageCollect(0);
            overlay.gameObject.SetActive(true);
            // The overlay reaches opaque white after the 1 s wait, so the player moves, door swap
            // and camera jump that follow happen behind a covered screen.
            overlay.DOColor(Color.white, 1f);
            yield return gameTime.WaitForSeconds(1f);
            // A player still below the marker is lifted to its height with x kept and z set to 0,
            // so nobody is left outside the closed door. Example: a player at (4, -3) with the
            // marker at y = 2 ends up at (4, 2, 0).
            if(PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position.y < positionToActivateBoss.transform.position.y)
            {
                PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = new Vector3(PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position.x, positionToActivateBoss.transform.position.y, 0);
            }
            if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position.y < positionToActivateBoss.transform.position.y)
            {
                PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = new Vector3(PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position.x, positionToActivateBoss.transform.position.y, 0);
            }
            doorClosed.gameObject.SetActive(true);
            doorOpen.gameObject.SetActive(false);
            bossFX.gameObject.SetActive(true);
            bossPhase2.gameObject.SetActive(true);
            // Places the camera at cameraPos, pulled back 15 units toward negative z, the same
            // depth the bridge and button cameras use.
            PseudoSingleton<CameraSystem>.instance.transform.position = cameraPos.transform.position - Vector3.forward*15;
            // Fading to white with zero alpha uncovers the room over 1 s, and the 2 s wait lets
            // that finish before control returns.
            overlay.DOColor(new Color(1,1,1,0), 1f);
            yield return gameTime.WaitForSeconds(2f);

            PseudoSingleton<LevelController>.instance.duringBoss = true;
            if (PseudoSingleton<FmodMusicController>.instance != null)
            {
                PseudoSingleton<FmodMusicController>.instance.PlayMusic(PseudoSingleton<FactoryBossRoomController>.instance.bossMusicPhase2);
                PseudoSingleton<FmodMusicController>.instance.PlayAmbiance(PseudoSingleton<FactoryBossRoomController>.instance.bossAmbiance);
            }
            // lavaOn is cleared only in the main story; other modes leave the saved value alone.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn = false;
            }
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
            Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
            overlay.gameObject.SetActive(false);
        }
        else
        {
            button1.gameObject.SetActive(true);
            button2.gameObject.SetActive(true);
            // The loop continues while either button is unpressed, so phase 1 appears only after
            // the mecha has pressed both.
            while(!button1.pressedByMecha || !button2.pressedByMecha)
            {
                yield return gameTime.WaitForSeconds(0.1f);
            }
            bossPhase1.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The FactoryBossDefeated flag makes any later Start of this room skip the encounter.
    /// </summary>
    public void BattleEnded()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FactoryBossDefeated");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("FactoryPinIconActivated");
        StartCoroutine("BattleEndedCoroutine");
    }

    private IEnumerator BattleEndedCoroutine()
    {
        // Uses Unity's WaitForSeconds rather than the gameTime.WaitForSeconds used in Start.
        yield return new WaitForSeconds(1f);
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            myCrystal.SpawnCrystal();
        }
        else
        {
            // Outside the main story there is no crystal, so the boss state is ended and the
            // player is marked invencible.
            PseudoSingleton<LevelController>.instance.duringBoss = false;
            PseudoSingleton<LevelController>.instance.playerInvencible = true;
        }
    }
}
