/// <summary>
/// Tells builds for other stores whether the game was launched through the Steam client, which is
/// the case exactly when the Steam API could be started.
/// </summary>
public static class GlobalSteamManager
{
	public static bool OpenedViaSteam
	{
		get { return SteamManager.Initialized; }
	}
}
