/*
 * Builds the battlefield half of the game scene by creating named objects through Build and
 * filling the game components' fields, keeping templates under the inactive Build.Prefabs root.
 * Battlefield makes the cameras, backdrops, dragons and the maps that group them, the weapons, the
 * spells and their buttons, the object that runs the fight and the swipe trail; WeaponPanels adds
 * the weapons panel and the weapon popup. LinkWeaponPanels then joins them through Build.Named, so
 * it has to run after both, and after the menus half has built "Tablet". The helpers below give
 * each weapon, ability, weapon row, text prefab and hit effect its shared shape.
 */
using UnityEngine;
using B = Build;
using T = Weapon.AbilityDescription.Type;

// The game scene's battlefield: cameras, background, maps, dragons, weapons, spells, the dragon to
// fight and the swipe trail; the weapons panel and the weapon popup.
public static partial class GameScene {
    /// <summary>
    /// The index in this array is the dragon's ID, and the map loop below picks each world's
    /// dragons by index, so reordering it changes which dragon is a mob, miniboss or boss.
    /// </summary>
    static readonly string[] DragonNames = {
        "Grubwing", "Mossback", "Thornjaw", "Briarclaw", "Verdigrax",
        "Cinderling", "Ashmaw", "Scorchfang", "Magmahide", "Pyrrhax",
    };
    /// <summary>
    /// Read with the same index as DragonNames, so both arrays have to stay the same length and in
    /// the same order.
    /// </summary>
    static readonly string[] DragonLore = {
        "A hatchling that gnaws on fence posts and on farmers' patience.",
        "Sleeps so long that forests grow on its back.",
        "Guards the vale's only bridge and takes its toll in teeth.",
        "Its claws leave brambles wherever it walks.",
        "The green tyrant of the vale, older than the oldest oak.",
        "Small, hot-tempered and fond of setting tents alight.",
        "Breathes smoke so thick that birds forget how to fly.",
        "Hunts by the heat of its prey's heartbeat.",
        "Bathes in lava and comes out in a worse mood.",
        "The burning king of the peaks; the mountains still smoke where it fought.",
    };
    /// <summary>
    /// Index i is spell ID i and Spell.Type i, and Ability turns an UNLOCKSPELL value back into a
    /// name through this array, so the order has to match the spell types.
    /// </summary>
    static readonly string[] SpellNames = {
        "Frenzy", "Fury", "Precision", "Greed", "Midas Touch", "Blood Oath", "Power Strike", "Echo",
    };

