/*
 * Tests of weapon progress and the map, run through the same scripted host as the play tests. The
 * helpers write progress straight into Game.Player and then make the game catch up. Arm sets a
 * weapon's level, owned abilities and gold, broadcasts PlayerStateChange so the rows reread them,
 * and opens the weapons panel if needed. Click turns an object into the host's numbered "click"
 * command, GoTo moves levels as the map would, and Kill ends the current dragon with one huge tap.
 */
using System.Linq;
using IntXLib;
using UnityEngine;
using Xunit;

// Weapon abilities, the details popup, chronoshift, war marks, the forge, boss fights and the map.
public class ProgressTests {
    static PlayerState P {
        get { return Game.Player; }
    }

    // Weapon ID at LEVEL with its first OWNED abilities bought and GOLD in hand; the weapons panel open.
    internal static void Arm(int id, int level, int owned, string gold) {
        // An ability counts as bought when its state's Unlocked is 1.
        PlayerState.WeaponState state = P.GetWeaponState(id);
        state.Level = level;
        for (int a = 0; a < owned; a++) {
            P.GetAbilityState(state, a).Unlocked = 1;
        }
        P.Gold = new DecimalX(gold);
        // The fields were written directly, so without this broadcast the rows would still show
        // the old level and gold.
        Messenger.BroadcastToAllListeners("PlayerStateChange");
        // The button is clicked only while the panel is hidden, so arming twice in one test leaves
        // it open.
        if (!Build.Named["WeaponsPanel"].GetComponent<UIPanel>().IsShown) {
            Game.Run("click WeaponsButton");
        }
    }

    internal static GameObject AbilityButton(int weapon, int ability) {
        return WeaponList.Instance.List[weapon].UI.Ability[ability].gameObject;
    }

    // Clicks the object as the host counts it: the N-th visible one of its name.
    internal static void Click(GameObject target) {
        // The host numbers same-named visible objects from 1, so the target's index plus one picks
        // it; the Contains check fails early if it is not visible.
        var same = Engine.Objects.Where(go => go.name == target.name && GameHost.Visible(go)).ToList();
        Assert.Contains(target, same);
        Game.Run("click " + target.name + " " + (same.IndexOf(target) + 1));
    }

    static bool Active(GameObject go) {
        // activeInHierarchy also treats an object under an inactive parent as hidden.
        return go.activeInHierarchy;
    }

    // Goes to LEVEL, with MAX the highest level reached, as the map does, and lets the dragon appear.
    static void GoTo(int level, int max) {
        // The highest level is set first so the map treats the target as reached.
        P.SessionStats.MaxLevel = max;
        bool transition = false;
        // Uses the same PreSetMap message the map sends, with no transition, then waits one second
        // for the dragon.
        Messenger<int, bool>.BroadcastToAllListeners("PreSetMap", ref level, ref transition);
        Game.Run("wait 1");
    }

    static void Kill() {
        // A 1 followed by 30 zeros is far above any health these tests reach, so one tap kills.
        Attack.Instance.ClickDamage = new DecimalX("1" + new string('0', 30));
        Game.Run("click Dragon");
    }

