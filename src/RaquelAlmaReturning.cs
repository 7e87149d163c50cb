/*
 * Shows one of two Alma objects depending on the crater explosion cutscene's level. It then shows
 * or hides each townsperson by the remainingHours in their NPC data, and each shopkeeper is paired
 * with a replacement NPC so that exactly one of each pair is visible. After a 4.5-second wait it
 * turns the NPCs around one group at a time at 0.2-second intervals, and Olga, when present, also
 * plays a surprised animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaquelAlmaReturning : MonoBehaviour
{
    public GameObject raquelAlma, onlyAlma, olga, vana, archerNPC, ghoulNPC, tobiasNPC, avatarNPC, generalStoreNPC, weaponShopNPC, sharkNPC, samuraiNPC;

    /// <summary>
    /// Start runs as a coroutine, so all activation happens in the first frame before any wait, and
    /// the turning sequence continues across later frames.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        // Only one Alma object is activated here, and the other one keeps whatever active state it
        // already has in the scene.
        if (CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.OnlyAlma)
        {
            onlyAlma.gameObject.SetActive(true);
        }
        else
        {
            raquelAlma.gameObject.SetActive(true);
        }
        // Any positive remainingHours keeps the NPC present, while zero or a negative value hides
        // it.
        if (Helpers.instance.GetNPCData("VanaNPC").remainingHours > 0)
        {
            vana.gameObject.SetActive(true);
        }
        else
        {
            vana.gameObject.SetActive(false);
        }
        if (Helpers.instance.GetNPCData("OlgaNPC").remainingHours > 0)
        {
            olga.gameObject.SetActive(true);
        }
        else
        {
            olga.gameObject.SetActive(false);
        }
        // When this shopkeeper's hours have run out, its paired NPC (the ghoul here) is shown in
        // its place, and the same swap is used for the three pairs below.
        if (Helpers.instance.GetNPCData("GeneralShopNPC").remainingHours > 0)
        {
            generalStoreNPC.gameObject.SetActive(true);
            ghoulNPC.gameObject.SetActive(false);
        }
        else
        {
            generalStoreNPC.gameObject.SetActive(false);
            ghoulNPC.gameObject.SetActive(true);
        }
        if (Helpers.instance.GetNPCData("WeaponShopNPC").remainingHours > 0)
        {
            weaponShopNPC.gameObject.SetActive(true);
            archerNPC.gameObject.SetActive(false);
        }
        else
        {
            weaponShopNPC.gameObject.SetActive(false);
            archerNPC.gameObject.SetActive(true);
        }
        if (Helpers.instance.GetNPCData("AvatarNPC").remainingHours > 0)
        {
            avatarNPC.gameObject.SetActive(true);
            sharkNPC.gameObject.SetActive(false);
        }
        else
        {
            avatarNPC.gameObject.SetActive(false);
            sharkNPC.gameObject.SetActive(true);
        }
        if (Helpers.instance.GetNPCData("TobiasNPC").remainingHours > 0)
        {
            tobiasNPC.gameObject.SetActive(true);
            samuraiNPC.gameObject.SetActive(false);
        }
        else
        {
            tobiasNPC.gameObject.SetActive(false);
            samuraiNPC.gameObject.SetActive(true);
        }
        yield return gameTime.WaitForSeconds(4.5f);
        // Olga is checked because she may have been hidden above, but the flips that follow are
        // set whether or not their objects are active.
        if (olga.activeInHierarchy)
        {
            olga.GetComponent<SpriteRenderer>().flipX = true;
            yield return gameTime.WaitForSeconds(0.1f);
            olga.GetComponent<SpriteAnimator>().PlayAnimationOnce("Surprised");
        }
        yield return gameTime.WaitForSeconds(0.2f);
        // With Olga present, she turns at 4.5 s and plays her animation at 4.6 s, Vana turns at
        // 4.8 s, and the last pair at 5.6 s, and without her every step happens 0.1 s earlier.
        vana.GetComponent<SpriteRenderer>().flipX = true;
        yield return gameTime.WaitForSeconds(0.2f);
        tobiasNPC.GetComponent<SpriteRenderer>().flipX = true;
        samuraiNPC.GetComponent<SpriteRenderer>().flipX = true;
        yield return gameTime.WaitForSeconds(0.2f);
        sharkNPC.GetComponent<SpriteRenderer>().flipX = true;
        avatarNPC.GetComponent<SpriteRenderer>().flipX = true;
        yield return gameTime.WaitForSeconds(0.2f);
        archerNPC.GetComponent<SpriteRenderer>().flipX = true;
        yield return gameTime.WaitForSeconds(0.2f);
        ghoulNPC.GetComponent<SpriteRenderer>().flipX = true;
        generalStoreNPC.GetComponent<SpriteRenderer>().flipX = true;
    }
}
