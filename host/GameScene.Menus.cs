/*
 * Builds the menus half of the game scene the same way: named objects through Build, with fields
 * filled in place. HelperAndAchievements makes the UI helper with its announce texts and yes/no
 * dialog, plus the achievement list and its row template; Menus needs that list to exist and then
 * builds the achievements, stats, settings and beastiary panels, the stage transition, the world
 * map with its tablet, the forge, the chronoshift button and the ad manager. LinkMenus runs last
 * and joins menu objects to battlefield objects by name, so it needs both halves built. Panel<T>
 * gives the toggled panels a shared shape.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using B = Build;
using AT = AchievementDef.AchievementType;

// The game scene's menus: the UI helper and achievements, the menu panels, the map and tablet,
// the forge, the chronoshift buttons and the banner ad.
public static partial class GameScene {
    // "UIHelper" (announce texts, the dialog) and "AchievementList".
    static void HelperAndAchievements() {
        UIHelper helper = B.Add<UIHelper>("UIHelper");
        // Announcements stay up three seconds, against the one-second default of TextPrefab.
        helper.m_AnnounceText = TextPrefab("AnnounceText", 3f);
        helper.m_EnterLevelText = TextPrefab("EnterLevelText", 3f);

        // The dialog is a prefab with its own panel; the helper keeps it as its dialog.
        YesNoDialog dialog = B.Prefab("Dialog").AddComponent<YesNoDialog>();
        dialog.gameObject.AddComponent<UIPanel>();
        dialog.m_HeaderText = B.Text("Header", dialog.gameObject);
        dialog.m_MessageText = B.Text("Message", dialog.gameObject);
        dialog.m_YesButton = B.Add<UIButton>("Yes", dialog.gameObject);
        dialog.m_NoButton = B.Add<UIButton>("No", dialog.gameObject);
        dialog.m_ContinueButton = B.Add<UIButton>("Continue", dialog.gameObject);
        dialog.m_CloseButton = B.Add<UIButton>("Close", dialog.gameObject);
        // Only the background is listed as resizable, so it stretches while the buttons and texts
        // stay as they are.
        dialog.m_Resizables = new[] { B.Add<PackedSprite>("DialogBackground", dialog.gameObject) };
        helper.m_DialogPanel = dialog;

        // One achievement per type that AchievementList checks; the rewards go round the six types.
        var data = new (AT type, string value, string name, string text)[] {
            (AT.CLICK, "10", "Tapper", "Attack 10 times in one session"),
            (AT.KILL, "5", "Hunter", "Defeat 5 dragons"),
            (AT.GOLD, "100", "Savings", "Hold 100 gold"),
            (AT.GOLD_GAINED, "1000", "Prospector", "Gain 1,000 gold"),
            (AT.GOLD_SPENT, "500", "Big Spender", "Spend 500 gold"),
            (AT.LEVEL, "3", "Explorer", "Reach level 3"),
            (AT.KILL_BOSS, "1", "Boss Slayer", "Defeat a boss"),
            (AT.WEAPON, "10", "Armorer", "Buy 10 weapon levels in one session"),
            (AT.UPGRADE, "1", "Upgraded", "Buy a weapon ability"),
            (AT.DPS, "100", "Automaton", "Reach 100 auto damage"),
        };
        // Reward amounts for the six reward kinds, read in the same cycle as the reward type.
        float[] rewardValues = { 10, 5, 10, 10, 1, 1 };
        AchievementList list = B.Add<AchievementList>("AchievementList");
        list.m_Achievements = new AchievementDef[data.Length];
        for (int i = 0; i < data.Length; i++) {
            AchievementDef def = B.Add<AchievementDef>("Achievement" + i, list.gameObject);
            def.ID = i;
            def.Type = data[i].type;
            // Only the click and weapon-level achievements count within one session; all others
            // count over all time.
            def.Scope = data[i].type == AT.CLICK || data[i].type == AT.WEAPON
                ? AchievementDef.AchievementScope.Session : AchievementDef.AchievementScope.AllTime;
            // The target is kept as a string, like the weapon costs.
            def._Value = data[i].value;
            def.Name = data[i].name;
            def.Description = data[i].text;
            // Rewards cycle through six single-bit values: achievement 0 gets 1 with value 10, 5
            // gets 32 with value 1, and 7 (Armorer) wraps round to 2 with value 5.
            def.Reward = (AchievementDef.RewardType)(1 << (i % 6));
            def.RewardValue = rewardValues[i % 6];
            list.m_Achievements[i] = def;
        }

        // Row template for the achievement list, kept inactive under the prefab root.
        AchievementItem row = B.Prefab("AchievementRow").AddComponent<AchievementItem>();
        row.Name = B.Text("AchievementName", row.gameObject);
        row.Description = B.Text("AchievementDescription", row.gameObject);
        row.Reward = B.Text("AchievementReward", row.gameObject);
        row.Completion = B.Text("AchievementProgress", row.gameObject);
        row.IconPlaceholder = B.Add<PackedSprite>("AchievementIcon", row.gameObject);
        row.DisabledState = B.Add<PackedSprite>("AchievementLocked", row.gameObject);
        list.m_ItemTemplate = row;
    }

    // A panel with its script, the button that toggles it and its hotkey.
    static T Panel<T>(string word) where T : PanelUtility {
        // The object is named word + "Panel", the button word + "Button" and the hotkey axis word,
        // so "Stats" gives StatsPanel, StatsButton and axis "Stats".
        T panel = B.Add<T>(word + "Panel");
        panel.gameObject.AddComponent<UIPanel>();
        panel.m_HotkeyAxisName = word;
        // No parent: the toggle buttons sit at the top level, where LinkMenus finds them for the
        // ad manager.
        B.Button(word + "Button", null, panel, "OnToggle");
        return panel;
    }

    // The panels, the map, the tablet, the forge, the chronoshift buttons and the ad.
    static void Menus() {
        AchievementsPanel achievements = Panel<AchievementsPanel>("Achievements");
        // Needs the AchievementList that HelperAndAchievements built, so that must run first.
        B.Named["AchievementList"].GetComponent<AchievementList>().m_ScrollList =
            B.Add<UIScrollList>("AchievementScrollList", achievements.gameObject);

        StatsPanel stats = Panel<StatsPanel>("Stats");
        stats.m_ScrollList = B.Add<UIScrollList>("StatsScrollList", stats.gameObject);
        stats.m_ItemTemplate = B.Prefab("StatRow").AddComponent<StatItem>();
        stats.m_ItemTemplate.m_NameText = B.Text("StatName", stats.m_ItemTemplate.gameObject);
        stats.m_ItemTemplate.m_Value = B.Text("StatValue", stats.m_ItemTemplate.gameObject);

        // The settings object carries a plain PanelUtility for toggling plus a SettingsPanel that
        // its buttons call.
        GameObject settingsPanel = Panel<PanelUtility>("Settings").gameObject;
        SettingsPanel settings = settingsPanel.AddComponent<SettingsPanel>();
        settings.m_SoundButton = B.Add<UIStateToggleBtn>("SoundButton", settingsPanel);
        settings.m_MusicButton = B.Add<UIStateToggleBtn>("MusicButton", settingsPanel);
        settings.m_Music = B.Add<AudioSource>("Music", settingsPanel);
        B.Button("ImportButton", settingsPanel, settings, "ImportData");
        B.Button("ExportButton", settingsPanel, settings, "ExportData");
        B.Button("ResetButton", settingsPanel, settings, "ResetData");
        B.Button("LeaderboardButton", settingsPanel, settings, "OnGameCenter");
        // The cheat buttons sit under an object excluded from Android and iPhone, so they show
        // only on other platforms.
        PlatformExcluder cheats = B.Add<PlatformExcluder>("Cheats", settingsPanel);
        cheats.m_ExcludeFromPlatforms = new[] { PlatformExtraInfo.Platform.Android, PlatformExtraInfo.Platform.IPhone };
        B.Button("CheatGoldButton", cheats.gameObject, settings, "Cheat_AddGold");
        B.Button("CheatDragonsButton", cheats.gameObject, settings, "Cheat_UnlockDragons");
        // Built with no script; LinkMenus points it at the SpellList once the battlefield exists.
        B.Button("ResetCooldownsButton", cheats.gameObject, null, "ResetSpellCooldowns");

        // The beastiary: the list of dragons met, and the lore page of one.
        UIPanelManager beastPanels = B.Add<UIPanelManager>("BeastiaryPanels");
        // The beastiary panel manager holds two panels, the list and the lore page, and switches
        // between them by name.
        Beastiary beastiary = B.Add<Beastiary>("Beastiary", beastPanels.gameObject);
        beastiary.gameObject.AddComponent<UIPanel>();
        beastiary.m_PanelManager = beastPanels;
        beastiary.m_ScrollList = B.Add<UIScrollList>("BeastiaryList", beastiary.gameObject);
        BeastiaryDefinition beast = B.Prefab("BeastiaryRow").AddComponent<BeastiaryDefinition>();
        beast.DragonName = B.Text("BeastName", beast.gameObject);
        beast.DiscoveredDate = B.Text("BeastDate", beast.gameObject);
        beast.IconPlaceholder = B.Obj("BeastIcon", beast.gameObject);
        // Each row's lore button asks for "BeastiaryLore", the name of the lore panel built below.
        beast.LoreButton = B.Button<UIBtnChangePanel>("LoreButton", beast.gameObject, beast, "OnLoreClick");
        beast.LoreButton.panel = "BeastiaryLore";
        beastiary.m_ItemTemplate = beast;
        B.Button("BeastiaryClose", beastiary.gameObject, beastiary, "DismissIfVisible");
        BeastiaryLore lore = B.Add<BeastiaryLore>("BeastiaryLore", beastPanels.gameObject);
        lore.gameObject.AddComponent<UIPanel>();
        lore.PanelManager = beastPanels;
        GameObject loreList = B.Add<UIScrollList>("LoreScrollList", lore.gameObject).gameObject;
        lore.LoreContainer = B.Add<UIListItemContainer>("LoreContainer", loreList);
        lore.DragonLoreName = B.Text("LoreName", lore.gameObject);
        // The lore text lives inside the list container so it scrolls.
        lore.DragonLore = B.Text("LoreText", lore.LoreContainer.gameObject);
        lore.DiscoveredDate = B.Text("LoreDate", lore.gameObject);
        lore.IconPlaceholder = B.Obj("LoreIcon", lore.gameObject);
        B.Button("LoreClose", lore.gameObject, lore, "DismissIfVisible");
        // No script or method: it switches panels through its panel manager, asking for
        // "Beastiary".
        UIBtnChangePanel beastButton = B.Button<UIBtnChangePanel>("BeastiaryButton", null, null, "");
        beastButton.panelManager = beastPanels;
        beastButton.panel = "Beastiary";

        StageTransitionPanel stage = B.Add<StageTransitionPanel>("StageTransition");
        stage.gameObject.AddComponent<UIPanel>();
        stage.m_HeaderText = B.Text("StageHeader", stage.gameObject);
        stage.m_HeaderText2 = B.Text("StageHeader2", stage.gameObject);
        stage.m_UpNext = B.Text("UpNext", stage.gameObject);
        stage.m_NextStageText = B.Text("NextStage", stage.gameObject);
        stage.m_BossFight = B.Text("BossFight", stage.gameObject, "Boss Fight!").gameObject;
        // BossName is a child of BossFight, so it shows only while BossFight is active.
        stage.m_BossName = B.Text("BossName", stage.m_BossFight);

        // The map: world arrows in the button panel, the tablet in the tablet panel.
        WorldDescriptor world = B.Add<WorldDescriptor>("WorldMap");
        // Two panels under the map, so arrows and tablet can show apart.
        world.ButtonPanel = B.Add<UIPanel>("MapButtons", world.gameObject);
        world.TabletPanel = B.Add<UIPanel>("MapTablet", world.gameObject);
        GameObject arrows = world.ButtonPanel.gameObject;
        world.WorldLeft = B.Button("WorldLeft", arrows, world, "GoLeft").gameObject;
        world.WorldRight = B.Button("WorldRight", arrows, world, "GoRight").gameObject;
        // Both miniboss arrows and the boss arrow call the same GoRightBoss.
        world.MinibossForward1 = B.Button("MinibossForward1", arrows, world, "GoRightBoss").gameObject;
        world.MinibossForward2 = B.Button("MinibossForward2", arrows, world, "GoRightBoss").gameObject;
        world.BossForward = B.Button("BossForward", arrows, world, "GoRightBoss").gameObject;
        // Top-level map toggle, also adjusted by the ad manager.
        B.Button("MapToggle", null, world, "OnToggle");

        // The tablet: twelve stage buttons, shown while their stage is unlocked, each with its gem;
        // below them the greyed gems and the highlights. Minibosses at a third and two thirds, the
        // boss last. The renderers make their own materials for the colours.
        TabletDescriptor tablet = B.Add<TabletDescriptor>("Tablet", world.TabletPanel.gameObject);
        tablet.TilingObject = B.Add<MeshRenderer>("TabletLine", tablet.gameObject).gameObject;
        // The tablet sizes every array from MapList.LevelsPerMap rather than a fixed count.
        int n = MapList.LevelsPerMap;
        // Six lists in order: enemy, miniboss and boss gems, then the greyed enemy, miniboss and
        // boss gems; index 3 + type picks the greyed one.
        List<Renderer>[] gems = Enumerable.Range(0, 6).Select(k => new List<Renderer>()).ToArray();
        tablet.MapStatusObjects = new GameObject[n];
        tablet.CurrentMapHighlight = new GameObject[n];
        tablet.XTilingOffset = new float[n];
        for (int i = 0; i < n; i++) {
            string num = (i + 1).ToString();
            // With n = 12, n / 3 is 4, so stages 4 and 8 are minibosses and stage 12 the boss; the
            // last stage is tested first because 12 is also a multiple of 4.
            int type = i == n - 1 ? 2 : (i + 1) % (n / 3) == 0 ? 1 : 0;
            tablet.MapStatusObjects[i] = B.Button("Stage" + num, tablet.gameObject, tablet, "Clicked" + num).gameObject;
            // Lit gems are children of their stage button and hide with it; the greyed ones sit on
            // the tablet and stay.
            gems[type].Add(B.Add<MeshRenderer>("Gem" + num, tablet.MapStatusObjects[i]));
            gems[3 + type].Add(B.Add<MeshRenderer>("GreyGem" + num, tablet.gameObject));
            tablet.CurrentMapHighlight[i] = B.Add<MeshRenderer>("Highlight" + num, tablet.gameObject).gameObject;
            // The line's tiling share up to this stage: with n = 12, stage 3 gives 3 / 12 = 0.25.
            tablet.XTilingOffset[i] = (i + 1) / (float)n;
        }
        tablet.EnemyGems = gems[0].ToArray();
        tablet.MinibossGems = gems[1].ToArray();
        tablet.BossGems = gems[2].ToArray();
        tablet.DisabledEnemyGems = gems[3].ToArray();
        tablet.DisabledMinibossGems = gems[4].ToArray();
        tablet.DisabledBossGems = gems[5].ToArray();

        // The buttons that the game hides have colliders, which hiding turns off.
        Forge forge = B.Add<Forge>("Forge");
        // The forge's collider is what the game turns off to hide it.
        forge.gameObject.AddComponent<BoxCollider>();
        B.Text("ForgeLabel", forge.gameObject, "Forge!");

        GameObject chronoshift = B.Add<TitanButtonListener>("ChronoshiftButton").gameObject;
        // Only the method is set here; LinkMenus supplies the script that receives OnToggle.
        chronoshift.AddComponent<UIButton>().methodToInvoke = "OnToggle";
        chronoshift.AddComponent<BoxCollider>();
        B.Text("ChronoshiftLabel", chronoshift, "Chronoshift");
        // A badge on the chronoshift button, driven by its activator.
        B.Text("WarMarkBadge", chronoshift, "!").gameObject.AddComponent<TitanButtonActivator>();

        AdManager ad = B.Add<AdManager>("AdManager");
        // Both platforms use the same ad unit ID.
        ad.m_AndroidAdUnitID = "banner";
        ad.m_IosAdUnitID = "banner";
    }

    // The fields of the menus' objects that point at the battlefield's objects.
    static void LinkMenus() {
        // Resolves the cheat button's missing script now that SpellList exists.
        B.Named["ResetCooldownsButton"].GetComponent<UIButton>().scriptWithMethodToInvoke =
            B.Named["SpellList"].GetComponent<SpellList>();
        // The chronoshift button opens the weapons panel, where the chronoshift ability is.
        B.Named["ChronoshiftButton"].GetComponent<UIButton>().scriptWithMethodToInvoke =
            B.Named["WeaponsPanel"].GetComponent<WeaponPanelDefinition>();
        // Each name must be in Build.Named or the lookup throws; these are the top-level buttons
        // the ad manager moves.
        B.Named["AdManager"].GetComponent<AdManager>().m_ObjectsToAdjust = new[] {
            "WeaponsButton", "AchievementsButton", "StatsButton", "SettingsButton", "BeastiaryButton",
            "MapToggle", "ChronoshiftButton", "Forge"
        }.Select(name => B.Named[name]).ToArray();
    }
}
