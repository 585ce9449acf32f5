/*
 * Turns a 1-based level into a world and a stage: each block of 12 levels is one world, the worlds
 * cycle through Maps, and each full cycle raises a scale factor. SetMap sets the static Current,
 * Next and Prev maps and shows only Current's background. GetMob answers which enemy a level has.
 * Awake sets Instance.
 */
using UnityEngine;

public class MapList : MonoBehaviour
{
    public enum MobType { MOB, MINIBOSS, BOSS }

    public const int LevelsPerMap = 12;     //One per stage button on the map tablet
    public const int ForgedStartsAt = 5;    //World from which bosses reward forge items

    public MapInfo[]            Maps;
    public int                  KillsToAdvance = 12;

    public static MapList       Instance;
    public static MapInfo       Current;
    public static MapInfo       Next;
    public static MapInfo       Prev;
    public static float         MobScaleFactor;     //How many times the worlds came round
    public static float         NextMobScaleFactor;

    public void Awake()
    {
        Instance = this;
    }

    public void OnEnable()
    {
        Messenger<int>.AddListener(gameObject, "SetMap", onSetMap);
        Messenger<int, DragonInfo, MobType>.AddListener(gameObject, "GetMob", onGetMob);
    }

    public void OnDisable()
    {
        Messenger<int>.RemoveListener(gameObject, "SetMap", onSetMap);
        Messenger<int, DragonInfo, MobType>.RemoveListener(gameObject, "GetMob", onGetMob);
    }

    public void onSetMap(ref int level)
    {
        // Example: level 25 gives World 24 / 12 = 2; with 3 maps, Current is Maps[2] with factor
        // 0, and Next is Maps[0] with factor 3 / 3 = 1.
        int World = (level - 1) / LevelsPerMap;
        Current = Maps[World % Maps.Length];
        // Integer division, so the factor counts whole completed cycles, stored as a float.
        MobScaleFactor = World / Maps.Length;
        Next = Maps[(World + 1) % Maps.Length];
        NextMobScaleFactor = (World + 1) / Maps.Length;
        // Null in the first world only; after a wrap it is the entry before Current, e.g. world 3
        // with 3 maps gives Maps[2].
        Prev = World > 0 ? Maps[(World - 1) % Maps.Length] : null;
        for (int i = 0; i < Maps.Length; ++i)
        {
            if (null != Maps[i] && null != Maps[i].Background)
            {
                Maps[i].Background.SetActive(Maps[i] == Current);
            }
        }
    }

    public void onGetMob(ref int level, ref DragonInfo mob, ref MobType type)
    {
        MapInfo Map = Maps[((level - 1) / LevelsPerMap) % Maps.Length];
        type = GetMobType(level);
        if (type == MobType.BOSS)
        {
            mob = Map.Boss;
        }
        else if (type == MobType.MINIBOSS)
        {
            // Stage 4 takes the first miniboss and stage 8 the second.
            mob = Map.Minibosses[GetStageForLevel(level) == LevelsPerMap / 3 ? 0 : 1];
        }
        else
        {
            // With int arguments Random.Range leaves out the maximum, so every index from 0 to
            // Length - 1 can be drawn.
            mob = Map.Mobs[Random.Range(0, Map.Mobs.Length)];
        }
    }

    public bool IsBossLevel(int level)
    {
        // True for minibosses as well as for the boss.
        return GetMobType(level) != MobType.MOB;
    }

    public static MobType GetMobType(int level)
    {
        int Stage = GetStageForLevel(level);
        if (Stage == LevelsPerMap)
        {
            return MobType.BOSS;
        }
        // Stages 4 and 8 of each world.
        if (Stage == LevelsPerMap / 3 || Stage == 2 * LevelsPerMap / 3)
        {
            return MobType.MINIBOSS;
        }
        return MobType.MOB;
    }

    public static int GetStageForLevel(int level)
    {
        // Level 12 is stage 12 and level 13 is stage 1.
        return (level - 1) % LevelsPerMap + 1;
    }

    public static string GetStageName(string mapName, int stage, float scaleFactor)
    {
        // Example: ("Forest", 3, 1f) gives "Forest 2 - Stage 3"; a factor of 0 adds no number.
        return mapName + (scaleFactor > 0f ? " " + ((int)scaleFactor + 1) : string.Empty) + " - Stage " + stage;
    }
}
