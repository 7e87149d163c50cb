/// <summary>
/// Gives each HUD element its player index: entry i in lifeBarList numbers the life bar, syringe
/// and weapon HUD at i. Combo bars stay unnumbered.
/// </summary>
public class LifeBarsManager : PseudoSingleton<LifeBarsManager>
{
	public LifeBarController[] lifeBarList;

	public SyringeController[] syringeList;

	public WeaponHUDController[] weaponHUDList;

	public ComboBar[] comboBarList;

	public void OnEnable()
	{
		SetPlayersID();
	}

	public void OnDisable()
	{
	}

	public void SetPlayersID()
	{
		for (int i = 0; i < lifeBarList.Length; i++)
		{
			lifeBarList[i].playerNum = i;
			syringeList[i].playerNum = i;
			weaponHUDList[i].playerNum = i;
		}
	}
}
