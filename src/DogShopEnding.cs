/*
 * Sets up the dog shop ending scene: it shows either the living or the dead Tobias object from
 * TobiasNPC's remaining hours and shows each of dogs 0–3 that the save marks as rescued. After
 * three seconds, the visible dogs start crying one at a time, one second apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DogShopEnding : MonoBehaviour
{
    public GameObject shibaSprite;
    public GameObject dobbermanSprite;
    public GameObject stBernardSprite;
    public GameObject poodleSprite;
    public GameObject dobbermanHappySprite;
    public GameObject stBernardHappySprite;
    public GameObject poodleHappySprite;
    public GameObject tobiasDead;
    public GameObject tobiasAlive;
    // Start is called before the first frame update
    public IEnumerator Start()
    {
        // Any positive remaining hours count as alive; zero or less shows the dead version.
        if(Helpers.instance.GetNPCData("TobiasNPC").remainingHours > 0)
        {
            tobiasAlive.gameObject.SetActive(true);
        }
        else
        {
            tobiasDead.gameObject.SetActive(true);
        }

        // The shiba has only one sprite, while dogs 1–3 also enable a happy sprite. Dog data 4 is
        // not checked here.
        if(Helpers.instance.GetDogData(0).rescued == true)
        {
            shibaSprite.gameObject.SetActive(true);
        }
        if(Helpers.instance.GetDogData(1).rescued == true)
        {
            stBernardHappySprite.gameObject.SetActive(true);
            stBernardSprite.gameObject.SetActive(true);
        }
        if(Helpers.instance.GetDogData(2).rescued == true)
        {
            dobbermanHappySprite.gameObject.SetActive(true);
            dobbermanSprite.gameObject.SetActive(true);
        }
        if(Helpers.instance.GetDogData(3).rescued == true)
        {
            poodleHappySprite.gameObject.SetActive(true);
            poodleSprite.gameObject.SetActive(true);
        }

        yield return gameTime.WaitForSeconds(3f);

        float howlVolume = 0.5f;
        // The howl order is shiba, Dobermann, St Bernard, poodle, each with its own third Play
        // argument (1.2, 1, 0.8, 1.35). A dog that was not shown stays silent, but its one-second
        // wait still passes.
        if(shibaSprite.gameObject.activeInHierarchy == true)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.dogHowling, howlVolume, 1.2f);
            shibaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Cry");
        }

        yield return gameTime.WaitForSeconds(1f);

        if(dobbermanSprite.gameObject.activeInHierarchy == true)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.dogHowling, howlVolume, 1f);
            dobbermanSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Cry");
        }

        yield return gameTime.WaitForSeconds(1f);

        if(stBernardSprite.gameObject.activeInHierarchy == true)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.dogHowling, howlVolume, 0.8f);
            stBernardSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Cry");
        }

        yield return gameTime.WaitForSeconds(1f);

        if(poodleSprite.gameObject.activeInHierarchy == true)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.dogHowling, howlVolume, 1.35f);
            poodleSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Cry");
        }
    }
}