    [Fact]
    public void AbilitiesAreLockedBelowTheirLevelAndGreyedWhenUnaffordable() {
        Game.Start();
        Arm(1, 9, 0, "1000000");
        AbilityDescriptor ad = AbilityButton(1, 0).GetComponent<AbilityDescriptor>();
        // Below level 10 the first bow ability shows a level lock reading 10 and a grey overlay,
        // and clicking it buys nothing.
        Assert.True(Active(ad.LevelLock.gameObject));
        Assert.Equal("10", ad.LevelLock.Text);
        Assert.True(Active(ad.DisabledOverlay));
        Click(ad.gameObject);
        Assert.Equal(0, P.GetAbilityState(P.GetWeaponState(1), 0).Unlocked);

        Arm(1, 10, 0, "1");
        ad = AbilityButton(1, 0).GetComponent<AbilityDescriptor>();
        Assert.False(Active(ad.LevelLock.gameObject));
        // At level 10 with 1 gold the lock is gone but the button stays grey, shows no check mark,
        // and still buys nothing.
        Assert.True(Active(ad.DisabledOverlay));
        Assert.False(Active(ad.CheckMark.gameObject));
        Click(ad.gameObject);
        Assert.Equal(0, P.GetAbilityState(P.GetWeaponState(1), 0).Unlocked);

        Arm(1, 10, 0, "1000000");
        ad = AbilityButton(1, 0).GetComponent<AbilityDescriptor>();
        Assert.False(Active(ad.DisabledOverlay));
        Assert.True(Active(ad.CheckMark.gameObject));
        Assert.Equal("Auto Dmg +100%", ad.Affect.Text);
        DecimalX cost = WeaponList.Instance.List[1].Abilities[0].GetCost(WeaponList.Instance.List[1]);
        Assert.Equal(cost.ToShortString(), ad.Cost.Text);
        // With enough gold the ability shows its cost in short form. Bow level 10 does 20 auto
        // damage, which the +100% ability doubles to 40 after paying its cost.
        Assert.Equal("20 Auto Dmg", Game.Text("DPS"));
        Click(ad.gameObject);
        Assert.Equal(1, P.GetAbilityState(P.GetWeaponState(1), 0).Unlocked);
        Assert.Equal(new DecimalX("1000000") - cost, P.Gold);
        Assert.Equal("40 Auto Dmg", Game.Text("DPS"));
    }

    [Theory]
    [InlineData(0, 0, 10, "ClickPercent", 1.5f)]
    [InlineData(0, 1, 25, "CritChance", 0.05f)]
    [InlineData(0, 2, 50, "CritDamageModifier", 10.05f)]
    [InlineData(0, 3, 75, "ClickDpsModifier", 0.01f)]
    [InlineData(2, 0, 10, "AbilityDpsAll", 1.1f)]
    [InlineData(3, 0, 10, "GoldPercent", 1.25f)]
    public void EachAbilityTypeAppliesItsEffect(int weapon, int ability, int level, string modifier, float value) {
        Game.Start();
        // Owning the abilities before this index makes the tested one the next to buy.
        Arm(weapon, level, ability, "1000000000");
        var field = typeof(WeaponModifiers).GetField(modifier);
        // The modifier is a static field read by reflection, both before and after the purchase,
        // and must change to the expected value.
        float before = (float)field.GetValue(null);
        Click(AbilityButton(weapon, ability));
        Assert.Equal(1, P.GetAbilityState(P.GetWeaponState(weapon), ability).Unlocked);
        Assert.NotEqual(value, before, 3);
        Assert.Equal(value, (float)field.GetValue(null), 3);
    }

    [Fact]
    public void AnUnlockSpellAbilityUnlocksItsSpell() {
        Game.Start();
        // Level 25 with the first ability owned makes the Frenzy scroll the next one.
        Arm(1, 25, 1, "1000000000");
        Spell frenzy = null;
        int id = 0;
        // GetSpell fills in spell 0 through its ref argument.
        Messenger<int, Spell>.BroadcastToAllListeners("GetSpell", ref id, ref frenzy);
        Assert.False(frenzy.IsUnlocked());
        // No spell locks are shown before the first spell is unlocked.
        Assert.Equal(0, Engine.Objects.Count(go => go.name == "SpellLock" && go.activeInHierarchy));
        Assert.Equal("Spell: Frenzy", AbilityButton(1, 1).GetComponent<AbilityDescriptor>().Affect.Text);
        Click(AbilityButton(1, 1));
        Assert.True(frenzy.IsUnlocked());
        // The other seven spells show their locks.
        Assert.Equal(7, Engine.Objects.Count(go => go.name == "SpellLock" && go.activeInHierarchy));
        Assert.False(Build.Named["Spell1"].GetComponent<SpellButton>()._LockIcon.activeSelf);
    }

