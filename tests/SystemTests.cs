using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Saving, offline gold, analytics, social, the ad, screen effects, keys, platform and lifetime,
// swipe and the DecimalX check, and the messenger, saving and key
// cascade rules they rest on.
public class SystemTests {
    static GameObject Obj(string name) {
        return Engine.Objects.FirstOrDefault(g => g.name == name);
    }

    static int Count(string text) {
        return Game.Log.ToString().Split('\n').Count(l => l.Contains(text));
    }

    // Writes a plain save of the current player state, as if saved SECONDS ago, and starts again on it.
    static void RestartFromSave(double seconds) {
        Game.Player.LastSaveTime = DateTime.UtcNow.AddSeconds(-seconds);
        StorageManager.SaveJson(PlayerStateManager.Instance.m_SaveFileName, Game.Player, null, false, true);
        Game.Start("Startup", Game.Dir);
    }

    // Autosave every 30 s, encrypted while m_EncryptSaveData is set.
    [Fact]
    public void AutosavesEvery30SecondsToAnEncryptedFile() {
        Game.Start();
        Game.Run("wait 28");
        Assert.False(File.Exists(Game.SavePath));
        Game.Run("wait 3");
        Assert.True(File.Exists(Game.SavePath));
        Assert.Equal(1, Count("Saving player state..."));
        string text = File.ReadAllText(Game.SavePath);
        Assert.DoesNotContain("{", text);
        PlayerState saved;
        Assert.True(StorageManager.TryLoadJson(PlayerStateManager.Instance.m_SaveFileName, out saved));
        Assert.Equal(12, saved.CurrentLevelKills);
        Game.Run("wait 30");
        Assert.Equal(2, Count("Saving player state..."));
    }

    // Pausing and quitting save; a plain save while encryption is off.
    [Fact]
    public void PauseAndQuitSave() {
        Game.Start();
        PlayerStateManager.Instance.m_EncryptSaveData = false;
        Game.Player.CurrentLevelKills = 7;
        Game.Run("pause");
        Assert.Contains("\"CLK\":7", File.ReadAllText(Game.SavePath));
        File.Delete(Game.SavePath);
        Game.Run("resume", "quit");
        Assert.Contains("\"CLK\":7", File.ReadAllText(Game.SavePath));
    }

    // Back after an hour, the weapons' gold is paid and welcomed; after 2 s, nothing.
    [Theory]
    [InlineData(3600, true)]
    [InlineData(2, false)]
    public void OfflineGoldWelcomesThePlayerBack(double secondsAway, bool welcomed) {
        Game.Start();
        Game.Player.AddWeaponLevel(1, 10);
        RestartFromSave(secondsAway);
        Game.Run("wait 1");
        Assert.Equal(welcomed ? "Welcome back!" : null, Game.Text("Header"));
        Assert.Equal(welcomed, Game.Player.Gold > 0);
        if (welcomed) {
            Assert.Contains("gold while you were away", Game.Text("Message"));
            Assert.Equal(Game.Player.Gold.ToShortString(), Game.Text("Gold"));
        }
    }

    // Load at start: a game played, quit and started again is where it was left.
    [Fact]
    public void AGameQuitAndStartedAgainIsWhereItWasLeft() {
        Game.Start();
        Game.Player.Gold = 100;
        Game.Run("wait 1", "click WeaponsButton", "click Upgrade 2", "click WeaponsButton",
            "repeat 10 click Dragon", "click SettingsButton", "click SoundButton", "click SettingsButton");
        Game.Player.UnlockLevel(2, 12);
        int level = 2;
        bool transition = false;
        Messenger<int, bool>.BroadcastToAllListeners("PreSetMap", ref level, ref transition);
        Game.Run("wait 6");
        Assert.Equal(1, Game.Player.GetWeaponState(1).Level);
        Assert.Contains(0, Game.Player.UnlockedAchievements);
        string screen = Game.Show();
        string gold = Game.Player.Gold.ToString();
        Game.Run("quit");

        Game.Start("Startup", Game.Dir);
        Assert.Equal(2, Game.Player.CurrentLevel);
        Assert.Equal(gold, Game.Player.Gold.ToString());
        Assert.Equal(1, Game.Player.GetWeaponState(1).Level);
        Assert.Contains(0, Game.Player.UnlockedAchievements);
        Assert.Equal(0f, Game.Player.UserSettings.SoundVolume);
        Game.Run("wait 1");
        Assert.EndsWith(", Lvl 2", Game.Text("DragonName"));
        foreach (string name in new[] { "Gold", "KillsNeeded", "DPS", "ClickDamage" }) {
            Assert.Equal(screen.Split('\n').First(l => l.StartsWith(name + ": ")), name + ": " + Game.Text(name));
        }
    }

