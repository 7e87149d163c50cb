/*
 * Runs a collectable chest: on start it restores its opened or closed look from its saved
 * registration, and on interaction it runs a cutscene that pans the camera, opens the chest, shows
 * a hologram of the reward and then either grants the item or offers to break it for coins.
 * ChestOpenCoroutine hands off to CloseChest, either directly or through the popup-closed
 * delegate, and CloseChestCoroutine plays the closing, any tutorials, and gives control back. The
 * two coroutines share itemName, returnItemToChest, previousCameraPos and cameraAnimationTime. A
 * separate coroutine started on enable shows a ping and icon clamped to the screen edges while the
 * chest still holds meteor dust. Time.timeScale is 0 while the reward popup is up and is set back
 * to the default at the end of the close.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
public class ItemChest : UniqueCollectable
{

    public SpriteAnimator myAnimator;
    public GameObject interactionTrigger;
    public SpriteRenderer ItemHologram;
    public bool randomItem = true;
    public int itemRarity = 1;
    public GameObject spotlightObject;
    public SpriteRenderer collectedSprite;
    public bool chestDisappear;
    /// <summary>
    /// Passed to AddPlayerItem, and in Start it makes the chest's look depend on what the player
    /// currently holds instead of on its registration.
    /// </summary>
    public bool fragileItem;
    /// <summary>
    /// After a kept reward, it receives "ChestOpened" through SendMessage.
    /// </summary>
    public GameObject messageReciever;
    /// <summary>
    /// Overwritten before each clamp: 0 for the ping, which can sit exactly on the screen edge, and
    /// -0.75 for the icon, which pulls the icon 0.75 units inside each edge.
    /// </summary>
    private float cameraPadding = 1f;

    public GameObject meteorPing;
    public GameObject dustIcon;

    /// <summary>
    /// Static, so every chest instance shares it; -9999 means no ping sound has played yet.
    /// </summary>
    public static float lastTimeDustSoundPlayed = 0;

    [HideInInspector]
    public Color dustIconOriginalColor;
    [HideInInspector]
    public Color dustIconFinalColor;
    [HideInInspector]
    public float dustVolumeMultiplier;

    /// <summary>
    /// Camera position saved before the pan to the chest; CloseChestCoroutine moves the camera back
    /// here.
    /// </summary>
    private Vector3 previousCameraPos;
    /// <summary>
    /// Pan duration worked out in ChestOpenCoroutine and reused for the return pan, so both moves
    /// take the same time.
    /// </summary>
    private float cameraAnimationTime;
    /// <summary>
    /// Reward after all substitutions (owned chip, blueprint chain, owned blueprint);
    /// CloseChestCoroutine reads it to pick tutorials.
    /// </summary>
    private string itemName;

    public override void GetDataName()
    {
        // Joins the object name and the current room's scene name, so two chests with the same
        // object name in different rooms get different names, e.g. "Chest" + "A" + "RoomB" gives
        // "ChestAroomB" style keys such as "ChestARoomB".
        dataName = "Chest" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
    }
    public void OnEnable()
    {
        // Started by name so that StopMeteorPing can stop it by the same string; each re-enable
        // starts a fresh run.
        StartCoroutine("MeteorPingCoroutine");
    }
    IEnumerator MeteorPingCoroutine()
    {
        // Remembers the icon's authored colour for DustIconColor, then makes the icon fully
        // transparent until a ping fades it in.
        dustIconOriginalColor = dustIcon.GetComponent<SpriteRenderer>().color;
        dustIconFinalColor = dustIconOriginalColor;
        dustIconFinalColor.a = 0;
        dustIcon.GetComponent<SpriteRenderer>().color = dustIconFinalColor;
        dustVolumeMultiplier = 1;
        lastTimeDustSoundPlayed = -9999;
        // Waits 2 to 2.5 seconds of game time before deciding whether this chest pings at all.
        yield return gameTime.WaitForSeconds(2f + UnityEngine.Random.value * 0.5f);

        // Pings only if the reward is meteor dust, the chest has not been taken, and the player
        // has collected meteor dust at least once (the flag is set in CloseChestCoroutine).
        if (PseudoSingleton<Helpers>.instance.GetChestReward(gameObject.name, PseudoSingleton<MapManager>.instance.playerRoom.sceneName) != "MeteorDust") {
            yield break;
        }
        if (ObjectRegistred()) {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CollectedMeteorDustOnce") == false) {
            yield break;
        }
        // Detached from the chest so the world positions set below are not moved by the chest's
        // transform.
        meteorPing.transform.parent = null;
        dustIcon.transform.parent = null;
        dustIcon.gameObject.SetActive(true);

        float startingTime = Time.time;
        // Endless loop; it ends only when StopMeteorPing stops it or the object is disabled.
        while (true) {
            if (ShowDustPing()) {

                // Turning the ping off and on again re-runs its enable, replaying it for each
                // cycle.
                meteorPing.gameObject.SetActive(false);
                meteorPing.gameObject.SetActive(true);
                if (PseudoSingleton<GlobalGameData>.instance.currentData.radarLevel == 0)
                {
                    // At radar level 0 each ping is quieter by a factor of 0.65, floored at 0.15:
                    // 1, 0.65, 0.42, 0.27, 0.18, then 0.15 from the fifth ping on.
                    dustVolumeMultiplier *= 0.65f;
                    if (dustVolumeMultiplier < 0.15f)
                    {
                        dustVolumeMultiplier = 0.15f;
                    }
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dustPing, GetDustVolume(), 1);
                }
               
                lastTimeDustSoundPlayed = Time.time;
                    StartCoroutine("DustIconColor");
            }
            // Keeps the ping on screen while its object stays active and pings are allowed; the
            // ping object may be deactivated elsewhere, which ends this loop.
            while (meteorPing.gameObject.activeInHierarchy && ShowDustPing()) {
                if (!dustIcon.gameObject.activeInHierarchy) {
                    dustIcon.gameObject.SetActive(true);
                }
                cameraPadding = 0;
                // Clamps the chest's position to the camera rectangle, so an offscreen chest shows
                // its ping at the nearest edge. Example: camera x 10 and cameraSizeX 20 give a
                // range of 0 to 20, so a chest at x 25 pings at x 20.
                meteorPing.transform.position = Vector3.right * Mathf.Clamp(myAnimator.mySpriteRenderer.transform.position.x, PseudoSingleton<CameraSystem>.instance.myTransform.position.x - PseudoSingleton<CameraSystem>.instance.cameraSizeX * 0.5f - cameraPadding, PseudoSingleton<CameraSystem>.instance.myTransform.position.x + PseudoSingleton<CameraSystem>.instance.cameraSizeX * 0.5f + cameraPadding) + Vector3.up * Mathf.Clamp(myAnimator.mySpriteRenderer.transform.position.y, PseudoSingleton<CameraSystem>.instance.myTransform.position.y - PseudoSingleton<CameraSystem>.instance.cameraSizeY * 0.5f - cameraPadding, PseudoSingleton<CameraSystem>.instance.myTransform.position.y + PseudoSingleton<CameraSystem>.instance.cameraSizeY * 0.5f + cameraPadding);
                UpdateDustIconPosition();
                yield return null;
            }
            // When pings are not allowed, both markers are hidden and the loop waits 1.25 seconds
            // before checking again.
            if (!ShowDustPing()) {
                meteorPing.gameObject.SetActive(false);
                if (dustIcon.gameObject.activeInHierarchy) {
                    dustIcon.gameObject.SetActive(false);
                }
                yield return gameTime.WaitForSeconds(1.25f);
            }
            // A 3.25 second gap between pings in which only the icon keeps tracking the chest, so
            // pings repeat at most once every 3.25 seconds.
            startingTime = Time.time;
            while (Time.time < startingTime + 3.25f) {
                UpdateDustIconPosition();
                yield return null;
            }
        }
    }
    /// <summary>
    /// Stops the ping loop and hides both detached markers; ChestOpenCoroutine calls this when the
    /// chest is opened.
    /// </summary>
    public void StopMeteorPing() {

        StopCoroutine("MeteorPingCoroutine");
        StopCoroutine("MeteorPingCoroutine");
        dustIcon.gameObject.SetActive(false);
        meteorPing.gameObject.SetActive(false);
    }

    public float GetDustVolume()
    {
            // Volume falls off with the inverse of the camera-to-chest distance. Example: a
            // distance of 20 and a multiplier of 0.65 give 40/20 × 0.4 × 0.65 = 0.52.
            return (40 / Vector3.Distance(CameraSystem.instance.transform.position, myAnimator.mySpriteRenderer.transform.position)) * 0.4f * dustVolumeMultiplier;

    }
    /// <summary>
    /// Fades the icon in and out once per ping. The alpha rises with elapsed time to about 0.2 over
    /// 0.2 seconds, holds for 0.1 seconds, then drops from 0.2 over the next 0.25 seconds, so the
    /// peak is 0.2 and not the authored alpha.
    /// </summary>
    IEnumerator DustIconColor()
    {
        // Checked once at the start, so a flash already running is not cut short if the chest is
        // taken mid-fade.
        if (!ObjectRegistred() && gameObject.activeInHierarchy && meteorPing.gameObject.activeInHierarchy && ShowDustPing())
        {
            float starting = Time.time;
            while (Time.time < starting + 0.2f)
            {
                dustIconFinalColor = dustIconOriginalColor;
                dustIconFinalColor = dustIconOriginalColor;
                dustIconFinalColor.a = Time.time - starting;
                dustIcon.GetComponent<SpriteRenderer>().color = dustIconFinalColor;
                yield return null;
            }
            yield return gameTime.WaitForSeconds(0.1f);
            starting = Time.time;
            while (Time.time < starting + 0.25f)
            {
                dustIconFinalColor = dustIconOriginalColor;
                dustIconFinalColor = dustIconOriginalColor;
                dustIconFinalColor.a = 0.2f - (Time.time - starting);
                dustIcon.GetComponent<SpriteRenderer>().color = dustIconFinalColor;
                yield return null;
            }
        }
    }
    /// <summary>
    /// Pings are hidden during cutscenes, while the HUD is inactive, while enemies are nearby,
    /// while game time is paused, and always at radar level 2.
    /// </summary>
    public bool ShowDustPing() {
        if(PlayerInfo.cutscene || !PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.activeInHierarchy || PseudoSingleton<LevelController>.instance.EnemiesNearby() || gameTime.paused)
        {
            return false;
        }
        if (PseudoSingleton<GlobalGameData>.instance.currentData.radarLevel == 2)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Hides the icon when pings are not allowed but still moves it, so it is in the right place
    /// when shown again.
    /// </summary>
    public void UpdateDustIconPosition()
    {
        if(!ShowDustPing() && dustIcon.gameObject.activeInHierarchy)
        {
            dustIcon.gameObject.SetActive(false);
        }
        cameraPadding = -0.75f;
        // With padding -0.75 the range shrinks by 0.75 on each side, and the bottom drops another
        // 0.5. Example: camera y 0 and cameraSizeY 10 give y from -4.75 to 4.25.
        dustIcon.transform.position = Vector3.right * Mathf.Clamp(myAnimator.mySpriteRenderer.transform.position.x, PseudoSingleton<CameraSystem>.instance.myTransform.position.x - PseudoSingleton<CameraSystem>.instance.cameraSizeX * 0.5f - cameraPadding, PseudoSingleton<CameraSystem>.instance.myTransform.position.x + PseudoSingleton<CameraSystem>.instance.cameraSizeX * 0.5f + cameraPadding) + Vector3.up * Mathf.Clamp(myAnimator.mySpriteRenderer.transform.position.y, PseudoSingleton<CameraSystem>.instance.myTransform.position.y - PseudoSingleton<CameraSystem>.instance.cameraSizeY * 0.5f - cameraPadding - 0.5f, PseudoSingleton<CameraSystem>.instance.myTransform.position.y + PseudoSingleton<CameraSystem>.instance.cameraSizeY * 0.5f + cameraPadding);
    }

    /// <summary>
    /// Sets up the chest's height and look from saved state, then enables its collider for ground
    /// checks.
    /// </summary>
    public IEnumerator Start()
    {
        var newItemName = PseudoSingleton<Helpers>.instance.GetChestReward(gameObject.name, PseudoSingleton<MapManager>.instance.playerRoom.sceneName);

        // Places the chest on its ground first so the collider's ElevatedGround gets the chest's
        // resolved height.
        GetComponent<SortingObject>().CheckCurrentGround(true);
        GetComponent<SortingObject>().SetSpritesAtHeight();
        myCollider.GetComponent<ElevatedGround>().height = GetComponent<SortingObject>().globalHeight;

        yield return gameTime.WaitForSeconds(0.2f);
        // A fragile chest ignores its earlier registration: it shows Closed, and is registered,
        // only while the player owns the item but not as a fragile one; otherwise it stays Idle
        // and can be opened.
        if (fragileItem )
        {
            if (!PseudoSingleton<Helpers>.instance.CheckIfPlayerHaveFragileItem(newItemName) && PseudoSingleton<Helpers>.instance.PlayerHaveItem(newItemName) > 0)
            {
                if (ObjectRegistred() == false)
                    RegisterObject();
                myAnimator.PlayAnimationOnce("Closed");
                interactionTrigger.gameObject.SetActive(false);
            }
            else
            {
                myAnimator.PlayAnimationLoop("Idle");
            }

        }
        else if (ObjectRegistred())
        {
            if (spotlightObject != null)
            {
                spotlightObject.gameObject.SetActive(false);
            }
            myAnimator.PlayAnimationOnce("Closed");
            interactionTrigger.gameObject.SetActive(false);
        }
        else
        {
            myAnimator.PlayAnimationLoop("Idle");
        }
        // In flipped rooms the trigger is mirrored on x.
        if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
            interactionTrigger.gameObject.transform.localScale = new Vector3(-1 ,1 , 1);
        yield return gameTime.WaitForSeconds(0.5f);
        // The collider counts in ground checks only after a further 0.5 seconds.
        myCollider.GetComponent<ElevatedGround>().ignoreWhenCheckingGround = false;
    }
    /// <summary>
    /// Entry point when a player interacts; the trigger is disabled at once so the chest cannot be
    /// opened twice.
    /// </summary>
    public void Interaction(PlayerInfo targetPlayer)
    {
        targetPlayer.myCharacter.nearNPC = false;
        interactionTrigger.gameObject.SetActive(false);
        // Records which player opened the chest; PlayerCantCarryAnyMoreOfThisItem uses it to pick
        // p1Buffs or p2Buffs.
        TButtonNavigation.myPlayer = targetPlayer.playerNum;
        StartCoroutine("ChestOpenCoroutine");
    }
    private bool returnItemToChest = false;
    /// <summary>
    /// True when the player already owns a non-chip item other than MeteorDust, Hookshot1,
    /// Hookshot2 or Key, or when the item is a cog and the opening player's buff list is at
    /// GetMaxCogs. Example: an unowned cog with player 0 already holding the maximum number of
    /// buffs gives true.
    /// </summary>
    public bool PlayerCantCarryAnyMoreOfThisItem(string itemName)
    {

        if (PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemType != ItemType.chip 
            && itemName != "MeteorDust" && itemName != "Hookshot1" && itemName != "Hookshot2" && itemName != "Key" && PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemName) > 0)
        {
            return true;
        }
        if (PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemType == ItemType.cog)
        {
            if (TButtonNavigation.myPlayer == 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count >= PseudoSingleton<Helpers>.instance.GetMaxCogs())
                return true;
            else if (TButtonNavigation.myPlayer == 1 && PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Count >= PseudoSingleton<Helpers>.instance.GetMaxCogs())
                return true;
        }
        return false;
    }
    /// <summary>
    /// Picks the final reward, pans the camera, opens the chest, shows the hologram, then grants
    /// the item or offers the return or disassemble choice.
    /// </summary>
    IEnumerator ChestOpenCoroutine()
    {
        Vector3 myCameraFinalPos;
        float timeToMove;

        itemName = PseudoSingleton<Helpers>.instance.GetChestReward(gameObject.name, PseudoSingleton<MapManager>.instance.playerRoom.sceneName);

        // An already owned chip that allows only one copy becomes meteor dust.
        foreach(PlayerChipData chip in PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips)
        {
            if(chip.chipName == itemName)
            {
                if (PseudoSingleton<Helpers>.instance.GetChipObject(itemName).canOnlyHaveOne)
                {
                    itemName = "MeteorDust";
                }
            }
        }
        // AttackCogBlueprint stands for a chain of six blueprints: the first one not yet owned in
        // the fixed order is given. Example: owning Attack and Defense gives StaminaCogBlueprint;
        // owning all six gives MeteorDust.
        if (itemName == "AttackCogBlueprint")
        {
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("AttackCogBlueprint") == 0)
            {
                itemName = "AttackCogBlueprint";
            }
            else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("DefenseCogBlueprint") == 0)
            {
                itemName = "DefenseCogBlueprint";
            }
            else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("StaminaCogBlueprint") == 0)
            {
                itemName = "StaminaCogBlueprint";
            }
            else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("SyringeCogBlueprint") == 0)
            {
                itemName = "SyringeCogBlueprint";
            }
            else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("ReloadCogBlueprint") == 0)
            {
                itemName = "ReloadCogBlueprint";
            }
            else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("SpeedCogBlueprint") == 0)
            {
                itemName = "SpeedCogBlueprint";
            }
            else itemName = "MeteorDust";
        }
        // Any other blueprint the player already owns is swapped for meteor dust.
        if (itemName.Contains("Blueprint") && PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemName) > 0)
        {
            itemName = "MeteorDust";

        }
        Debug.Log("Item is going to be = " + itemName);
        // The cutscene flag also makes ShowDustPing false, and players are stopped before the
        // camera takes over.
        PlayerInfo.cutscene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        StopMeteorPing();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        previousCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        myCameraFinalPos = myAnimator.transform.position;
        myCameraFinalPos.z = previousCameraPos.z;
        // The pan moves at 8 units per second, measured before clamping: 12 units take 1.5
        // seconds. SetUpdate(true) lets the tween run regardless of timeScale, to match the
        // independent wait.
        timeToMove = Vector3.Distance(previousCameraPos, myCameraFinalPos);
        cameraAnimationTime = timeToMove / 8f;
        myCameraFinalPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(myCameraFinalPos);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(myCameraFinalPos, cameraAnimationTime).SetEase(Ease.InOutSine).SetUpdate(true);
        yield return gameTime.IndependentWaitSeconds(cameraAnimationTime);

        spotlightObject.gameObject.SetActive(true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.chestOpen, 1.5f, 1);
        myAnimator.StopAllAnimations();
        yield return myAnimator.PlayAnimation("Open", 1, 0, 1, true);
        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationLoop("OpenLoop", true);
        // Puts the hologram and its first child on layer 5, the same layer given to the collected
        // sprite in CloseChestCoroutine.
        ItemHologram.gameObject.layer = 5;
        ItemHologram.transform.GetChild(0).gameObject.layer = 5;
        ItemHologram.GetComponent<SpriteRenderer>().sprite = PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemMenuIcon;
        // Chips (not blueprints) and cogs are tinted with their own colour, with ColorAnimation
        // turned off before the fixed colour is set.
        if (itemName.Contains("Chip") && !itemName.Contains("Blueprint"))
        {
            ItemHologram.GetComponent<ColorAnimation>().enabled = false;
            ItemHologram.GetComponent<SpriteRenderer>().color = PseudoSingleton<Helpers>.instance.GetChipObject(itemName).chipColor;
        }
        if (PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemType == ItemType.cog)
        {
            ItemHologram.GetComponent<ColorAnimation>().enabled = false;
            ItemHologram.GetComponent<SpriteRenderer>().color = PseudoSingleton<Helpers>.instance.GetCogObject(itemName).cogColor;
        }
        ItemHologram.gameObject.SetActive(true);
        yield return gameTime.IndependentWaitSeconds(1);

        string message = "";
        bool return1 = false;
        // Game time is frozen from here; it is restored after the popup or at the end of
        // CloseChestCoroutine.
        Time.timeScale = 0;
        // Hookshot1 with Hookshot1 owned but not Hookshot2 upgrades to the double hookshot and
        // registers the chest; with Hookshot2 owned, the item goes back. Owning neither falls
        // through to the general path below.
        if (itemName == "Hookshot1")
        {
            if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot1") >= 1 &&PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") == 0)
            {
                RegisterObject();
                
                message = TranslationSystem.FindTerm("Terms","YouGot") + " " + PseudoSingleton<Helpers>.instance.GetCorrectItemName(itemName);
                message += "\n";
                message += TranslationSystem.FindTerm("Terms", "HaveTwo");
                PseudoSingleton<Helpers>.instance.GotDoubleHookshot();
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1, 1);
                return1 = true;
            }
            else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") >= 1)
            {
                returnItemToChest = true;


                message = TranslationSystem.FindTerm("Terms", "YouGot") + " " + PseudoSingleton<Helpers>.instance.GetCorrectItemName(itemName);
                message += "\n";
                message += TranslationSystem.FindTerm("Terms", "HaveEnough");
                return1 = true;
            }
        }

        if (!return1)
        {
            // Items the player cannot carry go back to the chest with an explanatory message;
            // otherwise the item is added, and the chest is registered only if the add succeeds.
            if (PlayerCantCarryAnyMoreOfThisItem(itemName))
            {

                returnItemToChest = true;


                Debug.Log("Nao ter esse item");
                message = TranslationSystem.FindTerm("Terms", "YouGot") + " " + PseudoSingleton<Helpers>.instance.GetCorrectItemName(itemName);
                message += "\n";
                if (PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemType == ItemType.cog)
                {
                    message += TranslationSystem.FindTerm("Terms", "CogsMax");
                }
                else
                {
                    message += TranslationSystem.FindTerm("Terms", "AlreadyHave");
                }
            }
            else
            {
                if (PseudoSingleton<Helpers>.instance.AddPlayerItem(itemName, 1, fragileItem, false))
                {
                    RegisterObject();
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1, 1);
                    message = PseudoSingleton<Helpers>.instance.GetNewItemText(itemName);
                    if (itemName.ToLower() == "ironedge")
                    {
                        // Moves all players to one unit below the chest.
                        PseudoSingleton<Helpers>.instance.TeleportAllPlayersTo(transform.position - Vector3.up, 0, 4);
                    }
                }

            }
        }
        // Cleared before the confirmation, because DisassembleItemConfirm sets it only when the
        // player confirms.
        itemDisassemble = false;
        if (returnItemToChest)
        {
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, message, false);
            // Waits until every popup is closed before asking the next question.
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }
            // The popup is given this object and the method name DisassembleItemConfirm to call on
            // confirmation.
            PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "DisassembleItemConfirm",
                TranslationSystem.FindTerm("Terms", "BreakItemBolts"), false, false);
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }
            // Confirming takes the chest for good: it is registered, coins are dropped and the
            // game is saved. The cleared flag makes the close play "Closing" and keeps the trigger
            // off.
            if (itemDisassemble)
            {
                RegisterObject();
                returnItemToChest = false;
                // The coin payout is 75% of the item value, rounded up: a value of 10 gives 7.5,
                // which becomes 8 coins.
                PseudoSingleton<Helpers>.instance.DropCoins(Mathf.CeilToInt(PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemValue * 0.75f));
                PseudoSingleton<GlobalGameData>.instance.SaveData();
                CloseChest();
            }
            else
            {
                // Declining keeps returnItemToChest set, so CloseChestCoroutine plays "Returning"
                // and re-enables the trigger.
                CloseChest();
            }
        }
        else
        {
            
            Time.timeScale = 0;
            // Saves before the popup, then subscribes CloseChest to the popup-closed delegate;
            // CloseChest unsubscribes itself, so it runs once.
            PseudoSingleton<GlobalGameData>.instance.SaveData();
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, message, false);
            PseudoSingleton<PopupManager>.instance.popupClosedDelegate += CloseChest;
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }
            // Resumes time once the popup is gone; CloseChestCoroutine, already started by the
            // delegate, later sets the default time scale.
            Time.timeScale = 1;
            if (returnItemToChest == false)
            {
                // Item-specific follow-ups: tutorials for the grenades, jump on both player
                // objects for jump boots, jetpack plus a tutorial for rocket boots.
                if (itemName.ToLower() == "granadelauncher")
                {
                    PseudoSingleton<TutorialController>.instance.ShowTutorial("GrenadeTutorial", 12);
                }
                if (itemName.ToLower() == "icegranade")
                {
                    PseudoSingleton<TutorialController>.instance.ShowTutorial("IceGrenadeTutorial", 12);
                }
                if(itemName.ToLower() == "jumpboots")
                {
                    PseudoSingleton<PlayersManager>.instance.playerObjects[0].canJump = true;
                    PseudoSingleton<PlayersManager>.instance.playerObjects[1].canJump = true;

                }
                if (itemName.ToLower() == "rocketboots")
                {
                    PseudoSingleton<PlayersManager>.instance.playerObjects[0].hasJetpack = true;
                    PseudoSingleton<PlayersManager>.instance.playerObjects[1].hasJetpack = true;
                    PseudoSingleton<TutorialController>.instance.ShowTutorial("RocketBootsTutorial", 12);

                }

                // In this room the room music is started again after the pickup.
                if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "AquariumMiniboss") {
                    
                    PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
                }

                    
                // A disappearing chest loses its collider and shadow and shrinks to nothing over
                // 0.4 seconds.
                if (chestDisappear)
                {
                    myCollider.gameObject.SetActive(false);
                    myAnimator.transform.DOScale(0, 0.4f).SetEase(Ease.InBack);
                    chestShadow.gameObject.SetActive(false);
                }
                if (messageReciever != null)
                {
                    messageReciever.SendMessage("ChestOpened");
                }
                
            }

        }
    }
    /// <summary>
    /// Removes itself from the popup-closed delegate before starting the close, so the delegate
    /// cannot call it a second time.
    /// </summary>
    public void CloseChest()
    {
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= CloseChest;
        StartCoroutine("CloseChestCoroutine");
    }
    /// <summary>
    /// Shows the collected item, closes the chest, returns the camera, plays any tutorials, then
    /// ends the cutscene.
    /// </summary>
    IEnumerator CloseChestCoroutine()
    {

        ItemHologram.gameObject.SetActive(false);
        // The collected sprite copies the hologram's sprite and position, so the item appears to
        // stay where the hologram was.
        collectedSprite.transform.parent.gameObject.layer = 5;
        collectedSprite.gameObject.layer = 5;
        collectedSprite.transform.parent.GetChild(0).gameObject.layer = 5;
        collectedSprite.sprite = ItemHologram.sprite;
        collectedSprite.transform.parent.position = ItemHologram.transform.position;
        collectedSprite.transform.parent.gameObject.SetActive(true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.chestClose);
        // Animations run independent of time because timeScale may still be 0 here.
        if (returnItemToChest)
        {
            myAnimator.PlayAnimationOnceTimeIndependent("Returning");
        }
        else
        {
            myAnimator.PlayAnimationOnceTimeIndependent("Closing");

        }
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(previousCameraPos, cameraAnimationTime).SetEase(Ease.InOutSine).SetUpdate(true);
        yield return gameTime.IndependentWaitSeconds(cameraAnimationTime);

        spotlightObject.gameObject.SetActive(false);
        // Tutorial dialogue plays only once both story flags are in the player's data strings.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
        {
            if(itemName.Contains("CogBlueprint"))
            {
                // Time is resumed first so that the dialogue and the game-time waits below can
                // progress.
                Time.timeScale = gameTime.instance.defaultTimeScale;
                PseudoSingleton<TutorialController>.instance.HideTutorial(true);
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "CogBlueprintTutorial", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                if (PseudoSingleton<LevelController>.instance.craftingTables != null)
                {
                    if (PseudoSingleton<LevelController>.instance.craftingTables.Count > 0)
                    {
                        Vector3 myInitialMapPos = PseudoSingleton<CameraSystem>.instance.transform.position;
                        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
                        // Shows the first crafting table, with the camera at z -15, for 2.5
                        // seconds, then pans back over 1 second.
                        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(PseudoSingleton<LevelController>.instance.craftingTables[0].position) + Vector3.forward * -15, 1).SetEase(Ease.InOutSine);
                        yield return gameTime.WaitForSeconds(2.5f);
                        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(myInitialMapPos, 1).SetEase(Ease.InOutSine);
                        yield return gameTime.WaitForSeconds(1);
                    }
                }
            }

            if (itemName == "MeteorDust")
            {
                // The flag is added before the dialogue, so this meteor dust tutorial plays once
                // per save data.
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisMeteorDustChestTutorialThree"))
                {
                    Time.timeScale = gameTime.instance.defaultTimeScale;
                    PseudoSingleton<TutorialController>.instance.HideTutorial(true);
                    PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisMeteorDustChestTutorialThree");
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "MeteorDustTutorial", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
                    if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaCommentaryOnDust"))
                    {
                        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AlmaCommentaryOnDust");
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "MeteorDustTutorialAlma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait));
                    }
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "MeteorDustTutorial2", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
            }
        }
        // The first meteor dust pickup sets the flag that MeteorPingCoroutine needs, so dust
        // chests enabled from then on can ping.
        if (itemName == "MeteorDust"&& !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CollectedMeteorDustOnce"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CollectedMeteorDustOnce");

            // The radar tutorial popup is shown only for French or English and when the radar
            // level is not 2.
            if ((PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.French || PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.English) && PseudoSingleton<GlobalGameData>.instance.currentData.radarLevel!= 2)
            {
                Time.timeScale = gameTime.instance.defaultTimeScale;
                PseudoSingleton<TutorialController>.instance.HideTutorial(true);
                yield return gameTime.WaitForSeconds(1);
                PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.radarTutorialPopup, gameObject);
                while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                    yield return null;
            }
        }
        // Ends the cutscene and gives back control, normal time and free camera movement.
        PlayerInfo.cutscene = false;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = gameTime.instance.defaultTimeScale;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        // A returned item leaves the chest openable: the trigger is enabled again and the flag is
        // reset for the next try.
        if (returnItemToChest)
        {
            interactionTrigger.gameObject.SetActive(true);
            returnItemToChest = false;
        }
    }

    private bool itemDisassemble;
    /// <summary>
    /// Called when the disassemble confirmation is accepted; ChestOpenCoroutine reads the flag
    /// after the popups close.
    /// </summary>
    public void DisassembleItemConfirm()
    {
        itemDisassemble = true;
    }
    /// <summary>
    /// Hidden when a chestDisappear chest is emptied.
    /// </summary>
    public GameObject chestShadow;
}
