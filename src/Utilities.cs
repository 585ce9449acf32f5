/*
 * Small helpers shared by the game's scripts: component lookup below an object, list rescans,
 * hiding an object's visuals while its scripts run on, shared scene sounds, moving by screen
 * pixels, and short time strings.
 */
using System;
using UnityEngine;

public static class Utilities {
	/// <summary>
	/// The first T on the object or below it; inactive objects count only when asked.
	/// </summary>
	public static T GetComponentInChildren<T>( GameObject go, bool includeInactive = false ) where T : Component {
		T[] Found = go.GetComponentsInChildren<T>( includeInactive );
		return Found.Length > 0 ? Found[0] : null;
	}
	
	/// <summary>
	/// Rescans every list item container from this transform up to the root, so that the lists
	/// holding a resized item take its new size.
	/// </summary>
	public static void ScanChildrenUpward( Transform t ){
		for( ; t != null; t = t.parent ){
			UIListItemContainer Container = t.GetComponent<UIListItemContainer>();
			if( Container != null ){
				Container.ScanChildren();
			}
		}
	}
	
	/// <summary>
	/// Disables (or enables again) every renderer and collider below, inactive ones included,
	/// while the objects stay active and their scripts keep running.
	/// </summary>
	public static void HideAllRecursively( GameObject go, bool hide ){
		foreach( Renderer r in go.GetComponentsInChildren<Renderer>( true ) ){
			r.enabled = !hide;
		}
		foreach( Collider c in go.GetComponentsInChildren<Collider>( true ) ){
			c.enabled = !hide;
		}
	}
	
	/// <summary>
	/// For a prefab's AudioSource, the scene's AudioSource of the same name; the prefab is
	/// instantiated, under its own name, when the scene has none yet, so later calls share it.
	/// </summary>
	public static AudioSource GetAudioSourceInScene( AudioSource source ){
		if( source == null ){
			return null;
		}
		foreach( AudioSource Found in UnityEngine.Object.FindObjectsOfType( typeof(AudioSource) ) ){
			if( Found.name == source.name ){
				return Found;
			}
		}
		AudioSource Made = (AudioSource)UnityEngine.Object.Instantiate( source );
		Made.name = source.name;
		return Made;
	}
	
	/// <summary>
	/// Moves the transform by the given screen pixels, turned into the UI camera's world units.
	/// </summary>
	public static void MoveByPixels( Transform t, float x, float y, float z ){
		Camera UICamera = UIManager.instance.uiCameras[0].camera;
		Vector3 Origin = UICamera.ScreenToWorldPoint( Vector3.zero );
		t.position += UICamera.ScreenToWorldPoint( new Vector3( x, y, z ) ) - Origin;
	}
	
	/// <summary>
	/// Like "2d 3h 4m 5s", with the leading parts that are zero left out.
	/// </summary>
	public static string TimeSpanToNiceString( TimeSpan span ){
		if( span.Days > 0 ){
			return string.Format( "{0}d {1}h {2}m {3}s", span.Days, span.Hours, span.Minutes, span.Seconds );
		}
		if( span.Hours > 0 ){
			return string.Format( "{0}h {1}m {2}s", span.Hours, span.Minutes, span.Seconds );
		}
		if( span.Minutes > 0 ){
			return string.Format( "{0}m {1}s", span.Minutes, span.Seconds );
		}
		return span.Seconds + "s";
	}
}
