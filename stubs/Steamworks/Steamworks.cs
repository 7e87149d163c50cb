// Stand-in for Steamworks.NET (Steam API): an offline machine, not signed in; achievements set are kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
    // Steam is not running here, so the API never starts.
    public static class SteamAPI
    {
        public static bool Init() => false;
    }

    public struct CSteamID { public ulong m_SteamID; }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => new CSteamID();
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => "";
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();
        public static bool GetAchievement(string name, out bool pbAchieved) { pbAchieved = achieved.Contains(name); return true; }
        public static bool SetAchievement(string name) => achieved.Add(name) || true;
        public static bool StoreStats() => true;
    }
}
