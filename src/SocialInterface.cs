/*
 * Signs the local user in with Unity's Social API on Start, then reports leaderboard scores and
 * achievement progress with m_IdPrefix added to each id. Reports made before sign-in succeeds are
 * dropped. Results are logged only when m_LoggingEnabled is set.
 */
using UnityEngine;
using System;

public class SocialInterface : MonoBehaviour
{
    public static SocialInterface Instance = null;
    public bool m_LoggingEnabled;

    bool m_IsAuthenticated;

    /// <summary>
    /// Added in front of every leaderboard and achievement id; an empty prefix sends ids unchanged.
    /// </summary>
    public string m_IdPrefix = string.Empty;

    #region Unity Functions
	
	void Start()
    {
        Instance = this;
        Social.localUser.Authenticate( OnAuthenticate );
    }

    #endregion
	

    void OnAuthenticate( bool success )
    {
        m_IsAuthenticated = success;
        if ( success )
        {
            Log( "Social authentication: success." );
        }
        else
        {
            Log( "Social authentication: failed." );
        }
    }

    public void ReportScore( Int64 score, string leaderboardID )
    {
        // Reports made before sign-in finishes, or after it fails, are dropped rather than queued.
        if ( !m_IsAuthenticated ) return;

        leaderboardID = m_IdPrefix + leaderboardID;
        // The callback runs later and logs the id with the prefix already added.
        Social.ReportScore( score, leaderboardID,
                           ( bool success ) =>
               {
                   if ( success )
                   {
                       Log( "Leaderboard score report to " + leaderboardID + ": success." );
                   }
                   else
                   {
                       Log( "Leaderboard score report to " + leaderboardID + ": failed." );
                   }
               } );
    }

    public void ReportAchievementProgress( string achievementID, double progress )
    {
        if ( !m_IsAuthenticated ) return;

        achievementID = m_IdPrefix + achievementID;
        // Progress is passed as given; Unity's Social API expects 0 to 100 here.
        Social.ReportProgress( achievementID, progress, ( bool success ) =>
               {
                   if ( success )
                   {
                       Log( "Achievement progress report to " + achievementID + " (" + progress + "): success." );
                   }
                   else
                   {
                       Log( "Achievement progress report to " + achievementID + " (" + progress + "): failed." );
                   }
               } );
    }

    void Log( string message )
    {
        if ( m_LoggingEnabled )
        {
            Debug.Log( message );
        }
    }
}
