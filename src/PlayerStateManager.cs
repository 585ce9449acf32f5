/*
 * Keeps the current PlayerState in a static field and saves, loads, resets and deletes it through
 * StorageManager. Start registers the instance, installs a fresh state, then replaces it with the
 * saved one if loading works. Saving is blocked until EnterGame marks the game as started; after
 * that it runs on a timer, on pause and on quit. Entering the game or resuming subtracts the time
 * since the last save from spell timers and broadcasts it as offline time. Each state replacement
 * broadcasts PlayerStateChange.
 */
using System;
using UnityEngine;
using IntXLib;

/// <summary>
/// Manages saving/loading and accessing the user's progress data.
/// </summary>
public class PlayerStateManager : MonoBehaviour
{
#region Singleton
	/// <summary>
	/// Null until Start runs Reset; the static members assume a single manager in the scene.
	/// </summary>
	public static PlayerState		Current;
	public static PlayerStateManager	Instance;
#endregion
#region Public Member Variables
    public bool										m_AutoSave       = true;
    /// <summary>
    /// Seconds between autosaves; 0 or less means no timer is started.
    /// </summary>
    public int										m_SaveInterval   = 30;
    public string									m_SaveFileName   = "player.txt";
    public bool										m_EncryptSaveData = true;
#endregion

#region Member Variables
    private bool m_InGame = false;
#endregion
#region Event Handlers
	public void OnEnable()
	{
		Messenger.AddListener( gameObject, "Ascend", onAscend );
	}

	public void OnDisable()
	{
		Messenger.RemoveListener( gameObject, "Ascend", onAscend );
	}
#endregion

#region Unity Functions
	// Start
	void Start( )
	{		
		Instance = this;

		Reset( );
		// Reset runs first so Current is never null, even with no save file or a failed load.
		Load();
	}

	void OnApplicationPause(bool paused)
	{
		if ( paused )
		{
			Save();
		}
		else if ( m_InGame )
		{
			// On resume, LastSaveTime was stamped by the Save at pause, so the elapsed time equals
			// the paused duration.
			ProcessElapsedTime( Current );
		}
	}
	
	void OnApplicationQuit()
	{
		Save();
	}
#endregion

#region Public Methods
    // EnterGame
    public void EnterGame() 
    {
        m_InGame = true;
        ProcessElapsedTime( Current );
        
        // Start autosaving.
        if ( m_SaveInterval > 0 )
        {
            // The first autosave runs one interval after entering, for example after 30 seconds,
            // and then every 30 seconds.
            InvokeRepeating( "AutoSave", m_SaveInterval, m_SaveInterval );
        }
    }

	// AutoSave
	public void AutoSave()
	{
		if ( m_AutoSave )
		{
			// Clearing m_AutoSave stops saving without cancelling the repeating timer.
			Save();
		}
	}

	// DoSave
	public void DoSave()
	{
		Save();
	}

    // DoLoad
    public void DoLoad()
    {
        Load();
    }

	// DoReset
	public void DoReset()
	{
		Reset();
	}

	public void DoDelete( string path )
	{
		Delete( path );
	}
	
	// Save
	public static void Save()
	{
		// Needs Instance, which is set in Start, before it is called.
		if ( !Instance.m_InGame )
		{
			// Don't save because the game never really started, it was probably quit in the loading screen.
			return;
		}

		Debug.Log( "Saving player state..." );
		Current.LastSaveTime = DateTime.UtcNow;

		StorageManager.SaveJson( Instance.m_SaveFileName, Current, null, Instance.m_EncryptSaveData, true );
	}

	// Load
	public static void Load()
	{
		if ( StorageManager.Exists( Instance.m_SaveFileName, null, true ) )
		{
			PlayerState		ps;
			if ( StorageManager.TryLoadJson( Instance.m_SaveFileName, out ps, null, true ) )
            {
                if ( ps != null )
                {
                    Debug.Log( "Loading player state..." );
                    SetPlayerState( ps ); 
                }
            }
		}
	}
	
	// Reset
	public static void Reset()
	{
		PlayerState ps = new PlayerState();
		if ( null != Current )
		{
			// A reset keeps the sound settings and counts resets; everything else starts fresh.
			ps.UserSettings = Current.UserSettings;
			ps.ResetCounter = Current.ResetCounter + 1;
		}

		if ( null != MapList.Instance )
		{
			ps.CurrentLevelKills = MapList.Instance.KillsToAdvance;
		}
		
		SetPlayerState( ps );
	}

	// Delete
	public static void Delete( string path = null )
	{
		if ( path == null ) path = Instance.m_SaveFileName;

		StorageManager.Delete( path, null, true );
	}

	// SetPlayerState
	private static void SetPlayerState(PlayerState state)
	{
		// Loaded and reset states replace Current as a whole object; nothing is merged.
		Current = state;
		Messenger.BroadcastToAllListeners("PlayerStateChange");
	}
#endregion

#region Private Methods
	// ProcessElapsedTime
	private static void ProcessElapsedTime(PlayerState state)
	{
		// Calc elapsed time
		TimeSpan	timeElapsed = DateTime.UtcNow - state.LastSaveTime;
		float		elapsedSec = (float)timeElapsed.TotalSeconds;

		// Ignore really short iterations between saving and loading
		if ( elapsedSec < 5 )
		{
			return;
		}
		
		// Spells
		if ( state.Spells != null )
		{
			foreach( PlayerState.SpellState ss in state.Spells.Values )
			{
				if ( ss != null )
				{
					if ( ss.CooldownRemaining > 0 )
					{
						ss.CooldownRemaining -= elapsedSec;
						// Clamped at zero; for example, a 10-second cooldown with 40 seconds
						// elapsed becomes 0.
						if ( ss.CooldownRemaining < 0 )
						{
							ss.CooldownRemaining = 0;
						}
					}
					
					if ( ss.ActiveDurationRemaining > 0 )
					{
						ss.ActiveDurationRemaining -= elapsedSec;
						if ( ss.ActiveDurationRemaining < 0 )
						{
							ss.ActiveDurationRemaining = 0;
						}
					}
				}
			}
		}

		// Listeners get the full elapsed seconds after the spell timers have already been
		// adjusted.
		Messenger<float>.BroadcastToAllListeners("OfflineTimeElapsed", ref elapsedSec );
	}
#endregion

#region Event Handlers
	// onAscend
	public void onAscend()
	{
		if ( null != Current )
		{
			Current.Ascend();
			// Broadcast again so listeners refresh after the ascension even though Current is the
			// same object.
			SetPlayerState( Current );
		}
	}
#endregion
}