    // Cameras, background, maps, dragons, weapons, spells, the dragon and the swipe trail.
    static void Battlefield() {
        GameObject cameraObject = B.Obj("MainCamera");
        // The tag is what lets Camera.main find this camera; GameHost maps the pointer to the
        // screen through it.
        cameraObject.tag = "MainCamera";
        Camera mainCamera = cameraObject.AddComponent<Camera>();
        mainCamera.orthographic = true;
        mainCamera.orthographicSize = 10;
        cameraObject.AddComponent<CameraManager>();
        // An empty clip that only carries the name "Camera-Start" and plays by itself once the
        // object wakes.
        Animation cameraAnim = cameraObject.AddComponent<Animation>();
        cameraAnim.clip = new AnimationClip();
        cameraAnim.clip.name = "Camera-Start";
        cameraAnim.playAutomatically = true;
        // The bloom manager points at both bloom components on the same camera object.
        BloomManager bloom = cameraObject.AddComponent<BloomManager>();
        bloom._Bloom = cameraObject.AddComponent<Bloom>();
        bloom._MobileBloom = cameraObject.AddComponent<MobileBloom>();

        Camera uiCamera = B.Add<Camera>("UICamera");
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 10;
        // The UI manager gets only this second camera, so the UI keeps a camera apart from the
        // main one.
        B.Add<UIManager>("UIManager").uiCameras = new[] { new UICameraSettings { camera = uiCamera } };

        // Parent of the default backdrop and of each world's backdrop built in the map loop.
        GameObject background = B.Add<BGManager>("Background").gameObject;
        GameObject backdrop = B.Add<PackedSprite>("Backdrop", background).gameObject;
        backdrop.AddComponent<BoxCollider>();
        backdrop.AddComponent<FitToScreen>();

        // Dragons: world 1 has 0 to 4, world 2 has 5 to 9 (two mobs, two minibosses, a boss).
        MapList maps = B.Add<MapList>("MapList");
        DragonList dragons = B.Add<DragonList>("DragonList");
        // Sized from the names, so adding a dragon means adding a name and a lore line; the map
        // loop assumes five dragons per world.
        dragons.List = new DragonInfo[DragonNames.Length];
        for (int i = 0; i < DragonNames.Length; i++) {
            DragonInfo dragon = B.Add<DragonInfo>(DragonNames[i], dragons.gameObject);
            dragon.ID = i;
            dragon.Name = DragonNames[i];
            dragon.Lore = DragonLore[i];
            dragon.AssetName = "Dragons/" + DragonNames[i];
            GameObject model = B.Prefab(DragonNames[i] + "Model");
            model.AddComponent<Animation>();
            model.AddComponent<SkinnedMeshRenderer>();
            // Registers the model prefab under the dragon's AssetName, so a load by that name
            // finds the model built just above.
            Resources.Register(dragon.AssetName, model);
            dragon.Image = B.Add<PackedSprite>(DragonNames[i] + "Image", B.Prefabs);
            // Death effect prefab that shakes the background and removes itself after a time.
            dragon.DeathFX = B.Prefab(DragonNames[i] + "Death");
            dragon.DeathFX.AddComponent<BGShake>();
            dragon.DeathFX.AddComponent<DestroyAfterTime>();
            dragons.List[i] = dragon;
        }
        string[] worldNames = { "Emerald Vale", "Ember Peaks" };
        maps.Maps = new MapInfo[worldNames.Length];
        for (int w = 0; w < worldNames.Length; w++) {
            MapInfo map = B.Add<MapInfo>(worldNames[w], maps.gameObject);
            map.MapName = worldNames[w];
            // For world 1 (w = 1) this gives mobs 5 and 6, minibosses 7 and 8 and boss 9, so
            // Cinderling and Ashmaw are mobs and Pyrrhax the boss.
            map.Mobs = new[] { dragons.List[5 * w], dragons.List[5 * w + 1] };
            map.Minibosses = new[] { dragons.List[5 * w + 2], dragons.List[5 * w + 3] };
            map.Boss = dragons.List[5 * w + 4];
            map.Background = B.Add<PackedSprite>(worldNames[w] + " Backdrop", background).gameObject;
            // Green for the first world, orange-red for the second; the tablet line and boss gem
            // share it.
            Color line = w == 0 ? new Color(0.2f, 0.8f, 0.3f) : new Color(0.9f, 0.3f, 0.1f);
            Color grey = new Color(0.4f, 0.4f, 0.4f);
            map.TabletLineColor = map.TabletBossGemColor = line;
            map.TabletEnemyGemColor = new Color(1f, 1f, 1f);
            map.TabletMinibossGemColor = new Color(1f, 0.9f, 0.2f);
            // All three disabled gem kinds share one grey.
            map.TabletDisabledEnemyGemColor = map.TabletDisabledMinibossGemColor = map.TabletDisabledBossGemColor = grey;
            map.TabletCurrentIndicatorColor = new Color(0.3f, 0.9f, 1f);
            map.TabletStoneMaterial = new Material();
            maps.Maps[w] = map;
        }

        // Weapons, IDs in list order; 0 is the click weapon.
        WeaponList weapons = B.Add<WeaponList>("WeaponList");
        // The position in this array is the weapon's ID, since NewWeapon numbers each weapon by
        // the children WeaponList has so far.
        weapons.List = new[] {
            NewWeapon(weapons, "Squire's Sword", "10", "", 1, "The blade every hero starts with; it grows with each swing.",
                Ability("Sharp Edge", T.CLICKPERCENT, 50, 10), Ability("Keen Eye", T.CRITCHANCE, 5, 25),
                Ability("Deep Cut", T.CRITDAMAGE, 5, 50), Ability("Twin Strike", T.CLICKDPSMOD, 1, 75)),
            NewWeapon(weapons, "Hunting Bow", "25", "2", 0, "Strung with dragon gut; it never misses a sleeping target.",
                Ability("Steady Aim", T.DPSSELF, 100, 10), Ability(null, T.UNLOCKSPELL, 0, 25), Ability(null, T.UNLOCKSPELL, 1, 50)),
            NewWeapon(weapons, "War Axe", "150", "10", 0, "Forged for felling oaks, used for felling wyrms.",
                Ability("Battle Cry", T.DPSALL, 10, 10), Ability(null, T.UNLOCKSPELL, 2, 25), Ability(null, T.UNLOCKSPELL, 3, 50)),
            NewWeapon(weapons, "Storm Spear", "900", "50", 0, "Lightning follows its point and gold follows the lightning.",
                Ability("Gilded Tip", T.GOLDPERCENT, 25, 10), Ability(null, T.UNLOCKSPELL, 4, 25), Ability(null, T.UNLOCKSPELL, 5, 50)),
            NewWeapon(weapons, "Dragonbane", "5400", "250", 0, "Older than time, it remembers every dragon it slew.",
                Ability("Wyrm Slayer", T.DPSSELF, 100, 10), Ability(null, T.UNLOCKSPELL, 6, 25), Ability(null, T.UNLOCKSPELL, 7, 50),
                Ability(null, T.ASCEND, 0, 75)),
        };
        // Matches the Squire's Sword, the first entry, which is also the only weapon with click
        // damage.
        weapons.SpecialClickWeapon = 0;
        // The row that the weapon list copies lives under the inactive prefab root, so the
        // template itself never wakes.
        weapons.WeaponTemplate = WeaponRow("WeaponRow", B.Prefabs);
        // These two texts also become children of WeaponList; they are added after the weapons, so
        // they do not shift the weapons' childCount-based IDs.
        weapons.NewIcon = B.Text("NewIcon", weapons.gameObject, "New!").gameObject;
        weapons.FirstTimeWeaponIndicators = new[] { B.Text("WeaponHint", weapons.gameObject, "Buy your first weapon!").gameObject };
        // Both start hidden.
        weapons.NewIcon.SetActive(false);
        weapons.FirstTimeWeaponIndicators[0].SetActive(false);

        // Spells, IDs 0 to 7, one per type in its order.
        float[] spellValues = { 10, 100, 25, 100, 10, 5, 200, 0 };
        // Minutes per spell in spell order; converted to the base cooldown below.
        int[] cooldownMinutes = { 10, 15, 20, 25, 30, 40, 50, 60 };
        SpellList spells = B.Add<SpellList>("SpellList");
        // Spells are prefabs under the inactive root; the list holds them by ID.
        spells._List = new Spell[SpellNames.Length];
        for (int i = 0; i < SpellNames.Length; i++) {
            Spell spell = B.Add<Spell>(SpellNames[i], B.Prefabs);
            spell._ID = i;
            spell._Name = SpellNames[i];
            // The cast ties each spell's type to its index, which is why SpellNames has to follow
            // the order of Spell.Type.
            spell._Type = (Spell.Type)i;
            spell._Value = spellValues[i];
            // Frenzy's 10 minutes become a base cooldown of 600.
            spell._BaseCooldown = cooldownMinutes[i] * 60;
            spells._List[i] = spell;
        }
        for (int i = 0; i < SpellNames.Length; i++) {
            // Button names are one-based ("Spell1" to "Spell8") while the spell IDs they carry are
            // zero-based.
            UIButton button = B.Add<UIButton>("Spell" + (i + 1));
            SpellButton spellButton = button.gameObject.AddComponent<SpellButton>();
            spellButton._ID = i;
            // The button doubles as its own background sprite, which the spell button tints with
            // the active or inactive colour.
            spellButton._BgSprite = button;
            spellButton._ActiveBgColor = new Color(1f, 0.9f, 0.2f);
            spellButton._InactiveBgColor = new Color(1f, 1f, 1f);
            spellButton._CooldownText = B.Text("Cooldown", button.gameObject);
            spellButton._DisabledOverlay = B.Add<PackedSprite>("SpellDisabled", button.gameObject).gameObject;
            spellButton._LockIcon = B.Add<PackedSprite>("SpellLock", button.gameObject).gameObject;
            spellButton._DetailsPanel = B.Add<UIPanel>("SpellDetails", button.gameObject);
            GameObject details = spellButton._DetailsPanel.gameObject;
            // The AutoSizer gets the background and the three detail texts to size.
            AutoSizer sizer = details.AddComponent<AutoSizer>();
            sizer.m_Background = B.Add<PackedSprite>("DetailsBackground", details);
            // Each assignment stores the text on the spell button and also yields it for the
            // sizer's list, so one text serves both.
            sizer.m_TextItems = new[] {
                spellButton._DetailsName = B.Text("SpellName", details),
                spellButton._DetailsDescription = B.Text("SpellDescription", details),
                spellButton._DetailsCooldown = B.Text("SpellCooldown", details),
            };
        }

        // The dragon to fight, its texts and the prefabs it spawns.
        GameObject dragonObject = B.Obj("Dragon");
        // Places the fight object in front of the orthographic camera, above the centre.
        dragonObject.transform.position = new Vector3(0, 3, 10);
        Attack attack = dragonObject.AddComponent<Attack>();
        attack.WorldName = B.Text("WorldName", dragonObject);
        // WorldName gets a panel of its own, so it can be shown and dismissed apart from the other
        // texts.
        attack.WorldName.gameObject.AddComponent<UIPanel>();
        attack.DragonName = B.Text("DragonName", dragonObject);
        attack.MobHitPoints = B.Text("MobHP", dragonObject);
        attack.MobHitPointsBar = B.Add<UIProgressBar>("MobHPBar", dragonObject);
        attack.KillsNeededUI = B.Text("KillsNeeded", dragonObject);
        attack.GoldUI = B.Text("Gold", dragonObject);
        attack.DPSText = B.Text("DPS", dragonObject);
        attack.ClickDamageText = B.Text("ClickDamage", dragonObject);
        // One coin text prefab is shared by the coin and the war mark below.
        GameObject coinText = TextPrefab("CoinText");
        GameObject coin = B.Prefab("Coin");
        coin.AddComponent<BoxCollider>();
        GoldAmount gold = coin.AddComponent<GoldAmount>();
        gold.CoinText = coinText;
        // Pointing at a coin calls GoldAmount's OnClick, so gold can be collected by hovering over
        // it.
        OnMouseOver mouseOver = coin.AddComponent<OnMouseOver>();
        mouseOver.m_ScriptWithMethodToInvoke = gold;
        mouseOver.m_MethodToInvoke = "OnClick";
        attack.Coin3D = coin;
        attack.EpicWarMark = B.Prefab("WarMark");
        attack.EpicWarMark.AddComponent<EpicWarMarkAmount>().CoinText = coinText;
        // Both hit effects are pooled prefabs; the crit one also shakes the camera.
        attack.clickFx = Effect("ClickFx");
        attack.CritFx = Effect("CritFx");
        attack.CritFx.AddComponent<CameraShake>();
        attack.DamageText = TextPrefab("DamageText");
        attack.CritText = TextPrefab("CritText");
        // The spawned dragon models go under this holder, whose animation moves them as one.
        attack.DragonHolder = B.Obj("DragonHolder", dragonObject);
        attack.DragonHolder.AddComponent<Animation>();
        // Built under the fight object but moved onto the map's tablet by LinkWeaponPanels.
        attack.StageScrollList = B.Add<UIScrollList>("StageList", dragonObject);
        // Stage button template: its click goes to MapButton.OnClick, which reads the stage label.
        UIButton stageButton = B.Add<UIButton>("StageButton", B.Prefabs);
        MapButton mapButton = stageButton.gameObject.AddComponent<MapButton>();
        mapButton.LevelText = B.Text("StageLabel", stageButton.gameObject);
        stageButton.scriptWithMethodToInvoke = mapButton;
        stageButton.methodToInvoke = "OnClick";
        attack.StageButton = stageButton.gameObject;
        // Starts hidden until the game shows the map tutorial.
        GameObject mapHint = B.Text("MapHint", dragonObject, "Go back a stage on the map!").gameObject;
        mapHint.SetActive(false);
        attack.MapTutorialIndicators = new[] { mapHint };

        // A collider-backed object that the swipe attack script reads input through.
        B.Add<BoxCollider>("SwipeTrail").gameObject.AddComponent<SwipeAttack>();
    }

