/*
 * Runs a fishing spot that hides after one or two catches and comes back once its saved catch time
 * has run out. A catch goes through AddUse, which can store a FishLocation with the game hour and
 * minute in the player data. CheckIfDisappear may then hide the particles and restart the polling
 * coroutine, which keeps calling FishSpotAvailable until that entry expires and is removed.
 * MaterialJumpToPlayer and the tween callbacks after it animate the caught item's sprite flying
 * from the spot to the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class FishSpot : MonoBehaviour
{
    /// <summary>
    /// Catches since the spot last became available; the polling coroutine resets it to zero when
    /// the spot frees up.
    /// </summary>
    public int uses;
    public Transform materialParent;
    Transform currentPlayerTransform;
    public Transform particlesParent;
    public bool beingUsed;
    public bool deactivated;
    public GameObject tutorialArrow;

    public void Start()
    {
        // Stopped and started by name, so CheckIfDisappear can restart this same coroutine without
        // leaving a second poller running.
        StopCoroutine("CheckForFishSpotAvailability");
        StartCoroutine("CheckForFishSpotAvailability");
    }

    IEnumerator CheckForFishSpotAvailability ()
    {
        yield return gameTime.WaitForSeconds(0.2f);

        // Rechecks every 2 to 4 seconds, drawn at random each time; the particles are hidden only
        // on the first failed check.
        while (!FishSpotAvailable())
        {
            if (!deactivated)
            {
                deactivated = true;
                particlesParent.gameObject.SetActive(false);
            }
            yield return gameTime.WaitForSeconds((2f + Random.value * 2f));
        }

        // Reached once the spot is available, and the coroutine ends here; nothing polls again
        // until CheckIfDisappear restarts it.
        uses = 0;
        deactivated = false;
        particlesParent.gameObject.SetActive(true);
    }

    public bool FishSpotAvailable ()
    {
        // Checks to see if this fish spot has been recently used and how long ago.
        FishLocation fishSpotSave = GetFishSpotSave(MapManager.instance.playerRoom.sceneName, gameObject.name);

        // Example: with an entry saved at 5:20, the spot frees at 5:31 because 31 > 20 + 10, or at
        // any minute once the hour is no longer 5. Removing the expired entry lets SaveFishSpotUse
        // store a fresh one.
        if (fishSpotSave != null)
        {
            // If the hour has changed or enough time has passed then make this fish spot available.
            if (Helpers.instance.GetPlayerData().currentGameplayTime.hours != fishSpotSave.hours || Helpers.instance.GetPlayerData().currentGameplayTime.minutes > fishSpotSave.minutes + 10)
            { 
                Helpers.instance.GetPlayerData().usedFishLocations.Remove(fishSpotSave);
                return true;
            }
        }

        if (fishSpotSave == null)
        {
            return true;
        }

        return false;
    }

    public void SaveFishSpotUse()
	{
        // Keeps at most one entry per room and object name, so a later catch leaves the first
        // timestamp in place.
        if (GetFishSpotSave(MapManager.instance.playerRoom.sceneName, gameObject.name) == null)
		{
            Helpers.instance.GetPlayerData().usedFishLocations.Add(new FishLocation(MapManager.instance.playerRoom.sceneName, gameObject.name, Helpers.instance.GetPlayerData().currentGameplayTime.hours, Helpers.instance.GetPlayerData().currentGameplayTime.minutes));
        }
	}

    public FishLocation GetFishSpotSave (string sceneName, string objName)
	{
        foreach (FishLocation fishLocation in Helpers.instance.GetPlayerData().usedFishLocations)
		{
			if (fishLocation.sceneName == MapManager.instance.playerRoom.sceneName && fishLocation.objectName == gameObject.name)
			{
                return fishLocation;
			}
		}

        return null;
    }

    public void AddUse ()
	{
		// Only the first catch, or the first after an expired timestamp, saves a timestamp, so later catches never push the cooldown back.
		if (uses == 0 || FishSpotAvailable())
		{
            SaveFishSpotUse();
		}

        uses++;
    }

	public void CheckIfDisappear ()
	{
        if (deactivated)
		{
            return;
		}

        // Integer Random.Range excludes its upper bound, so the threshold is 1 or 2 and is drawn
        // anew on each call. One use hides the spot about half the time, and two or more always
        // hide it.
        if (uses >= Random.Range(1, 3))
		{
            deactivated = true;
            particlesParent.gameObject.SetActive(false);
            StopCoroutine("CheckForFishSpotAvailability");
            StartCoroutine("CheckForFishSpotAvailability");

            if (tutorialArrow != null)
			{
                tutorialArrow.gameObject.SetActive(false);
			}
		}
	}

    public void MaterialJumpToPlayer (Transform playerTransform, Vector3 originPosition, string fishItemName)
	{
        // Stored so that MaterialJump and MaterialDown, which run later, can read the player's
        // position.
        currentPlayerTransform = playerTransform;
        materialParent.gameObject.SetActive(false);
        // Killing old tweens and resetting the child's offset and rotation lets a new catch start
        // cleanly even if the previous flight is still running.
        materialParent.transform.DOKill();
        materialParent.transform.GetChild(0).GetComponent<SpriteRenderer>().material = Lists.instance.defaultSpriteMaterial;
        Helpers.instance.ApplyItemSprite(materialParent.transform.GetChild(0).GetComponent<SpriteRenderer>(), fishItemName);
        materialParent.transform.GetChild(0).DOKill();
        materialParent.transform.GetChild(0).transform.localPosition = Vector3.up * 0.3f;
        materialParent.transform.position = originPosition;
        materialParent.transform.GetChild(0).eulerAngles = Vector3.zero;
        StartCoroutine("MaterialJump");
    }

	IEnumerator MaterialJump ()
	{
		yield return gameTime.WaitForSeconds(0.2f);
        materialParent.gameObject.SetActive(true);
		// The parent slides over 0.5s to where the player stands at this moment, while the child
		// spins from 719 degrees back to zero (almost two turns) and rises to local height 4.
		materialParent.transform.DOMove(currentPlayerTransform.position, 0.5f).SetEase(Ease.Linear);
        materialParent.transform.GetChild(0).eulerAngles = Vector3.forward * 719;
		materialParent.transform.GetChild(0).DORotate(Vector3.zero, 0.5f, RotateMode.FastBeyond360).SetEase(Ease.OutSine);
        // The 0.3s rise plus the 0.2s drop in MaterialDown add up to the parent's 0.5s move; after
        // that, KillMaterialMovement stops the parent's tweens.
        materialParent.transform.GetChild(0).DOLocalMoveY(4 , 0.3f).SetEase(Ease.OutSine).OnComplete(MaterialDown);
    }

	public void MaterialGetAnimation()
	{
		materialParent.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
        materialParent.transform.GetChild(0).GetComponent<SpriteRenderer>().material = Lists.instance.flashMaterial;
        // DeactivateMaterial puts back the scale that is shrunk to zero here, so the next flight
        // shows the sprite at full size.
        materialParent.transform.GetChild(0).DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(DeactivateMaterial);
    }

    public void DeactivateMaterial()
    {
        materialParent.transform.GetChild(0).transform.localScale = Vector3.one;
        materialParent.gameObject.SetActive(false);
    }

	public void MaterialDown()
	{
        materialParent.transform.GetChild(0).DOMoveY(currentPlayerTransform.position.y + 2, 0.2f, false).SetEase(Ease.InSine).OnComplete(KillMaterialMovement);

    }

    public void KillMaterialMovement ()
	{
        materialParent.transform.DOKill();
    }
}