    [Fact]
    public void TheDetailsPopupShowsNameLoreAndAbilities() {
        Game.Start();
        // One ability owned and no gold; the popup does not exist until the weapon button is
        // clicked.
        Arm(1, 20, 1, "0");
        Assert.Null(Game.Text("DetailsName"));
        Click(WeaponList.Instance.List[1].UI.WeaponButton.gameObject);
        string screen = Game.Show();
        Assert.Contains("DetailsName: Hunting Bow", screen);
        Assert.Contains("Lore: Strung with dragon gut", screen);
        Assert.Contains("AbilityName: Steady Aim", screen);
        Assert.Contains("Affect: Auto Dmg +100%", screen);
        Assert.Contains("AbilityName: Scroll of Frenzy", screen);
        Assert.Contains("LevelLock: 25", screen);
        Assert.DoesNotContain("Scroll of Fury", screen);
        // The popup lists the owned ability and the next, locked one, whose lock shows 25, while
        // the third (Fury) is not listed.
        var rows = Engine.Objects.Where(go => go.name == "AbilityRow(Clone)" && GameHost.Visible(go)).ToList();
        Assert.Equal(2, rows.Count);
        var owned = rows[0].GetComponent<WeaponAbilityDescriptor>();
        var next = rows[1].GetComponent<WeaponAbilityDescriptor>();
        Assert.False(Active(owned.CheckMark.gameObject));
        Assert.False(Active(owned.LevelLock.gameObject));
        Assert.True(Active(next.CheckMark.gameObject));
        Assert.True(Active(next.LevelLock.gameObject));
    }

    [Fact]
    public void ChronoshiftAsksThenResetsTheRunAndTurnsPendingMarksIntoDamage() {
        Game.Start();
        // Level 30 with three pending marks, and bow ability 3 armed on weapon 4 at level 75, with
        // chronoshift already unlocked.
        GoTo(30, 30);
        P.SessionStats.PendingEpicWarMarks = 3;
        Arm(4, 75, 3, "1000000000000");
        Assert.True(P.ChronoshiftUnlocked);
        // Dismisses the popup first so the ability button takes the click.
        Game.Run("click Continue");
        Click(AbilityButton(4, 3));
        // The run is not reset until Yes: the level is still 30 after the question.
        Assert.Equal("Are you sure?", Game.Text("Header"));
        Assert.Equal(30, P.CurrentLevel);
        Game.Run("click Yes");
        Assert.Equal(1, P.CurrentLevel);
        // The old run's weapon rows are gone, not left behind the list.
        Assert.Equal(WeaponList.Instance.List.Count(w => w.UI != null) - 1, Engine.Objects.Count(g => g.name == "WeaponRow(Clone)"));
        Assert.Equal(new DecimalX(0), P.Gold);
        Assert.Equal(0, P.GetWeaponState(4).Level);
        // The three pending marks become marks, so a new bow level does 2 × 1.3 = 2.6, shown as 3.
        Assert.Equal(3, P.EpicWarMarks);
        Assert.Equal(0, P.SessionStats.PendingEpicWarMarks);
        Assert.Equal(1, P.AllTimeStats.Ascensions);
        Assert.EndsWith(", Lvl 1", Game.Text("DragonName"));
        Assert.Contains("Analytics tagEventWithAttributes: Chronoshift", Game.Log.ToString());
        // A new bow level does 2 x 1.3 damage.
        Arm(1, 1, 0, "0");
        Assert.Equal("3 Auto Dmg", Game.Text("DPS"));
    }

    [Theory]
    [InlineData(60, true, 1)]
    [InlineData(48, true, 0)]
    [InlineData(60, false, 0)]
    public void BossesFromLevelFiftyDropWarMarksOnceChronoshiftIsUnlocked(int level, bool unlocked, int marks) {
        Game.Start();
        P.ChronoshiftUnlocked = unlocked;
        // Only the first row, a level-60 boss with chronoshift unlocked, earns a pending mark.
        // Level 48 earns none, and so does level 60 while locked.
        GoTo(level, level);
        Kill();
        // Waits out the stage transition before reading the marks.
        Game.Run("wait 6");
        Assert.Equal(marks, P.SessionStats.PendingEpicWarMarks);
        if (unlocked) {
            Game.Run("click WeaponsButton");
            // Pending marks are not yet banked, so the panel shows 0 marks and "+1" for
            // chronoshifting.
            Assert.Equal("0", Game.Text("WarMarks"));
            Assert.Equal("Chronoshift for +" + marks, Game.Text("AscensionBonus"));
        }
    }

