/*
 * Holds the combat stats of a hit object. On its first enable, it scales totalLife once by the
 * player's difficulty settings. The appliedLifeDifficulty flag stops re-enabling from compounding
 * the scaling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Atributes : MonoBehaviour
{
	public int damage;

	[HideInInspector]
	public int lastRecievedDamage;

	public int totalLife;

	[HideInInspector]
	public int life;

	public bool mechaIsImmune;

	public bool isMechaStep;

	public SortingObject myOwner;

	public HitObjectType myType;

	public List<HitObjectType> ignore = new List<HitObjectType>();

	public List<HitObjectType> defendAgainst = new List<HitObjectType>();

	public bool bounceThePlayerBack;

	public EnemyLifeBars myLifeBarHUD;

	public MeleeWeaponClass meleeWeaponClass;

	[Range(0f, 100f)]
	public int freezePossibility;

	[Range(0f, 100f)]
	public int firePossibility;

	[Range(0f, 100f)]
	public int eletricPossibility;

	public string bossName;

	public bool appliedLifeDifficulty;

	public bool isDog;

	public bool immuneToDog;


	public void OnEnable()
	{
		// If myOwner is not assigned, it falls back to the parent's SortingObject, if the parent
		// has one.
		if (this.myOwner == null && base.transform.parent != null)
		{
			this.myOwner = base.transform.parent.GetComponent<SortingObject>();
		}
		// Each step rounds up before the next, so order matters. For totalLife 100 on Hard with
		// combat assist and a boss bar: ceil(140) = 140, then ceil(105) = 105, then ceil(126) =
		// 126.
		if (!this.appliedLifeDifficulty)
		{
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				this.totalLife = Mathf.CeilToInt(this.totalLife * 1.4f);
			}
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist) {
				totalLife = Mathf.CeilToInt(totalLife * 0.75f);
			}
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard && base.GetComponent<EnemyHitBox>() != null && base.GetComponent<EnemyHitBox>().bossBar)
			{
				this.totalLife = Mathf.CeilToInt(this.totalLife * 1.2f);
			}
			this.appliedLifeDifficulty = true;
		}
	}
}
