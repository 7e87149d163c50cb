using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the names of the upgrades gained most recently; skipping the escape intro clears it.
/// </summary>
public class UpgradeHistory : PseudoSingleton<UpgradeHistory>
{
	public List<string> mostRecentUpgrades = new List<string>();
}