    [Theory]
    [InlineData(60, 1)]
    [InlineData(48, 0)]
    public void FirstBossKillsFromWorldFiveGiveAForgeClaim(int level, int claims) {
        Game.Start();
        GoTo(level, level);
        Kill();
        Assert.Equal(claims, P.ForgeWaitingToClaim);
        // A max level one higher makes the second kill a repeat, which adds no claim.
        GoTo(level, level + 1);
        Kill();
        Assert.Equal(claims, P.ForgeWaitingToClaim);
    }

    [Fact]
    public void TheForgeForgesARandomWeaponAndRaisesItsDamage() {
        Game.Start();
        for (int id = 1; id < 5; id++) {
            P.GetWeaponState(id).Level = 1;
        }
        // This Arm only refreshes and opens the panel. Weapons 1 to 4 at level 1 add 2 + 10 + 50 +
        // 250 = 312.
        Arm(0, 0, 0, "0");
        Assert.Equal("312 Auto Dmg", Game.Text("DPS"));
        P.ForgeWaitingToClaim = 1;
        Game.Run("wait 0.1", "click Forge");
        Assert.Equal(0, P.ForgeWaitingToClaim);
        var forged = P.Weapons.Values.Where(w => w.TimesForged > 0).ToList();
        Assert.Single(forged);
        Assert.Equal(1, forged[0].TimesForged);
        // The forge never picks the sword, which has no auto damage.
        Assert.NotEqual(0, forged[0].ID);
        Assert.StartsWith("Congratulations!  You've just forged", Game.Text("Message"));
        string[] baseDps = { "0", "2", "10", "50", "250" };
        // Forging adds half the weapon's base damage, e.g. a forged bow gives 312 + 1 = 313.
        int expected = 312 + int.Parse(baseDps[forged[0].ID]) / 2;
        Assert.Equal(expected + " Auto Dmg", Game.Text("DPS"));
        Assert.Equal("x1", WeaponList.Instance.List[forged[0].ID].UI.ForgeText.Text);
    }

    [Fact]
    public void SmeltingMovesAForgeBonusForTwoMarks() {
        Game.Start();
        P.GetWeaponState(2).TimesForged = 1;
        P.EpicWarMarks = 1;
        Arm(2, 1, 0, "1000000");
        GameObject smelt = Utilities.GetComponentInChildren<UIButton>(WeaponList.Instance.List[2].UI.ForgeButton).gameObject;
        // With one mark, smelting only shows the "You must have" message and keeps the forging.
        Click(smelt);
        Assert.Contains("You must have", Game.Text("Message"));
        Game.Run("click Continue");
        Assert.Equal(1, P.GetWeaponState(2).TimesForged);

        P.EpicWarMarks = 2;
        Click(smelt);
        Assert.Equal("Smelt Weapon", Game.Text("Header"));
        // With two marks the confirmed smelt spends both marks and moves the one forging from
        // weapon 2 to another weapon, not the sword.
        Game.Run("click Yes");
        Assert.Equal(0, P.EpicWarMarks);
        Assert.Equal(0, P.GetWeaponState(2).TimesForged);
        Assert.Equal(0, P.GetWeaponState(0).TimesForged);
        Assert.Equal(1, P.Weapons.Values.Sum(w => w.TimesForged));
    }

    [Fact]
    public void ABossMustFallInThirtySecondsAndTwoFailuresShowTheMapHint() {
        Game.Start();
        // A first kill with two seconds left: the timer stops while the stage transition shows.
        GoTo(12, 12);
        // One kill left, so killing the level-12 boss finishes the stage.
        P.CurrentLevelKills = 1;
        Game.Run("wait 28");
        Kill();
        Game.Run("wait 3");
        Assert.DoesNotContain("Time's up!", Game.Show());
        Game.Run("wait 3");
        Assert.Equal(13, P.CurrentLevel);

        GoTo(12, 12);
        Assert.StartsWith("Verdigrax", Game.Text("DragonName"));
        // On the boss the kills field starts with the countdown, 29 of its 30 seconds.
        Assert.Equal("29", Game.Text("KillsNeeded").Substring(0, 2));
        string hp = Game.Text("MobHP");
        Attack.Instance.ClickDamage = 100;
        Game.Run("click Dragon");
        Assert.NotEqual(hp, Game.Text("MobHP"));
        Game.Run("wait 30");
        Assert.Contains("AnnounceText: Time's up!", Game.Show());
        Game.Run("wait 1");
        // After Time's up the boss is back to the health it had before the 100-damage tap, and the
        // player stays on level 12.
        Assert.Equal(hp, Game.Text("MobHP"));
        Assert.Null(Game.Text("MapHint"));
        // The second failure brings the "Go back!" popup and the map hint.
        Game.Run("wait 30");
        Assert.Equal("Go back!", Game.Text("Header"));
        Assert.Equal("Go back a stage on the map!", Game.Text("MapHint"));
        Assert.Equal(12, P.CurrentLevel);
    }

