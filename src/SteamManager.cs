using Steamworks;

/// <summary>
/// The game's wrapper around the Steam API. The API is started on the first query; Initialized
/// stays false when Steam is not running or the user is not signed in.
/// </summary>
public static class SteamManager
{
	private static bool tried;
	private static bool initialized;

	public static bool Initialized
	{
		get
		{
			if (!tried)
			{
				tried = true;
				initialized = SteamAPI.Init();
			}
			return initialized;
		}
	}
}
