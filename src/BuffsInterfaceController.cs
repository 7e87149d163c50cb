/*
 * Keeps the two players' buff icon rows matched to the buff lists in player data. A coroutine
 * started on enable refreshes both rows once a second. It pauses during cutscenes and hides a row
 * when there is no level, or when that player's character is missing or dead. InsertBuffs maps
 * each buff to the icon at the same index, showing active buffs and hiding the rest. ReduceBuff
 * spends one use of a buff a frame later, removes the buff when its uses run out, and redraws the
 * row with a shake; for Attack buffs a per-player flag drops further reductions while one is
 * pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuffsInterfaceController : PseudoSingleton<BuffsInterfaceController>
{
	public BuffIconController[] p1BuffIconList;

	public BuffIconController[] p2BuffIconList;

	public Sprite attackBuffIcon;

	public Sprite defenseBuffIcon;

	public Sprite staminaIcon;

	public Sprite reloadBuffIcon;

	public Sprite syringeIcon;

	public Sprite speedIcon;

	public Sprite reviveIcon;

	/// <summary>
	/// Set while an Attack reduction for player one is pending; other buff types never read or set
	/// it.
	/// </summary>
	private bool p1ReducingBuff;

	private bool p2ReducingBuff;

	public void OnEnable()
	{
		// Cleared on each enable so a reduction coroutine stopped by deactivation cannot leave
		// Attack reductions blocked.
		p1ReducingBuff = false;
		p2ReducingBuff = false;
		StartCoroutine("BuffUpdateCoroutine");
	}

	public IEnumerator BuffUpdateCoroutine()
	{
		while (true)
		{
			yield return gameTime.WaitForSeconds(1.0);
			// During a cutscene the icons are left as they are and the check repeats each second.
			while (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(1.0);
			}
			if (PseudoSingleton<LevelController>.instance == null)
			{
				DisableAllP1Buffs();
				DisableAllP2Buffs();
			}
			else
			{
				if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter != null && !PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.dead)
				{
					// The periodic refresh passes updateTime true and shake false; UpdateBuff
					// passes the opposite pair.
					InsertBuffs(PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs, p1BuffIconList, 0, true, false);
				}
				else
				{
					DisableAllP1Buffs();
				}
				if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter != null && !PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.dead)
				{
					InsertBuffs(PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs, p2BuffIconList, 1, true, false);
				}
				else
				{
					DisableAllP2Buffs();
				}
			}
		}
	}

	/// <summary>
	/// Player numbers other than 0 or 1 do nothing.
	/// </summary>
	public void UpdateBuff(int playerNum, PlayerBuffTypes typeToShake)
	{
		if (playerNum == 0)
		{
			InsertBuffs(PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs, p1BuffIconList, playerNum, false, true, typeToShake);
		}
		if (playerNum == 1)
		{
			InsertBuffs(PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs, p2BuffIconList, playerNum, false, true, typeToShake);
		}
	}

	/// <summary>
	/// Buff i is drawn by icon i, so buffIcons needs at least playerBuffs.Count entries or indexing
	/// throws. If ShowBuff returns false the method returns at once, leaving every later icon,
	/// including those past the list, as it was. typeToShake defaults to Attack.
	/// </summary>
	public void InsertBuffs(List<PlayerBuffs> playerBuffs, BuffIconController[] buffIcons, int playerNum, bool updateTime, bool shake, PlayerBuffTypes typeToShake = PlayerBuffTypes.Attack)
	{
		int i;
		for (i = 0; i < playerBuffs.Count; i++)
		{
			if (playerBuffs[i].active)
			{
				if (!buffIcons[i].ShowBuff(playerBuffs[i], playerNum, updateTime, shake, typeToShake))
				{
					return;
				}
			}
			else if (buffIcons[i].gameObject.activeInHierarchy)
			{
				// An inactive buff keeps its slot with its icon hidden, so later icons do not
				// shift.
				buffIcons[i].gameObject.SetActive(false);
			}
		}
		// i now equals playerBuffs.Count; any icon past the last buff is hidden. With an empty
		// list, this hides every icon.
		for (; i < buffIcons.Length; i++)
		{
			if (buffIcons[i].gameObject.activeInHierarchy)
			{
				buffIcons[i].gameObject.SetActive(false);
			}
		}
	}

	public void DisableAllP1Buffs()
	{
		foreach (BuffIconController buffIconController in p1BuffIconList)
		{
			if (buffIconController.gameObject.activeInHierarchy)
			{
				buffIconController.gameObject.SetActive(false);
			}
		}
	}

	public void DisableAllP2Buffs()
	{
		foreach (BuffIconController buffIconController in p2BuffIconList)
		{
			if (buffIconController.gameObject.activeInHierarchy)
			{
				buffIconController.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Skips players lacking the buff and an Attack buff already being reduced for that player.
	/// StartCoroutine runs the coroutine up to its first yield, setting the flag at once, so a
	/// second Attack hit in the same frame returns here.
	/// </summary>
	public void ReduceBuff(int playerNum, PlayerBuffTypes buffType, int amount)
	{
		if (!PseudoSingleton<Helpers>.instance.PlayerHaveBuff(buffType, playerNum))
		{
			return;
		}
		if (buffType == PlayerBuffTypes.Attack && playerNum == 0 && p1ReducingBuff)
		{
			return;
		}
		if (buffType == PlayerBuffTypes.Attack && playerNum == 1 && p2ReducingBuff)
		{
			return;
		}
		StartCoroutine(ReduceBuffCoroutine(playerNum, buffType, amount));
	}

	public IEnumerator ReduceBuffCoroutine(int playerNum, PlayerBuffTypes buffType, int amount)
	{
		if (buffType == PlayerBuffTypes.Attack && playerNum == 0)
		{
			p1ReducingBuff = true;
		}
		if (buffType == PlayerBuffTypes.Attack && playerNum == 1)
		{
			p2ReducingBuff = true;
		}
		// Waits one frame before touching the buff list.
		yield return null;
		if (playerNum == 0)
		{
			for (int i = 0; i < PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count; i++)
			{
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs[i].buffType == buffType && PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs[i].active)
				{
					List<PlayerBuffs> p1Buffs;
					(p1Buffs = PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs)[i].remainingUses = p1Buffs[i].remainingUses - 1;
					if (PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs[i].remainingUses <= 0)
					{
						PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Remove(PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs[i]);
					}
					UpdateBuff(playerNum, buffType);
					if (buffType == PlayerBuffTypes.Attack && playerNum == 0)
					{
						p1ReducingBuff = false;
					}
					if (buffType == PlayerBuffTypes.Attack && playerNum == 1)
					{
						p2ReducingBuff = false;
					}
					yield break;
				}
			}
		}
		// Player one's branch ends in yield break on a match, so this point is reached only when
		// nothing matched.
		if (playerNum == 1)
		{
			for (int j = 0; j < PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Count; j++)
			{
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs[j].buffType == buffType && PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs[j].active)
				{
					List<PlayerBuffs> p1Buffs;
					(p1Buffs = PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs)[j].remainingUses = p1Buffs[j].remainingUses - 1;
					if (PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs[j].remainingUses <= 0)
					{
						PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Remove(PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs[j]);
					}
					UpdateBuff(playerNum, buffType);
					if (buffType == PlayerBuffTypes.Attack && playerNum == 0)
					{
						p1ReducingBuff = false;
					}
					if (buffType == PlayerBuffTypes.Attack && playerNum == 1)
					{
						p2ReducingBuff = false;
					}
					yield break;
				}
			}
		}
		// With no matching active buff, the flag stays set 0.2 seconds more, dropping Attack
		// reductions in that window.
		yield return gameTime.WaitForSeconds(0.2f);
		if (buffType == PlayerBuffTypes.Attack && playerNum == 0)
		{
			p1ReducingBuff = false;
		}
		if (buffType == PlayerBuffTypes.Attack && playerNum == 1)
		{
			p2ReducingBuff = false;
		}
	}
}
