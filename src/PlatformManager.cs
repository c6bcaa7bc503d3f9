/*
 * Wraps Steam achievements behind a static API. StartPlatform only logs whether SteamManager is
 * initialized, and UnlockAchievement does nothing unless it is.
 */
using UnityEngine;
using Steamworks;

public static class PlatformManager
{
    // Logros
    public enum Achievement
    {
        NEW_ACHIEVEMENT_1_0 = 0,
        NEW_ACHIEVEMENT_1_1 = 1,
        NEW_ACHIEVEMENT_1_2 = 2,
        NEW_ACHIEVEMENT_1_3 = 3,
        NEW_ACHIEVEMENT_1_4 = 4,
        NEW_ACHIEVEMENT_1_5 = 5,
        NEW_ACHIEVEMENT_1_6 = 6,
        NEW_ACHIEVEMENT_1_7 = 7,
        NEW_ACHIEVEMENT_1_8 = 8,
        NEW_ACHIEVEMENT_1_9 = 9,
        NEW_ACHIEVEMENT_1_10 = 10,
        NEW_ACHIEVEMENT_1_11 = 11,
    };

    //Iniciar el gestor de plataforma
    public static void StartPlatform ()
    {
        bool initialized = SteamManager.Initialized;
        Debug.Log("Steam Inicializado -> " + initialized);
    }
    
    //Desbloquear logros de steam
    public static void UnlockAchievement(int achievementNumber)
    {
        if (SteamManager.Initialized)
        {            
            // Only indices 0 to 11 map to an Achievement member; any other number is ignored
            // without a message.
            if(achievementNumber >= 0 && achievementNumber <= 11)
            {
                // Steam receives the enum member's name, so 3 becomes "NEW_ACHIEVEMENT_1_3";
                // StoreStats then persists it and RunCallbacks pumps pending Steam callbacks.
                SteamUserStats.SetAchievement(((Achievement)achievementNumber).ToString());
                SteamUserStats.StoreStats();
                Steamworks.SteamAPI.RunCallbacks();
            }
        }
    }
}
