using System;
using System.Linq;
using IntXLib;
using UnityEngine;
using Xunit;

// Spells, achievements, stats, beastiary, settings and dialogs, and
// the rules of achievement progress, spell cooldowns and the double effect.
public class PanelTests {
    static readonly int[] AllSpells = { 0, 1, 2, 3, 4, 5, 6, 7 };

    // Unlocks the spells as their UNLOCKSPELL abilities (weapons 1 to 4, abilities 1 and 2) do.
    static void UnlockSpells(params int[] spells) {
        PlayerState player = Game.Player;
        foreach (int spell in spells) {
            player.GetAbilityState(player.GetWeaponState(1 + spell / 2), 1 + spell % 2).Unlocked = 1;
        }
        Messenger.BroadcastToAllListeners("SpellUnlocked");
        Game.Run("wait 0.1");
    }

    static void AddGold(int amount) {
        DecimalX gold = amount;
        Messenger<DecimalX>.BroadcastToAllListeners("AddGold", ref gold);
    }

    // Every text that `show` prints for NAME, in order.
    static string[] Texts(string name) {
        return Game.Show().Split('\n').Where(l => l.StartsWith(name + ": ")).Select(l => l.Substring(name.Length + 2)).ToArray();
    }

    // The shown lines of the achievement row NAME.
    static string Row(string name) {
        string[] lines = Game.Show().Split('\n');
        int start = Array.IndexOf(lines, "AchievementName: " + name);
        return string.Join("\n", lines.Skip(start).Take(4).TakeWhile((l, i) => i == 0 || !l.StartsWith("AchievementName")));
    }

    static int Crits(int taps) {
        Game.Run("repeat " + taps + " click Dragon");
        return Texts("CritText").Length;
    }

    static float Cooldown(int spell) {
        return Game.Player.GetSpellState(spell).CooldownRemaining;
    }

    // A long press shows the details and casts nothing; a tap casts; the effect lasts 30 s and
    // the cooldown runs on; the double effect doubles the next spell.
    [Fact]
    public void SpellsCastWithCooldownsDurationsAndDetails() {
        Game.Start();
        UnlockSpells(AllSpells);
        Game.Run("press Spell7", "wait 0.6");
        Assert.Equal("Power Strike", Game.Text("SpellName"));
        Assert.Equal("Increase tap damage by 200% for 30 seconds.", Game.Text("SpellDescription"));
        Assert.Equal("Cooldown: 50m", Game.Text("SpellCooldown"));
        Game.Run("release Spell7");
        Assert.Null(Game.Text("SpellName"));
        Assert.Equal("1 Attack Dmg", Game.Text("ClickDamage"));

        Game.Run("click Spell7");
        Assert.Equal("3 Attack Dmg", Game.Text("ClickDamage"));
        Assert.Equal("50:00", Game.Text("Cooldown"));
        Game.Run("wait 29");
        Assert.Equal("3 Attack Dmg", Game.Text("ClickDamage"));
        Game.Run("wait 1.1", "click Spell7");
        Assert.Equal("1 Attack Dmg", Game.Text("ClickDamage"));
        Assert.Equal("49:30", Game.Text("Cooldown"));

        Game.Run("click Spell8", "click Spell2");
        Assert.Equal("3 Attack Dmg", Game.Text("ClickDamage"));
        Assert.Equal(0, Game.Player.SpellDoubleActive);

        // Back after its time ran out while the game was paused, the spell has ended.
        Game.Run("pause");
        Game.Player.LastSaveTime = DateTime.UtcNow.AddSeconds(-60);
        Game.Run("resume");
        Assert.Equal("1 Attack Dmg", Game.Text("ClickDamage"));
    }

    // The effect of each of the eight spells.
    [Theory]
    [InlineData(Spell.Type.AUTOCLICK)]
    [InlineData(Spell.Type.DMGALL)]
    [InlineData(Spell.Type.CRITCHANCE)]
    [InlineData(Spell.Type.GOLDPERCENT)]
    [InlineData(Spell.Type.GOLDCLICKS)]
    [InlineData(Spell.Type.PERMANENTDMG)]
    [InlineData(Spell.Type.DOUBLEEFFECT)]
    public void EachSpellTypeHasItsEffect(Spell.Type type) {
        Game.Start();
        UnlockSpells(AllSpells);
        DecimalX goldDrop = Attack.Instance.GetGoldDropAmount();
        if (type == Spell.Type.CRITCHANCE) {
            Assert.Equal(0, Crits(20));
            Game.Run("wait 1.5");
        }
        Game.Run("click Spell" + ((int)type + 1));
        switch (type) {
        case Spell.Type.AUTOCLICK:
            Game.Run("wait 1");
            Assert.InRange(Game.Player.SessionStats.Clicks, 9, 11);
            break;
        case Spell.Type.DMGALL:
            Assert.Equal("2 Attack Dmg", Game.Text("ClickDamage"));
            break;
        case Spell.Type.CRITCHANCE:
            // +25% crit chance: some taps are crits, not all.
            Assert.InRange(Crits(20), 1, 12);
            break;
        case Spell.Type.GOLDPERCENT:
            Assert.Equal(goldDrop * 2, Attack.Instance.GetGoldDropAmount());
            break;
        case Spell.Type.GOLDCLICKS:
            Game.Run("click Dragon", "wait 6");
            Assert.Equal("1", Game.Text("Gold"));
            break;
        case Spell.Type.PERMANENTDMG:
            Game.Run("wait 31");
            Assert.Equal(1.05f, Game.Player.SpellPermDmgScalar, 4);
            break;
        case Spell.Type.DOUBLEEFFECT:
            Game.Run("wait 31");
            Assert.Equal(1, Game.Player.SpellDoubleActive);
            break;
        }
    }

