/*
 * Tests that drive the game through a scripted host and check what it shows. Game.Start, Game.Run
 * commands ("click", "wait", "point", "send"), Game.Text and Game.Show act as a player would.
 * Tests then read the numbers behind the screen directly. The play tests share Game.Player and
 * singletons such as Attack.Instance, so each one begins with Game.Start. The rule tests either
 * call Formulas with fixed arguments or put a fresh PlayerState in PlayerStateManager.Current. The
 * pool tests build a throwaway prefab and exercise GameObjectPool and GameObjectPoolManager.
 */
using System;
using System.Linq;
using IntXLib;
using UnityEngine;
using Xunit;

// Start, tapping, gold, auto damage, weapon levels and pooling, then
// the rules they rest on: Formulas, PlayerState, weapon cost sums and mastery steps, the object pool.
public class PlayTests {
    /// <summary>
    /// Sends the amount the way collected coins do, to every "AddGold" listener, so the weapon rows
    /// react as they would in play; the Messenger signature takes the value by ref.
    /// </summary>
    static void AddGold(DecimalX amount) {
        Messenger<DecimalX>.BroadcastToAllListeners("AddGold", ref amount);
    }

    // A new game, past the dragon's spawn delay.
    static void StartGame() {
        Game.Start();
        Game.Run("wait 1");
    }

    // The FIELD text shown in the weapons panel's row for WEAPON, or null.
    static string Row(string weapon, string field) {
        // Splits the screen dump into lines and finds the exact header line "WeaponName: " +
        // weapon; a missing row gives -1 and so null.
        string[] lines = Game.Show().Split('\n');
        int at = Array.IndexOf(lines, "WeaponName: " + weapon);
        if (at < 0) {
            return null;
        }
        // Only the lines up to the next "WeaponName: " header are searched, so a field of the
        // following row is never taken for this one.
        string line = lines.Skip(at + 1).TakeWhile(l => !l.StartsWith("WeaponName: "))
            .FirstOrDefault(l => l.StartsWith(field + ": "));
        // Skips the field name plus ": ", e.g. "UpgradeCost: 26" with field "UpgradeCost" gives
        // Substring(13) = "26".
        return line == null ? null : line.Substring(field.Length + 2);
    }

    static GameObject[] Live(string name) {
        // Spawned copies carry Unity's "(Clone)" suffix; GameHost.Visible drops the copies sitting
        // idle in a pool, so counts reflect only what is on screen.
        return Engine.Objects.Where(go => go.name == name + "(Clone)" && GameHost.Visible(go)).ToArray();
    }

    // ---- Play ----

    [Fact]
    public void ANewGameOpensOnTheFirstDragon() {
        StartGame();
        // The name reads "<dragon>, Lvl 1", so splitting on ", " yields the dragon and its level.
        string[] name = Game.Text("DragonName").Split(new[] { ", " }, StringSplitOptions.None);
        Assert.Contains(name[0], new[] { "Grubwing", "Mossback" });
        Assert.Equal("Lvl 1", name[1]);
        Assert.Equal("10", Game.Text("MobHP"));
        Assert.Equal("Defeat 12 more!", Game.Text("KillsNeeded"));
        Assert.Equal("0", Game.Text("Gold"));
    }