    [Fact]
    public void TheMapMovesBetweenWorldsAndStages() {
        Game.Start();
        GoTo(30, 30);
        // The host answers "no X" when no visible object has that name; the world arrows exist
        // only on the open map.
        Assert.Equal("no WorldLeft", Game.Run("click WorldLeft"));
        Game.Run("click MapToggle");
        // Level 30 is the highest reached, so there is no world to the right.
        Assert.Equal("no WorldRight", Game.Run("click WorldRight"));
        Game.Run("click WorldLeft", "wait 0.5");
        // Going left lands on the same stage 6 of the previous world: level 18 in Ember Peaks.
        Assert.Equal(18, P.CurrentLevel);
        Assert.Equal("Ember Peaks - Stage 6", Game.Text("WorldName"));
        Game.Run("click WorldRight", "wait 0.5");
        Assert.Equal(30, P.CurrentLevel);
        Assert.Equal("Emerald Vale 2 - Stage 6", Game.Text("WorldName"));

        // The tablet: the stages reached on this map, each a button back to it; the map closes.
        Assert.Equal("no Stage7", Game.Run("click Stage7"));
        Game.Run("click Stage3");
        Assert.Equal(27, P.CurrentLevel);
        Assert.Equal("no Stage1", Game.Run("click Stage1"));

        // Forward to the miniboss, then the boss, from an earlier stage.
        GoTo(18, 20);
        Game.Run("click MapToggle");
        Assert.Equal("no BossForward", Game.Run("click BossForward"));
        Game.Run("click MinibossForward2");
        Assert.Equal(20, P.CurrentLevel);
        GoTo(22, 24);
        Game.Run("click BossForward");
        Assert.Equal(24, P.CurrentLevel);
    }

    [Fact]
    public void TheStageListGoesBackToAReachedLevel() {
        Game.Start();
        P.CurrentLevelKills = 1;
        Game.Run("wait 1");
        // The last kill of stage 1, then four seconds for the banner, leaves the player on level
        // 2.
        Kill();
        Game.Run("wait 4");
        Assert.Equal(2, P.CurrentLevel);
        Game.Run("click MapToggle");
        Assert.Contains("StageLabel: 2", Game.Show());
        // StageButton 1 returns to level 1 in the first world.
        Game.Run("click StageButton 1", "wait 0.5");
        Assert.Equal(1, P.CurrentLevel);
        Assert.Equal("Emerald Vale - Stage 1", Game.Text("WorldName"));
    }

