/*
 * The registry shared by every Messenger class: for each GameObject, one delegate per event name
 * hash, with every callback added under that key combined into it. A key holds one signature only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MessengerInternal {
	public class GameObjectEvents {
		public Dictionary<int, Delegate> map = new Dictionary<int, Delegate>();
	}
	
	public static Dictionary<GameObject, GameObjectEvents> s_EventRegistry = new Dictionary<GameObject, GameObjectEvents>();
	
	public static void OnListenerAdding( KeyValuePair<GameObject, int> Key, Delegate Handler ){
		GameObjectEvents Events;
		Delegate del = null;
		if( s_EventRegistry.TryGetValue( Key.Key, out Events ) ){
			if( Events.map.TryGetValue( Key.Value, out del ) && del.GetType() != Handler.GetType() ){
				throw new Exception( string.Format ( "Adding a listener on {0} with signature {1}, but its listeners have signature {2}.", Key.Key.name, Handler.GetType(), del.GetType() ) );
			}
		}
		else{
			Events = new GameObjectEvents();
			s_EventRegistry.Add( Key.Key, Events );
		}
		Events.map[Key.Value] = Delegate.Combine( del, Handler );
	}
	
	public static void OnListenerRemoving( KeyValuePair<GameObject, int> Key, Delegate Handler ){
		GameObjectEvents Events;
		Delegate del;
		if( s_EventRegistry.TryGetValue( Key.Key, out Events ) && Events.map.TryGetValue( Key.Value, out del ) ){
			del = Delegate.Remove( del, Handler );
			if( del != null ){
				Events.map[Key.Value] = del;
			}
			else{
				Events.map.Remove( Key.Value );
				if( Events.map.Count == 0 ){
					s_EventRegistry.Remove( Key.Key );
				}
			}
		}
	}
	
	/// <summary>
	/// Copies every object's delegate for the name into a new array, so listeners may come and go
	/// while the caller invokes them. Delegates stays null when nothing listens.
	/// </summary>
	public static int OnBroadcastToAll( string EventName, ref Delegate[] Delegates ){
		int Hash = EventName.GetHashCode();
		var Found = new List<Delegate>();
		Delegate del;
		foreach( GameObjectEvents Events in s_EventRegistry.Values ){
			if( Events.map.TryGetValue( Hash, out del ) ){
				Found.Add( del );
			}
		}
		if( Found.Count > 0 ){
			Delegates = Found.ToArray();
		}
		return Found.Count;
	}
}
