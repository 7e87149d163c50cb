using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs one dungeon room: picks or restores the room's enemy, saves the room, waits for it to be
/// cleared, then shows rewards and teleports.
/// </summary>
public class DungeonController : PseudoSingleton<DungeonController>
{

    public DungeonRewardController myRewards;
    public DungeonTeleportController myTeleports;

    //List of enemies to spawn randomly every time
    public List<GameObject> normalEnemies;
    public List<GameObject> hardEnemies;

    public Transform playerSpawnPoint;

    public GameObject objectToDeactivate;

    public bool waitForPlayerToBeInvincible;

    public int chosenEnemyID;

    public GameObject myRewards2;

    public void OnEnable()
    {
        // Reset on every enable so deaths recorded in an earlier room don't count toward this one.
        LevelController.deceasedEnemiesInfo = new List<DeceasedEnemyInfo>();
    }
    public void PositionPlayersOnStart()
    {
        if (playerSpawnPoint != null)
        {
            // Places the camera 15 units back and half a unit up from the spawn point so the first
            // frame already frames the players.
            CameraSystem.instance.transform.position = playerSpawnPoint.position + Vector3.forward * -15 + Vector3.up * 0.5f;

            for (int i = 0; i < PlayersManager.instance.players.Count; i++)
            {
                // Players line up 1.5 units apart to the right of the spawn point, e.g. the third
                // player (i = 2) stands 3 units right.
                PlayersManager.instance.players[i].myCharacter.transform.position = playerSpawnPoint.position + Vector3.right * i * 1.5f;
                // Clearing input axis and physics delta keeps leftover momentum from the previous
                // scene from carrying the character off the spawn point.
                PlayersManager.instance.players[i].myCharacter.axis = Vector3.zero;
                PlayersManager.instance.players[i].myCharacter.myPhysics.delta = Vector3.zero;
            }

            if (LevelController.instance.currentDogs != null)
            {
                foreach (GameObject dog in LevelController.instance.currentDogs)
                {
                    // Dogs are moved onto the first alive player and then shifted 2 units right so
                    // they don't overlap.
                    dog.GetComponent<TopdownPhysics>().CopyOtherObject(PlayersManager.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>(), false);
                    dog.transform.position += Vector3.right * 2;
                }
            }

        }
    }
    public IEnumerator Start()
    {

        // The short delay gives other objects in the scene time to initialise before players are
        // moved and data is read.
        yield return gameTime.WaitForSeconds(0.2f);

        PositionPlayersOnStart();
        if (Helpers.instance.GetPlayerData().dungeonRaidEnemyTypesUsed == null)
        {
            Helpers.instance.GetPlayerData().dungeonRaidEnemyTypesUsed = new List<int>();
        }
    
        //Choose the enemy(only if there are any enemies in the normal list)
        if (normalEnemies != null && normalEnemies.Count > 0)
        {
            List<GameObject> enemiesToCheck = new List<GameObject>(normalEnemies);
            // Hard enemies join the pool only after dungeon area 3, and they come after the normal
            // ones, so an index below normalEnemies.Count always means a normal enemy.
            if (hardEnemies != null && hardEnemies.Count > 0 && Helpers.instance.GetPlayerData().currentDungeonArea > 3)
            {
                enemiesToCheck.AddRange(hardEnemies);
            }

            GameObject enemy = null;
    
            //Set a random enemy, if there isn't a previous room with a selected random enemy
            if(Helpers.instance.GetDungeonRaidRoomData() == null)
            {
                // The loop tries to avoid enemy indices already used in this run; after more than
                // 50 attempts it accepts any index, so it cannot spin forever when every index has
                // been used.
                int attempts = 0;
                do
                {
                    int nextEnemyID = Random.Range(0, enemiesToCheck.Count);
    
                    // If the enemy is already used and the some random attempts ave been maden
                    // or the enemy isn't in the already used enemies list
                    // CHOOSE THE ENEMY
                    if (!Helpers.instance.GetPlayerData().dungeonRaidEnemyTypesUsed.Contains(nextEnemyID) || attempts > 50) 
                    {
                        chosenEnemyID = nextEnemyID;
                        enemy = enemiesToCheck[nextEnemyID];
                        //Add this enemy to the already used enemy list
                        Helpers.instance.GetPlayerData().dungeonRaidEnemyTypesUsed.Add(nextEnemyID);
                    }
                    attempts++;
    
                } while (enemy == null);
    
                //de umas 50 atempt limpa o savedata, pra ele ir repetindo inimigo caso quebre
                if (attempts > 50) {
                    Helpers.instance.GetPlayerData().dungeonRaidEnemyTypesUsed = new List<int>();
                }
            }
            //If it's in an already previous visited room, spawn the same enemy from before
            else
            {
                chosenEnemyID = Helpers.instance.GetDungeonRaidRoomData().enemyID;
                // The stored index is read against the current pool, which includes hard enemies
                // only past area 3, so an index saved with a larger pool can fall outside this
                // one.
                enemy = enemiesToCheck[chosenEnemyID];
            }
    
            enemy.gameObject.SetActive(true);
        }

        yield return gameTime.WaitForSeconds(0.1f);

        // Saving after the enemy is chosen stores the enemy ID, so returning to this room spawns
        // the same enemy.
        SaveRoomData();

        yield return gameTime.WaitForSeconds(0.4f);

        // Room completion is checked every 0.1 s. The first condition that is set decides the
        // check: the invincibility flag, then the object to deactivate, then the enemy list.
        while (true)
        {
            //Wait the player to be fully activated to say the room is completed
            if (waitForPlayerToBeInvincible)
            {
                if (LevelController.instance.playerInvencible && !LevelController.instance.duringBoss)
                {
                    yield return gameTime.WaitForSeconds(1);

                    break;
                }
            }
            else if (objectToDeactivate != null)
            {
                if (!objectToDeactivate.activeInHierarchy)
                    break;
            }
            else
            {
                bool test = true;
                foreach (EnemyController item in LevelController.instance.roomEnemyList)
                {
                    //If the enemy isn't dead or the object it's still actve
                    if(!item.dead || item.gameObject.activeInHierarchy)
                    {
                        test = false;
                    }
                }
                if (test) { break; }
            }

            yield return gameTime.WaitForSeconds(0.1f);
        }

        //Show an elevator that has an item chest and a teleport to another dungeon

        myRewards.gameObject.SetActive(true);

        // The reward object hides itself once every required pick is made, which ends this wait.
        while (myRewards.gameObject.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        if (myRewards2 != null)
        {
            myRewards2.gameObject.SetActive(true);
            while (myRewards2.gameObject.activeInHierarchy)
            {
                yield return gameTime.WaitForSeconds(0.1f);
            }
        }

        // The boss rush intro room goes straight to the hub instead of showing the teleport
        // choices.
        if (SceneManager.GetActiveScene().name == "BossRushIntroRoom")
        {
            StartCoroutine("TeleportCoroutine", "BossRushHub");
        }
        else
        {
            myTeleports.gameObject.SetActive(true);
        }
    }

    IEnumerator TeleportCoroutine(string nextSceneName)
    {

        // The transition runs on its own while this coroutine waits one unscaled second before
        // unloading.
        StartCoroutine(GlobalSceneManager.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));


        yield return gameTime.IndependentWaitSeconds(1);

        PopupManager.instance.DisableInGameTexts();

        GlobalGameManager.instance.CleanMemory();

        if(ObjectPoolManager.instance != null)
            ObjectPoolManager.instance.ResetPools();

        SceneManager.LoadScene(nextSceneName);
    }
    /// <summary>
    /// Keeps one entry per scene name: a revisit overwrites that entry's enemy and flip, and a new
    /// scene appends one. Both paths save to disk.
    /// </summary>
    public void SaveRoomData()
    {
        Helpers.instance.GetPlayerData().currentDungeonScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        if (Helpers.instance.GetPlayerData().dungeonRaidRooms == null)
        {
            Helpers.instance.GetPlayerData().dungeonRaidRooms = new List<DungeonRoomInfo>();
        }

        // Change data if exists the current room visited
        foreach (var item in Helpers.instance.GetPlayerData().dungeonRaidRooms)
        {
            if (item.sceneName == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
            {
                item.flipRoom = MapManager.instance.playerRoom.flip;
                item.sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                item.enemyID = chosenEnemyID;
                GlobalGameData.instance.SaveData();
                return;
            }
        }

        // Add a new room
        Helpers.instance.GetPlayerData().dungeonRaidRooms.Add(new DungeonRoomInfo(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, chosenEnemyID, MapManager.instance.playerRoom.flip));

        GlobalGameData.instance.SaveData();
    }

}
