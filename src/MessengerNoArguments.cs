/*
 * Zero-argument counterpart of the generic messenger classes, keyed and dispatched through the
 * same MessengerInternal registry. Broadcasting a name here while the object listens under that
 * name with a typed callback throws a signature exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger {
	public static void AddListener( GameObject GameObject, string EventName, Callback Handler ){
		// Same hashed-name key as the generic classes, so a plain Callback and a typed callback
		// under one name on one object map to the same key.
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerAdding ( Key, Handler );
	}
	
	public static void RemoveListener( GameObject GameObject, string EventName, Callback Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerRemoving ( Key, Handler );
	}
	
	// Broadcast an event to a specific gameobject.
	// If this gameobject has no listeners for this event, the function returns false.
	// Otherwise the delegate is invoked and the function returns true.
	// If the listeners have incorrect signatures for this event, we will throw an error.
	
	public static bool Broadcast( GameObject GameObject, string EventName, bool ignoreChildren ){
		bool Result = false;
		MessengerInternal.GameObjectEvents Events;
		Delegate del;
		if( MessengerInternal.s_EventRegistry.TryGetValue( GameObject, out Events ) &&
		    Events.map.TryGetValue( EventName.GetHashCode(), out del ) ){
			var Cb = del as Callback;
			if( Cb != null ){
				Cb();

				Result = true;
			}
			else{
				throw new Exception( string.Format ( "Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventName ) );
			}
		}
		
		// Unlike the generic classes, a null GameObject skips the child walk instead of reaching
		// for its transform.
		if (null != GameObject && !ignoreChildren) {
			Transform t = GameObject.transform;
			int i;
			
			for(i=0;i<t.childCount;i++){
				// Children are broadcast through the two-argument overload, so each one always
				// includes its own descendants, whatever flag the top call used.
				Broadcast( t.GetChild(i).gameObject, EventName );
			}
		}
		
		return Result;
	}
	
	public static bool Broadcast( GameObject GameObject, string EventName ) {
		return Broadcast( GameObject, EventName, false );
	}
	
	// Broadcast an event to all gameobjects that may have this event registered.
	// If at least one object had this event registered, the function will return true.
	// If no objects had this event registered, the function will return false.
	// If the listeners have incorrect signatures for this event, we will throw an error.
	
	public static bool BroadcastToAllListeners( string EventName ){
		bool Result = false;
		
		Delegate[] Delegates = null;
		int DelegateCount = MessengerInternal.OnBroadcastToAll ( EventName, ref Delegates );
		// True whenever an array came back, even if DelegateCount is zero; the hard cast below
		// throws InvalidCastException for any listener registered with arguments.
		if( Delegates != null ){
			int i;
			for(i=0; i<DelegateCount; i++){
				((Callback) Delegates[i])();
			}
			Result = true;
		}
		
		return Result;
	}
}
