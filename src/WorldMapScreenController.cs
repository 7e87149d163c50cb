/*
 * Drives the world map screen. OnEnable rebuilds the visited area and region lists; Start waits
 * 0.1 seconds, moves active area-name labels under a target parent and blinks the current region's
 * image. Terminal icons are children of terminalsParent named after regions, shown only when the
 * player's data strings hold the region name plus "Terminal", a flag ActivateNewTerminal adds for
 * the current region.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class WorldMapScreenController : PseudoSingleton<WorldMapScreenController>
{

	public GameObject[] areaNames;
	public GameObject areaNamesTargetParent;
	
	public UnityEngine.UI.Image[] areasImages;

	public Transform terminalsParent;
	public Transform bossParents;
	public GameObject newTerminalParticles;

	/// <summary>
	/// Set by StopAreaBlink and read only once Start's 0.1 second wait ends, so it must be set
	/// before then to suppress the blink.
	/// </summary>
	bool dontBlinkArea;

	public List<string> seenRegions;
	public List<string> seenAreas;

	public void OnEnable()
	{
		GetSeenRegionsAndAreas();
	}

	public void ActivateCurrentTerminals()
	{
		terminalsParent.gameObject.SetActive(true);

		for (int i = 0; i < terminalsParent.transform.childCount; i ++)
		{
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(terminalsParent.transform.GetChild(i).gameObject.name + "Terminal"))
			{
				terminalsParent.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

	public void ActivateNewTerminal()
	{
		terminalsParent.gameObject.SetActive(true);

		for (int i = 0; i < terminalsParent.transform.childCount; i ++)
		{
			if (terminalsParent.transform.GetChild(i).gameObject.name == PseudoSingleton<Helpers>.instance.GetAreaRegion(PseudoSingleton<DungeonMapLoader>.instance.areaName).regionName)
			{
				if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TerminalUnlocked"))
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TerminalUnlocked");
				}
				// Unlike the TerminalUnlocked flag above, this add has no Contains check, so each
				// call appends another entry.
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(PseudoSingleton<Helpers>.instance.GetAreaRegion(PseudoSingleton<DungeonMapLoader>.instance.areaName).regionName + "Terminal");
				
				terminalsParent.transform.GetChild(i).GetComponent<TweenScale>().enabled = true;
				terminalsParent.transform.GetChild(i).GetComponent<TweenRotation>().enabled = true;
				newTerminalParticles.transform.position = terminalsParent.transform.GetChild(i).transform.position;
				newTerminalParticles.gameObject.SetActive(true);

				// Toggling the icon off and on re-runs its components' enable callbacks.
				terminalsParent.transform.GetChild(i).gameObject.SetActive(false);
				terminalsParent.transform.GetChild(i).gameObject.SetActive(true);
			}
		}
	}

	public void StopAreaBlink()
	{
		dontBlinkArea = true;
	}

	IEnumerator Start()
	{
		yield return gameTime.IndependentWaitSeconds(0.1f);
		
		foreach (GameObject log in areaNames)
		{
			// Labels inactive in the hierarchy stay under their original parent.
			if (log.activeInHierarchy)
			{
				log.transform.parent = areaNamesTargetParent.transform;
			}
		}

		if (!dontBlinkArea)
		{
			foreach (UnityEngine.UI.Image log in areasImages)
			{

				// Each image is matched by its parent's name against the current region.
				if (PseudoSingleton<Helpers>.instance.GetAreaRegion(PseudoSingleton<DungeonMapLoader>.instance.areaName).regionName == log.transform.parent.name)
				{
					log.transform.GetComponent<TweenColor>().enabled = true;
				}
			}
		}
	}

	public void GetSeenRegionsAndAreas()
	{
		seenAreas = new List<string>();
		seenRegions = new List<string>();

		foreach (GeneratedArea generatedArea in PseudoSingleton<Helpers>.instance.GetPlayerData().generatedAreas)
		{
			// An area counts as seen only once at least one of its rooms is visited; both lists
			// stay free of duplicates.
			if (generatedArea.visitedRooms.Count > 0)
			{
				if (!seenAreas.Contains(generatedArea.areaName))
				{
					seenAreas.Add(generatedArea.areaName);
				}

				string regionName = PseudoSingleton<Helpers>.instance.GetAreaRegion(generatedArea.areaName).regionName;
				if (!seenRegions.Contains(regionName))
				{
					seenRegions.Add(regionName);
				}
			}
		}
	}
}
