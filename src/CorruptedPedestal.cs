/*
 * Controls a pedestal where the player lays a meteor weapon to open a barrier door. Start restores
 * the finished state from the MeteorWeaponAtPedestal flag: it shows the sword if the player owns
 * MeteorBlade, otherwise the axe, and sets the door and its trigger to match. Interaction moves
 * the interaction trigger out of reach and runs the PedestalInteraction cutscene, which adds the
 * flag. OnEnable records the resting positions the weapon sprites fall back to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CorruptedPedestal : MonoBehaviour
{
    public GameObject interactionTrigger;
    public GameObject particle;
    public GameObject axeSprite;
    public GameObject swordSprite;
    public GameObject explosionParticle;
    [FMODUnity.EventRef]
    public string swordSound, rumbleSound;
    public SpriteRenderer[] pedestalSprites;
    private Vector3 swordOriginalPos, axeOriginalPos;
    public BarrierDoor targetDoor;
    public GameObject doorTrigger;

    public void OnEnable()
    {
        // Captured before any interaction, so the drop animation ends at the position placed in
        // the scene.
        swordOriginalPos = swordSprite.transform.localPosition;
        axeOriginalPos = axeSprite.transform.localPosition;
    }

    public void Interaction(PlayerInfo targetPlayer)
    {
        // Clearing nearNPC and moving the trigger 355 units up stops the player from starting the
        // interaction again.
        targetPlayer.myCharacter.nearNPC = false;
        interactionTrigger.transform.position += Vector3.up * 355f;
        StartCoroutine("PedestalInteraction");
    }

    public void Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MeteorWeaponAtPedestal"))
        {
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorBlade") > 0)
            {
                swordSprite.gameObject.SetActive(true);
                particle.gameObject.SetActive(true);
            }
            else
            {
                axeSprite.gameObject.SetActive(true);
                particle.gameObject.SetActive(true);
            }

            // cutsceneDoor is cleared before opening, both here and at the end of the cutscene.
            targetDoor.cutsceneDoor = false;
            targetDoor.OpenDoorCaller();
            doorTrigger.gameObject.SetActive(true);
        }
        else
        {
            // Without the flag the door is closed and its trigger disabled until the cutscene
            // runs.
            targetDoor.CloseDoorCaller();
            doorTrigger.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lays the meteor weapon on the pedestal: the sword, or the axe without MeteorBlade, drops
    /// into place with a flash, the room rumbles and the door opens. The flag restores this state
    /// in Start on later visits.
    /// </summary>
    IEnumerator PedestalInteraction()
    {
        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        bool sword = PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorBlade") > 0;
        GameObject weaponSprite = sword ? swordSprite : axeSprite;
        Vector3 restingPos = sword ? swordOriginalPos : axeOriginalPos;
        // The weapon starts 2 units above its rest and tweens down over 0.3 s with an ease-in, so
        // it speeds up as it falls.
        weaponSprite.transform.localPosition = restingPos + Vector3.up * 2f;
        weaponSprite.gameObject.SetActive(true);
        AudioController.Play(swordSound);
        yield return weaponSprite.transform.DOLocalMove(restingPos, 0.3f).SetEase(Ease.InQuad).WaitForCompletion();
        yield return StartCoroutine(PedestalFlash());
        explosionParticle.gameObject.SetActive(true);
        particle.gameObject.SetActive(true);
        AudioController.Play(rumbleSound);
        PseudoSingleton<CameraSystem>.instance.startShake();
        // The flag is saved before the one-second wait, ahead of the door opening.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MeteorWeaponAtPedestal");
        yield return gameTime.WaitForSeconds(1f);
        targetDoor.cutsceneDoor = false;
        targetDoor.OpenDoorCaller();
        doorTrigger.gameObject.SetActive(true);
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }

    /// <summary>
    /// Runs four cycles of 0.03 s with the flash material and 0.03 s with the default material,
    /// 0.24 s in total, switching all pedestal sprites together.
    /// </summary>
    IEnumerator PedestalFlash()
    {
        for (int i = 0; i < 4; i++)
        {
            foreach (SpriteRenderer spriteRenderer in pedestalSprites)
            {
                spriteRenderer.material = PseudoSingleton<Lists>.instance.flashMaterial;
            }
            yield return gameTime.WaitForSeconds(0.03f);
            foreach (SpriteRenderer spriteRenderer in pedestalSprites)
            {
                spriteRenderer.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
            }
            yield return gameTime.WaitForSeconds(0.03f);
        }
    }

    public void OnDisable()
    {
        // Disabling clears the static Terminal.interactingWithTerminal flag.
        Terminal.interactingWithTerminal = false;
    }
}
