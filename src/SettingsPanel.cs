/*
 * Links the sound and music toggle buttons to the volume values in the current player's settings,
 * and serves the import, export, reset, debug and leaderboard buttons. Start sets each button's
 * state and the audio levels from saved settings, then starts the music;
 * PlayerStateManager.Current must already exist. The toggles switch a volume between 0 and 1 and
 * write it into the settings, which are stored on the next save.
 */
using UnityEngine;
using IntXLib;

public class SettingsPanel : MonoBehaviour 
{
    #region Public Member Variables
    public AudioSource                              m_Music;
    public UIStateToggleBtn                         m_SoundButton;
    public UIStateToggleBtn                         m_MusicButton;
    #endregion

#region Unity Functions
    void Start()
    {
        if ( m_Music != null )
        {
            // The sound toggle sets AudioListener.volume, so the music source ignores it and is
            // controlled only by its own volume.
            m_Music.ignoreListenerVolume = true;
        }
        
        if ( null != m_SoundButton )
        {
            // State 0 shows on and 1 shows off; any volume above zero, such as 0.5, shows state 0.
            m_SoundButton.SetToggleState( PlayerStateManager.Current.UserSettings.SoundVolume > 0 ? 0 : 1 );
            m_SoundButton.scriptWithMethodToInvoke = this;
            // The button calls this method by name, so the string must match ToggleSound exactly.
            m_SoundButton.methodToInvoke = "ToggleSound";
        }

        if ( null != m_MusicButton )
        {
            m_MusicButton.SetToggleState( PlayerStateManager.Current.UserSettings.MusicVolume > 0 ? 0 : 1 );
            m_MusicButton.scriptWithMethodToInvoke = this;
            m_MusicButton.methodToInvoke = "ToggleMusic";
        }

        SetSoundVolume( PlayerStateManager.Current.UserSettings.SoundVolume );
        SetMusicVolume( PlayerStateManager.Current.UserSettings.MusicVolume );

        if ( m_Music != null )
        {
            m_Music.Play();
        }
    }
#endregion

    public void ToggleSound()
    {
        // Any nonzero volume, such as 0.3, turns to 0; turning sound back on sets 1, not the
        // earlier level.
        if ( PlayerStateManager.Current.UserSettings.SoundVolume > 0 )
        {
            SetSoundVolume( 0 );
        }
        else
        {
            SetSoundVolume( 1 );
        }
    }
    
    public void ToggleMusic()
    {
        if ( PlayerStateManager.Current.UserSettings.MusicVolume > 0 )
        {
            SetMusicVolume( 0 );
        }
        else
        {
            SetMusicVolume( 1 );
        }
    }
    
    void SetSoundVolume( float volume )
    {
        PlayerStateManager.Current.UserSettings.SoundVolume = volume;
        AudioListener.volume = PlayerStateManager.Current.UserSettings.SoundVolume;
    }
    
    void SetMusicVolume( float volume )
    {
        PlayerStateManager.Current.UserSettings.MusicVolume = volume;
        if ( m_Music != null )
        {
            m_Music.volume = PlayerStateManager.Current.UserSettings.MusicVolume;
        }
    }


	public void ImportData()
	{
		// Import reloads the save file and export writes it; Save does nothing before EnterGame.
		PlayerStateManager.Instance.DoLoad();
	}
	
	public void ExportData()
	{
		PlayerStateManager.Instance.DoSave();
	}

	// ResetData
	public void ResetData()
	{
		UIHelper.Instance.DisplayDialog(	YesNoDialog.DialogType.YES_NO, "Reset Game",
		                                	"Resetting the game cannot be undone, it will clear all saved data including achievements and Epic War Marks. " +
                                            "\r\n\r\nAre you sure you want to reset?",
		                                	ResetConfirm, null );
	}

	// ResetConfirm
	public void ResetConfirm()
	{
        // PreAscend goes out while the old state is still current, and Reset after the new one is
        // installed.
        Messenger.BroadcastToAllListeners( "PreAscend" );
		PlayerStateManager.Instance.DoReset();
		Messenger.BroadcastToAllListeners( "Reset" );
	}


	// Cheat_AddGold
	public void Cheat_AddGold()
	{
		// Multiplies current gold by 10,000,000 and broadcasts it as AddGold; with zero gold it
		// adds nothing.
		DecimalX deltaGold = PlayerStateManager.Current.Gold * 10000000;
		Messenger<DecimalX>.BroadcastToAllListeners( "AddGold", ref deltaGold );
	}

	// Cheat_UnlockDragons
	public void Cheat_UnlockDragons()
	{
		DragonList.Instance.UnlockAll();
	}

	public void OnGameCenter()
	{
		Social.ShowLeaderboardUI();
	}
}