    [Fact]
    public void TappingHurtsTheDragonAndKillsDropCoinsAndAdvanceTheStage() {
        StartGame();
        // The default tap does 1 damage: 10 HP becomes 9.
        Game.Run("click Dragon");
        Assert.Equal("1", Game.Text("DamageText"));
        Assert.Equal("9", Game.Text("MobHP"));
        // With 4 damage the next tap takes 9 to 5, and two more take 5 to 1 and then below zero,
        // which shows as "Dead".
        Attack.Instance.ClickDamage = 4;
        Game.Run("click Dragon");
        Assert.Equal("5", Game.Text("MobHP"));
        Assert.Contains("DamageText: 4", Game.Show());

        Game.Run("repeat 2 click Dragon");
        Assert.Equal("Dead", Game.Text("MobHP"));
        // A kill drops one to three coins, but gold stays 0 because coins pay only once collected.
        Assert.InRange(Live("Coin").Length, 1, 3);
        Assert.Equal("0", Game.Text("Gold"));
        Assert.Equal("Defeat 11 more!", Game.Text("KillsNeeded"));
        Assert.Null(Game.Text("StageHeader"));

        // One kill left on the stage, so the three 4-damage taps on the next 10 HP dragon (10, 6,
        // 2, dead) finish stage 1.
        Game.Player.CurrentLevelKills = 1;
        // The "wait 1" lets the next dragon appear before it is tapped.
        Game.Run("wait 1", "repeat 3 click Dragon");
        Assert.Equal("Stage", Game.Text("StageHeader"));
        Assert.Equal("Complete!", Game.Text("StageHeader2"));
        Assert.Equal("Stage 2", Game.Text("NextStage"));
        // The stage banner is gone after four seconds; level 2's dragon has 26 HP and the kill
        // count restarts at 12.
        Game.Run("wait 4");
        Assert.Null(Game.Text("StageHeader"));
        Assert.EndsWith(", Lvl 2", Game.Text("DragonName"));
        Assert.Equal("26", Game.Text("MobHP"));
        Assert.Equal("Defeat 12 more!", Game.Text("KillsNeeded"));
        Assert.Equal(2, Game.Player.CurrentLevel);
    }

    [Fact]
    public void CoinsPayOutWhenClickedPointedAtOrLeftAlone() {
        StartGame();
        // The coin's value is set directly so the payout can be checked exactly.
        Attack.Instance.SpawnGoldCoin().GetComponent<GoldAmount>().SetAmount(7);
        // A short wait lets the coin appear; gold does not change until it is collected.
        Game.Run("wait 0.1");
        Assert.Equal("0", Game.Text("Gold"));
        Game.Run("click Coin");
        Assert.Equal("7", Game.Text("Gold"));
        Assert.Equal("7", Game.Text("CoinText"));
        Assert.Empty(Live("Coin"));

        // The pointer is moved away first so the next coin is collected only by the explicit
        // "point Coin".
        Game.Run("point 0 0");
        Attack.Instance.SpawnGoldCoin().GetComponent<GoldAmount>().SetAmount(5);
        Game.Run("wait 0.1");
        Assert.Equal("7", Game.Text("Gold"));
        Game.Run("point Coin");
        Assert.Equal("12", Game.Text("Gold"));

        Game.Run("point 0 0");
        Attack.Instance.SpawnGoldCoin().GetComponent<GoldAmount>().SetAmount(3);
        // Left alone, the coin is still unpaid and live after 4.9 s and has paid itself by 5.9 s.
        Game.Run("wait 4.9");
        Assert.Equal("12", Game.Text("Gold"));
        Assert.Single(Live("Coin"));
        Game.Run("wait 1");
        Assert.Equal("15", Game.Text("Gold"));
        // 7 + 5 + 3 = 15 gold in all; DecimalX goes through double to compare as an int.
        Assert.Equal(15, (int)(double)Game.Player.AllTimeStats.GoldGained);
    }

    [Fact]
    public void BoughtWeaponsHurtTheDragonEveryFrame() {
        StartGame();
        // 25 gold buys exactly the first Hunting Bow level (row 2).
        AddGold(25);
        // Holding gold alone does no damage, so the dragon is still at 10.
        Game.Run("wait 1");
        Assert.Equal("10", Game.Text("MobHP"));
        Game.Run("click WeaponsButton", "click Upgrade 2");
        Assert.Equal("2 Auto Dmg", Game.Text("DPS"));
        float before = Attack.Instance.MobHitPointsBar.Value;
        Game.Run("wait 0.03");
        // One 0.03 s step at 30 steps a second deals 2/30 damage, and the bar is a fraction of the
        // dragon's 10 HP, so it drops by 2/30/10.
        Assert.Equal(before - 2f / 30f / 10f, Attack.Instance.MobHitPointsBar.Value, 4);

        // At 2 damage a second the 10 HP dragon falls at 5 s, and the zero click count shows auto
        // damage alone killed it.
        Game.Run("wait 5.5");
        Assert.Equal(1, Game.Player.SessionStats.Kills);
        Assert.Equal(0, Game.Player.SessionStats.Clicks);
        Assert.Equal("Defeat 11 more!", Game.Text("KillsNeeded"));
    }

