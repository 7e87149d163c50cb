/*
 * Plays the meteor-weapon cutscene as one timed coroutine. Start starts the sound, reveals the
 * meteor, waits for lastMeteor, animates the weapon, then shows the sword if the player owns a
 * MeteorBlade or the axe otherwise. Eight seconds later WeaponTransformation shakes the camera,
 * reveals the darkness, eyes and dark blade between flashes, fades out and destroys the object,
 * whose OnDisable stops the sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


//SwordCutscene
public class SwordCutscene : MonoBehaviour
{
    //Variables
    [Header("GameObjects")]
    public GameObject lastMeteor;
    public TweenScale meteorWeaponTweenScale;
    public TweenRotation meteorWeaponTweenRotation;
    public SpriteRenderer fade;
    public GameObject bladeObject;
    public GameObject[] shardObjectsToDeactivate;
    public GameObject meteorPivot;
    public GameObject sword;
    public GameObject axe;
    public GameObject darkSwordBlade;
    public GameObject darkAxeBlade;
    public GameObject swordDarkness;
    public GameObject axeDarkness;
    public GameObject swordEyes;
    public GameObject axeEyes;
    public GameObject screenFlash;
    public Transform cameraTransform;
    public GameObject fadeOut;
    [FMODUnity.EventRef]
    public string cutsceneSound;
    FMOD.Studio.EventInstance cutsceneSoundInstance;

    Tween cameraTween;


    IEnumerator Start()

    {
        cutsceneSoundInstance = AudioController.Play(cutsceneSound);

        yield return gameTime.WaitForSeconds(1f);
        meteorPivot.gameObject.SetActive(true);

        // Polls every 0.2 seconds rather than every frame; if lastMeteor never becomes active in
        // the hierarchy, the cutscene waits here indefinitely.
        while (!lastMeteor.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(.2f);
        }

        yield return gameTime.WaitForSeconds(1f);
        meteorWeaponTweenRotation.enabled = true;
        meteorWeaponTweenScale.enabled = true;

        yield return gameTime.WaitForSeconds(5.5);
        Helpers.ObjectManager(shardObjectsToDeactivate, false);
        bladeObject.gameObject.SetActive(true);
        // Fades the fade sprite to fully transparent white over 1.5 seconds, uncovering the
        // revealed weapon.
        fade.DOColor(new Color(1, 1, 1, 0), 1.5f);
        if (Helpers.instance.PlayerHaveItem("MeteorBlade") >= 1)
        {
            sword.gameObject.SetActive(true);
        }
        else
        {
            axe.gameObject.SetActive(true);
        }

        yield return gameTime.WaitForSeconds(8f);
        if (Helpers.instance.PlayerHaveItem("MeteorBlade") >= 1)
        {
            StartCoroutine(WeaponTransformation(darkSwordBlade, swordDarkness, swordEyes));
        }
        else
        {
            StartCoroutine(WeaponTransformation(darkAxeBlade, axeDarkness, axeEyes));
        }
    }

    public IEnumerator WeaponTransformation(GameObject darkBlade, GameObject darkness, GameObject eyes)
    {
        // Shifting left by half the amplitude first makes the endless yoyo tween to +0.15 swing
        // the camera between 0.075 left and 0.075 right of its start, one leg every 0.05 seconds.
        cameraTransform.position -= Vector3.right * 0.075f;
        cameraTween = cameraTransform.DOMove(cameraTransform.position + Vector3.right * 0.15f, 0.05f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

        yield return gameTime.WaitForSeconds(2f);
        // SetActive(true) on an already active object does nothing, so each later flash only shows
        // again if screenFlash was deactivated in between.
        screenFlash.gameObject.SetActive(true);

        darkness.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(2f);
        screenFlash.gameObject.SetActive(true);

        eyes.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(2f);
        screenFlash.gameObject.SetActive(true);
        // Tweens the shake tween's own timeScale to 0 over 3 seconds, easing the shake to a halt
        // without killing it.
        DOTween.To(() => cameraTween.timeScale, x => cameraTween.timeScale = x, 0f, 3f).SetEase(Ease.OutSine);

        yield return gameTime.WaitForSeconds(3f);
        darkBlade.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(5f);
        fadeOut.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(1f);

        Destroy(this.gameObject);

    }

    public void OnDisable()
    {
        cutsceneSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
