/*
 * Runs the tap-to-attack battle loop: it spawns the current level's dragon, subtracts click,
 * critical and per-second damage from its health, and pays out gold, war marks and forge credits
 * when it dies. Other components talk to it through named Messenger broadcasts, registered in
 * OnEnable, that switch maps, add gold, recompute damage and report offline time. A kill either
 * respawns on the same level or, once the kill quota is met, unlocks the next level and hands off
 * to the stage transition. IsSpawning blocks all damage between SpawnMapAndMob and FinishSpawn,
 * which runs after the monster respawn delay. Bosses add a countdown that respawns the fight when
 * it runs out and, after repeated failures, points the player to the map.
 */
using UnityEngine;
using System.Collections;
using IntXLib;

public class Attack : MonoBehaviour
{
  public GameObject clickFx;
  public SpriteText WorldName;
  public SpriteText DragonName;
  public SpriteText MobHitPoints;
  public UIProgressBar MobHitPointsBar;
  public SpriteText KillsNeededUI;
  public SpriteText GoldUI;
  public GameObject Coin3D;
  public float DamageTextOffset = 2.0f;
  public float CoinOffset = 0.5f;
  public GameObject DamageText;
  public GameObject CritText;
  public SpriteText DPSText;
  public SpriteText ClickDamageText;
  public Material DragonDeath;
  /// <summary>
  /// Serves both as the delay before the dead mob is destroyed and as the length of the dissolve
  /// fade, so the fade finishes exactly as the object is removed.
  /// </summary>
  private float DragonDeathAnimTime = 1.4F;
  public GameObject CritFx;
  public GameObject EpicWarMark;
  public GameObject StageButton;
  public UIScrollList StageScrollList;
  public GameObject[] MapTutorialIndicators;
  public GameObject DragonHolder;

  public bool IsBoss
  {
    get { return CurrentMobType == MapList.MobType.MINIBOSS || CurrentMobType == MapList.MobType.BOSS; }
  }

  public bool IsFinalStage
  {
    get { return CurrentMobType == MapList.MobType.BOSS; }
  }

  public static Attack Instance;

  public int BaseClickDamage = 1; //Base user damage, in here for completeness; modified by buffs and dps
  public DecimalX ClickDamage = 1; //This is the actual damage, account for DPS and buffs
  public DecimalX DPS = 0; //This is the actual DPS, account for buffs

  private DragonInfo BaseMob; //Base Mob and all it's information
  private GameObject CurrentMob; //The actual MOB GameObject instance
  private Animation CurrentMobAnim;
  private DecimalX CurrentMobHP; //Stores Mob HP
  private DecimalX MaxMobHP; //Cache of the current Mob's max hp for health bar display
  private MapList.MobType CurrentMobType; //Stores the type of the last MOB spawned
  /// <summary>
  /// Reset to the full timer in SpawnMapAndMob whenever a boss or miniboss spawns; counts down only
  /// in Update while the boss is alive.
  /// </summary>
  private float BossTimeRemaining = Formulas.GetMaxBossTimer(); //Time left to beat boss
  private UIPanel WorldNamePanel = null;
  private int BossFailCounter = 0;
  private bool MapTutorialActive = false;
  private Animation DragonHolderAnim;

  public void OnEnable()
  {
    // Each listener is bound to this gameObject and removed in OnDisable, so a disabled component
    // receives no broadcasts; the auto-click coroutine is also tied to the enabled state.
    Messenger.AddListener(gameObject, "Attack", OnAttack);
    Messenger<int, bool>.AddListener(gameObject, "PreSetMap", OnPreSetMap);
    Messenger<DecimalX>.AddListener(gameObject, "AddGold", OnAddGold);
    Messenger.AddListener(gameObject, "UpdateDPS", OnUpdateDPS);
    Messenger.AddListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
    Messenger<float>.AddListener(gameObject, "OfflineTimeElapsed", OnOfflineTimeElapsed);
    Messenger<int>.AddListener(gameObject, "UpdateFromStage", OnUpdateFromStage);
    StartCoroutine("MonitorAutoClick");
  }

  public void OnDisable()
  {
    Messenger.RemoveListener(gameObject, "Attack", OnAttack);
    Messenger<int, bool>.RemoveListener(gameObject, "PreSetMap", OnPreSetMap);
    Messenger<DecimalX>.RemoveListener(gameObject, "AddGold", OnAddGold);
    Messenger.RemoveListener(gameObject, "UpdateDPS", OnUpdateDPS);
    Messenger.RemoveListener(gameObject, "PlayerStateChange", OnPlayerStateChange);
    Messenger<float>.RemoveListener(gameObject, "OfflineTimeElapsed", OnOfflineTimeElapsed);
    Messenger<int>.RemoveListener(gameObject, "UpdateFromStage", OnUpdateFromStage);
    // This also stops any running dissolve fade or world-name transition, not just the auto-click
    // loop.
    StopAllCoroutines();
  }


