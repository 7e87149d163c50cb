using Galaxy.Api;
using UnityEngine;

/// <summary>
/// The game's wrapper around the GOG Galaxy SDK, added by GlobalGameManager. It starts the SDK
/// once with the client credentials set in the inspector; when that fails the SDK stays unused.
/// </summary>
public class GogGalaxyManager : MonoBehaviour
{
	public static GogGalaxyManager Instance;
	public string clientID;
	public string clientSecret;
	private static bool initialized;

	public static bool IsInitialized()
	{
		return initialized;
	}

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(this);
			return;
		}
		Instance = this;
		try
		{
			GalaxyInstance.Init(new InitParams(clientID, clientSecret));
			initialized = true;
		}
		catch (GalaxyInstance.Error e)
		{
			Debug.LogWarning("Could not initialise GOG Galaxy: " + e.Message);
		}
	}

	/// <summary>
	/// Errors from the SDK count as not signed in; silent keeps them out of the log.
	/// </summary>
	public bool IsSignedIn(bool silent)
	{
		try
		{
			return GalaxyInstance.User().SignedIn();
		}
		catch (GalaxyInstance.Error e)
		{
			if (!silent)
			{
				Debug.LogWarning("Could not get GOG sign-in status: " + e.Message);
			}
			return false;
		}
	}
}