    [Fact]
    public void WeaponLevelsArePaidForAndRowsComeInNewUpToMasteryLevels() {
        StartGame();
        Assert.False(Game.Player.AnyNewWeapons());
        Assert.Null(Game.Text("NewIcon"));
        // Gold comes in as coins: the rows' AddGold listeners may run before the gold is added.
        AddGold(30);
        AddGold(10);
        // With 40 gold the first two weapons are flagged new, but the third is not.
        Assert.True(Game.Player.IsWeaponNew(1) && Game.Player.IsWeaponNew(2));
        Assert.False(Game.Player.IsWeaponNew(3));
        Assert.Equal("New!", Game.Text("NewIcon"));

        // Opening the weapons panel clears the New! icon; the War Axe row is shown, while Storm
        // Spear has none yet.
        Game.Run("click WeaponsButton", "wait 0.5");
        Assert.NotNull(Row("War Axe", "CurrentLevel"));
        Assert.Null(Row("Storm Spear", "CurrentLevel"));
        Assert.Null(Game.Text("NewIcon"));

        // The sword's first level costs 5 (40 to 35), raises click damage to 2, and the next level
        // costs 6.
        Game.Run("click Upgrade 1");
        Assert.Equal("35", Game.Text("Gold"));
        Assert.Equal("2 Attack Dmg", Game.Text("ClickDamage"));
        Assert.Equal("Level 1", Row("Squire's Sword", "CurrentLevel"));
        Assert.Equal("6", Row("Squire's Sword", "UpgradeCost"));

        // The bow's first level costs 25 (35 to 10) and the next 26; a second click with only 10
        // gold changes nothing.
        Game.Run("click Upgrade 2");
        Assert.Equal("10", Game.Text("Gold"));
        Assert.Equal("Level 1", Row("Hunting Bow", "CurrentLevel"));
        Assert.Equal("2 Auto", Row("Hunting Bow", "CurrentDPS"));
        Assert.Equal("26", Row("Hunting Bow", "UpgradeCost"));
        Game.Run("click Upgrade 2");
        Assert.Equal("10", Game.Text("Gold"));
        Assert.Equal("Level 1", Row("Hunting Bow", "CurrentLevel"));

        // Level 199 plus ten billion gold: one click buys just one level, reaching 200, the first
        // mastery step, which shows Bronze Level 1 and a popup.
        Game.Player.GetWeaponState(1).Level = 199;
        AddGold(new DecimalX("1e10"));
        DecimalX gold = Game.Player.Gold;
        Game.Run("click Upgrade 2");
        Assert.Equal(200, Game.Player.GetWeaponState(1).Level);
        Assert.Equal("17591860", (gold - Game.Player.Gold).ToString());
        Assert.Equal("[#CD7F32]Bronze Level 1", Row("Hunting Bow", "CurrentLevel"));
        Assert.Contains("Bronze Mastery Levels", Game.Text("Message"));
        // The popup must be dismissed with Continue before the panel takes clicks again.
        Game.Run("click Continue", "wait 1");

        gold = Game.Player.Gold;
        // From 200 one click buys the 25 levels up to the next step at 225, Bronze Level 2.
        Game.Run("click Upgrade 2");
        Assert.Equal(225, Game.Player.GetWeaponState(1).Level);
        Assert.Equal("1190554999", (gold - Game.Player.Gold).ToString());
        Assert.Equal("[#CD7F32]Bronze Level 2", Row("Hunting Bow", "CurrentLevel"));
    }

