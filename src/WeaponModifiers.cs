using UnityEngine;

public static class WeaponModifiers
{
    public static float AbilityDpsAll       = 1.0f;     // multiplies all dps
    public static float CritChance          = 0f;       // what's the chance for a crit each second?
    public static float CritDamageModifier  = 10f;      // what's the damage of a crit (based on this weapons's dps)
    public static float ClickPercent        = 1.0f;     // percent total damage additional
    public static float ClickDpsModifier;
    public static float GoldPercent         = 1.0f;     // percent from gold get
    
    public static void Reset()
    {  
        AbilityDpsAll       = 1.0f;     // multiplies all dps
        CritChance          = 0f;       // what's the chance for a crit each second?
        CritDamageModifier  = 10f;      // what's the damage of a crit (based on this weapons's dps)
        ClickPercent        = 1.0f;     // overall damage done from click mods
		ClickDpsModifier	= 0f;
        GoldPercent         = 1.0f;     // percent from gold get

    }
    
}
