/*
 * Runs a terminal sequence that either grants a mecha arm or cannon upgrade or, for a teleport
 * bay, offers to bring the mecha here. Interaction caches the mecha singleton and the player,
 * raises the interaction trigger and starts UpgradeCoroutine. That coroutine enters cutscene mode,
 * picks a dialogue path from player-data flags and riding state, and on an upgrade calls
 * PositionMecha and ChargingAnimation. Finishing paths exit cutscene mode, wait 0.1 seconds and
 * lower the trigger by the 355 units it was raised. The teleport question path stops early
 * instead, and YesTeleport or NoTeleport complete it through CancelCutscene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class MechaUpgradeBay : MonoBehaviour
{
    /// <summary>
    /// Raised 355 units while a sequence runs and lowered by the same amount when it ends, so each
    /// raise needs exactly one matching lower or the trigger stays displaced.
    /// </summary>
    public GameObject interactionTrigger;

    public bool armUpgrade;

    /// <summary>
    /// Set by Interaction; ChargingAnimation reads this player's current mecha, so Interaction must
    /// run before any charging path.
    /// </summary>
    PlayerInfo currentPlayer;

    public Transform energyFlowPoint;
    
    [EventRef]
    public string terminalChargeSound;
    [EventRef]
    public string completeChargeSound;

    /// <summary>
    /// When true, UpgradeCoroutine takes the teleport dialogue path, armUpgrade is not consulted,
    /// and ChargingAnimation inserts no part.
    /// </summary>
    public bool teleportBay;

    /// <summary>
    /// Refilled from MechaController.instance on each Interaction; MechaNearby and PositionMecha
    /// dereference it, so they rely on that call having run.
    /// </summary>
    public MechaController currentMechaInstance;

    public void Interaction(PlayerInfo player)
    {
        currentMechaInstance = MechaController.instance;
        currentPlayer = player;
        StartCoroutine("UpgradeCoroutine");
        interactionTrigger.transform.position += Vector3.up * 355;
    }

    IEnumerator UpgradeCoroutine()
    {
        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);

        Time.timeScale = gameTime.instance.defaultTimeScale;

        if(teleportBay)
        {
            // A destroyed mecha short-circuits the teleport bay: one line of dialogue, then the
            // exit steps are repeated inline before yield break, because the shared exit at the
            // end is skipped.
            if(Helpers.instance.GetPlayerData().dataStrings.Contains("MechaDestroyed"))
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "MechaDestroyed", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        
                CameraSystem.instance.scriptedMovement = false;
                CutsceneController.instance.ExitCutsceneMode();
        
                yield return gameTime.WaitForSeconds(0.1f);
                
                interactionTrigger.transform.position -= Vector3.up * 355;
                
                yield break;
            }
            
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "TeleportBayIntro", gameObject));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "TeleportBayTutorial", gameObject));

            // Only when no mecha is nearby is the teleport question asked; a nearby mecha just
            // gets a MechaOffline line when lavaOn is false, then the box closes normally.
            if(MechaNearby())
            {
                if(!Helpers.instance.GetPlayerData().lavaOn)
                {
                    yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "MechaOffline", gameObject));
                }
            }
            else
            {
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "TeleportBayQuestion", gameObject));
                
                // Returns without leaving cutscene mode or lowering the trigger; CancelCutscene,
                // started by YesTeleport or NoTeleport, does those steps.
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

                yield break;
            }
            
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }
        else if(!currentPlayer.myCharacter.ridingMecha)
        {
            if(armUpgrade)
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "ArmUpgradeNoMecha", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
            else
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "CannonUpgradeNoMecha", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
        }
        else if(armUpgrade)
        {
            if(Helpers.instance.GetPlayerData().dataStrings.Contains("MechaArmUpgrade"))
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "ArmUpgradeAlreadyHave", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
            else
            {
                // The flag is stored before the dialogue and charging run, so any later
                // interaction takes the AlreadyHave branch.
                Helpers.instance.GetPlayerData().dataStrings.Add("MechaArmUpgrade");
                
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "ArmUpgradeMecha", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

                // Places the mecha at the energy point before charging; ChargingAnimation places
                // it again after its 0.5 second wait.
                PositionMecha();

                yield return ChargingAnimation();
                
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "UpgradeMechaComplete", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "ArmUpgradeTutorial", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
        }
        else
        {
            if(Helpers.instance.GetPlayerData().dataStrings.Contains("MechaCannonUpgrade"))
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "CannonUpgradeAlreadyHave", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
            else
            {
                Helpers.instance.GetPlayerData().dataStrings.Add("MechaCannonUpgrade");
                
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "CannonUpgradeMecha", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

                PositionMecha();

                yield return ChargingAnimation();
                
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "UpgradeMechaComplete", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "CannonUpgradeTutorial", gameObject));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
        }
        
        // Shared exit for every branch that does not return early: releases camera scripting and
        // cutscene mode, then restores the trigger after 0.1 seconds.
        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();

        yield return gameTime.WaitForSeconds(0.1f);
                
        interactionTrigger.transform.position -= Vector3.up * 355;
    }

    /// <summary>
    /// The destination is saved before charging starts, so the stored position and room are this
    /// bay's energy point and the current room.
    /// </summary>
    public void YesTeleport()
    {
        SaveMechaPos();
        
        StartCoroutine("TeleportMecha");
    }

    IEnumerator TeleportMecha()
    {
        yield return ChargingAnimation();
        
        yield return CancelCutscene();
    }

    /// <summary>
    /// Closes the dialogue box left open by the question path, then performs the same exit steps as
    /// the end of UpgradeCoroutine.
    /// </summary>
    IEnumerator CancelCutscene()
    {
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        
        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();

        yield return gameTime.WaitForSeconds(0.1f);
                
        interactionTrigger.transform.position -= Vector3.up * 355;
    }

    public void NoTeleport()
    {
        StartCoroutine("CancelCutscene");
    }

    /// <summary>
    /// Takes 1.8 seconds of game-time waits: 0.5 seconds after the energy effect starts, the mecha
    /// is placed and, outside a teleport bay, given the arm or cannon; 1.3 seconds later the
    /// completion sound plays.
    /// </summary>
    public IEnumerator ChargingAnimation()
    {
        AudioController.Play(terminalChargeSound);
        var energyPoint = ObjectPoolManager.instance.ActivatePoolObject("EnergyFlow", Vector3.one);
        
        energyPoint.GetComponent<EnergyFlowObject>().SetPosition(energyFlowPoint.position, 0);
        // The x scale goes from 1.5 to 0 while y and z stay at 1.3 and 1, after a 2 second delay.
        energyPoint.GetComponent<TweenScale>().from = new Vector3(1.5f, 1.3f, 1);
        energyPoint.GetComponent<TweenScale>().to = new Vector3(0, 1.3f, 1);
        energyPoint.GetComponent<TweenScale>().delay = 2f;

        energyPoint.transform.position -= Vector3.forward * 0.1f;
        
        energyPoint.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(0.5f);
        
        PositionMecha();

        if(!teleportBay)
        {
            if(armUpgrade)
            {
                currentPlayer.myCharacter.currentMecha.InsertArm();
            }
            else
            {
                currentPlayer.myCharacter.currentMecha.InsertCannon();
            }
        }

        yield return gameTime.WaitForSeconds(1.3f);

        AudioController.Play(completeChargeSound);
    }

    /// <summary>
    /// Checked in order: an inactive mecha is never nearby, a ridden one always is, otherwise it
    /// must be within 10 units; at exactly 10 the test is not greater than 10, so it counts.
    /// </summary>
    public bool MechaNearby()
    {
        if(!currentMechaInstance.gameObject.activeInHierarchy)
        {
            return false;
        }

        if(currentMechaInstance.playerRiding)
        {
            return true;
        }
        
        if(Vector3.Distance(currentMechaInstance.transform.position, transform.position) > 10f)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Snaps the mecha to the energy point, shows its down sprite and activates it, which also
    /// brings back a mecha whose object was inactive.
    /// </summary>
    public void PositionMecha()
    {
        currentMechaInstance.transform.position = energyFlowPoint.transform.position;
        currentMechaInstance.ActivateSprite(currentMechaInstance.downSprite);
        currentMechaInstance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Writes the energy point's position and the current room's scene name into player data;
    /// nothing here moves the mecha itself.
    /// </summary>
    public void SaveMechaPos()
    {
        Helpers.instance.GetPlayerData().mechaPosition = energyFlowPoint.transform.position;
        Helpers.instance.GetPlayerData().mechaRoom = MapManager.instance.playerRoom.sceneName;
    }
}