    [Fact]
    public void PooledTextsEffectsAndCoinsAreReusedResetAndClearedOnStart() {
        StartGame();
        // One tap spawns exactly one damage text and one click effect.
        Game.Run("click Dragon");
        GameObject text = Live("DamageText").Single();
        GameObject fx = Live("ClickFx").Single();
        TrailRenderer trail = fx.GetComponent<TrailRenderer>();
        Assert.True(trail.enabled);
        // The text is moved far away to check that reuse resets its position.
        text.transform.position = new Vector3(50, 50, 50);
        Game.Run("wait 2");
        Assert.Empty(Live("ClickFx"));
        Assert.Empty(Live("DamageText"));
        // After two seconds both are back in the pool: the effect's trail is off and it sits under
        // the pool manager's object.
        Assert.False(trail.enabled);
        Assert.Equal("GameObjectPoolManagerInstance", fx.transform.parent.name);
        Attack.Instance.ClickDamage = 3;
        Game.Run("click Dragon");
        // The next tap hands out the very same objects, shows the new damage value 3, and puts the
        // text back near the dragon.
        Assert.Same(fx, Live("ClickFx").Single());
        Assert.False(trail.enabled);
        Assert.Same(text, Live("DamageText").Single());
        Assert.Equal("3", Game.Text("DamageText"));
        Assert.True(text.transform.position.x < 10);
        Game.Run("wait 2");
        Assert.Empty(Live("DamageText"));

        GameObject coin = Attack.Instance.SpawnGoldCoin();
        coin.GetComponent<GoldAmount>().SetAmount(3);
        // Collecting the coin pays 3, and after 0.1 s it is back in the pool, so the next spawn
        // returns the same object.
        Game.Run("send Coin OnClick", "wait 0.1");
        Assert.Same(coin, Attack.Instance.SpawnGoldCoin());
        // The reused coin takes the new amount, and left alone for 5.8 s it pays 1 more, making 4.
        coin.GetComponent<GoldAmount>().SetAmount(1);
        Assert.Equal("3", Game.Text("Gold"));
        Game.Run("wait 5.8");
        Assert.Equal("4", Game.Text("Gold"));

        GameObject coinPrefab = Attack.Instance.Coin3D;
        // Instantiating the coin prefab through the manager also reuses the pooled coin.
        Assert.Same(coin, GameObjectPoolManager.Instantiate(coinPrefab));
        GameObjectPoolManager.Destroy(coin);
        // Loading the Startup scene empties the pool, so the same prefab then yields a new object.
        Application.LoadLevel("Startup");
        Game.Run("wait 0.1");
        Assert.NotSame(coin, GameObjectPoolManager.Instantiate(coinPrefab));
    }

    // ---- Rules ----

    [Theory]
    [InlineData(25, 10, "49")]
    public void WeaponLevelCostGrowsBySevenPercentALevel(int baseCost, int level, string cost) {
        // 25 × 1.07^10 ≈ 49.18, which matches the expected "49".
        Assert.Equal(cost, Formulas.GetNextWeaponLevelCost(baseCost, level).ToString());
    }

    [Theory]
    [InlineData(1, "6")]
    [InlineData(30, "152")]
    public void ClickWeaponCostBaseIsFivePlusTheLevelUpToTwenty(int level, string cost) {
        // At level 1 the cost is 5 + 1 = 6; level 30 lies past the point where the name says the
        // base stops growing.
        Assert.Equal(cost, Formulas.GetNextClickMasterLevelCost(level).ToString());
    }

    [Theory]
    [InlineData(10, 25, "250")]
    [InlineData(25, 50, "2500")]
    [InlineData(30, 75, "24000")]
    [InlineData(10, 100, "80000")]
    [InlineData(1, 125, "40000")]
    [InlineData(3, 150, "1200000")]
    [InlineData(1, 175, "5600000")]
    [InlineData(1, 200, "16000000")]
    public void AbilityCostScalesByLevelTier(int baseCost, int level, string cost) {
        // One row for each 25-level tier from 25 to 200; the cost can be fractional, so it is
        // rounded before comparing.
        Assert.Equal(cost, DecimalX.Round(Formulas.GetAbilityCost(baseCost, level)).ToString());
    }

    [Theory]
    [InlineData(1, MapList.MobType.MINIBOSS, "50", "4")]
    [InlineData(1, MapList.MobType.BOSS, "100", "7")]
    [InlineData(3, MapList.MobType.MOB, "46", "4")]
    [InlineData(5, MapList.MobType.BOSS, "696", "47")]
    public void MonsterHealthAndGoldGrowWithLevelAndType(int level, MapList.MobType type, string health, string gold) {
        Assert.Equal(health, Formulas.GetMonsterHealth(level, type).ToString());
        Assert.Equal(gold, Formulas.GetMonsterGold(level, type).ToString());
    }