    // Rules: a spell casts only when unlocked, off cooldown and not active; the buttons hide until
    // a spell is unlocked and lock the others; the cheat clears cooldowns; a doubled spell that is
    // still running when the game is loaded comes back doubled.
    [Fact]
    public void SpellCooldownAndDoubleEffectRules() {
        Game.Start();
        Game.Run("click Spell1");
        Assert.Equal(0, Cooldown(0));
        Assert.DoesNotContain(Engine.Objects, o => o.GetComponent<SpellButton>() != null && o.GetComponent<Renderer>().enabled);

        UnlockSpells(0);
        Assert.Equal(7, Engine.Objects.Count(o => o.name == "SpellLock" && o.activeInHierarchy));
        Game.Run("click Spell2", "click Spell1");
        Assert.Equal(0, Cooldown(1));
        Assert.Equal(600, Cooldown(0), 0);
        Game.Run("click SettingsButton", "click ResetCooldownsButton", "click Spell1");
        Assert.Equal(0, Cooldown(0));
        Assert.True(Game.Player.GetSpellState(0).ActiveDurationRemaining > 29);

        UnlockSpells(6, 7);
        Game.Run("click Spell8", "click Spell7");
        Assert.Equal("5 Attack Dmg", Game.Text("ClickDamage"));
        PlayerStateManager.Save();
        Game.Start("Startup", Game.Dir);
        Assert.Equal("5 Attack Dmg", Game.Text("ClickDamage"));
    }

    // Achievements are checked every 5 s; unlocking one announces it and applies its
    // reward; the panel lists them with their progress; progress goes to the social service.
    [Fact]
    public void AchievementsUnlockAnnounceAndListProgress() {
        Game.Start();
        Game.Player.AllTimeStats.MaxLevel = 3;
        Game.Run("click AchievementsButton", "repeat 3 click Dragon", "wait 3");
        Assert.Null(Game.Text("AnnounceText"));
        Assert.Equal(10, Texts("AchievementName").Length);
        Assert.Contains("AchievementProgress: 0/10", Row("Tapper"));
        Assert.Contains("AchievementProgress: 1/3", Row("Explorer"));

        Game.Run("wait 1.5");
        Assert.Equal("Achievement: / Explorer / (+1 Starting Click Damage)", Game.Text("AnnounceText"));
        Assert.Equal("2 Attack Dmg", Game.Text("ClickDamage"));
        Assert.Equal("AchievementName: Tapper\nAchievementDescription: Attack 10 times in one session\n" +
            "AchievementReward: Reward: +10% Auto Damage\nAchievementProgress: 3/10", Row("Tapper"));
        Assert.DoesNotContain("AchievementProgress", Row("Explorer"));
        Assert.Contains("Achievement progress report to 5 (100): success.", Game.Log.ToString());
        Assert.Contains("Achievement progress report to 0 (30", Game.Log.ToString());
    }

    // Rules: progress is the share of the goal reached; a goal met is unlockable.
    [Theory]
    [InlineData(null, "10", false, 0)]
    [InlineData("3", "10", false, 0.3)]
    [InlineData("10", "10", true, 1)]
    [InlineData("1500", "1000", true, 0)]
    public void AchievementProgressIsTheShareOfTheGoal(string progress, string goal, bool unlockable, double share) {
        AchievementDef def = new GameObject("Def").AddComponent<AchievementDef>();
        def._Value = goal;
        def.ProgressValue = progress == null ? (DecimalX?)null : new DecimalX(progress);
        Assert.Equal(unlockable, def.Unlockable);
        Assert.Equal(share, def.Progress, 6);
    }

    // Rules: a session achievement counts this session only, an all-time one every session; an
    // unlocked one is not checked again.
    [Fact]
    public void AchievementScopesCountTheirOwnStats() {
        Game.Start();
        Game.Player.AllTimeStats.Clicks = 50;
        Game.Player.AllTimeStats.Kills = 5;
        Game.Run("wait 5.5");
        Assert.Equal(new[] { 1 }, Game.Player.UnlockedAchievements);
        Assert.Contains("Achievement: / Hunter / (+5% Crit Chance)", Game.Text("AnnounceText"));
        Assert.Equal(0.05f, AchievementModifiers.CritChance, 4);
        Game.Player.AllTimeStats.Kills = 0;
        Game.Run("wait 5");
        Assert.Equal(new[] { 1 }, Game.Player.UnlockedAchievements);
        Assert.Single(Game.Log.ToString().Split('\n'), l => l.StartsWith("Achievement progress report to 1 "));
    }