    // Saving: a broken save file starts a new game.
    [Fact]
    public void ABrokenSaveStartsANewGame() {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "player.txt"), "{\"CL\": 5, \"G\": ");
        Game.Start("Startup", dir);
        Assert.Equal(1, Game.Player.CurrentLevel);
        Assert.Equal("Defeat 12 more!", Game.Text("KillsNeeded"));
        Assert.Equal("0", Game.Text("Gold"));
    }

    // Saving rules: JSON names and the folder argument.
    [Fact]
    public void StorageWritesJsonNamesIntoTheGivenFolder() {
        Game.Start();
        PlayerState state = new PlayerState();
        state.CurrentLevel = 7;
        state.Gold = new IntXLib.DecimalX("123456789012345678901234567890.5");
        state.GetWeaponState(2).Level = 4;
        Assert.True(StorageManager.SaveJson("state.txt", state, "slot", false, true));
        string json = File.ReadAllText(Path.Combine(Application.persistentDataPath, "slot", "state.txt"));
        Assert.Contains("\"CL\":7", json);
        Assert.Contains("\"L\":4", json);
        Assert.DoesNotContain("CurrentLevel", json);
        PlayerState loaded;
        Assert.True(StorageManager.TryLoadJson("state.txt", out loaded, "slot", true));
        Assert.Equal(7, loaded.CurrentLevel);
        Assert.Equal(state.Gold.ToString(), loaded.Gold.ToString());
        Assert.Equal(4, loaded.GetWeaponState(2).Level);

        Assert.False(StorageManager.TryLoadJson("state.txt", out loaded, null, true));
        Assert.False(StorageManager.Exists("state.txt", null, true));
    }

    // Session starts on start and resume; weapon unlock, chronoshift and reset events.
    [Fact]
    public void AnalyticsTagsSessionsAndEvents() {
        Game.Start();
        Assert.Equal(1, Count("Analytics tagEvent: Session Start"));
        Game.Run("pause", "resume");
        Assert.Equal(2, Count("Analytics tagEvent: Session Start"));
        Assert.Equal(2, Count("Analytics startSession: "));

        Game.Player.Gold = 100;
        Game.Run("click WeaponsButton", "click Upgrade 2", "click WeaponsButton");
        Assert.Equal(1, Count("Analytics tagEventWithAttributes: WeaponUnlock {WeaponID=1}"));

        // The chronoshift, through the ASCEND ability and its dialog, reports the run before its reset.
        ProgressTests.Arm(4, 75, 3, "400000000000000");
        Game.Run("click Continue");
        ProgressTests.Click(ProgressTests.AbilityButton(4, 3));
        Game.Run("click Yes");
        string chronoshift = Game.Log.ToString().Split('\n').Single(l => l.Contains("Analytics tagEventWithAttributes: Chronoshift {"));
        Assert.Contains("{Gold=399T,", chronoshift);
        Assert.Contains(", DPS=37.5K,", chronoshift);
        Assert.Contains(", WeaponLevels=76,", chronoshift);

        Game.Run("click SettingsButton", "click ResetButton", "click Yes");
        Assert.Equal(1, Count("Analytics tagEvent: Reset"));
    }

    // Sign-in, the highest level's score, achievement progress.
    [Fact]
    public void SocialSignsInAndReportsScoreAndProgress() {
        Game.Start();
        Assert.Equal(1, Count("Social authentication: success."));
        Game.Run("wait 1", "repeat 10 click Dragon", "wait 6");
        Assert.Equal(1, Count("Leaderboard score report to hldd: success."));
        Assert.True(Count("Achievement progress report to 0 (100): success.") > 0);
    }

    // The banner loads and the listed buttons move down by its 50 pixels.
    [Fact]
    public void BannerAdMovesTheListedObjects() {
        Game.Start();
        Assert.Equal(1, Count("Banner ad request: unit banner"));
        Camera ui = Obj("UICamera").GetComponent<Camera>();
        float pixels = ui.orthographicSize * 2 / Screen.height;
        foreach (string name in new[] { "WeaponsButton", "StatsButton", "MapToggle", "Forge" }) {
            Assert.Equal(-50 * pixels, Obj(name).transform.position.y, 4);
        }
        Assert.Equal(0f, Obj("SoundButton").transform.position.y);
    }

    // Camera and background shakes come back to rest.
    [Fact]
    public void ShakesMoveTheCameraAndTheBackground() {
        Game.Start();
        Game.Run("wait 1");
        Vector3 camera = Obj("MainCamera").transform.position;
        Vector3 background = Obj("Background").transform.position;
        // A crit's effect shakes the camera; the dragon's death effect shakes the background.
        Game.Run("repeat 10 click Dragon");
        new GameObject("Shake").AddComponent<CameraShake>();
        bool cameraMoved = false, backgroundMoved = false;
        for (int i = 0; i < 6; i++) {
            Game.Run("wait 0.03");
            cameraMoved |= Obj("MainCamera").transform.position != camera;
            backgroundMoved |= Obj("Background").transform.position != background;
        }
        Assert.True(cameraMoved);
        Assert.True(backgroundMoved);
        Game.Run("wait 1");
        Assert.Equal(camera, Obj("MainCamera").transform.position);
        Assert.Equal(background, Obj("Background").transform.position);
    }

    // The start animation, bloom by core count, the fitted backdrop, the sized details panel.
    [Fact]
    public void CameraBloomBackdropAndDetailsPanelAreSetUp() {
        Game.Start();
        GameObject camera = Obj("MainCamera");
        bool animating = false;
        Messenger<bool>.BroadcastToAllListeners("IsCameraAnimInProgress", ref animating);
        Assert.True(animating);
        Assert.False(camera.GetComponent<Animation>().playAutomatically);
        Assert.False(camera.GetComponent<Bloom>().enabled);
        Assert.Equal(SystemInfo.processorCount > 2, camera.GetComponent<MobileBloom>().enabled);

        // 480 x 800 pixels and 10 units of half height: 12.5 x 20.5 with the 10 pixels' margin.
        PackedSprite backdrop = Obj("Backdrop").GetComponent<PackedSprite>();
        Assert.Equal(12.5f, backdrop.width, 3);
        Assert.Equal(20.5f, backdrop.height, 3);
        Assert.Equal(new Vector3(12.5f, 20.5f, 1f), Obj("Backdrop").GetComponent<BoxCollider>().size);

        // Enabled with empty texts, the panel takes its minimum height; then three one-line texts
        // with 0.2 of padding each.
        Assert.Equal(1f, Obj("DetailsBackground").GetComponent<PackedSprite>().height, 3);
        Game.Run("wait 1", "press Spell1", "wait 0.6");
        Assert.Equal(3.6f, Obj("DetailsBackground").GetComponent<PackedSprite>().height, 3);
        Assert.Equal(-1.2f, Obj("SpellDescription").transform.localPosition.y, 3);
        Assert.Equal(-2.4f, Obj("SpellCooldown").transform.localPosition.y, 3);
    }

    // Space reaches priority 3, which passes it on, then 2, which keeps it from 1.
    [Fact]
    public void KeyGoesToTheHighestListenerAndOnThroughPassThrough() {
        Game.Start("KeyCascadeDemo");
        Game.Run("key Space");
        Assert.Equal(1, Count("Event with Priority 3 processed."));
        Assert.Equal(1, Count("Event with Priority 2 processed."));
        Assert.Equal(0, Count("Event with Priority 1 processed."));
        Assert.NotEqual(Color.white, Obj("Texture2").GetComponent<GUITexture>().color);
        Assert.Equal(Color.white, Obj("Texture1").GetComponent<GUITexture>().color);
    }

    // KeyCascade rules: a clashing priority is raised past the taken ones; inactive listeners are skipped.
    [Fact]
    public void KeyCascadeRaisesClashingPrioritiesAndSkipsInactiveListeners() {
        Game.Start("KeyCascadeDemo");
        KeyCascadeListener listener = new GameObject("Listener4").AddComponent<KeyCascadeListener>();
        listener.cascadingKeyCode = KeyCode.Space;
        listener.cascadePriority = 2;
        listener.targetBehavior = Obj("Demo").GetComponent<demoKeyCascadeEventManager>();
        listener.method = "OnEventPriority1";
        Game.Run("wait 0.1", "key Space");
        Assert.Equal(4, listener.cascadePriority);
        Assert.Equal(1, Count("Event with Priority 1 processed."));
        Assert.Equal(0, Count("Event with Priority 3 processed."));

        listener.gameObject.SetActive(false);
        Obj("Listener2").SetActive(false);
        Game.Run("key Space");
        Assert.Equal(1, Count("Event with Priority 3 processed."));
        Assert.Equal(2, Count("Event with Priority 1 processed."));

        // So is one whose parent is inactive.
        GameObject parent = new GameObject("Parent");
        listener.transform.parent = parent.transform;
        listener.gameObject.SetActive(true);
        parent.SetActive(false);
        Game.Run("key Space");
        Assert.Equal(2, Count("Event with Priority 3 processed."));
    }

    // The Weapons hotkey opens and closes the weapons panel.
    [Fact]
    public void PanelHotkeyTogglesThePanel() {
        Game.Start();
        Assert.Null(Game.Text("WeaponName"));
        Game.Run("key Weapons", "wait 0.5");
        Assert.Equal("Squire's Sword", Game.Text("WeaponName"));
        Game.Run("key Weapons", "wait 0.5");
        Assert.Null(Game.Text("WeaponName"));
    }

    // The cheats are removed on Android and kept on this standalone player.
    [Theory]
    [InlineData(PlatformExtraInfo.Platform.Android, false)]
    [InlineData(null, true)]
    public void PlatformExcluderRemovesObjectsByPlatform(PlatformExtraInfo.Platform? platform, bool kept) {
        PlatformExtraInfo.TestModeOverride = platform;
        try {
            Game.Start();
        } finally {
            PlatformExtraInfo.TestModeOverride = null;
        }
        Assert.Equal(kept, Obj("CheatGoldButton") != null);
        Assert.Equal(kept ? "" : "no CheatGoldButton", Game.Run("click SettingsButton", "click CheatGoldButton"));
    }

    // The managers live on into the game scene and are not doubled by a new Startup; the version label.
    [Fact]
    public void SingletonsSurviveSceneChangesAndTheVersionShows() {
        Game.Start();
        GameObject managers = Obj("Managers");
        Assert.NotNull(Obj("Dragon"));
        Assert.Null(Obj("SelfTest"));
        Assert.Same(managers, PlayerStateManager.Instance.gameObject);

        Engine.LoadLevel("Startup");
        Assert.Contains("Version: Version 1.0", Game.Show());
        Assert.Null(Obj("Dragon"));
        Assert.Single(Engine.Objects, g => g.name == "Managers");
        Assert.Same(managers, Obj("Managers"));
    }

    // The swipe trail entering and leaving the dragon attacks twice.
    [Fact]
    public void SwipeAttacksOnEnterAndExit() {
        Game.Start();
        Game.Run("wait 1", "send SwipeTrail OnTriggerEnter");
        Assert.Equal("9", Game.Text("MobHP"));
        Game.Run("send SwipeTrail OnTriggerExit");
        Assert.Equal("8", Game.Text("MobHP"));
        Assert.Equal(0, Game.Player.SessionStats.Clicks);
    }

    // The round-trip check logs the JSON it wrote and the value it read.
    [Fact]
    public void DecimalXRoundTripIsLogged() {
        Game.Start();
        string[] lines = Game.Log.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        int written = Array.IndexOf(lines, "\"1234.000000999\"");
        Assert.True(written >= 0);
        Assert.Equal("1234.000000999", lines[written + 1]);
    }

    // Messenger rules: down the hierarchy only, to all listeners anywhere, and the signature error.
    [Fact]
    public void MessengerBroadcastsDownTheHierarchyAndToAll() {
        GameObject root = new GameObject("Root"), child = new GameObject("Child"), grandchild = new GameObject("Grandchild");
        GameObject other = new GameObject("Other");
        child.transform.parent = root.transform;
        grandchild.transform.parent = child.transform;
        Callback<int> count = (ref int n) => n++;
        Callback<int> twice = (ref int n) => n += 10;
        foreach (GameObject go in new[] { root, grandchild, other }) {
            Messenger<int>.AddListener(go, "TestCount", count);
        }
        Messenger<int>.AddListener(grandchild, "TestCount", twice);
        try {
            int n = 0;
            Assert.True(Messenger<int>.Broadcast(root, "TestCount", ref n));
            Assert.Equal(12, n);
            n = 0;
            Assert.False(Messenger<int>.Broadcast(child, "TestCount", ref n));
            Assert.Equal(11, n);
            n = 0;
            Assert.True(Messenger<int>.Broadcast(root, "TestCount", ref n, true));
            Assert.Equal(1, n);
            n = 0;
            Assert.True(Messenger<int>.BroadcastToAllListeners("TestCount", ref n));
            Assert.Equal(13, n);

            Messenger<int>.RemoveListener(grandchild, "TestCount", twice);
            n = 0;
            Messenger<int>.BroadcastToAllListeners("TestCount", ref n);
            Assert.Equal(3, n);

            string text = "";
            Exception error = Assert.Throws<Exception>(() => Messenger<string>.Broadcast(root, "TestCount", ref text));
            Assert.Contains("TestCount", error.Message);
            Assert.Throws<Exception>(() => Messenger<string>.AddListener(other, "TestCount", (ref string s) => { }));
        } finally {
            foreach (GameObject go in new[] { root, grandchild, other }) {
                Messenger<int>.RemoveListener(go, "TestCount", count);
            }
        }
        Assert.False(MessengerInternal.s_EventRegistry.ContainsKey(root));
    }
}