    [Fact]
    public void GoldMultipliersChestsWarMarksAndScaling() {
        // This overload takes a float multiplier instead of a mob type.
        Assert.Equal("2", Formulas.GetMonsterGold(10, 2.5f).ToString());
        Assert.Equal(0f, Formulas.GetTreasureChestChance(5, true));
        Assert.Equal(0.04f, Formulas.GetTreasureChestChance(5, false, 2f), 5);
        int[] levels = { 49, 50, 180 };
        int[] marks = { 0, 1, 6 };
        // At level 49 there are no war marks, level 50 gives 1, and level 180 gives 6.
        Assert.Equal(marks, levels.Select(Formulas.GetNumberOfWarMarks).ToArray());
        // The bonus method takes no arguments, so the five marks are placed on
        // PlayerStateManager.Current first.
        PlayerStateManager.Current = new PlayerState { EpicWarMarks = 5 };
        Assert.Equal(1.5f, Formulas.GetEpicWarMarkBonusDamage(), 5);
    }

    [Fact]
    public void KillsCountDownOnlyAtTheHighestLevelAndLevelsOnlyRise() {
        PlayerState ps = PlayerStateManager.Current = new PlayerState();
        // The first kill at the highest level counts down from 12 to 11.
        Assert.True(ps.AddKill(false));
        Assert.Equal(11, ps.GetKillsRemaining());
        // Unlocking level 2 with 1 kill sets the kill count.
        ps.UnlockLevel(2, 1);
        Assert.Equal(1, ps.CurrentLevelKills);
        // Unlocking level 2 again, or the lower level 1, leaves both the kill count and the max
        // level alone.
        ps.UnlockLevel(2, 12);
        ps.UnlockLevel(1, 12);
        Assert.Equal(1, ps.CurrentLevelKills);
        Assert.Equal(2, ps.SessionStats.MaxLevel);
        // The player is still on level 1 below max level 2, where the count reads 0 and a boss
        // kill returns false.
        Assert.Equal(0, ps.GetKillsRemaining());
        Assert.False(ps.AddKill(true));
        Assert.Equal(1, ps.CurrentLevelKills);

        // Back on the highest level, a boss kill counts again; the non-boss kill after it returns
        // false, and all four kills are added to the stats.
        ps.CurrentLevel = 2;
        Assert.True(ps.AddKill(true));
        Assert.Equal(0, ps.GetKillsRemaining());
        Assert.False(ps.AddKill(false));
        Assert.Equal(4, ps.AllTimeStats.Kills);
        Assert.Equal(2, ps.SessionStats.BossKills);
        Assert.Equal(2, ps.AllTimeStats.HighestLevelKill);
        Assert.Equal(2, ps.AllTimeStats.MaxLevel);

        ps.AddGold(10);
        // Negative gold is booked as spending: the balance is 6, gold gained stays 10, and 4
        // counts as spent.
        ps.AddGold(-4);
        Assert.Equal("6", ps.Gold.ToString());
        Assert.Equal("10", ps.AllTimeStats.GoldGained.ToString());
        Assert.Equal("4", ps.SessionStats.GoldSpent.ToString());
        // Weapon levels add up (3 + 1 = 4) in both the state and the purchase stats.
        ps.AddWeaponLevel(2, 3);
        ps.AddWeaponLevel(2, 1);
        Assert.Equal(4, ps.GetWeaponState(2).Level);
        Assert.Equal(4, ps.AllTimeStats.WeaponLevelsPurchased);
    }

    [Fact]
    public void AscendTurnsPendingMarksIntoMarksAndResetsTheRun() {
        PlayerState ps = PlayerStateManager.Current = new PlayerState { CurrentLevel = 7, Gold = 500, EpicWarMarks = 2 };
        ps.SessionStats.PendingEpicWarMarks = 3;
        ps.AllTimeStats.Kills = 40;
        ps.ChronoshiftUnlocked = true;
        PlayerState.WeaponState weapon = ps.GetWeaponState(1);
        weapon.Level = 80;
        weapon.TimesForged = 2;
        ps.GetAbilityState(weapon, 0).Unlocked = 1;
        ps.GetSpellState(3).CooldownRemaining = 60;
        ps.FlagNewWeapon(2);
        // Ascend banks the pending marks (2 + 3 = 5) and resets the run. All-time kills, the forge
        // count and the chronoshift unlock survive it.
        ps.Ascend();
        Assert.Equal(5, ps.EpicWarMarks);
        Assert.Equal(0, ps.SessionStats.PendingEpicWarMarks);
        Assert.Equal(1, ps.AllTimeStats.Ascensions);
        Assert.Equal(40, ps.AllTimeStats.Kills);
        Assert.Equal(1, ps.CurrentLevel);
        Assert.Equal(12, ps.CurrentLevelKills);
        Assert.Equal("0", ps.Gold.ToString());
        // The WeaponState fetched before Ascend is reset in place, so the old reference reads
        // level 0.
        Assert.Equal(0, weapon.Level);
        Assert.Equal(2, weapon.TimesForged);
        Assert.Empty(weapon.Abilities);
        Assert.Empty(ps.Spells);
        Assert.False(ps.AnyNewWeapons());
        Assert.True(ps.ChronoshiftUnlocked);
    }

