/*
 * Sends analytics to Localytics. It opens a session and tags a start event when the component
 * starts, and again whenever the app resumes from pause. It also listens on its own GameObject for
 * Ascend, WeaponUnlock and Reset messages. On Ascend it first gathers totals from every global
 * listener through by-reference broadcasts, then reads player state and tags one Chronoshift event
 * with every value as a string.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using IntXLib;

public class Metrics : MonoBehaviour {

	/// <summary>
	/// Set only after the first Start, so a resume that arrives before Start has run does not open
	/// a session early.
	/// </summary>
	bool Started = false;
	
	void OnApplicationPause( bool Pause ){
		if( !Pause && Started ){
			// Calling Start again begins a fresh session and tags another Session Start on every
			// resume.
			Start ();	
		}
	}
	
	void Start() {
		Localytics.startSession( "YOUR_LOCALYTICS_APP_KEY", null );
		Localytics.setLoggingEnabled( true );
		Localytics.tagEvent( "Session Start", null );
		Started = true;
	}
	
	void OnEnable(){
		// Listeners are added on enable and removed with the same method groups on disable, which
		// ties registration to this object's active state.
		Messenger.AddListener( this.gameObject, "Ascend", this.OnAscend );
		Messenger<int>.AddListener( this.gameObject, "WeaponUnlock", this.OnWeaponUnlock );
		Messenger.AddListener( this.gameObject, "Reset", this.OnReset );
	}
	
	void OnDisable(){
		Messenger.RemoveListener( this.gameObject, "Ascend", this.OnAscend );
		Messenger<int>.RemoveListener( this.gameObject, "WeaponUnlock", this.OnWeaponUnlock );
		Messenger.RemoveListener( this.gameObject, "Reset", this.OnReset );
	}
	
	public void OnAscend(){
		// Each total starts at zero and passes by reference through every listener of that name in
		// turn; whatever value the last one leaves is what gets reported, and it stays zero if
		// there are no listeners.
		var WeaponLevels = 0; // sum of all weapon levels
		Messenger<int>.BroadcastToAllListeners( "GetTotalWeaponLevels", ref WeaponLevels );
		var AbilitiesUnlocked = 0; // sum of all weapon ability levels
		Messenger<int>.BroadcastToAllListeners( "GetTotalWeaponAbilityLevels", ref AbilitiesUnlocked );
		var StrongestWeapon = 0;
		Messenger<int>.BroadcastToAllListeners( "GetStrongestWeapon", ref StrongestWeapon );
		
		DecimalX DPS = 0;
		Messenger<DecimalX>.BroadcastToAllListeners( "GetTotalDPS", ref DPS );
		DecimalX ClickDamage = 0;
		Messenger<DecimalX>.BroadcastToAllListeners( "GetTotalClickDamage", ref ClickDamage );
        
        // TimePlayed is the TimeSpan from SessionStats.TimeStarted to the current UTC time,
        // formatted by TimeSpan.ToString.
        var Events = new Dictionary<string, string> {
		    { "Gold", PlayerStateManager.Current.Gold.ToShortString() },
		    { "Warmarks", PlayerStateManager.Current.EpicWarMarks.ToString() },
		    { "PendingWarmarks", PlayerStateManager.Current.SessionStats.PendingEpicWarMarks.ToString() },
		    { "MaxLevel", PlayerStateManager.Current.SessionStats.MaxLevel.ToString() },
		    { "DPS", DPS.ToShortString() },
		    { "ClickDamage", ClickDamage.ToShortString() },
		    { "WeaponLevels", WeaponLevels.ToString() },
		    { "AbilitiesUnlocked", AbilitiesUnlocked.ToString() },
		    { "StrongestWeaponUnlocked", StrongestWeapon.ToString() },
		    { "TimePlayed", (DateTime.UtcNow - PlayerStateManager.Current.SessionStats.TimeStarted).ToString() },
		    { "ChronoshiftAmount", PlayerStateManager.Current.AllTimeStats.Ascensions.ToString() }
		};
		Localytics.tagEvent( "Chronoshift", Events );
	}
	
	public void OnWeaponUnlock( ref int WeaponID ){
		var Events = new Dictionary<string, string> {
		    { "WeaponID", WeaponID.ToString () }
		};
		Localytics.tagEvent( "WeaponUnlock", Events );
	}
	
	public void OnReset(){
		Localytics.tagEvent( "Reset", null );
	}
}
