/*
 * Reuses instances of one prefab instead of creating and destroying them. Fetch takes the oldest
 * idle instance, or makes a new one when none are left, then resets its transform and activates
 * it. Return deactivates an instance and parents it under the holder so a later Fetch can reuse
 * it. Each new instance gets a GameObjectPoolManaged component, which handles the PoolAwake and
 * OnPoolDestroy messages broadcast on fetch and return. Preallocate fills the pool ahead of time.
 */
using System.Collections.Generic;
using UnityEngine;
 
 
public class GameObjectPool
{	
	protected GameObject _prefab;
	/// <summary>
	/// Holds only idle instances. Fetch removes an entry before handing it out, so Count is the
	/// number of idle instances, not the total created.
	/// </summary>
	protected List<GameObject> _objects = new List<GameObject>();
	protected Transform _holder;
	
	public GameObjectPool(GameObject prefab, Transform holder)
	{
		_prefab = prefab;
		_holder = holder;
	}
	
	public int Count{
		get {
			return _objects.Count;
		}
	}
	
	public GameObject Fetch()
	{
		GameObject output = null;
		// An entry Unity has destroyed while it sat in the pool compares equal to null, so it is
		// dropped and the next entry is tried. An empty list always produces a new instance, so
		// the loop ends.
		while(null == output)
		{
			if(_objects.Count == 0)
			{
				// create new item
				output = GameObject.Instantiate(_prefab) as GameObject;
				// New instances get the component that receives the PoolAwake and OnPoolDestroy
				// broadcasts.
				output.AddComponent<GameObjectPoolManaged>();
			}
			else
			{
				// get item from pool
				output = _objects[0];
				_objects.RemoveAt(0);
				
				if(null != output)
				{
					// cleanup
					output.transform.parent = null;
					// A reused instance takes its scale, position and rotation back from the
					// prefab, so nothing carries over from its last use.
					output.transform.localScale = _prefab.transform.localScale;
					output.transform.position = _prefab.transform.position;
					output.transform.rotation = _prefab.transform.rotation;
					
					// enable instance
					output.SetActive(true);
					// Only reused instances get PoolAwake. Fresh ones run their own Awake instead.
					output.BroadcastMessage("PoolAwake", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		return output;
	}
	
	public GameObject Fetch(Vector3 position, Quaternion rotation)
	{
		GameObject output = null;
		while(null == output)
		{
			if(_objects.Count == 0)
			{
				// create new item
				output = GameObject.Instantiate(_prefab, position, rotation) as GameObject;
				output.AddComponent<GameObjectPoolManaged>();
			}
			else
			{
				// get item from pool
				output = _objects[0];
				_objects.RemoveAt(0);
				
				if(null != output)
				{
					// cleanup
					output.transform.parent = null;
					output.transform.localScale = _prefab.transform.localScale;
					output.transform.position = position;
					output.transform.rotation = rotation;
					
					// enable instance
					output.SetActive(true);
					output.BroadcastMessage("PoolAwake", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		return output;
	}
	
	public GameObject Fetch(Transform newTransform)
	{
		GameObject output = null;
		while(null == output)
		{
			if(_objects.Count == 0)
			{
				// create new item
				output = GameObject.Instantiate(_prefab, newTransform.position, newTransform.rotation) as GameObject;
				output.AddComponent<GameObjectPoolManaged>();
			}
			else
			{
				// get item from pool
				output = _objects[0];
				_objects.RemoveAt(0);
				
				if(null != output)
				{
					// match transform
					output.transform.position = newTransform.position;
  					output.transform.rotation = newTransform.rotation;
				}
			}
			
			// Unlike the other overloads, this step runs for new and reused instances alike. Both
			// copy the scale and parent of newTransform.
			if(null != output)
			{
				// cleanup
				output.transform.parent = newTransform.parent;
				output.transform.localScale = newTransform.localScale;
				
				// enable instance
				output.SetActive(true);
				output.BroadcastMessage("PoolAwake", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		return output;
	}
	
	/// <summary>
	/// Only an active instance gets OnPoolDestroy, is deactivated and is parented under the holder.
	/// An inactive one is added to the list as it is.
	/// </summary>
	public void Return(GameObject obj)
	{
		obj.transform.parent = null;
		
		// disable instance
		if(obj.activeInHierarchy)
		{
			obj.BroadcastMessage("OnPoolDestroy", SendMessageOptions.DontRequireReceiver);
			obj.SetActive(false);
			obj.transform.parent = _holder;
		}
		
		// add to pool
		_objects.Add(obj);
	}
	
	/// <summary>
	/// Destroyed entries are dropped first. Then amount is the target number of idle instances, or
	/// an extra count when forceAllocate is set. Example: with 3 idle and amount 5, 2 are created.
	/// With forceAllocate, 5 are created.
	/// </summary>
	public void Preallocate(int amount, bool forceAllocate = false)
	{
		// remove null objects
		List<GameObject> newObjects = new List<GameObject>(_objects.Count);
		foreach(GameObject obj in _objects)
		{
			if(null != obj)
				newObjects.Add(obj);
		}
		if(newObjects.Count != _objects.Count)
		{
			Debug.Log("Removed " + (_objects.Count - newObjects.Count) + " null objects");
			_objects = newObjects;
		}
		
		// calculate amount to allocate
		int newAmount = amount - _objects.Count;
		if(forceAllocate) newAmount = amount;
		if(newAmount > 0)
		{
			// create instances
			List<GameObject> added = new List<GameObject>(newAmount);
			for(int ii = 0; ii < newAmount; ++ii)
			{
				GameObject instance = GameObject.Instantiate(_prefab) as GameObject;
				instance.AddComponent<GameObjectPoolManaged>();
				_objects.Add(instance);
				added.Add(instance);
			}
		
			// disable instance
			foreach(GameObject instance in added)
			{
				// Instances are deactivated only after all of them have been created and listed.
				instance.SetActive(false);
				instance.transform.parent = _holder;
			}
		}
	}
	
}
