/*
 * Which kind of platform the game runs on, as the platform-dependent scripts see it: the editor,
 * Android, iPhone or a standalone player, with an override for testing; and whether the screen
 * is a tablet's.
 */
using UnityEngine;

public static class PlatformExtraInfo {
	public enum Platform {
		Editor,
		Android,
		IPhone,
		Standalone,
	}
	
	// When set, scripts that obey the override see this platform instead of the real one.
	public static Platform? TestModeOverride = null;
	
	public static Platform GetPlatform( bool obeyTestModeOverride ){
		if( obeyTestModeOverride && TestModeOverride.HasValue ){
			return TestModeOverride.Value;
		}
		switch( Application.platform ){
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.OSXEditor:
			return Platform.Editor;
		case RuntimePlatform.Android:
			return Platform.Android;
		case RuntimePlatform.IPhonePlayer:
			return Platform.IPhone;
		default:
			return Platform.Standalone;
		}
	}
	
	public static bool IsStandaloneClient(){
		RuntimePlatform p = Application.platform;
		return p == RuntimePlatform.WindowsPlayer || p == RuntimePlatform.OSXPlayer || p == RuntimePlatform.LinuxPlayer;
	}
	
	/// <summary>
	/// A screen of 6.5 inches or more across the diagonal; an unknown dpi (0) is not a tablet.
	/// </summary>
	public static bool IsTablet(){
		if( Screen.dpi <= 0 ){
			return false;
		}
		float Diagonal = Mathf.Sqrt( (float)Screen.width * Screen.width + (float)Screen.height * Screen.height ) / Screen.dpi;
		return Diagonal >= 6.5f;
	}
}