    // The weapons panel with its button, and the weapon popup with the details panel.
    static void WeaponPanels() {
        UIPanel panel = B.Add<UIPanel>("WeaponsPanel");
        WeaponPanelDefinition definition = panel.gameObject.AddComponent<WeaponPanelDefinition>();
        // The panel also toggles from the "Weapons" input axis.
        definition.m_HotkeyAxisName = "Weapons";
        definition.WarMarks = B.Text("WarMarks", panel.gameObject);
        definition.AscensionBonus = B.Text("AscensionBonus", panel.gameObject);
        B.Add<UIScrollList>("WeaponScrollList", panel.gameObject);
        // A live row in the panel rather than a prefab; LinkWeaponPanels hands it to the weapon
        // list as the click weapon's row.
        WeaponRow("ClickWeaponRow", panel.gameObject);
        // Top-level button, with no parent, that toggles the weapons panel.
        B.Button("WeaponsButton", null, definition, "OnToggle");

        UIPanelManager popup = B.Add<UIPanelManager>("WeaponPopup");
        // Named "WeaponDetails", the name each weapon row's UIBtnChangePanel asks its panel
        // manager for, so renaming one means renaming the other.
        UIPanel detailsPanel = B.Add<UIPanel>("WeaponDetails", popup.gameObject);
        WeaponDetailsDefinition details = detailsPanel.gameObject.AddComponent<WeaponDetailsDefinition>();
        details.WeaponName = B.Text("DetailsName", detailsPanel.gameObject);
        details.Lore = B.Text("Lore", detailsPanel.gameObject);
        details.AbilitiesList = B.Add<UIScrollList>("AbilitiesList", detailsPanel.gameObject);
        // Ability line template for the details list, kept inactive under the prefab root.
        WeaponAbilityDescriptor row = B.Add<WeaponAbilityDescriptor>("AbilityRow", B.Prefabs);
        row.CheckMark = B.Add<PackedSprite>("CheckMark", row.gameObject);
        row.LevelLock = B.Text("LevelLock", row.gameObject);
        row.DisabledOverlay = B.Add<PackedSprite>("DisabledOverlay", row.gameObject).gameObject;
        row.Affect = B.Text("Affect", row.gameObject);
        row.AbilityName = B.Text("AbilityName", row.gameObject);
        details.AbilityTemplate = row.gameObject;
        // Closes the details by calling Dismiss on the details panel itself.
        B.Button("CloseDetails", detailsPanel.gameObject, detailsPanel, "Dismiss");
    }