    [Theory]
    [InlineData(1, 5, 1, "35")]
    [InlineData(1, 210, 15, "930483990")]
    [InlineData(0, 250, 1, "443582512")]
    public void UpgradesBuyOneLevelOrUpToTheNextMasteryStep(int id, int level, int levels, string cost) {
        Game.Start();
        Game.Player.GetWeaponState(id).Level = level;
        // The level is written straight into the state, so the rows must hear PlayerStateChange
        // before they read it.
        Messenger.BroadcastToAllListeners("PlayerStateChange");
        WeaponDescription row = WeaponList.Instance.List[id].UI;
        // Bow level 5 buys one level at 25 × 1.07^5 ≈ 35. Bow level 210 buys the 15 levels up to
        // 225. The sword at 250 buys one.
        Assert.Equal(levels, row.GetNumLevelsToUpgrade());
        Assert.Equal(cost, row.GetNextWeaponLevelCostSum(levels).ToString());
    }

    [Fact]
    public void MasteryStepsMultiplyAutoDamageAndTheClickWeaponHasNone() {
        Game.Start();
        Weapon bow = WeaponList.Instance.List[1], sword = WeaponList.Instance.List[0];
        // Bow damage is 2 per level: 199 gives 398. At 200 it is 2 × 200 × 4 = 1600, and at 225 it
        // is 2 × 225 × 16 = 7200.
        Assert.Equal("398", bow.GetCurrentDPS(199).ToString());
        Assert.Equal("1600", bow.GetCurrentDPS(200).ToString());
        Assert.Equal("7200", bow.GetCurrentDPS(225).ToString());
        Game.Player.GetWeaponState(1).TimesForged = 1;
        // One forging multiplies it by 1.5: 2 × 100 × 1.5 = 300.
        Assert.Equal("300", bow.GetCurrentDPS(100).ToString());
        // The sword adds only click damage, one per level, and the bow adds none.
        Assert.Equal("0", sword.GetCurrentDPS(300).ToString());
        Assert.Equal("0", bow.GetCurrentClickDamage(300).ToString());
        Assert.Equal("300", sword.GetCurrentClickDamage(300).ToString());
        Assert.Equal("200", sword.Abilities[0].GetCost(sword).ToString());
        Assert.Equal("250", bow.Abilities[0].GetCost(bow).ToString());
    }

    // ---- The object pool ----

    class Probe : MonoBehaviour {
        /// <summary>
        /// Counts the pool's PoolAwake and OnPoolDestroy calls on each instance.
        /// </summary>
        public int awakes, returns;
        void PoolAwake() { awakes++; }
        void OnPoolDestroy() { returns++; }
    }

    static GameObject Prefab() {
        // The prefab sits under an inactive root so that the template itself never runs or shows
        // in the scene.
        GameObject root = new GameObject("Root");
        root.SetActive(false);
        GameObject prefab = new GameObject("Thing");
        prefab.transform.parent = root.transform;
        // This position is what a fetched instance must be reset to.
        prefab.transform.position = new Vector3(1, 2, 3);
        prefab.AddComponent<Probe>();
        return prefab;
    }

