/*
 * Static balance formulas for weapon, ability and click-master costs, monster health and gold,
 * chest chance, war marks, boss timer and mob scaling; large values use DecimalX.
 */
using UnityEngine;
using IntXLib;

public class Formulas
{
    #region Constants
    protected const double  c_WeaponCostModifier              = 1.07;

    protected const double  c_BaseMonsterHealth               = 10.0;
    protected const double  c_MiniBossHealthScalar            = 5;
    protected const double  c_BossHealthScalar                = 10;
    protected const double  c_MonsterHealthModifier           = 1.6;

    protected const double  c_MonsterGoldScalar               = 2.0 / 30.0;

    protected const float   c_BaseTreasureChestSpawnChance    = 0.02f;

    protected const float   c_MonsterRespawnDelay             = 1.0f / 1.5f;

    protected const float   c_BossTimerAmount                 = 30.0f;
    #endregion

    public static DecimalX GetNextClickMasterLevelCost(int currentLevel)
    {
        // The level is the current level plus 5, capped at 20, and serves as the base cost:
        // current level 3 gives floor(8 * 1.07^3) = floor(9.80) = 9.
        int NewLevel = Mathf.Min(currentLevel + 5, 20);

        return GetNextWeaponLevelCost((DecimalX)NewLevel, currentLevel);
    }

    public static DecimalX GetNextWeaponLevelCost(DecimalX baseCost, int currentLevel)
    {
        // The cost grows 7% per level and is floored to a whole value.
        return (DecimalX.Floor(baseCost * DecimalX.Pow(c_WeaponCostModifier, currentLevel)));
    }

    public static DecimalX GetAbilityCost(DecimalX weaponBaseCost, int abilityLevel)
    {
        double fractionalValue = 0;

        // The per-level multiplier steps up every 25 levels: level 30 costs 30 * 2 = 60 times the
        // weapon's base cost, and level 60 costs 60 * 32/3 = 640 times.
        if (abilityLevel <= 25)
        {
            fractionalValue = 1;
        }
        else if (abilityLevel <= 50)
        {
            fractionalValue = 2;
        }
        else if (abilityLevel <= 75)
        {
            fractionalValue = 32.0 / 3.0;
        }
        else if (abilityLevel <= 100)
        {
            fractionalValue = 80;
        }
        else if (abilityLevel <= 125)
        {
            fractionalValue = 320;
        }
        else if (abilityLevel <= 150)
        {
            fractionalValue = 8000.0 / 3.0;
        }
        else if (abilityLevel <= 175)
        {
            fractionalValue = 32000;
        }
        else
        {
            fractionalValue = 80000;
        }

        return weaponBaseCost * (DecimalX)(abilityLevel * fractionalValue);
    }

    public static DecimalX GetMonsterHealth(int level, MapList.MobType mobType)
    {
        double typeModifier = 1;
        if (mobType == MapList.MobType.MINIBOSS)
        {
            typeModifier = c_MiniBossHealthScalar;
        }
        else if (mobType == MapList.MobType.BOSS)
        {
            typeModifier = c_BossHealthScalar;
        }

        // Base health is multiplied by 1.6 for each level past the first, then 10 is added per
        // level past the first, and the result is rounded up: a level 3 boss has 100 * 2.56 + 20 =
        // 276.
        return DecimalX.Ceiling((DecimalX)(typeModifier * c_BaseMonsterHealth) * DecimalX.Pow(c_MonsterHealthModifier, level - 1) + (DecimalX)((level - 1) * c_BaseMonsterHealth));
    }

    public static DecimalX GetMonsterGold(int level, MapList.MobType mobType, float goldMultiplier = 1.0f)
    {
        return (GetMonsterGold(GetMonsterHealth(level, mobType), goldMultiplier));
    }

    public static DecimalX GetMonsterGold(DecimalX monsterHealth, float goldMultiplier = 1.0f)
    {
        // Gold is one fifteenth of health times the multiplier, rounded up: 276 health gives 18.4,
        // so 19.
        return DecimalX.Ceiling(monsterHealth * (DecimalX)c_MonsterGoldScalar * (DecimalX)goldMultiplier);
    }

    public static float GetTreasureChestChance(int level, bool isBoss, float spawnModifier = 1.0f)
    {
        // Bosses never drop chests; other monsters get 2% times spawnModifier.
        return (isBoss ? 0 : spawnModifier * c_BaseTreasureChestSpawnChance);
    }

    public static float GetMonsterRespawnDelay()
    {
        return (c_MonsterRespawnDelay);
    }

    public static float GetEpicWarMarkBonusDamage()
    {
        // Each mark adds 10% damage, so 5 marks give 1.5.
        return (1.0f + (PlayerStateManager.Current.EpicWarMarks * 0.1f));
    }

    public static int GetNumberOfWarMarks(int Level)
    {
        float NumberOfMarks = 0;

        if (Level < 50)
        {
            NumberOfMarks = 0;
        }
        else if (Level <= 105)
        {
            NumberOfMarks = 1;
        }
        else
        {
            // Above level 105 the count follows ((Level - 80) / 25)^1.3, floored: level 130 gives
            // 2^1.3 ≈ 2.46, so 2, and level 180 gives 4^1.3 ≈ 6.06, so 6.
            NumberOfMarks = Mathf.Pow((Level - 80f) / 25f, 1.3f);
        }

        return (Mathf.FloorToInt(NumberOfMarks));
    }

    public static bool RollForWarMark()
    {
        float Roll = Random.Range(0.0f, 1.0f);

        // Succeeds only for rolls strictly above 0.5, about half the time.
        if (Roll > 0.5)
        {
            return (true);
        }

        return (false);
    }

    public static float GetMaxBossTimer()
    {
        return(c_BossTimerAmount);
    }

    public static void GetMobScaleAndOffset(float scaleFactor, out Vector3 scale, out Vector3 offset)
    {
        // A scaleFactor of 2 gives growth 0.5, a scale of 1.5 on every axis and a y offset of
        // -0.25.
        float growth = 0.25f * scaleFactor;
        scale = Vector3.one * (1.0f + growth);
        offset = new Vector3(0, -growth / 2.0f, 0); //Lower the model by half its growth so its base stays put
    }
}
