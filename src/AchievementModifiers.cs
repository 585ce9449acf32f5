/*
 * Holds the global reward totals that ApplyAllAchievements resets and then accumulates; the two
 * multipliers start at 1 and the additive terms start at 0.
 */
using UnityEngine;
using IntXLib;

public static class AchievementModifiers
{
    public static float DpsAll = 1;
    public static float CritChance = 0;
    public static float CritDamageModifier = 0;
    public static float ClickDamage = 0;
    public static float GoldPercent = 1;
    /// <summary>
    /// Stored in the current player state instead of a static field, so Reset changes the player
    /// state too.
    /// </summary>
    public static float StartingClickDamage
    {
        get
        {
            return PlayerStateManager.Current.StartingClickDamage;
        }
        set
        {
            PlayerStateManager.Current.StartingClickDamage = value;
        }
    }
    
    public static void Reset()
    {
        DpsAll = 1;
        CritChance = 0;
        CritDamageModifier = 0;
        ClickDamage = 0;
        StartingClickDamage = 0;
        GoldPercent = 1;
    }
}
