/*
 * Keeps the first object of each name alive across scene loads. Any later object with the same
 * name destroys itself at once in Awake. Names are kept in a static set, and a name is freed when
 * its original object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
 
 

public class MakeSingleton : MonoBehaviour
{
	// For preventing the singleton from removing itself if its a duplicate,
	// in which case there's already another singleton with the same name in the list,
	// but its a different object.
	bool _RemoveFromList = true;
	
	// Singletons loaded from the base game.
	public static HashSet<string> _LoadedSingletons = new HashSet<string>();

	void Awake ()
	{
		if(!_LoadedSingletons.Contains( gameObject.name ))
		{
			DontDestroyOnLoad( gameObject );
			_LoadedSingletons.Add( gameObject.name );
		}
		else
		{
			// A duplicate must not free the name, because the original still holds it.
			_RemoveFromList = false;
			DestroyImmediate( gameObject );
		}
	}
	
	// Called on destroy, but it doesn't always let us know if we were destroyed via an OnLevelWasLoaded()
	// In that instance it promises this is only called "very shortly" after the object actually dies.
	void OnDestroy()
	{
		if(_RemoveFromList)
		{
			_LoadedSingletons.Remove( gameObject.name );
		}
	}
}
