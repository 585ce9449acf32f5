/*
 * Holds one player's saved progress, settings and statistics, serialized to JSON under the short
 * key names given by JsonName attributes. Weapon, ability and spell records sit in dictionaries
 * keyed by the id as a string, and the Get*State methods create missing entries on demand.
 * Gameplay events update SessionStats and AllTimeStats in step. Ascend keeps all-time data,
 * credits pending Epic War Marks, and resets session progress, gold, weapon levels and spells.
 * PlayerStats.EpicWarMarks reads and writes the manager's current state instead of storing its own
 * value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IntXLib;
using JsonFx.Json;

/// <summary>
/// Container for the player's data.
/// </summary>
public class PlayerState
{
	#region Nested Classes

	// WeaponState
	public class WeaponState
	{
		public int ID;
		[JsonName("L")]
		public int                                  Level;
		[JsonName("A")]
		public Dictionary<string, AbilityState>     Abilities;
		[JsonName("F")]
		public int                                  TimesForged;

		/// <summary>
		/// Clears level and abilities but keeps ID and TimesForged, so the forge count carries over
		/// across ascensions.
		/// </summary>
		public void Ascend()
		{
			Level = 0;
			if ( Abilities != null ) Abilities.Clear();
		}
	}

	// AbilityState
	public class AbilityState
	{
        public int ID;
		[JsonName("U")]
		public int Unlocked;
	}

	// SpellState
	public class SpellState
	{
        public int ID;
		[JsonName("CD")]
		public float  CooldownRemaining;
		[JsonName("AD")]
		public float  ActiveDurationRemaining;
		[JsonName("ED")]
		public int    EffectDoubled;
	}

	// PlayerStats
	public class PlayerStats
	{
		[JsonName("C")]
		public long                 Clicks;
		[JsonName("K")]
		public long                 Kills;
		[JsonName("BK")]
		public long                 BossKills;
		[JsonName( "GG" )]
		public DecimalX				GoldGained = 0;
		[JsonName( "GS" )]
		public DecimalX				GoldSpent = 0;
		[JsonName("WLP")]
		public int                  WeaponLevelsPurchased;
		[JsonName("UP")]
		public int                  UpgradesPurchased;
		/// <summary>
		/// Starts at 1 so level 1 counts as unlocked, and AddKill counts kills down there because
		/// CurrentLevel also starts at 1.
		/// </summary>
		[JsonName("ML")]
		public int                  MaxLevel = 1;
		[JsonName( "HLK" )]
		public int                  HighestLevelKill;
		[JsonName("A")]
		public int                  Ascensions;
		[JsonName("TS")]
		public DateTime             TimeStarted    = DateTime.UtcNow;
		/// <summary>
		/// Stays null until AddClick stamps it once; later clicks never move it.
		/// </summary>
		[JsonName("FCT")]
		public DateTime?            FirstClickTime = null;
        /// <summary>
        /// The same short key appears in the outer PlayerState, but PlayerStats is written as its
        /// own nested JSON object, so the two do not collide.
        /// </summary>
        [JsonName("LST")]
        public DateTime?            LastAscensionTime = null;
        /// <summary>
        /// Builds up during a session; PlayerState.Ascend adds it to EpicWarMarks, and the fresh
        /// PlayerStats that follows starts again at zero.
        /// </summary>
        [JsonName("PEWM")]
        public int                  PendingEpicWarMarks;
		/// <summary>
		/// Stores nothing itself: every PlayerStats instance, session or all-time, reads and
		/// changes PlayerStateManager.Current's total instead of its owner's.
		/// </summary>
		[JsonName("EWM")]
		public int					EpicWarMarks
		{
			get { return PlayerStateManager.Current.EpicWarMarks; }
			set { PlayerStateManager.Current.EpicWarMarks = value; }
		}
	}

	// Settings
	public class Settings
	{
		[JsonName( "SV" )]
		public float	SoundVolume = 1.0f;
		[JsonName( "MV" )]
		public float	MusicVolume = 1.0f;
	}

	#endregion

	#region Member Variables

	// Progression
	[JsonName("CL")]
	public int								CurrentLevel = 1;
	[JsonName("CLK")]
	public int								CurrentLevelKills = 12;
	[JsonName("G")]
	public DecimalX							Gold = 0;
	[JsonName("D")]
	public Dictionary<string, DateTime>		Dragons;
	[JsonName("W")]
	public Dictionary<string, WeaponState>	Weapons;
	[JsonName("SP")]
	public Dictionary<string, SpellState>	Spells;
	[JsonName("CS")]
	public PlayerStats						SessionStats;
	[JsonName("S")]
	public PlayerStats						AllTimeStats;
	[JsonName("UA")]
	public List<int>						UnlockedAchievements;
	[JsonName( "US" )]
	public Settings							UserSettings;
	[JsonName("SCD")]
	public float							StartingClickDamage;
	[JsonName( "SPD" )]
	public float							SpellPermDmgScalar = 1.0f;
	[JsonName("SDA")]
	public int								SpellDoubleActive;
	[JsonName("NW")]
	public List<int>						NewWeapons;
	[JsonName("CSU")]
	public bool								ChronoshiftUnlocked;
	/// <summary>
	/// Save stamps this field, and ProcessElapsedTime measures offline time from it; a fresh state
	/// uses its construction time.
	/// </summary>
	[JsonName("LST")]
	public DateTime							LastSaveTime = DateTime.UtcNow;
	[JsonName("RC")]
	public int								ResetCounter;
	[JsonName("TS")]
	public List<string>						TutorialsSeen;
	[JsonName("FWTC")]
	public int								ForgeWaitingToClaim;
	[JsonName("EWM")]
	public int								EpicWarMarks;

	#endregion

	#region Constructor

	public PlayerState()
	{
		// Every collection starts empty, so a new state needs no null checks; GetSpellState and
		// GetAbilityState still create their dictionaries if they are null.
		Dragons						= new Dictionary<string,DateTime>();
		Weapons						= new Dictionary<string,WeaponState>();
		Spells						= new Dictionary<string,SpellState>();
		SessionStats				= new PlayerStats();
		AllTimeStats				= new PlayerStats();
		UnlockedAchievements			= new List<int>();
		UserSettings				= new Settings();

		NewWeapons					= new List<int>();
		TutorialsSeen				= new List<string>();
	}

	#endregion

	#region Public Methods

	// AddClick
	public void AddClick()
	{
		SessionStats.Clicks++;
		if ( null == SessionStats.FirstClickTime )
		{
			SessionStats.FirstClickTime = DateTime.UtcNow;
		}

		AllTimeStats.Clicks++;
		if ( null == AllTimeStats.FirstClickTime )
		{
			AllTimeStats.FirstClickTime = DateTime.UtcNow;
		}
	}

	// AddGold
	public void AddGold(DecimalX delta)
	{
		// A positive delta counts as gained and a negative one as spent, added as a positive
		// amount; for example, delta -50 raises GoldSpent by 50. A zero delta changes nothing.
		Gold += delta;
		if ( delta > 0 )
		{
			SessionStats.GoldGained += delta;
			AllTimeStats.GoldGained += delta;
		}
		else if ( delta < 0 )
		{
			SessionStats.GoldSpent -= delta;
			AllTimeStats.GoldSpent -= delta;
		}
	}

	// AddKill
	public bool AddKill(bool isBoss)
	{
		bool	bWasLastKill = false;
		// Kills count down only on the highest unlocked level while some remain. The return is
		// true whenever one was counted down; for example, MaxLevel 5, CurrentLevel 5 and 1 kill
		// left gives 0 left and true.
		if ( CurrentLevel == SessionStats.MaxLevel && CurrentLevelKills > 0 )
		{
			bWasLastKill = true;
			CurrentLevelKills--;
		}

		SessionStats.Kills++;
		AllTimeStats.Kills++;
		if ( isBoss )
		{
			SessionStats.BossKills++;
			AllTimeStats.BossKills++;
		}
		
		if ( CurrentLevel > SessionStats.HighestLevelKill )
		{
			SessionStats.HighestLevelKill = CurrentLevel;
		}
		
		// The leaderboard is sent the new value only when the all-time record rises, and only if a
		// SocialInterface exists.
		if ( CurrentLevel > AllTimeStats.HighestLevelKill )
		{
			AllTimeStats.HighestLevelKill = CurrentLevel;

			if ( null != SocialInterface.Instance )
			{
				SocialInterface.Instance.ReportScore( AllTimeStats.HighestLevelKill, "hldd" );
			}
		}

		return bWasLastKill;
	}

	// GetKillsRemaining
	public int GetKillsRemaining()
	{
		// Below the highest unlocked level there is no kill quota, so 0 is reported.
		if ( CurrentLevel == SessionStats.MaxLevel )
		{
			return CurrentLevelKills;
		}
		else
		{
			return 0;
		}
	}

	// UnlockLevel
	public void UnlockLevel(int level, int killsNeeded)
	{
		// Only a new highest session level resets the kill quota; unlocking a level at or below it
		// leaves CurrentLevelKills unchanged.
		if ( level > SessionStats.MaxLevel )
		{
			SessionStats.MaxLevel = level;
			CurrentLevelKills = killsNeeded;
		}
		
		// Checked separately because AllTimeStats survives Ascend while SessionStats is replaced.
		if ( level > AllTimeStats.MaxLevel )
		{
			AllTimeStats.MaxLevel = level;
		}

	}
	
	// AddWeaponLevel
	public void AddWeaponLevel(int id, int delta)
	{
		// Creates the weapon entry if missing; a negative delta also reduces both purchase
		// counters.
		WeaponState wState = GetWeaponState( id );
		wState.Level += delta;
		
		SessionStats.WeaponLevelsPurchased += delta;
		AllTimeStats.WeaponLevelsPurchased += delta;
	}

	// AddUpgrade
	public void AddUpgrade()
	{
		SessionStats.UpgradesPurchased++;
		AllTimeStats.UpgradesPurchased++;
	}
	
	// GetWeaponState
	public WeaponState GetWeaponState(int id)
	{
		// Ids become string keys, for example 7 becomes "7", matching the string-keyed
		// dictionaries.
		string key = id.ToString();
		if ( !Weapons.ContainsKey(key) )
		{
			Weapons.Add( key, new WeaponState() { ID = id } );
		}
		
		return Weapons[key];
	}
	
	// GetAbilityState
	public AbilityState GetAbilityState(WeaponState wState, int id)
	{
		// A null weapon gets a new AbilityState that is stored nowhere, so changes to it are not
		// kept.
		if ( wState == null ) return new AbilityState();
		if ( wState.Abilities == null ) wState.Abilities = new Dictionary<string, AbilityState>();

		string key = id.ToString();
		if ( !wState.Abilities.ContainsKey(key) )
		{
			wState.Abilities.Add( key, new AbilityState() { ID = id } );
		}
		
		return wState.Abilities[key];
	}

	public SpellState GetSpellState(int id)
	{
		string key = id.ToString();
		if ( Spells == null ) Spells = new Dictionary<string, SpellState>();
		if ( !Spells.ContainsKey(key) )
		{
			Spells.Add( key, new SpellState() { ID = id } );
		}
		
		return Spells[key];
	}

	// HasAchievement
	public bool HasAchievement(int id)
	{
		return UnlockedAchievements.Contains(id);
	}

	// UnlockAchievement
	public void UnlockAchievement(int id)
	{
		// Keeps the list free of duplicates; Contains scans the list in order.
		if ( !HasAchievement( id ) ) UnlockedAchievements.Add( id );
	}
	
	// AnyNewWeapons
	public bool AnyNewWeapons()
	{
		return NewWeapons != null && NewWeapons.Count > 0;
	}
	
	// IsWeaponNew
	public bool IsWeaponNew( int id )
	{
		return NewWeapons != null && NewWeapons.Contains( id );
	}

	// FlagNewWeapon
	public void FlagNewWeapon( int id )
	{
		if ( !IsWeaponNew(id) )
		{
			NewWeapons.Add(id);
		}
	}

	// UnflagNewWeapon
	public void UnflagNewWeapon( int id )
	{
		if ( IsWeaponNew( id ) )
		{
			NewWeapons.Remove( id );
		}
	}

	// UnlockDragon
	public void UnlockDragon(int id)
	{
		// Keeps the first unlock time; unlocking again does not overwrite the timestamp.
		if ( !Dragons.ContainsKey( id.ToString() ) )
		{
			Dragons.Add( id.ToString(), DateTime.UtcNow );
		}
	}

	// HasSeenTutorial
	public bool HasSeenTutorial( string name )
	{
		return TutorialsSeen.Contains( name );
	}

	// MarkTutorialSeen
	public void MarkTutorialSeen( string name )
	{
		if ( !HasSeenTutorial( name ) )
		{
			TutorialsSeen.Add( name );
		}
	}
	
	// Ascend
	public void Ascend()
	{
		// All-time stats and pending marks are read before SessionStats is replaced, so nothing
		// from the ending session is lost.
		AllTimeStats.Ascensions++;
		AllTimeStats.LastAscensionTime = DateTime.UtcNow;

		EpicWarMarks += SessionStats.PendingEpicWarMarks;
		// Sent after the marks are added, so listeners see the new total.
		Messenger.BroadcastToAllListeners( "ReceivedEpicWarMark" );

		SessionStats			= new PlayerStats();

		CurrentLevel			= 1;
		// Falls back to 12 kills when no MapList instance exists, the same as the field default.
		CurrentLevelKills		= MapList.Instance != null ? MapList.Instance.KillsToAdvance : 12;
		Gold					= 0;

		foreach(WeaponState wState in Weapons.Values)
		{
			wState.Ascend();
		}

		Spells.Clear();
		SpellDoubleActive = 0;
		SpellPermDmgScalar = 1.0f;
		// Spell timers, doubling and the damage scalar are reset together with the bonuses kept by
		// Spell.
		Spell.ResetAllBonuses();

		NewWeapons.Clear();
	}

	#endregion
}