    // The weapon list's links to the weapons panel and the popup; the stage list goes on the map's
    // tablet, so it shows with the map.
    static void LinkWeaponPanels() {
        // Every lookup here throws KeyNotFoundException if the name was never built, so this must
        // run after the menus half has made "Tablet".
        B.Named["StageList"].transform.parent = B.Named["Tablet"].transform;
        WeaponList weapons = B.Named["WeaponList"].GetComponent<WeaponList>();
        weapons.WeaponScrollList = B.Named["WeaponScrollList"].GetComponent<UIScrollList>();
        weapons.SpecialClickWeaponTemplate = B.Named["ClickWeaponRow"].GetComponent<WeaponDescription>();
        // The popup's panel manager is the one that switches in "WeaponDetails".
        weapons.WeaponPopupPanelManager = B.Named["WeaponPopup"].GetComponent<UIPanelManager>();
    }

    /// <summary>
    /// Cost and DPS are kept as strings and passed through untouched; the Squire's Sword gives ""
    /// for DPS and relies on its click damage.
    /// </summary>
    static Weapon NewWeapon(WeaponList list, string name, string cost, string dps, int clickDamage, string lore,
            params Weapon.AbilityDescription[] abilities) {
        Weapon weapon = B.Add<Weapon>(name, list.gameObject);
        // B.Add has already parented the new weapon, so the first weapon sees one child and gets
        // ID 0, the second gets 1, and so on.
        weapon.ID = list.transform.childCount - 1;
        weapon.Name = name;
        weapon._BaseCost = cost;
        weapon._BaseDPS = dps;
        weapon.ClickDamage = clickDamage;
        weapon.Lore = lore;
        weapon.Abilities = abilities;
        return weapon;
    }

