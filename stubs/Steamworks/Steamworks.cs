// Stand-in for Steamworks.NET (Steamworks) and its SteamManager helper: an offline client, achievements kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static void RunCallbacks() { }
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();

        public static bool SetAchievement(string pchName) { achieved.Add(pchName); return true; }

        // Read back (and reset) what was set; no script calls these, tests may.
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = achieved.Contains(pchName); return true; }

        public static bool ClearAchievement(string pchName) { achieved.Remove(pchName); return true; }

        public static bool StoreStats() => true;
    }
}

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
}