    // The stats panel shows the twelve figures and refreshes them every second while open.
    [Fact]
    public void StatsShowTwelveFiguresRefreshedEverySecond() {
        Game.Start();
        Game.Run("wait 1", "click StatsButton");
        Assert.Equal(new[] {
            "Auto Damage", "Attack Damage", "Gold", "Total Weapon Levels", "Attacks", "Dragon Kills", "Boss Kills",
            "Gold Gained", "Gold Spent", "Upgrades Purchased", "Highest Level Dragon Defeated", "Time Played",
        }, Texts("StatName"));
        Assert.Equal("0", Texts("StatValue")[4]);
        Game.Run("repeat 12 click Dragon", "wait 0.5");
        Assert.Equal("0", Texts("StatValue")[4]);
        Game.Run("wait 0.2");
        string[] values = Texts("StatValue");
        Assert.Equal("12", values[4]);
        Assert.Equal("1", values[5]);
    }

    // The beastiary lists the dragons met with the date; the lore page shows one.
    [Fact]
    public void BeastiaryListsDragonsMetAndShowsLore() {
        Game.Start();
        string name = Game.Text("DragonName").Split(',')[0];
        DragonInfo dragon = DragonList.Instance.List.First(d => d.Name == name);
        DateTime met = Game.Player.Dragons[dragon.ID.ToString()];
        string date = met.ToShortDateString() + " " + met.ToLongTimeString();
        Game.Run("click BeastiaryButton");
        Assert.Equal(new[] { name }, Texts("BeastName"));
        Assert.Equal(date, Game.Text("BeastDate"));

        Game.Run("click LoreButton");
        Assert.Null(Game.Text("BeastName"));
        Assert.Equal(name, Game.Text("LoreName"));
        Assert.Equal(dragon.Lore, Game.Text("LoreText"));
        Assert.Equal(date, Game.Text("LoreDate"));

        Game.Run("click LoreClose");
        Assert.Null(Game.Text("LoreName"));
        Game.Player.UnlockDragon(4);
        Game.Run("click BeastiaryButton");
        Assert.Equal(new[] { name, "Verdigrax" }, Texts("BeastName"));
    }

    // The sound and music toggles, kept in the save; export and import; the cheats; the
    // leaderboard; reset after a confirmation keeps the settings.
    [Fact]
    public void SettingsTogglesSaveCheatsLeaderboardAndReset() {
        Game.Start();
        UnlockSpells(0);
        AddGold(5);
        Game.Run("click Spell1", "click SettingsButton", "click SoundButton", "click MusicButton", "click ExportButton");
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0, Build.Named["Music"].GetComponent<AudioSource>().volume);

        Game.Run("click CheatGoldButton");
        Assert.Equal("50M", Game.Text("Gold"));
        Game.Run("click ImportButton");
        Assert.Equal("5", Game.Text("Gold"));
        Game.Run("click CheatDragonsButton", "click ResetCooldownsButton", "click LeaderboardButton");
        Assert.Equal(10, Game.Player.Dragons.Count);
        Assert.Equal(0, Cooldown(0));

        Game.Run("click ResetButton", "click Yes");
        Assert.Equal("0", Game.Text("Gold"));
        Assert.Equal(0, Game.Player.UserSettings.SoundVolume);

        Game.Start("Startup", Game.Dir);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0, Game.Player.UserSettings.MusicVolume);
        Game.Run("click SettingsButton", "click SoundButton");
        Assert.Equal(1, AudioListener.volume);
    }

    // Yes, no, continue and close call back as asked; the dialog grows with its message.
    [Fact]
    public void DialogsCallBackAndGrowWithTheirMessage() {
        Game.Start();
        AddGold(7);
        Game.Run("click SettingsButton", "click ResetButton");
        Assert.Equal("Reset Game", Game.Text("Header"));
        Assert.Equal("no Continue", Game.Run("click Continue"));
        Game.Run("click No");
        Assert.Null(Game.Text("Header"));
        Game.Run("click ResetButton", "click Close");
        Assert.Equal("7", Game.Text("Gold"));
        Game.Run("click ResetButton", "click Yes");
        Assert.Equal("0", Game.Text("Gold"));

        int accepted = 0;
        UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, "Note", "one line", () => accepted++);
        Assert.Equal("no Yes", Game.Run("click Yes"));
        float oneLine = Background();
        Game.Run("click Continue");
        Assert.Equal(1, accepted);
        UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, "Note", "one\ntwo\nthree", () => accepted++);
        Assert.Equal(oneLine + 2, Background(), 3);
        Game.Run("click Close");
        Assert.Equal(2, accepted);
        Assert.Null(Game.Text("Header"));
    }

    static float Background() {
        return Engine.Objects.First(o => o.name == "DialogBackground" && o.activeInHierarchy).GetComponent<PackedSprite>().height;
    }
}