    [Fact]
    public void PoolReusesTheOldestIdleInstanceAndResetsIt() {
        Game.Start("KeyCascadeDemo");
        Transform holder = new GameObject("Holder").transform;
        GameObjectPool pool = new GameObjectPool(Prefab(), holder);
        // Two fetches from an empty pool make two separate instances, each marked with
        // GameObjectPoolManaged.
        GameObject a = pool.Fetch(), b = pool.Fetch();
        Assert.NotSame(a, b);
        Assert.NotNull(a.GetComponent<GameObjectPoolManaged>());
        a.transform.position = Vector3.zero;
        // A returned instance is deactivated, put under the holder and sent OnPoolDestroy once,
        // and the pool counts it.
        pool.Return(a);
        pool.Return(b);
        Assert.False(a.activeSelf);
        Assert.Same(holder, a.transform.parent);
        Assert.Equal(1, a.GetComponent<Probe>().returns);
        Assert.Equal(2, pool.Count);

        // The first instance returned is the first handed back out, active, with no parent, at the
        // prefab's position, after one PoolAwake.
        Assert.Same(a, pool.Fetch());
        Assert.True(a.activeSelf);
        Assert.Null(a.transform.parent);
        Assert.Equal(new Vector3(1, 2, 3), a.transform.position);
        Assert.Equal(1, a.GetComponent<Probe>().awakes);
        Assert.Same(b, pool.Fetch(new Vector3(7, 0, 0), Quaternion.identity));
        Assert.Equal(7f, b.transform.position.x);

        // An instance destroyed while idle is skipped: the fetch builds a new one and the pool
        // ends empty.
        pool.Return(a);
        UnityEngine.Object.DestroyImmediate(a);
        GameObject c = pool.Fetch();
        Assert.NotSame(a, c);
        Assert.Equal(0, pool.Count);
        // Returning an object that is already inactive adds it to the pool without an
        // OnPoolDestroy call.
        c.SetActive(false);
        pool.Return(c);
        Assert.Equal(0, c.GetComponent<Probe>().returns);
        Assert.Equal(1, pool.Count);
    }

    [Fact]
    public void PreallocateFillsUpToTheAmountOrAddsItWhenForced() {
        Game.Start("KeyCascadeDemo");
        GameObjectPool pool = new GameObjectPool(Prefab(), new GameObject("Holder").transform);
        // Preallocate tops the pool up to the amount: 3, then 5 after one fetch and return.
        pool.Preallocate(3);
        Assert.Equal(3, pool.Count);
        GameObject first = pool.Fetch();
        Assert.True(first.activeSelf);
        pool.Return(first);
        pool.Preallocate(5);
        Assert.Equal(5, pool.Count);
        // With force it adds the full amount on top, 5 + 5 = 10.
        pool.Preallocate(5, true);
        Assert.Equal(10, pool.Count);
        UnityEngine.Object.DestroyImmediate(first);
        // The destroyed instance is dropped and logged, which leaves 9, already above 2.
        pool.Preallocate(2);
        Assert.Equal(9, pool.Count);
        Assert.Contains("Removed 1 null objects", Game.Log.ToString());
    }

    [Fact]
    public void ThePoolManagerReturnsItsOwnInstancesAndDestroysUnknownOnes() {
        Game.Start("KeyCascadeDemo");
        GameObject prefab = Prefab();
        GameObject a = GameObjectPoolManager.Instantiate(prefab);
        // A delayed destroy still shows the instance at 0.4 s and has returned it by 0.6 s, and it
        // is then reused.
        GameObjectPoolManager.Destroy(a, 0.5f);
        Game.Run("wait 0.4");
        Assert.True(a.activeSelf);
        Game.Run("wait 0.2");
        Assert.False(a.activeSelf);
        Assert.Same(a, GameObjectPoolManager.Instantiate(prefab, Vector3.zero, Quaternion.identity));
        // A delayed destroy leaves alone an instance returned during the wait and handed out again.
        GameObjectPoolManager.Destroy(a, 0.5f);
        GameObjectPoolManager.Destroy(a);
        Assert.Same(a, GameObjectPoolManager.Instantiate(prefab));
        Game.Run("wait 0.6");
        Assert.True(a.activeSelf);

        GameObject stranger = new GameObject("Stranger"), kept = new GameObject("Kept");
        GameObjectPoolManager.Destroy(stranger);
        // An object the pool never made is destroyed, unless false is passed, which leaves it
        // alive and active.
        GameObjectPoolManager.Destroy(kept, false);
        Game.Run("wait 0.1");
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(stranger == null);
        Assert.False(kept == null);
        Assert.True(kept.activeSelf);
    }
}
