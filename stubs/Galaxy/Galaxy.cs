// Stand-in for the GOG Galaxy SDK (Galaxy.Api): offline, not signed in; achievements set are kept in memory.
using System;
using System.Collections.Generic;

namespace Galaxy.Api
{
    /// <summary>
    /// Nothing is uploaded, unlike the real SDK; achievements last only while the process runs.
    /// </summary>
    public class IStats
    {
        readonly Dictionary<string, uint> achieved = new Dictionary<string, uint>();
        public void GetAchievement(string name, ref bool unlocked, ref uint unlockTime)
        {
            unlocked = achieved.TryGetValue(name, out unlockTime);
        }
        public void SetAchievement(string name)
        {
            if (!achieved.ContainsKey(name)) achieved[name] = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
        public void StoreStatsAndAchievements() { }
    }

    public class InitParams
    {
        public string clientID, clientSecret;
        public InitParams(string clientID, string clientSecret) { this.clientID = clientID; this.clientSecret = clientSecret; }
    }

    public class IUser
    {
        public bool SignedIn() => false;
    }

    // The SDK starts, but nobody is signed in.
    public static class GalaxyInstance
    {
        static readonly IStats stats = new IStats();
        static readonly IUser user = new IUser();
        /// <summary>
        /// The client ID and secret are ignored.
        /// </summary>
        public static void Init(InitParams initParams) { }
        public static IUser User() => user;
        public static IStats Stats() => stats;

        public class Error : Exception
        {
            public Error(string message) : base(message) { }
        }
    }
}