  void Start()
  {
    // Instance is set only in Start, so it stays null for code that runs before this component's
    // first frame.
    Instance = this;
    if (null != WorldName)
    {
      WorldNamePanel = WorldName.gameObject.GetComponent<UIPanel>();
    }
    if (null != DragonHolder)
    {
      DragonHolderAnim = DragonHolder.GetComponent<Animation>();
    }
    bool TempBool = false;
    // Passing false for showTransition makes OnPreSetMap spawn directly at the saved level instead
    // of starting a stage transition.
    OnPreSetMap(ref PlayerStateManager.Current.CurrentLevel, ref TempBool);
    RefreshUI();
  }

  public void RefreshUI()
  {
    UpdateKillsNeededText();
    UpdateGoldDisplay();
    UpdateDamageText();
  }

  public void OnPlayerStateChange()
  {
    bool TempBool = false;
    OnPreSetMap(ref PlayerStateManager.Current.CurrentLevel, ref TempBool);
    RefreshUI();
  }

  public void OnOfflineTimeElapsed(ref float timeElapsed)
  {
    StartCoroutine(OnOfflineTimeElapsed_Delayed(timeElapsed));
  }

  /// <summary>
  /// Waits one frame before computing, then estimates gold as if the current DPS had kept killing
  /// mobs the whole time away. Example with assumed values: mob HP 100, DPS 10 and a 2 s respawn
  /// delay give 12 s per kill, so 600 s away gives 50 kills, worth 50 times the per-mob gold,
  /// rounded.
  /// </summary>
  public IEnumerator OnOfflineTimeElapsed_Delayed(float timeElapsed)
  {
    yield return null;
    if (timeElapsed > 0 && DPS > 0)
    {
      DecimalX MobHP = Formulas.GetMonsterHealth(PlayerStateManager.Current.CurrentLevel, CurrentMobType);
      DecimalX SecondsPerEnemy = MobHP / DPS;
      // A boss that the current DPS cannot kill within the boss timer is replaced by a regular mob
      // of the previous level, so offline earnings never depend on winning an impossible fight.
      if (IsBoss)
      {
        if (SecondsPerEnemy > Formulas.GetMaxBossTimer())
        {
          MobHP = Formulas.GetMonsterHealth(PlayerStateManager.Current.CurrentLevel - 1, MapList.MobType.MOB);
          SecondsPerEnemy = MobHP / DPS;
        }
      }
      DecimalX SecondsPerEnemyTotal = SecondsPerEnemy + Formulas.GetMonsterRespawnDelay();
      DecimalX EnemiesSlain = timeElapsed / SecondsPerEnemyTotal;
      DecimalX GoldPerEnemy = Formulas.GetMonsterGold(MobHP);
      DecimalX GoldReceived = DecimalX.Round(GoldPerEnemy * EnemiesSlain);
      if (GoldReceived > 0)
      {
        Messenger<DecimalX>.BroadcastToAllListeners("AddGold", ref GoldReceived);
        if (UIHelper.Instance != null)
        {
          UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, "Welcome back!", string.Format("[#FFFFFF]Your weapons earned you [#ffc300]{0} [#FFFFFF]gold while you were away.", GoldReceived.ToShortString()));
        }
      }
    }
  }

  /// <summary>
  /// Only player clicks and auto-clicks come through here and get counted; the "Attack" message
  /// calls OnAttack directly and skips the click count.
  /// </summary>
  public void OnClick()
  {
    PlayerStateManager.Current.AddClick();
    OnAttack();
  }

  public void OnAttack()
  {
    // Clicks on a dead mob do nothing, which also blocks effects and gold while the death and
    // respawn are in progress.
    if (CurrentMobHP <= 0)
    {
      return;
    }
    DecimalX MyClickDamage = ClickDamage;
    if (clickFx != null)
    {
      Vector3 clickPos = Input.mousePosition;
      clickPos.z = 1;
      clickPos = Camera.main.ScreenToWorldPoint(clickPos);

      // Instantiate an instance of the click fx
      GameObject inst = GameObjectPoolManager.Instantiate(clickFx, clickPos, Quaternion.identity);
      GameObjectPoolManager.Destroy(inst, 0.3f);
    }
    if (null != CurrentMob)
    {
      AnimationState hit = CurrentMobAnim["Hit"];
      hit.time = 0;
      CurrentMobAnim.Blend("Hit", 1.0f, 0.1f);
    }
    GameObject TempDamageText = DamageText;
    // Multiplication binds tighter than addition, so only the spell bonus is scaled from a
    // percentage to a fraction; the weapon and achievement chances are added as fractions already.
    // A critical hit needs both a positive chance and a positive multiplier.
    float CritChance = WeaponModifiers.CritChance + AchievementModifiers.CritChance + Spell.CritChanceBonus * 0.01f;
    float CritDamage = WeaponModifiers.CritDamageModifier + AchievementModifiers.CritDamageModifier;
    if (CritChance > 0 && CritDamage > 0 && CritChance > Random.Range(0.0f, 1.0f))
    {
      // The crit multiplier applies to the local copy only, so ClickDamage itself is never changed
      // by a critical hit.
      MyClickDamage *= CritDamage;
      if (CritFx != null)
      {
        Vector3 clickPos = Input.mousePosition;
        clickPos.z = 1;
        clickPos = Camera.main.ScreenToWorldPoint(clickPos);

        // Instantiate an instance of the crit fx
        GameObject inst = GameObjectPoolManager.Instantiate(CritFx, clickPos, Quaternion.identity);
        GameObjectPoolManager.Destroy(inst, 0.3f);
      }
      if (CritText != null)
      {
        TempDamageText = CritText;
      }
    }
    if (TempDamageText != null)
    {
      Vector3 DamagePos = gameObject.transform.position;
      DamagePos.x += Random.Range(DamageTextOffset * -1.0f, DamageTextOffset);
      GameObject damageTextInstance = GameObjectPoolManager.Instantiate(TempDamageText, DamagePos, Quaternion.identity);
      if (damageTextInstance != null)
      {
        SpriteText attackInstanceText = Utilities.GetComponentInChildren<SpriteText>(damageTextInstance);
        if (attackInstanceText != null)
        {
          string DamageString = MyClickDamage.ToShortString();
          if (attackInstanceText.Text != DamageString)
          {
            attackInstanceText.Text = DamageString;
          }
        }
      }
    }
    if (Spell.GoldClicksBonus > 0)
    {
      // Example: a bonus of 5 gives 5% of the kill gold per click on a boss or miniboss, but only
      // 0.5% on a regular mob; the result is rounded up, so any positive drop yields at least 1
      // gold.
      float PercentBonus = IsBoss ? Spell.GoldClicksBonus * 0.01f : Spell.GoldClicksBonus * 0.001f; //Based on what the user sees in the tooltip
      DecimalX AmountGoldToSpawn = DecimalX.Ceiling(GetGoldDropAmount() * PercentBonus);
      GameObject CoinSpawned = SpawnGoldCoin();
      if (CoinSpawned != null)
      {
        GoldAmount Temp = Utilities.GetComponentInChildren<GoldAmount>(CoinSpawned, true);
        if (Temp != null)
        {
          Temp.SetAmount(AmountGoldToSpawn); //Don't subtract from the total gold we can spawn so that it randomly totally glitches doesn't get adjusted
        }
      }
    }
    DoDamage(MyClickDamage);
  }

  public DecimalX GetGoldDropAmount()
  {
    // Base gold for the level and mob type is multiplied by the summed weapon and achievement gold
    // factors, then by one plus the spell percentage. Example: factors summing to 1.5 with a 20%
    // spell give base × 1.5 × 1.2; if both factors are zero the drop is zero.
    return Formulas.GetMonsterGold(PlayerStateManager.Current.CurrentLevel, CurrentMobType) * (WeaponModifiers.GoldPercent + AchievementModifiers.GoldPercent) * (1 + (Spell.GoldPercentBonus * 0.01f));
  }

  /// <summary>
  /// Spawns at the prefab's default pooled position, spun randomly around this object's up axis,
  /// lowered by 6 units and jittered vertically by up to CoinOffset either way.
  /// </summary>
  public GameObject SpawnGoldCoin()
  {
    GameObject CoinSpawned = GameObjectPoolManager.Instantiate(Coin3D);
    CoinSpawned.transform.rotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), transform.up) * transform.rotation; //Randomize the rotation of the coin
    Vector3 CoinPos = CoinSpawned.transform.position;
    CoinPos.y += Random.Range(CoinOffset * -1.0f, CoinOffset);
    CoinPos.y -= 6;
    CoinSpawned.transform.position = CoinPos;
    return CoinSpawned;
  }

  public void DoDamage(DecimalX Damage)
  {
    // Both clicks and Update's DPS ticks pass through this guard, so no damage lands on an already
    // dead mob or during the respawn delay.
    if (CurrentMobHP <= 0 || IsSpawning)
    {
      return;
    }
    CurrentMobHP -= Damage;
    if (CurrentMobHP < 0)
    {
      CurrentMobHP = 0;
    }
    // Health is clamped to zero first so the bar and "Dead" text never show negative values.
    UpdateMobDisplay();//Go ahead and update the display before we start spitting out gold
    if (CurrentMobHP <= 0)
    {
      if (Coin3D != null)
      {
        //Snag the Gold Amount of the Mob
        DecimalX GoldLeftToSpawn = GetGoldDropAmount();
        // Random.Range with ints excludes the upper bound, giving 1 to 3 coins.
        int CoinsToSpawn = UnityEngine.Random.Range(1, 4); //Spawn up to 3 coins
        while (CoinsToSpawn > GoldLeftToSpawn) CoinsToSpawn--;  //No 0s
        for (int i = 0; i < CoinsToSpawn; i++)
        {
          //Split the gold amount into equal division amounts
          DecimalX GoldPerCoin = DecimalX.Ceiling(GoldLeftToSpawn / (CoinsToSpawn - i));
          if (GoldPerCoin < 0)
          {
            Debug.LogWarning("Got Negative GoldPerCoin Amount!");
            continue;
          }
          GameObject CoinSpawned = SpawnGoldCoin();
          GoldAmount Temp = Utilities.GetComponentInChildren<GoldAmount>(CoinSpawned, true);
          if (Temp != null)
          {
            DecimalX CoinGold = GoldLeftToSpawn < GoldPerCoin ? GoldLeftToSpawn : GoldPerCoin; //If we're at the end and don't have enough to distribute all the coins, set the coins to spawn with what we have left
            Temp.SetAmount(CoinGold);
            GoldLeftToSpawn -= CoinGold; //Subtract what we're giving them
          }
        }
      }
      // War marks drop only for a full boss killed at or beyond the player's highest reached
      // level, and only once Chronoshift is unlocked.
      if (PlayerStateManager.Current.SessionStats.MaxLevel <= PlayerStateManager.Current.CurrentLevel && CurrentMobType == MapList.MobType.BOSS &&
          EpicWarMark != null && PlayerStateManager.Current.ChronoshiftUnlocked)
      {
        int MarksToSpawn = Formulas.GetNumberOfWarMarks(PlayerStateManager.Current.CurrentLevel);
        if (MarksToSpawn >= 1)
        {
          if (Formulas.RollForWarMark()
            || PlayerStateManager.Current.SessionStats.PendingEpicWarMarks == 0) //Always spawn them if the player has none
          {
            for (int i = 0; i < MarksToSpawn; ++i)
            {
              GameObject MarkSpawned = GameObjectPoolManager.Instantiate(EpicWarMark);
              MarkSpawned.transform.rotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), transform.up) * transform.rotation; //Randomize the rotation of the mark
            }
          }
        }
      }
      if (PlayerStateManager.Current.SessionStats.MaxLevel <= PlayerStateManager.Current.CurrentLevel && CurrentMobType == MapList.MobType.BOSS && //Only reward forge items the first time a player kills the boss
        PlayerStateManager.Current.CurrentLevel >= (MapList.LevelsPerMap * MapList.ForgedStartsAt)) //Only reward forge items after they get to world 5
      {
        PlayerStateManager.Current.ForgeWaitingToClaim++;
      }
      int NewLevel = PlayerStateManager.Current.CurrentLevel + 1;
      bool Unlocked = false;
      // Only when AddKill returns true is the quota checked; the next level's mob type is queried
      // so a boss level unlocks with 1 kill while a regular level needs KillsToAdvance.
      if (PlayerStateManager.Current.AddKill(IsBoss))
      {
        if (PlayerStateManager.Current.GetKillsRemaining() == 0)
        {
          DragonInfo TempMob = null;
          MapList.MobType TempMobType = MapList.MobType.MOB;
          Messenger<int, DragonInfo, MapList.MobType>.BroadcastToAllListeners("GetMob", ref NewLevel, ref TempMob, ref TempMobType);
          PlayerStateManager.Current.UnlockLevel(NewLevel, TempMobType == MapList.MobType.MOB ? MapList.Instance.KillsToAdvance : 1);
          UpdateStageList();
          Unlocked = true;
        }
        UpdateKillsNeededText();
      }


      //Spawn the death fx, if we have one
      if (BaseMob.DeathFX)
      {
        // The death effect is a plain Instantiate rather than a pooled one, and it is destroyed
        // after the mob's own DestroyTime.
        GameObject instance = (GameObject)Instantiate(BaseMob.DeathFX);
        Destroy(instance, BaseMob.DestroyTime);
      }


      //Despawn the monster
      if (null != CurrentMob)
      {
        // The dying mob is detached from the holder and CurrentMob is cleared, so the next
        // SpawnMapAndMob will not destroy it early; it is destroyed only after the death animation
        // and dissolve time.
        CurrentMob.transform.parent = null;
        CurrentMobAnim.Play("Dragon-Death", PlayMode.StopAll);
        DoDragonDeathMaterialEffect();
        Destroy(CurrentMob, DragonDeathAnimTime);
        CurrentMob = null;
      }

      if (Unlocked)
      {
        bool TempBool = true;
        // With showTransition true, OnPreSetMap spawns nothing here; it clears the world name and
        // broadcasts "ShowStageTransition" to its listeners.
        OnPreSetMap(ref NewLevel, ref TempBool);
      }
      else
      {
        // Without an unlock, the fight restarts on the same level with a fresh mob after the
        // respawn delay.
        SpawnMapAndMob();
      }
    }
  }

  private void UpdateKillsNeededText()
  {
    if (null == KillsNeededUI)
    {
      return;
    }
    // Red at 0.9 is the default; the complete and remaining branches below override size and
    // colour.
    KillsNeededUI.SetCharacterSize(0.9f);
    KillsNeededUI.Color = Color.red;
    // Bosses and minibosses hide this label here; Update reuses it for the boss countdown instead.
    if (!IsBoss)
    {
      int KillsRemaining = PlayerStateManager.Current.GetKillsRemaining();
      // A level counts as complete when no kills remain or when the player is replaying a level
      // below their highest one.
      if (KillsRemaining <= 0 || IsBoss || PlayerStateManager.Current.SessionStats.MaxLevel != PlayerStateManager.Current.CurrentLevel)
      {
        if (KillsNeededUI != null)
        {
          KillsNeededUI.gameObject.SetActive(true);
          KillsNeededUI.SetCharacterSize(0.7f);
          KillsNeededUI.Color = Color.green;
          KillsNeededUI.Text = "(Complete)";
        }
      }
      else if (KillsNeededUI != null && MapList.Instance != null)
      {
        KillsNeededUI.gameObject.SetActive(true);
        KillsNeededUI.SetCharacterSize(0.8f);
        KillsNeededUI.Text = "Defeat " + KillsRemaining.ToString() + " more!";
      }
    }
    else
    {
      KillsNeededUI.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Rebuilds the stage list from scratch with one button per level, from 1 through MaxLevel, so
  /// newly unlocked levels appear.
  /// </summary>
  private void UpdateStageList()
  {
    if (null != StageScrollList && null != StageButton)
    {
      StageScrollList.ClearList(true);
      for (int curMapIndex = 1; curMapIndex < PlayerStateManager.Current.SessionStats.MaxLevel + 1; ++curMapIndex)
      {
        GameObject go = (GameObject)Instantiate(StageButton);
        UIListItemContainer container = go.GetComponent<UIListItemContainer>();
        if (null == container)
        {
          container = go.AddComponent<UIListItemContainer>();
        }
        //Let the StageButton do itself too
        container.ScanChildren();
        MapButton mapButtonScript = go.GetComponent<MapButton>();
        if (mapButtonScript != null)
        {
          mapButtonScript.SetLevel(curMapIndex);
        }
        StageScrollList.AddItem(go);
      }
      StageScrollList.ScrollPosition = 1; //Sort of a hack because of the way the map UI looks
      StageScrollList.PositionItems();
    }
  }

  bool IsSpawning = false;
  void Update()
  {
    if (IsSpawning)
    {
      return;
    }
    if (DPS > 0)
    {
      // Damage is scaled by frame time, so DPS is applied per second regardless of frame rate.
      DoDamage(DPS * Time.deltaTime);
    }
    if (IsBoss && CurrentMobHP > 0)
    {
      BossTimeRemaining -= Time.deltaTime;
      KillsNeededUI.gameObject.SetActive(true);
      KillsNeededUI.Text = BossTimeRemaining.ToString("F2") + " seconds";
      if (BossTimeRemaining < 0)
      {
        //Can't defeat the boss in time
        UIHelper.Instance.Announce("Time's up!");
        // Respawning restores the boss's full health and timer, because SpawnMapAndMob resets both
        // whenever a boss spawns.
        SpawnMapAndMob();
        BossFailCounter++;
        // The tutorial dialog appears from the second timed-out boss attempt onward, since the
        // counter is reset only when a level is chosen through OnPreSetMap.
        ShowMapTutorial();
      }
    }
  }

  public void SpawnMapAndMob()
  {
    // Cancels any pending delayed call to this method so one cannot fire on top of this spawn.
    CancelInvoke("SpawnMapAndMob");
    IsSpawning = true;
    Messenger<int>.BroadcastToAllListeners("SetMap", ref PlayerStateManager.Current.CurrentLevel);
    // Listeners fill BaseMob and CurrentMobType by reference for the current level; IsBoss and the
    // health formula below depend on them.
    Messenger<int, DragonInfo, MapList.MobType>.BroadcastToAllListeners("GetMob", ref PlayerStateManager.Current.CurrentLevel, ref BaseMob, ref CurrentMobType);

    //Kill the current mob
    if (null != CurrentMob)
    {
      Destroy(CurrentMob);
      CurrentMob = null;
      CurrentMobAnim = null;
    }
    if (null != BaseMob)
    {
      CurrentMob = (GameObject)Instantiate(Resources.Load<GameObject>(BaseMob.AssetName));
      if (null != DragonHolder)
      {
        CurrentMob.transform.parent = DragonHolder.transform;
      }
      Vector3 NewScale, NewOffset;
      // Bosses and minibosses are drawn with a scale factor 0.5 larger than regular mobs.
      Formulas.GetMobScaleAndOffset(IsBoss ? MapList.MobScaleFactor + 0.5f : MapList.MobScaleFactor, out NewScale, out NewOffset);
      CurrentMob.transform.localScale = NewScale;
      CurrentMob.transform.localPosition += NewOffset;
      if (null != DragonHolderAnim)
      {
        DragonHolderAnim.Play("Dragon-Start");
      }
      CurrentMobAnim = Utilities.GetComponentInChildren<Animation>(CurrentMob.gameObject, true);
    }
    else
    {
      Debug.LogError("Missing BaseMob for Map " + MapList.Current.MapName + "!");
      return;
    }
    // MaxMobHP is cached so UpdateMobDisplay can compute the health bar's fraction.
    CurrentMobHP = MaxMobHP = Formulas.GetMonsterHealth(PlayerStateManager.Current.CurrentLevel, CurrentMobType);
    if (DragonName != null)
    {
      DragonName.Text = BaseMob.Name + ", Lvl " + PlayerStateManager.Current.CurrentLevel;
    }
    //Unlock the dragon if it has a lore page
    bool Temp = false;
    Messenger<int, bool>.BroadcastToAllListeners("UpdateBeastiaryLore", ref BaseMob.ID, ref Temp);
    PlayerStateManager.Current.UnlockDragon(BaseMob.ID);
    if (IsBoss)
    {
      BossTimeRemaining = Formulas.GetMaxBossTimer();
    }
    UpdateKillsNeededText();
    // IsSpawning stays true until FinishSpawn runs after this delay, so neither clicks nor DPS can
    // hurt the new mob before it appears.
    Invoke("FinishSpawn", Formulas.GetMonsterRespawnDelay());
  }
  
  void FinishSpawn()
  {
    UpdateMobDisplay();
    IsSpawning = false;
  }

  /// <summary>
  /// Slides the current name out in the given direction, waits 0.2 s for the dismissal, swaps the
  /// text, then slides it back in; without a panel the text changes at once.
  /// </summary>
  IEnumerator UpdateWorldNameText(string text, bool forward)
  {
    if (null == WorldName)
    {
      yield break;
    }
    if (null != WorldNamePanel)
    {
      WorldNamePanel.StartTransition(forward ? UIPanelManager.SHOW_MODE.DismissForward : UIPanelManager.SHOW_MODE.DismissBack);
      yield return new WaitForSeconds(0.2f);
    }
    WorldName.Text = text;
    if (null != WorldNamePanel)
    {
      WorldNamePanel.StartTransition(forward ? UIPanelManager.SHOW_MODE.BringInForward : UIPanelManager.SHOW_MODE.BringInBack);
    }
  }

  /// <summary>
  /// Converts a stage number within the current map into an absolute level. Example with 5 levels
  /// per map: at level 12 the position is 2, so stage 4 gives 12 + (4 - 2) = 14; at level 10 the
  /// remainder 0 becomes position 5, so stage 1 gives 10 + (1 - 5) = 6.
  /// </summary>
  void OnUpdateFromStage(ref int StageOffset)
  {
    int Remainder = PlayerStateManager.Current.CurrentLevel % MapList.LevelsPerMap;
    if (Remainder == 0)
    {
      Remainder = MapList.LevelsPerMap;
    }
    int NewLevel = PlayerStateManager.Current.CurrentLevel + (StageOffset - Remainder);
    bool TempBool = false;
    OnPreSetMap(ref NewLevel, ref TempBool);
    // Choosing a stage finishes the map tutorial, but it is only marked seen if its indicators
    // were actually shown.
    HideMapTutorial();
  }

  
  void UpdateGoldDisplay()
  {
    if (GoldUI != null)
    {
      GoldUI.Text = PlayerStateManager.Current.Gold.ToShortString();
    }
  }

  void UpdateMobDisplay()
  {
    if (MobHitPoints != null)
    {
      string HPText;
      if (CurrentMobHP <= 0)
      {
        HPText = IsBoss ? "Dragowned!" : "Dead";
      }
      else
      {
        HPText = CurrentMobHP.ToShortString();
      }
      if (MobHitPoints.Text != HPText)
      {
        MobHitPoints.Text = HPText;
      }
    }

    if (MobHitPointsBar != null)
    {
      // Mathf.Lerp clamps its parameter, so the bar goes green at full health, yellow at half (red
      // 1, green 1) and red as it approaches zero. Example: 0.25 gives red 1 and green 0.5.
      float ScaleValue = (float)(CurrentMobHP / MaxMobHP);
      MobHitPointsBar.Value = ScaleValue;
      MobHitPointsBar.Color = new Color(Mathf.Lerp(1.0f, 0.0f, (ScaleValue - 0.5f) * 2.0f), Mathf.Lerp(0.0f, 1.0f, ScaleValue * 2.0f), 0);
    }
  }

  public void OnPreSetMap(ref int level, ref bool showTransition)
  {
    if (showTransition)
    {
      StartCoroutine(UpdateWorldNameText(string.Empty, true));
      Messenger<int>.BroadcastToAllListeners("ShowStageTransition", ref level);
    }
    else
    {
      // The direction is taken before CurrentLevel is overwritten, so the name slides forward for
      // same or higher levels and back for lower ones.
      bool IncreasingLevel = level >= PlayerStateManager.Current.CurrentLevel;
      PlayerStateManager.Current.CurrentLevel = level;
      // Any level change through this path resets the failure count that triggers the map
      // tutorial.
      BossFailCounter = 0;
      SpawnMapAndMob();
      int Stage = MapList.GetStageForLevel(PlayerStateManager.Current.CurrentLevel);
      StartCoroutine(UpdateWorldNameText(MapList.GetStageName(MapList.Current.MapName, Stage, MapList.MobScaleFactor), IncreasingLevel));
      Messenger<int>.BroadcastToAllListeners("SetMapStage", ref Stage);
    }
  }

  public void OnAddGold(ref DecimalX Amount)
  {
    PlayerStateManager.Current.AddGold(Amount);
    UpdateGoldDisplay();
  }
    
  public void UpdateDamageText()
  {
    if (DPSText != null)
    {
      DPSText.Text = DPS.ToShortString() + " Auto Dmg";
    }
    if (ClickDamageText != null)
    {
      ClickDamageText.Text = ClickDamage.ToShortString() + " Attack Dmg";
    }
  }

  /// <summary>
  /// Totals are rebuilt from zero each time: listeners add their share into DPS and ClickDamage by
  /// reference. DPS must be computed first because click damage includes DPS × ClickDpsModifier.
  /// Example: a 20% damage-all bonus with scalar 1 multiplies DPS by 1.2 before rounding.
  /// </summary>
  public void OnUpdateDPS()
  {
    DPS = 0;
    Messenger<DecimalX>.BroadcastToAllListeners("GetTotalDPS", ref DPS);
    DPS *= (1 + (Spell.DamageAllBonus * 0.01f)) * PlayerStateManager.Current.SpellPermDmgScalar;
    DPS = DecimalX.Round(DPS);

    ClickDamage = 0;
    Messenger<DecimalX>.BroadcastToAllListeners("GetTotalClickDamage", ref ClickDamage);
    ClickDamage += BaseClickDamage + AchievementModifiers.StartingClickDamage + (DPS * WeaponModifiers.ClickDpsModifier);
    ClickDamage *= (1 + (Spell.ClickPercentBonus * 0.01f)) * (1 + (Spell.DamageAllBonus * 0.01f)) * PlayerStateManager.Current.SpellPermDmgScalar;
    ClickDamage = DecimalX.Round(ClickDamage);

    UpdateDamageText();
  }

  /// <summary>
  /// Every material slot on the first skinned mesh found is replaced with the death material; the
  /// coroutine then fades its cutoff.
  /// </summary>
  protected void DoDragonDeathMaterialEffect()
  {
    if (null != DragonDeath)
    {
      SkinnedMeshRenderer DragonRenderer = Utilities.GetComponentInChildren<SkinnedMeshRenderer>(CurrentMob);
      if (null != DragonRenderer)
      {
        //Swap all the materials that the renderer contains
        Material[] NewMaterialSet = DragonRenderer.materials;
        for (int i = 0; i < NewMaterialSet.Length; ++i)
        {
          NewMaterialSet[i] = DragonDeath;
        }
        DragonRenderer.materials = NewMaterialSet;
        StartCoroutine(UpdateDragonDeathMaterial(DragonRenderer));
      }
    }
  }
  /// <summary>
  /// Raises "_Cutoff" from 0 to 1 over DragonDeathAnimTime; at 1.4 s and 60 frames per second that
  /// is about 0.012 per frame, roughly 84 frames. The loop also stops once the renderer has been
  /// destroyed, because Unity's null check is true for destroyed objects.
  /// </summary>
  IEnumerator UpdateDragonDeathMaterial(SkinnedMeshRenderer DragonRenderer)
  {
    float alpha = 0.0f;
    if (DragonDeathAnimTime <= float.Epsilon)
    {
      yield break;
    }
    yield return null; //Skip a frame so the dragon can flash its highlights
    while (true)
    {
      if (null == DragonRenderer || null == DragonRenderer.gameObject)
      {
        break;
      }
      alpha += Time.deltaTime / DragonDeathAnimTime;
      alpha = Mathf.Clamp01(alpha);
      //We need to use a temporary copy because the dragon could have 2 meshes
      Material[] TempMaterials = DragonRenderer.materials;
      for (int i = 0; i < TempMaterials.Length; ++i)
      {
        TempMaterials[i].SetFloat("_Cutoff", alpha);
      }
      DragonRenderer.materials = TempMaterials;
      if (alpha >= 1.0f)
      {
        break;
      }
      yield return null;
    }
  }

  /// <summary>
  /// Polls every frame while the auto-click rate is zero or negative; otherwise it clicks and waits
  /// 1/rate seconds, so a rate of 4 clicks every 0.25 s. Each auto-click goes through OnClick and
  /// is counted as a click.
  /// </summary>
  IEnumerator MonitorAutoClick()
  {
    while (true)
    {
      while(Spell.AutoClickRate <= 0)
      {
        yield return null;
      }
      OnClick();
      yield return new WaitForSeconds(1.0f/ Spell.AutoClickRate);
    }
  }

  void ShowMapTutorial()
  {
    if (BossFailCounter >= 2 && !PlayerStateManager.Current.HasSeenTutorial("map"))
    {
      UIHelper.Instance.DisplayDialog(YesNoDialog.DialogType.CONTINUE, "Go back!", "[#bdbdbd]It looks like [#ff0000]" + BaseMob.Name + "[#bdbdbd] may be too strong for you! \r\n\r\n Use the [#4dd900]map[#bdbdbd] above to go back a stage, collect more [#e2df00]gold[#bdbdbd], and upgrade your weapons. \r\n\r\n[#ffffff]Return to this fight \r\nwhen you are stronger!");
      SetMapTutorialIndicatorsActive(true);
    }
  }

  void HideMapTutorial()
  {
    if (MapTutorialActive)
    {
      SetMapTutorialIndicatorsActive(false);
      PlayerStateManager.Current.MarkTutorialSeen("map");
    }
  }

  /// <summary>
  /// Null entries in the indicator array are skipped; the active flag is recorded so
  /// HideMapTutorial marks the tutorial seen only after it was shown.
  /// </summary>
  void SetMapTutorialIndicatorsActive(bool active)
  {
    for (int i = 0; i < MapTutorialIndicators.Length; ++i)
    {
      if (null != MapTutorialIndicators[i])
      {
        MapTutorialIndicators[i].SetActive(active);
      }
    }
    MapTutorialActive = active;
  }
}
