/*
 * Fills six stat tables of 255 entries each time the object is enabled. Level-up cost is set by
 * hand for the first 16 levels, and the remaining entries stay zero. Each stat table starts from a
 * base value and grows from the previous entry with a cap.
 */
using UnityEngine;

public class LevelDatabase : PseudoSingleton<LevelDatabase>
{
	public int[] levelUpCost;

	public int[] lifeLevels;

	public int[] staminaLevels;

	public int[] strengthLevels;

	public int[] gunLevels;

	public int[] acidVesselLevels;

	public new void OnEnable()
	{
		levelUpCost = new int[255];
		lifeLevels = new int[255];
		staminaLevels = new int[255];
		strengthLevels = new int[255];
		gunLevels = new int[255];
		acidVesselLevels = new int[255];
		lifeLevels[0] = 7;
		staminaLevels[0] = 24;
		strengthLevels[0] = 3;
		gunLevels[0] = 1;
		acidVesselLevels[0] = 24;
		levelUpCost[0] = 0;
		levelUpCost[1] = 0;
		levelUpCost[2] = 0;
		levelUpCost[3] = 320;
		levelUpCost[4] = 700;
		levelUpCost[5] = 1300;
		levelUpCost[6] = 2500;
		levelUpCost[7] = 3750;
		levelUpCost[8] = 4500;
		levelUpCost[9] = 5500;
		levelUpCost[10] = 6500;
		levelUpCost[11] = 7500;
		levelUpCost[12] = 8250;
		levelUpCost[13] = 9000;
		levelUpCost[14] = 10000;
		levelUpCost[15] = 13000;
		// Life rises by 1 per level until it reaches 50. Stamina goes 24, 26 (ceiling of 25.2),
		// 28, capped at 99. Gun goes 1, 2, 3 because the ceiling rounds every small gain up.
		for (int i = 1; i < lifeLevels.Length; i++)
		{
			lifeLevels[i] = Mathf.Clamp(Mathf.CeilToInt(lifeLevels[i - 1] + 1), 0, 50);
			staminaLevels[i] = Mathf.Clamp(Mathf.CeilToInt(staminaLevels[i - 1] * 1.05f), 0, 99);
			strengthLevels[i] = Mathf.Clamp(Mathf.CeilToInt(strengthLevels[i - 1] * 1.033f), 0, 99);
			gunLevels[i] = Mathf.Clamp(Mathf.CeilToInt(gunLevels[i - 1] * 1.033f), 0, 99);
			acidVesselLevels[i] = Mathf.Clamp(Mathf.CeilToInt(acidVesselLevels[i - 1] * 1.05f), 0, 99);
		}
	}
}