    [Fact]
    public void TheTabletsColoursFollowTheWorld() {
        Game.Start();
        MapInfo[] maps = MapList.Instance.Maps;
        Renderer gem = Build.Named["Gem1"].GetComponent<Renderer>();
        Renderer line = Build.Named["TabletLine"].GetComponent<Renderer>();
        Assert.Equal(maps[0].TabletEnemyGemColor, gem.material.color);
        Assert.Equal(maps[0].TabletLineColor, line.material.color);
        // Level 13 is the second world, so the tablet takes that map's colours.
        GoTo(13, 13);
        Assert.Equal(maps[1].TabletEnemyGemColor, gem.material.color);
        Assert.Equal(maps[1].TabletLineColor, line.material.color);
        Assert.Equal(maps[1].TabletBossGemColor, Build.Named["Gem12"].GetComponent<Renderer>().material.color);
        Assert.Equal(maps[1].TabletDisabledMinibossGemColor, Build.Named["GreyGem4"].GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void TheChronoshiftWarMarkAndForgeButtonsComeAndGo() {
        Game.Start();
        string screen = Game.Show();
        Assert.DoesNotContain("ChronoshiftLabel", screen);
        Assert.DoesNotContain("WarMarkBadge", screen);
        Assert.DoesNotContain("ForgeLabel", screen);
        // Hidden at the start, so the host reports the button absent.
        Assert.Equal("no ChronoshiftButton", Game.Run("click ChronoshiftButton"));
        P.ChronoshiftUnlocked = true;
        Game.Run("wait 0.1");
        // Unlocking shows the button after a frame, but the badge waits for marks.
        Assert.Equal("Chronoshift", Game.Text("ChronoshiftLabel"));
        Assert.Null(Game.Text("WarMarkBadge"));
        P.EpicWarMarks = 1;
        P.ForgeWaitingToClaim = 1;
        Game.Run("wait 0.1");
        Assert.Equal("!", Game.Text("WarMarkBadge"));
        Assert.Equal("Forge!", Game.Text("ForgeLabel"));
        Game.Run("click ChronoshiftButton");
        // The panel shows the one banked mark, and claiming the forge removes its label.
        Assert.Equal("1", Game.Text("WarMarks"));
        Game.Run("click Forge");
        Game.Run("wait 0.1");
        Assert.Null(Game.Text("ForgeLabel"));
    }

    [Theory]
    [InlineData(1, 1, MapList.MobType.MOB, 0, 1, 0, 0)]
    [InlineData(4, 4, MapList.MobType.MINIBOSS, 0, 1, 0, 0)]
    [InlineData(8, 8, MapList.MobType.MINIBOSS, 0, 1, 0, 0)]
    [InlineData(12, 12, MapList.MobType.BOSS, 0, 1, 0, 0)]
    [InlineData(13, 1, MapList.MobType.MOB, 1, 0, 0, 1)]
    [InlineData(25, 1, MapList.MobType.MOB, 0, 1, 1, 1)]
    public void MapListStageArithmetic(int level, int stage, MapList.MobType type, int map, int next, int round, int nextRound) {
        Game.Start();
        MapList list = MapList.Instance;
        // Stages run 1 to 12 per world: 13 and 25 are stage 1 again. Minibosses are at 4 and 8,
        // the boss at 12.
        Assert.Equal(stage, MapList.GetStageForLevel(level));
        Assert.Equal(type != MapList.MobType.MOB, list.IsBossLevel(level));
        list.onSetMap(ref level);
        Assert.Same(list.Maps[map], MapList.Current);
        Assert.Same(list.Maps[next], MapList.Next);
        // There is no previous map up to level 12, and afterwards the previous map is the other of
        // the two.
        Assert.Same(level <= 12 ? null : list.Maps[1 - map], MapList.Prev);
        // Level 25 is the first map again with a scale factor of 1, and from 13 the next map
        // already uses 1.
        Assert.Equal(round, MapList.MobScaleFactor);
        Assert.Equal(nextRound, MapList.NextMobScaleFactor);
        Assert.True(list.Maps[map].Background.activeSelf);
        Assert.False(list.Maps[1 - map].Background.activeSelf);
        DragonInfo mob = null;
        MapList.MobType got = MapList.MobType.MOB;
        list.onGetMob(ref level, ref mob, ref got);
        Assert.Equal(type, got);
        // Bosses come from Boss, and minibosses from Minibosses (index 0 at stage 4, else 1).
        // Other mobs come from Mobs.
        DragonInfo[] expected = type == MapList.MobType.BOSS ? new[] { list.Maps[map].Boss }
            : type == MapList.MobType.MINIBOSS ? new[] { list.Maps[map].Minibosses[stage == 4 ? 0 : 1] } : list.Maps[map].Mobs;
        Assert.Contains(mob, expected);
        // A scaled round adds " 2" to the world's name, e.g. "Emerald Vale 2 - Stage 1".
        string name = list.Maps[map].MapName + (round > 0 ? " 2" : "") + " - Stage " + stage;
        Assert.Equal(name, MapList.GetStageName(list.Maps[map].MapName, stage, MapList.MobScaleFactor));
    }
}
