/*
 * Shows a queued popup when a met NPC's remaining hours drop below 24, and another when they reach
 * zero. A coroutine checks every 2 seconds of game time and skips the check while popups,
 * cutscenes, bosses or combat music are active. When a check passes, it fills a queue of NPC names
 * and shows the first one. Flags stored in the player's notificationStrings, "24Hours" plus the
 * name and "Dead" plus the name, stop the same warning from repeating. Both flags are cleared once
 * the NPC's hours are back to 24 or more.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPopup : PseudoSingleton<NotificationPopup>
{
    public Image SpritePortrait;
    public RectTransform spriteTransform;
    public RectTransform notificationWindowTransform;
    public FText myText;
    /// <summary>
    /// The idle frames of the NPC currently shown, which SpriteAnimation cycles through.
    /// </summary>
    private Sprite[] currentSprites;
	public static string globalNpcName;
	/// <summary>
	/// A FIFO queue of names waiting for a popup. It persists between loop passes, and FillNpcList
	/// avoids adding duplicates.
	/// </summary>
	public List<string> npcs;

	
    public void OnEnable()
    {
        // Stopping first ensures that re-enabling never runs two polling loops at once.
        StopAllCoroutines();
        StartCoroutine("ShowNotifications");
    }

    public void StopAllNotifications()
    {
        notificationWindowTransform.DOKill();
        SpritePortrait.DOKill();
        notificationWindowTransform.gameObject.SetActive(false);
        notificationWindowTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -50);
        StopAllCoroutines();
        StartCoroutine("ShowNotifications");
    }
	
	IEnumerator ShowNotifications()
	{
		while(true)
		{
			yield return gameTime.WaitForSeconds(2);

			// Each guard skips this pass and waits another 2 seconds, so a popup appears only in
			// ordinary main-story play where time passes.
			if (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
			{
				continue;
			}
			if (PseudoSingleton<LevelController>.instance == null)
			{
				continue;
			}
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
			{
				continue;
			}
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses)
			{
				continue;
			}
			if (PseudoSingleton<PlayersManager>.instance == null)
			{
				continue;
			}
			if (!PlayerInfo.AtLeastOnePlayerAlive())
			{
				continue;
			}
			if (RaquelBody.escapeCutscene)
			{
				continue;
			}
			if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0)
			{
				continue;
			}
			if (DuringCutscene()) 
			{
				continue;
			}

			FillNpcList();

			if (npcs.Count > 0)
			{
				// An NPC queued on an earlier pass may have been flagged dead since then. It is
				// dropped without a popup, and the head of the queue is removed either way.
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Contains("Dead" + npcs[0]) == false)
				{
					// Waiting on the popup keeps popups one at a time.
					yield return ShowNPCNotification(npcs[0]);
				}
				npcs.RemoveAt(0);
				continue;
			}
		}
    }

	/// <summary>
	/// An active crater death cutscene makes this return false before any other check, so popups
	/// can still show during it.
	/// </summary>
	public bool DuringCutscene()
	{
		if (PseudoSingleton<DarkMonsterCraterCutscene>.instance != null)
		{
			if (PseudoSingleton<DarkMonsterCraterCutscene>.instance.deathCutscene)
			{
				return false;
			}
		}

        if (PlayerInfo.cutscene)
        {
            return true;
        }

		if (PseudoSingleton<LevelController>.instance.playerInvencible || PseudoSingleton<LevelController>.instance.duringBoss)
		{
			return true;
		}

		return false;
    }
    
	/// <summary>
	/// Adds names to the queue and never removes them.
	/// </summary>
	public void FillNpcList()
	{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings == null)
        {
			PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings = new List<string>();
		}

        
        foreach (NPCData data in PseudoSingleton<Helpers>.instance.GetPlayerData().npcData)
        {
            if (PseudoSingleton<Helpers>.instance.GetNPCObject(data.npcName).showNotification == false)
            {
                continue;
            }

			// Hours at 24 or more reset both flags, so a later countdown warns again.
			if (data.remainingHours >= 24)
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Remove("24Hours" + data.npcName);
				PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Remove("Dead" + data.npcName);
			}
			
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Contains("Dead" + data.npcName))
            {
				continue;
			}

            if (data.met == true)
            {
                // First warning: the NPC has been met, is under 24 hours, and has not been warned
                // yet.
                if (data.remainingHours < 24 && !PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Contains("24Hours" + data.npcName))
                {
                    if (!npcs.Contains(data.npcName))
                        npcs.Add(data.npcName);
                }
            }

            if (data.met == true)
            {
                // Second warning: at zero hours a met NPC is queued again even though its 24Hours
                // flag exists, because its Dead flag does not exist yet. IrisNPC is left out of
                // this step.
                if (data.remainingHours <= 0 && data.npcName != "IrisNPC")
                {
                    if(!npcs.Contains(data.npcName))
                        npcs.Add(data.npcName);
                }
            }
        }
    }
	
	/// <summary>
	/// Plays one popup. It slides in, shows either the near-death or the unsighted text with the
	/// NPC's animated portrait, records the flags, and slides out. It uses unscaled waits and
	/// tweens, so it keeps running when timeScale is changed.
	/// </summary>
	public IEnumerator ShowNPCNotification(string npcName)
	{
		transform.SetAsLastSibling();
		bool npcDead = false;

        // The hours are checked again at show time, because they may have changed since the name
        // was queued.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours >= 24)
        {
            yield break;
        }

		if (npcName == "IrisNPC" && PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours <= 0)
		{
			yield break;
		}

        // npcDead must be computed before the Dead flag is added further down. Otherwise it would
        // always read false.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours <= 0)
        {
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Contains("Dead" + npcName))
            {
                npcDead = true;
            }
        }
        
		notificationWindowTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -50);
		// The window slides in from y = -50 to y = 1 over 0.3 seconds.
		notificationWindowTransform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0,1), 0.3f).SetEase(Ease.OutSine).SetLoops(1, LoopType.Restart).SetUpdate(true);

		myText.timeBetweenChars = 0;
		

		notificationWindowTransform.gameObject.SetActive(true);

		globalNpcName = TranslationSystem.FindTerm("NPCNames", npcName);
		Debug.Log ("Setting npc name as = " + npcName);
		
        if (npcDead)
        {
            myText.text = TranslationSystem.FindTerm("Terms", "npcUnsightedNotification");
        }
        else
        {
            myText.text = TranslationSystem.FindTerm("Terms", "npcNearDeathNotification");
        }

        // A zero character delay plus an empty originalText make the text appear at once.
        myText.originalText = "";
		myText.ApplyText(true, true, "");
		
        // The sprite offset is reset for each NPC, so offsets from an earlier popup do not carry
        // over.
        AdjustSpritePosition(npcName);
        currentSprites = PseudoSingleton<Helpers>.instance.GetNPCObject(npcName).idleSprites;
		StartCoroutine("SpriteAnimation");
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.npcNotification, 2.3f, 1.0f);
		
		// This is always true here, because hours of 24 or more returned early.
		if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours < 24)
		{
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Contains("24Hours" + npcName))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Add("24Hours" + npcName);
			}
		}

		if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours <= 0)
		{
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Contains("Dead" + npcName))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().notificationStrings.Add("Dead" + npcName);
			}
		}

		// Both branches keep the window up for 3 seconds in total. Near-death waits 1.5 + 0.5 + 1
		// seconds. Unsighted waits 0.75 + 0.75 + 0.5 + 1 seconds, with the portrait fading to
		// black over 1.5 seconds during the first part.
		if (!npcDead)
		{
			yield return gameTime.IndependentWaitSeconds(1.5f);
		}
		else 
		{
			yield return gameTime.IndependentWaitSeconds(0.75f);

			SpritePortrait.DOColor(Color.black, 1.5f).SetUpdate(true);

			yield return gameTime.IndependentWaitSeconds(0.75f);
		}
		
		yield return gameTime.IndependentWaitSeconds(0.5f);

		yield return gameTime.IndependentWaitSeconds(1f);
        notificationWindowTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1);
		notificationWindowTransform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0,-50),0.35f).SetEase(Ease.InSine).SetLoops(1, LoopType.Restart).SetUpdate(true);
		
		// The wait slightly outlasts the 0.35-second slide-out, so the window is hidden only after
		// it leaves the screen.
		yield return gameTime.IndependentWaitSeconds(0.4f);

        notificationWindowTransform.gameObject.SetActive(false);
		StopCoroutine("SpriteAnimation");
		yield break;
	}

	/// <summary>
	/// Resets the portrait to (0,-12) at scale 1, then applies per-name tweaks. Example: ClaraNPC
	/// ends at (0,-10), mirrored. FishNPC ends at (-7,-10).
	/// </summary>
	public void AdjustSpritePosition(string npcName)
	{
        spriteTransform.anchoredPosition = new Vector2(0, -12);
        spriteTransform.localScale = new Vector3(1, 1, 1);

        if (npcName == "BlacksmithNPC" || npcName == "Blacksmith2NPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * 6;
        }

        if (npcName == "WeaponShopNPC")
        {
            spriteTransform.localScale = new Vector3(-1, 1, 1);
        }

        if (npcName == "OlgaNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * 7;
        }

        if (npcName == "ElisaNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * 3;
        }

        if (npcName == "ClaraNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * 2;
            spriteTransform.localScale = new Vector3(-1, 1, 1);
        }

        if (npcName == "GrandmaNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * -3;
            spriteTransform.localScale = new Vector3(-1, 1, 1);
        }

        if (npcName == "ChipNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * 7;
        }

        if (npcName == "FishNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * 2;
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.left * 7;
        }

        if (npcName == "AvatarNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * 6;
        }

        if (npcName == "IrisNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.up * 12;
        }


        if(npcName == "ArmadilloNPC")
        {
            spriteTransform.anchoredPosition = spriteTransform.anchoredPosition + Vector2.left * 4;
        }

    }
	public IEnumerator SpriteAnimation()
    {
		// Resets the color to white, which undoes a previous black fade.
		SpritePortrait.color = Color.white;
        while (true)
			{
				for(int i = 0; i < currentSprites.Length; i++)
				{
					SpritePortrait.sprite = currentSprites[i];
                    SpritePortrait.SetNativeSize();
                yield return gameTime.WaitForSeconds(0.075f);
				}
				// Yielding here stops an empty sprite array from looping forever within one frame.
				yield return null;
			}
	}

}
