/*
 * Shows or hides a target object based on the door values on each wall of the current dungeon
 * room. After a short delay, and one extra 3 s wait if the map data is not ready, four per-wall
 * lists are checked under the activation type. When the check fails, an optional exception object
 * is shown instead. The lists are mirrored in place whenever the room's flip setting differs from
 * their current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FilteredByDoorLayout : MonoBehaviour
{
	public void OnEnable()
	{
		if (this.targetObject == null)
		{
			// With no target set, the component shows or hides its own object.
			this.targetObject = base.gameObject;
		}
		base.StartCoroutine("CheckActivation");
	}

	private IEnumerator CheckActivation()
	{
		yield return new WaitForSeconds(0.005f);
		// This is a single wait, not a retry: after 3 s the check runs whether or not the data has
		// arrived.
		if (PseudoSingleton<DungeonMapLoader>.instance.dungeonMap == null || PseudoSingleton<DungeonMapLoader>.instance.dungeonMap.Count == 0 || PseudoSingleton<DungeonMapLoader>.instance.playerRoom == null || PseudoSingleton<DungeonMapLoader>.instance.playerRoom.myDoorsData == null)
		{
			yield return new WaitForSeconds(3f);
		}
		yield return new WaitForSeconds(this.checkDelay);
		bool canSpawn = this.PossibleToSpawn();
		this.targetObject.SetActive(canSpawn);
		if (!canSpawn && this.exception != null)
		{
			this.exception.gameObject.SetActive(true);
		}
		yield break;
	}

	public bool PossibleToSpawn()
	{
		return this.CheckDoorFilter();
	}

	public void FlipDoorFilters()
	{
		// Left and right lists trade places, and values 1 and 3 swap on the up and down lists
		// while other values stay. An up list [1,2,3] becomes [3,2,1].
		List<int> list = new List<int>(this.rightDoorFilter);
		this.rightDoorFilter = new List<int>(this.leftDoorFilter);
		this.leftDoorFilter = new List<int>(list);
		for (int i = 0; i < this.upDoorFilter.Count; i++)
		{
			if (this.upDoorFilter[i] == 1)
			{
				this.upDoorFilter[i] = 3;
			}
			else if (this.upDoorFilter[i] == 3)
			{
				this.upDoorFilter[i] = 1;
			}
		}
		for (int j = 0; j < this.downDoorFilter.Count; j++)
		{
			if (this.downDoorFilter[j] == 1)
			{
				this.downDoorFilter[j] = 3;
			}
			else if (this.downDoorFilter[j] == 3)
			{
				this.downDoorFilter[j] = 1;
			}
		}
	}

	public bool CheckDoorFilter()
	{
		// This changes the lists themselves, so they are flipped only when their state differs from the room's.
		if (PseudoSingleton<DungeonMapLoader>.instance.playerRoom.flip != this.filtersFlipped)
		{
			this.FlipDoorFilters();
			this.filtersFlipped = !this.filtersFlipped;
		}
		// The same test runs for each wall. In disable mode, a wall whose value is in its list
		// fails the check. In enable mode, a non-empty list without the wall's value fails it, and
		// empty lists never block. For example, enable mode with up=[2] and other lists empty
		// passes only when upWall is 2. Any other activation type returns true.
		if (this.upDoorFilter.Contains(PseudoSingleton<DungeonMapLoader>.instance.playerRoom.myDoorsData.upWall))
		{
			if (this.activationType == ActivationType.DisableOnlyInTheseConditions)
			{
				return false;
			}
		}
		else if (this.upDoorFilter.Count > 0 && this.activationType == ActivationType.EnableOnlyInTheseConditions)
		{
			return false;
		}
		if (this.rightDoorFilter.Contains(PseudoSingleton<DungeonMapLoader>.instance.playerRoom.myDoorsData.rightWall))
		{
			if (this.activationType == ActivationType.DisableOnlyInTheseConditions)
			{
				return false;
			}
		}
		else if (this.rightDoorFilter.Count > 0 && this.activationType == ActivationType.EnableOnlyInTheseConditions)
		{
			return false;
		}
		if (this.leftDoorFilter.Contains(PseudoSingleton<DungeonMapLoader>.instance.playerRoom.myDoorsData.leftWall))
		{
			if (this.activationType == ActivationType.DisableOnlyInTheseConditions)
			{
				return false;
			}
		}
		else if (this.leftDoorFilter.Count > 0 && this.activationType == ActivationType.EnableOnlyInTheseConditions)
		{
			return false;
		}
		if (this.downDoorFilter.Contains(PseudoSingleton<DungeonMapLoader>.instance.playerRoom.myDoorsData.downWall))
		{
			if (this.activationType == ActivationType.DisableOnlyInTheseConditions)
			{
				return false;
			}
		}
		else if (this.downDoorFilter.Count > 0 && this.activationType == ActivationType.EnableOnlyInTheseConditions)
		{
			return false;
		}
		return true;
	}

	public List<int> upDoorFilter;

	public List<int> leftDoorFilter;

	public List<int> rightDoorFilter;

	public List<int> downDoorFilter;

	public GameObject targetObject;

	public GameObject exception;

	public ActivationType activationType;

	public float checkDelay = 0.025f;

	/// <summary>
	/// The flag remembers whether the lists are mirrored now, so repeated checks do not flip them
	/// twice.
	/// </summary>
	private bool filtersFlipped;
}
