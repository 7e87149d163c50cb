/*
 * In the main story only, spawns an inactive moon face enemy at the stand and breaks the glass to
 * reveal it when DestroyGlass is called. The clone's name is its key in
 * LevelController.deceasedEnemiesInfo, so a stand whose face is already recorded there loads
 * broken, with the face shown, and will not break again.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreakableMuseumStand : MonoBehaviour
{
    public GameObject fullGlassPlatform;
    public GameObject destroyedGlassPlatform;

    public GameObject moonFacePrefab;
    GameObject moonfaceInstance;
    public SpriteAnimator glassAnimator;

    [EventRef]
    public string glassBreakSound;

    bool enemyAlreadyDead;
    public IEnumerator Start()
    {
        if (Helpers.instance.GetPlayerData().gameType != GameType.MainStory)
            yield break;

        // Deactivating the template first makes the clone start inactive until the glass breaks.
        moonFacePrefab.gameObject.SetActive(false);

        moonfaceInstance = Instantiate(moonFacePrefab, transform.parent);
        // The name joins the stand name, "face" and the room's scene name: a stand "Stand1" in
        // scene "Hall" gives "Stand1faceHall".
        moonfaceInstance.gameObject.name = this.gameObject.name + "face" + MapManager.instance.playerRoom.sceneName;
        moonfaceInstance.transform.position = transform.position;

        foreach (DeceasedEnemyInfo ee in LevelController.deceasedEnemiesInfo)
        {
            if (ee.enemyName == this.gameObject.name + "face" + MapManager.instance.playerRoom.sceneName)
            {
                fullGlassPlatform.gameObject.SetActive(false);
                destroyedGlassPlatform.gameObject.SetActive(true);
                // Shows the last frame of GlassBreak so the glass looks broken without playing the
                // animation.
                glassAnimator.mySpriteRenderer.sprite = glassAnimator.GetAnimationSheet("GlassBreak")[glassAnimator.GetAnimationSheet("GlassBreak").Length - 1];
                enemyAlreadyDead = true;
                moonfaceInstance.gameObject.SetActive(true);
            }
        }
    }

    public void DestroyGlass()
    {
        if (Helpers.instance.GetPlayerData().gameType != GameType.MainStory)
            return;

        if (enemyAlreadyDead)
            return;

        // Calls within the first 3 seconds after a scene load are ignored.
        if (gameTime.timeSinceSceneLoad < 3)
            return;

        StartCoroutine("DestroyGlassCoroutine");

    }

    public IEnumerator DestroyGlassCoroutine()
    {
        destroyedGlassPlatform.gameObject.SetActive(true);
        yield return glassAnimator.PlayAnimation("GlassShake");
        fullGlassPlatform.gameObject.SetActive(false);
        moonfaceInstance.gameObject.SetActive(true);
        AudioController.Play(glassBreakSound);
        yield return glassAnimator.PlayAnimation("GlassBreak");
    }
}
