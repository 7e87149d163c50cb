/*
 * Counts opened and total chests per area and shows the result as a help text. GetChestData resets
 * the shared static counters and recounts them from the chest list and the player's dataStrings.
 * Start calls it and then builds one line for the overall count and one line for each area group,
 * using translated area names.
 */
using UnityEngine;

public class ChestHelpPopup : MonoBehaviour
{
	public FText targetText;

	/// <summary>
	/// The counters are static, so they keep the values of the last GetChestData call for any other
	/// reader.
	/// </summary>
	public static int downtownTotal = 0;
	public static int downtownCollected = 0;
	public static int museumTotal = 0;
	public static int museumCollected = 0;
	public static int gardenTotal = 0;
	public static int gardenCollected = 0;
	public static int factoryTotal = 0;
	public static int factoryCollected = 0;
	public static int suburbsTotal = 0;
	public static int suburbsCollected = 0;
	public static int aquariumTotal = 0;
	public static int aquariumCollected = 0;
	public static int sewersTotal = 0;
	public static int sewersCollected = 0;
	public static int labTotal = 0;
	public static int labCollected = 0;
	public static int total = 0;
	public static int collected = 0;

	void Start()
	{
		GetChestData();

		// The text lists the overall total first, then a separator, then each area. The Garden
		// line also names the Caves, and the Factory line also names Industries, because those
		// areas are counted together.
		targetText.text = "[chest]  Total: " + collected + "/" + total;
		targetText.text += "\n";
		targetText.text += "-";
		targetText.text += "\n";
		targetText.text += "[chest]  "+ TranslationSystem.FindTerm("CheatMenu","Downtown", false) +": " + downtownCollected + "/" + downtownTotal;
		targetText.text += "\n";
		targetText.text += "[chest]  "+ TranslationSystem.FindTerm("CheatMenu","Garden", false) +"/"+TranslationSystem.FindTerm("CheatMenu","Caves", false)+": " + gardenCollected + "/" + gardenTotal;
		targetText.text += "\n";
		targetText.text += "[chest]  "+ TranslationSystem.FindTerm("CheatMenu","Museum", false) +": " + museumCollected + "/" + museumTotal;
		targetText.text += "\n";
		targetText.text += "[chest]  "+ TranslationSystem.FindTerm("CheatMenu","Aquarium", false) +": " + aquariumCollected + "/" + aquariumTotal;
		targetText.text += "\n";
		targetText.text += "[chest]  "+ TranslationSystem.FindTerm("CheatMenu","SuburbsHighways", false) +": " + suburbsCollected + "/" + suburbsTotal;
		targetText.text += "\n";
		targetText.text += "[chest]  "+ TranslationSystem.FindTerm("CheatMenu","Factory", false)+"/"+TranslationSystem.FindTerm("CheatMenu","Industries", false) +": " + factoryCollected + "/" + factoryTotal;
		targetText.text += "\n";
		targetText.text += "[chest]  "+ TranslationSystem.FindTerm("CheatMenu","Sewers", false) +": " + sewersCollected + "/" + sewersTotal;
		targetText.text += "\n";
		targetText.text += "[chest]  "+ TranslationSystem.FindTerm("MapTerms","Lab", false) +": " + labCollected + "/" + labTotal;

		this.targetText.gameObject.SetActive(true);

	}

	/// <summary>
	/// Recounts every chest in every area of the chest list. Counting starts again from zero on
	/// each call.
	/// </summary>
	public static void GetChestData()
	{
		downtownTotal = 0;
		downtownCollected = 0;
		museumTotal = 0;
		museumCollected = 0;
		gardenTotal = 0;
		gardenCollected = 0;
		factoryTotal = 0;
		factoryCollected = 0;
		suburbsTotal = 0;
		suburbsCollected = 0;
		aquariumTotal = 0;
		aquariumCollected = 0;
		sewersTotal = 0;
		sewersCollected = 0;
		labTotal = 0;
		labCollected = 0;
		total = 0;
		collected = 0;

		foreach(AreaChestList area in PseudoSingleton<Lists>.instance.chestList.areas)
		{
			foreach(ChestObject chest in area.chestList)
			{
				// A chest counts as opened when dataStrings contains "Chest" plus its chest name
				// plus its room name. For example, chest "A" in room "R1" is checked as
				// "ChestAR1".
				if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Chest" + chest.chestName + chest.roomName))
				{
					// Downtown and CraterTower count together, as do Garden and GardenCaves and
					// Suburbs and SuburbsRails. An area name not listed here adds only to the
					// overall counts.
					if(area.areaName == "Downtown" || area.areaName == "CraterTower")
					{
						downtownCollected++;
					}
					if(area.areaName == "Museum")
					{
						museumCollected++;
					}
					if(area.areaName == "Garden" || area.areaName == "GardenCaves")
					{
						gardenCollected++;
					}
					if(area.areaName == "Factory")
					{
						factoryCollected++;
					}
					if(area.areaName == "Sewers")
					{
						sewersCollected++;
					}
					if(area.areaName == "Suburbs" || area.areaName == "SuburbsRails")
					{
						suburbsCollected++;
					}
					if(area.areaName == "Aquarium")
					{
						aquariumCollected++;
					}
					if(area.areaName == "Lab")
					{
						labCollected++;
					}
					collected++;
				}

				// Chests marked dontCountToTotal still add to the collected counts when opened, so
				// collected can exceed total.
				if(!chest.dontCountToTotal)
				{
					if(area.areaName == "Downtown" || area.areaName == "CraterTower")
					{
						downtownTotal++;
					}
					if(area.areaName == "Museum")
					{
						museumTotal++;
					}
					if(area.areaName == "Garden" || area.areaName == "GardenCaves")
					{
						gardenTotal++;
					}
					if(area.areaName == "Factory")
					{
						factoryTotal++;
					}
					if(area.areaName == "Sewers")
					{
						sewersTotal++;
					}
					if(area.areaName == "Suburbs" || area.areaName == "SuburbsRails")
					{
						suburbsTotal++;
					}
					if(area.areaName == "Aquarium")
					{
						aquariumTotal++;
					}
					if(area.areaName == "Lab")
					{
						labTotal++;
					}
					total++;
				}
			}
		}

		// Uses >= because collected can be larger than total.
		if(collected >= total)
		{
			PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Chest");
		}
	}
}
