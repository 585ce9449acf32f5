/*
 * Per-GameObject and global event dispatch for callbacks taking one to six by-reference arguments,
 * with one static generic class per argument count and all of them sharing the registry behind
 * MessengerInternal. AddListener and RemoveListener build a key from the object and the event name
 * and hand the callback to MessengerInternal. Broadcast looks that key up in s_EventRegistry,
 * invokes the stored delegate, then repeats on every descendant in the transform hierarchy.
 * BroadcastToAllListeners invokes every delegate MessengerInternal returns for the name, on any
 * object. Arguments travel by reference, so each listener sees and can overwrite what earlier ones
 * wrote, which lets a broadcaster gather a total in its own variable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger<Type1>{
	public static void AddListener( GameObject GameObject, string EventName, Callback<Type1> Handler ){
		// Events are keyed by the hash of their name, not the string itself, so two names with
		// equal hash codes address the same entry; every add, remove and broadcast must hash the
		// name the same way to meet.
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerAdding ( Key, Handler );
	}
	
	/// <summary>
	/// Removal builds its key exactly as AddListener does, so the object, the name hash and the
	/// callback must all match the ones used when adding.
	/// </summary>
	public static void RemoveListener( GameObject GameObject, string EventName, Callback<Type1> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerRemoving ( Key, Handler );
	}
	
	/// <summary>
	/// Shorthand that walks all children, the same as passing IgnoreChildren as false.
	/// </summary>
	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1 ){
		return Broadcast ( GameObject, EventName, ref Argument1, false );
	}
	
	/// <summary>
	/// The returned flag reflects only this object's own listener; the recursive calls on children
	/// discard their results, so a hit that exists only on a descendant still returns false.
	/// </summary>
	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1, bool IgnoreChildren ){
		bool Result = false;
		MessengerInternal.GameObjectEvents Events;
		Delegate del;
		// Both lookups must succeed: an object with no registry entry, or with entries but none
		// for this name, is skipped without error, and its children are still visited.
		if( MessengerInternal.s_EventRegistry.TryGetValue( GameObject, out Events ) &&
		    Events.map.TryGetValue( EventName.GetHashCode(), out del ) ){
			// The stored Delegate is tested with as, so a listener registered under a different
			// arity or different argument types yields null and falls through to the throw below.
			var Cb = del as Callback<Type1>;
			if( Cb != null ){
				Cb( ref Argument1 );
				Result = true;
			}
			else{
				// The throw aborts the whole recursive walk, so this object's children and any
				// later siblings are never reached.
				throw new Exception( string.Format ( "Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventName ) );
			}
		}
			
		if( !IgnoreChildren ){
			Transform t = GameObject.transform;
			int i;
			for(i=0;i<t.childCount;i++){
				// Each child is broadcast with the default flag, so the walk is depth-first over
				// the whole subtree, and every listener along the way reads and writes the same
				// referenced argument.
				Broadcast( t.GetChild(i).gameObject, EventName, ref Argument1 );
			}
		}
		
		return Result;
	}
	
	/// <summary>
	/// Ignores the hierarchy: every listener registered under this name on any object is called, in
	/// the order of the array MessengerInternal supplies.
	/// </summary>
	public static bool BroadcastToAllListeners( string EventName, ref Type1 Argument1 ){
		bool Result = false;
		
		Delegate[] Delegates = null;
		// OnBroadcastToAll fills Delegates and returns a count; only the first DelegateCount
		// entries are invoked, so any slots beyond that count are ignored.
		int DelegateCount = MessengerInternal.OnBroadcastToAll(EventName, ref Delegates);
		if( Delegates != null ){
			int i;
			// This is a hard cast rather than as, so a listener registered with a different
			// signature throws InvalidCastException here instead of the descriptive exception that
			// Broadcast throws.
			for(i=0; i<DelegateCount; i++){
				((Callback<Type1>)Delegates[i])( ref Argument1 );
			}
			// True whenever an array came back, even if DelegateCount was zero; false only when
			// Delegates stays null.
			Result = true;
		}
		
		return Result;
	}
	
}

/// <summary>
/// Two-argument variant with the same key, lookup, recursion and return rules as the one-argument
/// class; both values are passed by reference, in order, to every listener.
/// </summary>
public static class Messenger<Type1, Type2>{
	public static void AddListener( GameObject GameObject, string EventName, Callback<Type1, Type2> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerAdding ( Key, Handler );
	}
	
	public static void RemoveListener( GameObject GameObject, string EventName, Callback<Type1, Type2> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerRemoving ( Key, Handler );
	}

	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2 ){
		return Broadcast ( GameObject, EventName, ref Argument1, ref Argument2, false );
	}
	
	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, bool IgnoreChildren ){
		bool Result = false;
		MessengerInternal.GameObjectEvents Events;
		Delegate del;
		if( MessengerInternal.s_EventRegistry.TryGetValue( GameObject, out Events ) &&
		    Events.map.TryGetValue( EventName.GetHashCode(), out del ) ){
			var Cb = del as Callback<Type1, Type2>;
			if( Cb != null ){
				Cb( ref Argument1, ref Argument2 );
				Result = true;
			}
			else{
				throw new Exception( string.Format ( "Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventName ) );
			}
		}
		
		if( !IgnoreChildren ){
			Transform t = GameObject.transform;
			int i;
			for(i=0;i<t.childCount;i++){
				Broadcast( t.GetChild(i).gameObject, EventName, ref Argument1, ref Argument2 );
			}
		}
		
		return Result;
	}
	
	public static bool BroadcastToAllListeners( string EventName, ref Type1 Argument1, ref Type2 Argument2 ){
		bool Result = false;
		
		Delegate[] Delegates = null;
		int DelegateCount = MessengerInternal.OnBroadcastToAll(EventName, ref Delegates);
		if( Delegates != null ){
			int i;
			for(i=0; i<DelegateCount; i++){
				((Callback<Type1, Type2>)Delegates[i])( ref Argument1, ref Argument2 );
			}
			Result = true;
		}
		
		return Result;
	}
}

/// <summary>
/// Three-argument variant. Here the child-skipping flag is an optional parameter defaulting to
/// false instead of a separate overload, so omitting it walks the whole subtree.
/// </summary>
public static class Messenger<Type1, Type2, Type3>{
	public static void AddListener( GameObject GameObject, string EventName, Callback<Type1, Type2, Type3> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerAdding ( Key, Handler );
	}
	
	public static void RemoveListener( GameObject GameObject, string EventName, Callback<Type1, Type2, Type3> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerRemoving ( Key, Handler );
	}

	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, bool ignoreChildren = false ){
		bool Result = false;
		MessengerInternal.GameObjectEvents Events;
		Delegate del;
		if( MessengerInternal.s_EventRegistry.TryGetValue( GameObject, out Events ) &&
		    Events.map.TryGetValue( EventName.GetHashCode(), out del ) ){
			var Cb = del as Callback<Type1, Type2, Type3>;
			if( Cb != null ){
				Cb( ref Argument1, ref Argument2, ref Argument3 );
				Result = true;
			}
			else{
				throw new Exception( string.Format ( "Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventName ) );
			}
		}
		
		if( !ignoreChildren ){
			Transform t = GameObject.transform;
			int i;
			for(i=0;i<t.childCount;i++){
				Broadcast( t.GetChild(i).gameObject, EventName, ref Argument1, ref Argument2, ref Argument3);
			}
		}
		
		return Result;
	}
	
	public static bool BroadcastToAllListeners( string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3 ){
		bool Result = false;
		
		Delegate[] Delegates = null;
		int DelegateCount = MessengerInternal.OnBroadcastToAll(EventName, ref Delegates);
		if( Delegates != null ){
			int i;
			for(i=0; i<DelegateCount; i++){
				((Callback<Type1, Type2, Type3>)Delegates[i])( ref Argument1, ref Argument2, ref Argument3 );
			}
			Result = true;
		}
		
		return Result;
	}
}

/// <summary>
/// Four-argument variant, which takes ignoreChildren as an optional trailing parameter like the
/// three-argument class.
/// </summary>
public static class Messenger<Type1, Type2, Type3, Type4>{
	public static void AddListener( GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerAdding ( Key, Handler );
	}
	
	public static void RemoveListener( GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerRemoving ( Key, Handler );
	}

	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, bool ignoreChildren = false ){
		bool Result = false;
		MessengerInternal.GameObjectEvents Events;
		Delegate del;
		if( MessengerInternal.s_EventRegistry.TryGetValue( GameObject, out Events ) &&
		    Events.map.TryGetValue( EventName.GetHashCode(), out del ) ){
			var Cb = del as Callback<Type1, Type2, Type3, Type4>;
			if( Cb != null ){
				Cb( ref Argument1, ref Argument2, ref Argument3, ref Argument4 );
				Result = true;
			}
			else{
				throw new Exception( string.Format ( "Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventName ) );
			}
		}
			
		if( !ignoreChildren ){
			Transform t = GameObject.transform;
			int i;
			for(i=0;i<t.childCount;i++){
				Broadcast( t.GetChild(i).gameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4 );
			}
		}
		
		return Result;
	}
	
	public static bool BroadcastToAllListeners( string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4 ){
		bool Result = false;
		
		Delegate[] Delegates = null;
		int DelegateCount = MessengerInternal.OnBroadcastToAll(EventName, ref Delegates);
		if( Delegates != null ){
			int i;
			for(i=0; i<DelegateCount; i++){
				((Callback<Type1, Type2, Type3, Type4>)Delegates[i])( ref Argument1, ref Argument2, ref Argument3, ref Argument4 );
			}
			Result = true;
		}
		
		return Result;
	}
}

/// <summary>
/// Five-argument variant; its Broadcast also takes ignoreChildren as an optional trailing parameter
/// defaulting to false.
/// </summary>
public static class Messenger<Type1, Type2, Type3, Type4, Type5>{
	public static void AddListener( GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4, Type5> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerAdding ( Key, Handler );
	}
	
	public static void RemoveListener( GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4, Type5> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerRemoving ( Key, Handler );
	}
	
	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5, bool ignoreChildren = false ){
		bool Result = false;
		MessengerInternal.GameObjectEvents Events;
		Delegate del;
		if( MessengerInternal.s_EventRegistry.TryGetValue( GameObject, out Events ) &&
		    Events.map.TryGetValue( EventName.GetHashCode(), out del ) ){
			var Cb = del as Callback<Type1, Type2, Type3, Type4, Type5>;
			if( Cb != null ){
				Cb( ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5 );
				Result = true;
			}
			else{
				throw new Exception( string.Format ( "Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventName ) );
			}
		}
		
		if( !ignoreChildren ){
			Transform t = GameObject.transform;
			int i;
			for(i=0;i<t.childCount;i++){
				Broadcast( t.GetChild(i).gameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5);
			}
		}
		
		return Result;
	}
	
	public static bool BroadcastToAllListeners( string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5 ){
		bool Result = false;
		
		Delegate[] Delegates = null;
		int DelegateCount = MessengerInternal.OnBroadcastToAll(EventName, ref Delegates);
		if( Delegates != null ){
			int i;
			for(i=0; i<DelegateCount; i++){
				((Callback<Type1, Type2, Type3, Type4, Type5>)Delegates[i])( ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5 );
			}
			Result = true;
		}
		
		return Result;
	}
}

/// <summary>
/// Six-argument variant; unlike the three- to five-argument classes, it makes ignoreChildren
/// required and supplies a separate overload that passes false.
/// </summary>
public static class Messenger<Type1, Type2, Type3, Type4, Type5, Type6>{
	public static void AddListener( GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4, Type5, Type6> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerAdding ( Key, Handler );
	}
	
	public static void RemoveListener( GameObject GameObject, string EventName, Callback<Type1, Type2, Type3, Type4, Type5, Type6> Handler ){
		var Key = new KeyValuePair<GameObject, int>( GameObject, EventName.GetHashCode() );
		MessengerInternal.OnListenerRemoving ( Key, Handler );
	}
	
	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5, ref Type6 Argument6, bool ignoreChildren ){
		bool Result = false;
		MessengerInternal.GameObjectEvents Events;
		Delegate del;
		if( MessengerInternal.s_EventRegistry.TryGetValue( GameObject, out Events ) &&
		    Events.map.TryGetValue( EventName.GetHashCode(), out del ) ){
			var Cb = del as Callback<Type1, Type2, Type3, Type4, Type5, Type6>;
			if( Cb != null ){
				Cb( ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5, ref Argument6 );
				Result = true;
			}
			else{
				throw new Exception( string.Format ( "Broadcasting message {0} but listeners have a different signature than the broadcaster.", EventName ) );
			}
		}
		
		if( !ignoreChildren ){
			Transform t = GameObject.transform;
			int i;
			for(i=0;i<t.childCount;i++){
				Broadcast( t.GetChild(i).gameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5, ref Argument6);
			}
		}
		
		return Result;
	}
	
	/// <summary>
	/// Overload without the flag, used by the child loop above; it forwards false, so descendants
	/// are always included.
	/// </summary>
	public static bool Broadcast( GameObject GameObject, string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5, ref Type6 Argument6 ){
		return Broadcast( GameObject, EventName, ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5, ref Argument6, false );
	}
	
	public static bool BroadcastToAllListeners( string EventName, ref Type1 Argument1, ref Type2 Argument2, ref Type3 Argument3, ref Type4 Argument4, ref Type5 Argument5, ref Type6 Argument6 ){
		bool Result = false;
		
		Delegate[] Delegates = null;
		int DelegateCount = MessengerInternal.OnBroadcastToAll(EventName, ref Delegates);
		// As with the other arities, the result is true whenever MessengerInternal returned an
		// array, regardless of how many delegates it held.
		if( Delegates != null ){
			int i;
			for(i=0; i<DelegateCount; i++){
				((Callback<Type1, Type2, Type3, Type4, Type5, Type6>)Delegates[i])( ref Argument1, ref Argument2, ref Argument3, ref Argument4, ref Argument5, ref Argument6 );
			}
			Result = true;
		}
		
		return Result;
	}
}
