/*
 * Keeps a torch's lit state in the player's dataStrings under a name built from the object, its
 * parent and the current scene. On enable, the torch relights itself if that name is present.
 * Lighting adds the name, fires eventWhenLit and starts a looping burning sound. Unlighting stops
 * the sound and hides the fire, optionally after a shrink animation. TorchController reads the lit
 * field, and TorchSound starts and stops the burning sound when the torch becomes visible or
 * hidden.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using FMOD.Studio;

public class Torch : MonoBehaviour
{
    public bool lit;
    public UnityEvent eventWhenLit;
    public GameObject fireObject;
    public GameObject enemyHitBox;
    public GameObject fireReflex;
    public GameObject shadow;

    [FMODUnity.EventRef]
    public string lightUpSound;
    [FMODUnity.EventRef]
    public string burningSound;
    private EventInstance burningSoundInstance;

    public string MyDataName()
    {
        // Builds the save key by plain concatenation, e.g. "Torch" + "Left" + "Room1" gives
        // "TorchLeftRoom1". Two torches with the same name under same-named parents in one scene
        // share a key.
        return gameObject.name + transform.parent.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
    }

    public void OnEnable()
    {
        // A new instance is created on every enable and released in OnDisable.
        burningSoundInstance = FMODUnity.RuntimeManager.CreateInstance(burningSound);

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(MyDataName()))
            lit = true;

        // The saved state is restored through SetTorchLit, so re-enabling a lit torch also plays
        // lightUpSound and invokes eventWhenLit again.
        if (lit)
        {
            //Enable lit version
            SetTorchLit(false);
        }
        else
        {
            //Enable unlit version
            SetTorchUnlit();
        }
    }

    public void SetTorchUnlit(bool playAnimation)
    {
        // Unlighting leaves the torch's name in dataStrings, so the next OnEnable will light it
        // again.
        disableBurningSound();
        lit = false;

        enemyHitBox.gameObject.SetActive(false);
        shadow.GetComponent<TweenScale>().enabled = false;
        if (playAnimation)
        {
            fireObject.transform.localScale = Vector3.one;
            // On completion, the parameterless overload runs SetTorchUnlit(false), which
            // deactivates the fire objects after they have shrunk to zero.
            fireObject.transform.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(SetTorchUnlit);
            fireReflex.transform.localScale = Vector3.one;
            fireReflex.transform.DOScale(0f, 0.3f).SetEase(Ease.InBack);
        }
        else
        {
            fireObject.gameObject.SetActive(false);
            fireReflex.gameObject.SetActive(false);
        }
    }

    public void SetTorchUnlit()
    {
        SetTorchUnlit(false);
    }

    public void SetTorchLit(bool playAnimation = false)
    {
        AudioController.Play(lightUpSound);
        lit = true;
        enableBurningSound();
        fireObject.gameObject.SetActive(true);
        enemyHitBox.gameObject.SetActive(true);
        fireReflex.gameObject.SetActive(true);
        shadow.GetComponent<TweenScale>().enabled = true;

        // The Contains check keeps the save key from being added twice when the torch is lit
        // repeatedly or restored on enable.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(MyDataName()))
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(MyDataName());

        if (eventWhenLit != null)
            eventWhenLit.Invoke();

        if (playAnimation)
        {
            // The fire starts from zero scale and grows back to 1 with an overshooting ease.
            // Without the reset it would tween from its current scale.
            fireObject.transform.localScale = Vector3.zero;
            fireObject.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
            fireReflex.transform.localScale = Vector3.zero;
            fireReflex.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        }
    }

    public void enableBurningSound()
    {
        // The sound only starts while lit, so visibility callbacks from TorchSound cannot make an
        // unlit torch burn audibly.
        if (lit)
        {
            burningSoundInstance.start();
        }
    }

    public void disableBurningSound()
    {
        burningSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void OnDisable()
    {
        // Releases the instance and then stops it with fade-out.
        burningSoundInstance.release();
        disableBurningSound();
    }
}
