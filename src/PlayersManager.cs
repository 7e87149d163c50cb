/*
 * Keeps the two player slots in step with the configured player count. On enable it may refill
 * life, resolves each slot's references and rebuilds the active players list, showing slots below
 * GlobalInputManager's numberOfPlayers and hiding the rest. When the count drops from two to one
 * while player 1 is down, player 1 is brought back where player 2 stood. Other code asks the
 * active list for the nearest or first living player, or halts or moves everyone. The palette
 * routine recolours each player's sprite material from the equipped armour and melee weapon, and
 * skips the work when neither has changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class PlayersManager : PseudoSingleton<PlayersManager>
{
    //Used a texture just because it's easier to store a Color[] texture. But is not really a texture
    //O asset da palette Ã© utilizado apenas por questÃµes de praticidade, porem nÃ£o estÃ¡ sendo usado como textura
        public Texture2D[] originalPlayerPalette;
        /// <summary>
        /// Both player slots, indexed 0 and 1, whether active or not; OnEnable and the palette code
        /// index them directly, so the list needs at least two entries.
        /// </summary>
        public List<PlayerInfo> playerObjects;
        /// <summary>
        /// Active subset of playerObjects, rebuilt by UpdateActivePlayers; nearestPlayer,
        /// MoveAllPlayersNextTo, StopAllPlayers and Skip work only on this list.
        /// </summary>
        public List<PlayerInfo> players;
        /// <summary>
        /// Per-player copies of the original palette with equipment colours written in; the array
        /// is created in Start, so UpdatePlayerPalette relies on Start having run first.
        /// </summary>
        public Texture2D[] newColorPalette;
        /// <summary>
        /// Static request flag read by the next OnEnable that gets past the cutscene check: it
        /// refills life once and then clears itself.
        /// </summary>
        public static bool refillPlayerLife;
        /// <summary>
        /// Player count seen by the previous UpdateActivePlayers call; a change from 2 to 1
        /// triggers the revive step. It starts at 0, so the first call never revives anyone.
        /// </summary>
        int previousNumberOfPlayers = 0;
        
        /// <summary>
        /// Names of the armour and weapon last painted into each player's palette;
        /// UpdatePlayerPalette returns early when the current equipment matches them.
        /// </summary>
        [HideInInspector]
        public string lastP1Armor;
        [HideInInspector]
        public string lastP2Armor;
        [HideInInspector]
        public string lastP1Weapon;
        [HideInInspector]
        public string lastP2Weapon;

        public void OnEnable()
        {   
            // Inside an in-game cutscene scene the players are left untouched: no refill, no
            // reference lookup and no change to the active list.
            if (transform.parent != null && transform.parent.GetComponent<LevelController>() != null && transform.parent.GetComponent<LevelController>().inGameCutsceneScene)
            {
                return;
            }

            if (refillPlayerLife)
            {
                RefillAllPlayerLife();
                refillPlayerLife = false;
            }

            // Fixed bound of two slots, independent of numberOfPlayers, so even hidden slots
            // resolve their references.
            for (int i = 0; i < 2; i++)
            {
                instance.playerObjects[i].GetDependencies();
            }

            // Called with the default teleportBackP2, so with two players the second one is placed
            // next to the first on every enable.
            UpdateActivePlayers();
            
        }
        public IEnumerator Start()
        {
            newColorPalette = new Texture2D[2];
            // Short wait before painting; both palettes are then built once, and later calls reuse
            // the cached equipment names.
            yield return gameTime.IndependentWaitSeconds(0.1f);
            UpdatePlayerPalette(0);
            UpdatePlayerPalette(1);
        }
        public void RefillAllPlayerLife()
        {
            for (int i = 0; i < playerObjects.Count; i++)
            {
                // Only slots below the configured player count get their stats refilled; with one
                // player, slot 1 is skipped.
                if (i < GlobalInputManager.instance.inputData.numberOfPlayers)
                {
                    instance.playerObjects[i].RefillPlayerStats();
                }
            }
        }
        public void UpdateEveryPlayerInterface()
        {
            // Refreshes the interface of every slot, including inactive ones.
            for (int i = 0; i < playerObjects.Count; i++)
            {
                if (i < instance.playerObjects.Count)
                {
                    instance.playerObjects[i].UpdatePlayerInterface();
                }
            }
        }
        public PlayerInfo nearestPlayer(Vector3 position)
        {
            // Starts far beyond any real distance, so the first living player always replaces it.
            float dist = 100000000000f;
            // Fallback result: if every player is dead, players[0] is returned anyway, and an
            // empty list throws here. For example, P1 dead at distance 3 and P2 alive at 8 gives
            // P2, while both dead gives P1.
            PlayerInfo nearestObject = players[0];
            for (int i = 0; i < players.Count; i++)
            {
                if (Vector3.Distance(players[i].myCharacter.myPosition, position) < dist &&
                    !players[i].myCharacter.dead)
                {
                    dist = Vector3.Distance(players[i].myCharacter.myPosition, position);
                    nearestObject = players[i];
                }
            }
            return nearestObject;
        }
        public void MoveAllPlayersNextTo(Vector3 position)
        {
            for (int i = 0; i < players.Count; i++)
            {
                // All players tween to the same point over 0.4 s. SetUpdate(true) makes the
                // DOTween tween ignore Time.timeScale, so it also runs while time is slowed or
                // stopped.
                players[i].transform.DOMove(position, .4f).SetUpdate(true);
            }
        }
        public void StopAllPlayers(bool force = false)
        {
            // Same cutscene guard as OnEnable; force lets a caller stop the players during a
            // cutscene anyway.
            if (transform.parent != null && transform.parent.GetComponent<LevelController>() != null && transform.parent.GetComponent<LevelController>().inGameCutsceneScene && !force)
            {
                return;
            }
            for (int i = 0; i < players.Count; i++)
            {
                // Halting means killing any movement tween and zeroing both the physics delta and
                // the input axis.
                if (players[i].myCharacter.deltaTween != null)
                {
                    players[i].myCharacter.deltaTween.Kill();
                }
                players[i].myCharacter.myPhysics.delta = Vector2.zero;
                players[i].myCharacter.axis = Vector2.zero;
                // A player riding a spinner is made to jump off and stop riding, and the flag is
                // then cleared explicitly.
                if (players[i].myCharacter.ridingSpinner)
                {
                    players[i].myCharacter.JumpWhileRidingSpinner(true);
                    players[i].myCharacter.StopRidingSpinner();
                    players[i].myCharacter.ridingSpinner = false;
                }
            }
        }
        /// <summary>
        /// Counterpart of StopAllPlayers. Stopping only zeroes the players' motion and locks
        /// nothing, so they move again with their next input.
        /// </summary>
        public void ResumeAllPlayers()
        {
        }

        /// <summary>
        /// Leaves every player standing in its idle pose, as a skipped cutscene ends.
        /// </summary>
        public void Skip()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].myCharacter.myAnimations.ResetAnimations();
            }
        }

        /// <summary>
        /// Searches playerObjects rather than the active list, in slot order, so player 1 wins when
        /// both qualify. Returns null when no slot is both active in the hierarchy and alive.
        /// </summary>
        public PlayerInfo GetFirstAlivePlayer()
        {
            for (int i = 0; i < playerObjects.Count; i++)
            {
                if (playerObjects[i].gameObject.activeInHierarchy && !playerObjects[i].myCharacter.dead)
                {
                    return playerObjects[i];
                }
            }
            return null;
        }
        public void UpdateActivePlayers(bool teleportBackP2 = true)
        {
            // The active list is rebuilt from scratch on each call.
            players = new List<PlayerInfo>();
                // Two players dropping to one: if player 1 is dead or its character object is
                // inactive, it is brought back in player 2's place.
                if (previousNumberOfPlayers == 2 && GlobalInputManager.instance.inputData.numberOfPlayers == 1)
                {
                    if (playerObjects[0].myCharacter.dead || !playerObjects[0].myCharacter.gameObject.activeSelf)
                    {
                        // Revive: detach from any parent and elevated ground, match player 2's
                        // global height and position, copy player 2's current life, clear dead,
                        // reactivate, clear all statuses, reset animations and refresh the
                        // interface.
                        playerObjects[0].myCharacter.transform.parent = null;
                        playerObjects[0].myCharacter.myPhysics.currentElevatedGround = null;
                        playerObjects[0].myCharacter.myPhysics.height = playerObjects[1].myCharacter.myPhysics.globalHeight;
                        playerObjects[0].transform.position = playerObjects[1].myCharacter.transform.position;
                        playerObjects[0].currentLife = playerObjects[1].currentLife;
                        playerObjects[0].myCharacter.dead = false;
                        playerObjects[0].myCharacter.gameObject.SetActive(true);
                        playerObjects[0].myCharacter.StopAllStatus(true, true, true, true);
                        playerObjects[0].myCharacter.myAnimations.ResetAnimations();
                        playerObjects[0].UpdatePlayerInterface();
                        // Death particles are switched to scaled time and shown at the revive
                        // spot.
                        var main = playerObjects[0].myCharacter.deathParticles.GetComponent<ParticleSystem>().main;
                        main.useUnscaledTime = false;
                        playerObjects[0].myCharacter.deathParticles.gameObject.SetActive(true);
                    }
                }

                for (int i = 0; i < playerObjects.Count; i++)
                {
                    if (i < GlobalInputManager.instance.inputData.numberOfPlayers)
                    {

                        // Lazy lookup for a slot whose character or physics reference is still
                        // unset.
                        if (playerObjects[i].myCharacter == null || playerObjects[i].myCharacter.myPhysics == null)
                        {
                            playerObjects[i].GetDependencies();
                            playerObjects[i].myCharacter.GetDependencies();
                        }
                        // Player 2 is placed at player 1's position plus Vector3.one scaled by
                        // Random.value. For example, Random.value 0.25 gives an offset of (0.25,
                        // 0.25, 0.25). Detaching and resetting elevated ground and height mirror
                        // the revive step.
                        if (i == 1 & teleportBackP2)
                        {
                            playerObjects[i].myCharacter.transform.parent = null;
                            playerObjects[i].myCharacter.myPhysics.currentElevatedGround = null;
                            playerObjects[i].myCharacter.myPhysics.height = playerObjects[0].myCharacter.myPhysics.globalHeight;
                            playerObjects[i].transform.position = playerObjects[0].myCharacter.transform.position + (Vector3.one * Random.value);
                           var main = playerObjects[i].myCharacter.deathParticles.GetComponent<ParticleSystem>().main;
                            main.useUnscaledTime = false;
                            // Death particles appear at the arrival point only while no
                            // CraterTowerElevator is current.
                            if (CraterTowerElevator.currentElevator == null)
                            {
                                playerObjects[i].myCharacter.deathParticles.gameObject.SetActive(true);
                            }
                        }

                        playerObjects[i].gameObject.SetActive(true);
                        // The Contains check keeps a slot from being added twice.
                        if (!players.Contains(playerObjects[i]))
                        {
                            players.Add(playerObjects[i]);
                        }
                    }
                    else
                    {
                        // Slots at or above the player count are hidden and kept out of the active
                        // list.
                        playerObjects[i].gameObject.SetActive(false);
                        players.Remove(playerObjects[i]);
                    }
                }

                // Remember the count for the next call's two-to-one check.
                previousNumberOfPlayers = GlobalInputManager.instance.inputData.numberOfPlayers;
        }

        public void UpdatePlayerPalette(int playerNum)
        {
            // Inactive players are skipped without touching the name cache.
            if (!playerObjects[playerNum].gameObject.activeInHierarchy)
            {
                return;
            }
            // armor is dereferenced below without a null check, so each player needs equipped
            // armour that GetArmorObject resolves; weapon may be null.
            WeaponObject weapon = Helpers.instance.GetWeaponObject(playerObjects[playerNum].GetPlayerMeleeWeapon());
            ArmorObject armor = Helpers.instance.GetArmorObject(Helpers.instance.GetPlayerData().playersEquipData[playerNum].equippedArmor);
            // Skip when the equipment is unchanged. With a weapon, both names must match; without
            // one, only the armour counts. For example, the same armour with a different sword
            // name still repaints.
            if (playerNum == 0)
            {
                if (weapon != null)
                {
                    if (weapon.itemName == lastP1Weapon && armor.itemName == lastP1Armor)
                    {
                        return;
                    }
                }
                else
                {
                    if (armor.itemName == lastP1Armor)
                    {
                        return;
                    }
                }

                // Cache the names now; a null weapon leaves the previous weapon name in place.
                lastP1Armor = armor.itemName;
                if (weapon != null)
                {
                    lastP1Weapon = weapon.itemName;
                }
            }
            if (playerNum == 1)
            {
                if (weapon != null)
                {
                    if (weapon.itemName == lastP2Weapon && armor.itemName == lastP2Armor)
                    {
                        return;
                    }
                }
                else
                {
                    if (armor.itemName == lastP2Armor)
                    {
                        return;
                    }
                }

                lastP2Armor = armor.itemName;
                if (weapon != null)
                {
                    lastP2Weapon = weapon.itemName;
                }
            }
            
            // Changes made through sharedMaterial reach every renderer using that material, not a
            // per-renderer copy.
            Material playerMaterial = playerObjects[playerNum].myCharacter.myAnimations.myAnimator.mySpriteRenderer.sharedMaterial;
            // Start from a copy of the original palette, so columns this loop leaves unwritten
            // keep their original colour.
            newColorPalette[playerNum] = Instantiate(originalPlayerPalette[playerNum]);
                // Only row 0 is read and written, one palette entry per column. Black entries stay
                // black. Fixed columns take the armour's main, darker main, side and darker side
                // colours and the weapon's main, slash, smoke and effect colours. All other
                // columns copy the original.
                for (int ii = 0; ii < originalPlayerPalette[playerNum].width; ii++)
                {
                    Color32 originalColor = originalPlayerPalette[playerNum].GetPixel(ii, 0);
                    if (originalColor != Color.black)
                    {
                        if (ii == 58)
                        {
                            newColorPalette[playerNum].SetPixel(ii, 0, armor.mainColor);
                        }
                        else if (ii == 26)
                        {
                            newColorPalette[playerNum].SetPixel(ii, 0, armor.mainColorDarker);
                        }
                        else if (ii == 172)
                        {
                            newColorPalette[playerNum].SetPixel(ii, 0, armor.sideColor);
                        }
                        else if (ii == 119)
                        {
                            newColorPalette[playerNum].SetPixel(ii, 0, armor.sideColorDarker);
                        }
                        else if (ii == 227)
                        {
                            // Without a weapon this column is not written and keeps the colour
                            // copied from the original palette.
                            if (weapon != null)
                            {
                                newColorPalette[playerNum].SetPixel(ii, 0, weapon.mainColor);
                            }
                        }
                        else if (ii == 230)
                        {
                            if (weapon != null)
                            {
                                newColorPalette[playerNum].SetPixel(ii, 0, weapon.slashColor);
                            }
                        }
                        else if (ii == 139)
                        {
                            if (weapon != null)
                            {
                                newColorPalette[playerNum].SetPixel(ii, 0, weapon.smokeColor);
                            }
                        }
                        else if (ii == 197)
                        {
                            if (weapon != null)
                            {
                                newColorPalette[playerNum].SetPixel(ii, 0, weapon.effectColor);
                            }
                        }
                        else
                        {
                            newColorPalette[playerNum].SetPixel(ii, 0, originalColor);
                        }
                    }
                    else
                    {
                        newColorPalette[playerNum].SetPixel(ii, 0, Color.black);
                    }
                }
            // Apply uploads the SetPixel changes to the GPU; until then the material would sample
            // the unmodified copy.
            newColorPalette[playerNum].Apply();
            newColorPalette[playerNum].name = "UpdatedColorPalette";
            playerMaterial.SetTexture("_SwapTex", newColorPalette[playerNum]);
        }
}
