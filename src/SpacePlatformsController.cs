/*
 * Shows and hides a path of platforms based on how close each player is to them. Start waits one
 * frame, fills one time entry per platform, then launches a looping coroutine that checks every
 * platform against both players on each pass. A platform in range of either player fades in, and
 * one out of range of both fades out. The sorting order doubles as the shown or hidden flag, so
 * repeat calls do nothing. CloseDoor stops the loop, hides every platform and lifts any player
 * below a marker up to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class SpacePlatformsController : MonoBehaviour
{
    /// <summary>
    /// A platform's index here matches its entry in platformsTime.
    /// </summary>
    public List<SpriteRenderer> platformsPath;
    [HideInInspector]
    public List<float> platformsTime;
    public SpriteRenderer firstPlatform;
    /// <summary>
    /// Vertical range for the nearness checks; the horizontal range is fixed at 6 units.
    /// </summary>
    public float minimumDistance = 15;
    /// <summary>
    /// The appear and disappear orders must differ, because PlatformAppear and PlatformDisappear
    /// compare against them to tell a platform's current state.
    /// </summary>
    public int appearSortingOrder = -3;
    public int disappearSortingOrder = -4;
    public Color appearColor;
    public Color invisibleColor;
    public Transform minimumPlayerPosY;
    public GameObject doorObject;
    public void CloseDoor()
    {
        // A player is moved to the marker only when below it; a player at or above the marker
        // keeps its place.
        if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position.y < minimumPlayerPosY.transform.position.y)
        {
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = minimumPlayerPosY.transform.position;
        }
            
        if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position.y < minimumPlayerPosY.transform.position.y)
        {
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = minimumPlayerPosY.transform.position;
        }
        // This works because Start launches the coroutine by its name string; stopping it first
        // keeps the loop from fading platforms back in after they are hidden below.
        StopCoroutine("PlatformPathCoroutine");

        foreach (SpriteRenderer platform in platformsPath)
        {
            // Kills any running fade so it cannot override the instant switch to invisibleColor.
            platform.DOKill();
            platform.color = invisibleColor;
        }
        doorObject.gameObject.SetActive(true);
    }
    public IEnumerator Start()
    {
        // Defers setup and the first player checks until the next frame.
        yield return null;
        platformsTime = new List<float>();

        foreach (SpriteRenderer platform in platformsPath)
        {
            // -50 marks a platform that has not appeared yet; PlatformAppear overwrites it with
            // Time.time.
            platformsTime.Add(-50f);
        }

        StartCoroutine("PlatformPathCoroutine");
    }
    public IEnumerator PlatformPathCoroutine()
    {
        while (true)
        {
            // Index of the current platform, used to reach its entry in platformsTime.
            int currentPlatformId = 0;
             foreach (SpriteRenderer platform in platformsPath)
            {
                // The same check runs once per player. A platform out of this player's range is
                // hidden only if PlatformNearPlayer finds it far from the other player too, so it
                // fades only when both players are away.
                if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].gameObject.activeInHierarchy)
                {
                    // Distance is measured from the parent's position raised by one unit. For
                    // example, a parent at y 10 and a player at y 20 give |11 - 20| = 9, which is
                    // within the default 15.
                    if (Mathf.Abs((platform.transform.parent.position.y + 1) - PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position.y) < minimumDistance)
                    {
                        if (Mathf.Abs(platform.transform.parent.position.x - PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position.x) < 6)
                        {
                            PlatformAppear(platform, currentPlatformId);
                            // Pausing 0.1 s after each platform near a player makes a run of
                            // platforms appear one after another; far platforms add no wait.
                            yield return gameTime.WaitForSeconds(0.1f);
                        }
                        else
                        {
                            // An inactive other player counts as not near, through
                            // PlatformNearPlayer's first check.
                            if (!PlatformNearPlayer(platform.transform, 1))
                            {
                                PlatformDisappear(platform, currentPlatformId);
                            }
                        }
                    }
                    else
                    {
                        if (!PlatformNearPlayer(platform.transform, 1))
                        {
                            PlatformDisappear(platform, currentPlatformId);
                        }
                    }
                }

                // This runs even when player one already showed the platform; PlatformAppear then
                // returns early.
                if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].gameObject.activeInHierarchy)
                {
                    if (Mathf.Abs((platform.transform.parent.position.y + 1) - PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position.y) < minimumDistance)
                    {
                        if (Mathf.Abs(platform.transform.parent.position.x - PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position.x) < 6)
                        {
                            PlatformAppear(platform, currentPlatformId);
                            yield return gameTime.WaitForSeconds(0.1f);
                        }
                        else
                        {
                            if (!PlatformNearPlayer(platform.transform, 0))
                            {
                                PlatformDisappear(platform, currentPlatformId);
                            }
                        }
                    }
                    else
                    {
                        if (!PlatformNearPlayer(platform.transform, 0))
                        {
                            PlatformDisappear(platform, currentPlatformId);
                        }
                    }
                }

                currentPlatformId++;
            }

            // Pause between full passes over the path.
            yield return gameTime.WaitForSeconds(0.05f);
        }
    }
    /// <summary>
    /// Fades the platform in and draws it in front; its time entry records when it appeared. A
    /// platform already shown is left alone.
    /// </summary>
    public void PlatformAppear(SpriteRenderer platform, int platformId)
    {
        // The sorting order tells whether the platform is already shown.
        if (platform.sortingOrder == appearSortingOrder)
        {
            return;
        }
        platformsTime[platformId] = Time.time;
        platform.sortingOrder = appearSortingOrder;
        // Stops any fade in progress, such as a fade out, before the new one starts.
        platform.DOKill();
        platform.DOColor(appearColor, 0.3f);
    }

    /// <summary>
    /// Fades the platform out and draws it behind again.
    /// </summary>
    public void PlatformDisappear(SpriteRenderer platform, int platformId)
    {
        // Skipping an already hidden platform keeps its fade from restarting on every pass.
        if (platform.sortingOrder == disappearSortingOrder)
        {
            return;
        }
        platform.sortingOrder = disappearSortingOrder;
        platform.DOKill();
        platform.DOColor(invisibleColor, 0.3f);
    }

    /// <summary>
    /// Same test the loop applies: returns true only for an active player within minimumDistance
    /// vertically and 6 units horizontally of the platform's parent.
    /// </summary>
    public bool PlatformNearPlayer(Transform platform, int playerNum)
    {
        if (PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].gameObject.activeInHierarchy)
        {
            if (Mathf.Abs((platform.transform.parent.position.y + 1) - PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].transform.position.y) < minimumDistance)
            {
                // For example, a parent at x 3 and a player at x 8 are 5 apart and count, while a
                // player at x 9 is 6 apart and does not, because the test is strict.
                if (Mathf.Abs(platform.transform.parent.position.x - PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].transform.position.x) < 6)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        return false;
    }
}