    static Weapon.AbilityDescription Ability(string name, T type, float value, int level) {
        if (name == null) {
            // Unnamed abilities take their name from what they give: (UNLOCKSPELL, 4) becomes
            // "Scroll of Midas Touch" and ASCEND becomes "Chronoshift".
            name = type == T.ASCEND ? "Chronoshift" : "Scroll of " + SpellNames[(int)value];
        }
        return new Weapon.AbilityDescription { Name = name, AbilityType = type, Value = value, LevelMinimum = level };
    }

    // One weapon row: texts, the upgrade and details buttons, four abilities, mastery and forge.
    static WeaponDescription WeaponRow(string name, GameObject parent) {
        // Used both for the prefab template and for the click weapon's live row in the weapons
        // panel.
        GameObject row = B.Obj(name, parent);
        WeaponDescription description = row.AddComponent<WeaponDescription>();
        description.WeaponName = B.Text("WeaponName", row);
        description.CurrentLevel = B.Text("CurrentLevel", row);
        description.CurrentDPS = B.Text("CurrentDPS", row);
        description.UpgradeCost = B.Text("UpgradeCost", row);
        description.UpgradeDPS = B.Text("UpgradeDPS", row);
        description.Upgrade = B.Button("Upgrade", row, description, "OnClickWeaponUpgrade");
        description.WeaponButton = B.Button<UIBtnChangePanel>("WeaponButton", row, description, "OnClickPopup");
        description.WeaponButton.panel = "WeaponDetails";
        description.DisabledOverlay = B.Add<PackedSprite>("DisabledOverlay", row).gameObject;
        description.NewIcon = B.Text("NewWeapon", row, "New!").gameObject;
        // Four slots, the most any weapon above has (the Squire's Sword and Dragonbane); weapons
        // with fewer leave slots over.
        description.Ability = new UIButton[4];
        for (int i = 0; i < description.Ability.Length; i++) {
            // Every slot shares the name "Ability", so Build.Named keeps only the last one; the
            // row reaches them through its array.
            UIButton button = B.Add<UIButton>("Ability", row);
            AbilityDescriptor ability = button.gameObject.AddComponent<AbilityDescriptor>();
            button.scriptWithMethodToInvoke = ability;
            button.methodToInvoke = "OnClickAbilityUpgrade";
            ability.CheckMark = B.Add<PackedSprite>("CheckMark", button.gameObject);
            ability.LevelLock = B.Text("LevelLock", button.gameObject);
            ability.DisabledOverlay = B.Add<PackedSprite>("DisabledOverlay", button.gameObject).gameObject;
            ability.Affect = B.Text("Affect", button.gameObject);
            ability.Cost = B.Text("Cost", button.gameObject);
            description.Ability[i] = button;
        }
        // One icon per mastery tier, in rising order.
        string[] mastery = { "Bronze", "Silver", "Gold", "Platinum" };
        description.MasteryIcon = new PackedSprite[mastery.Length];
        for (int i = 0; i < mastery.Length; i++) {
            description.MasteryIcon[i] = B.Add<PackedSprite>(mastery[i] + "Mastery", row);
        }
        // A plain container for the forge text and the Smelt button, which calls OnSmelt on the
        // row.
        description.ForgeButton = B.Obj("Forged", row);
        description.ForgeText = B.Text("ForgeText", description.ForgeButton);
        B.Button("Smelt", description.ForgeButton, description, "OnSmelt");
        return description;
    }

    // A text prefab that goes (back to its pool, when pooled) after a while.
    static GameObject TextPrefab(string name, float destroyTime = 1f) {
        // Built under the prefab root so it stays inactive as a template; copies go after
        // destroyTime seconds, one by default.
        GameObject text = B.Text(name, B.Prefabs).gameObject;
        text.AddComponent<DestroyAfterTime>().destroyTime = destroyTime;
        return text;
    }

    // A pooled hit effect: a trail, particles and an animation that plays by itself; Attack returns
    // it to the pool.
    static GameObject Effect(string name) {
        // The animation clip takes the effect's name, so ClickFx and CritFx each carry their own
        // clip name.
        GameObject effect = B.Prefab(name);
        effect.AddComponent<TrailRenderer>();
        effect.AddComponent<ParticleEmitter>();
        effect.AddComponent<ParticleAnimator>();
        Animation anim = effect.AddComponent<Animation>();
        anim.clip = new AnimationClip();
        anim.clip.name = name;
        anim.playAutomatically = true;
        return effect;
    }
}
