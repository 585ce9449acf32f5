/*
 * Static front end for the pools, with one GameObjectPool per prefab. Instantiate fetches from the
 * prefab's pool and records which pool the instance came from. Destroy uses that record to return
 * the instance, or destroys an unknown object outright. Pools share a holder transform on a
 * manager object that is created lazily and kept across scene loads. That object also runs the
 * coroutines for delayed Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPoolManager : MonoBehaviour
{
	protected static Dictionary<GameObject, GameObjectPool> _poolsByPrefab = new Dictionary<GameObject, GameObjectPool>();
	/// <summary>
	/// Holds only instances currently in use. An entry is removed when the instance goes back to
	/// its pool.
	/// </summary>
	protected static Dictionary<GameObject, GameObjectPool> _poolsByInstance = new Dictionary<GameObject, GameObjectPool>();
	
	protected static GameObjectPoolManager _instance = null;
	protected static float _lastDebugOutput = 0f;
	
	/// <summary>
	/// Created the first time it is needed and marked DontDestroyOnLoad, so the shared holder and
	/// its coroutines survive scene changes.
	/// </summary>
	protected static GameObjectPoolManager Instance{
		get
		{
			if(_instance == null)
			{
				GameObject createdGO = new GameObject("GameObjectPoolManagerInstance");
				DontDestroyOnLoad(createdGO);
				_instance = createdGO.AddComponent<GameObjectPoolManager>();
			}
			return _instance;
		}
	}
	
	public static void ClearPools()
	{
		// Idle instances wait under the holder; they go with the pools that list them.
		if(null != _instance)
		{
			for(int ii = _instance.transform.childCount - 1; ii >= 0; --ii)
				GameObject.Destroy(_instance.transform.GetChild(ii).gameObject);
		}
		_poolsByPrefab.Clear();
		_poolsByInstance.Clear();
	}
	
	public static void Preallocate(GameObject prefab, int count, bool forceAllocate = false)
	{
		GameObjectPool pool = GetPoolByPrefab(prefab);
		pool.Preallocate(count, forceAllocate);
	}
	
	public static void OutputStats()
	{
	}
	
	public static GameObject Instantiate(GameObject prefab)
	{
		GameObjectPool pool = GetPoolByPrefab(prefab);
		GameObject instance = pool.Fetch();
		// The instance is recorded so a later Destroy can find the pool it came from.
		_poolsByInstance.Add(instance, pool);
		OutputStats();
		return instance;
	}
	
	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObjectPool pool = GetPoolByPrefab(prefab);
		GameObject instance = pool.Fetch(position, rotation);
		_poolsByInstance.Add(instance, pool);
		OutputStats();
		return instance;
	}
	
	public static GameObject Instantiate(GameObject prefab, Transform newTransform)
	{
		GameObjectPool pool = GetPoolByPrefab(prefab);
		GameObject instance = pool.Fetch(newTransform);
		_poolsByInstance.Add(instance, pool);
		OutputStats();
		return instance;
	}
	
	public static void Destroy(GameObject instance, bool DestroyIfNotFound = true)
	{
		GameObjectPool pool = null;
		
		// An instance that is not in the map, because it never came from a pool or was already
		// returned, is destroyed outright unless DestroyIfNotFound is false.
		if(_poolsByInstance.TryGetValue(instance, out pool))
		{
			pool.Return(instance);
			_poolsByInstance.Remove(instance);
		}
		else if(DestroyIfNotFound)
		{
			GameObject.Destroy(instance);
		}
		
		OutputStats();
	}
	
	public static void DestroyObject(GameObject instance)
	{
		Destroy(instance, true);
	}
	
	public static void Destroy(GameObject instance, float delay, bool DestroyIfNotFound = true)
	{
		// Starting a coroutine by name allows a single argument, so the three values are packed
		// into an array and unpacked in the same order.
		Instance.StartCoroutine("DelayedDestroy", new object[] {instance, delay, DestroyIfNotFound});
	}
	
	IEnumerator DelayedDestroy(object[] prms)
	{
		GameObject instance = (GameObject)prms[0];
		float delay = (float)prms[1];
		bool DestroyIfNotFound = (bool)prms[2];
		GameObjectPoolManaged managed = instance.GetComponent<GameObjectPoolManaged>();
		int returns = null == managed ? 0 : managed.Returns;
		yield return new WaitForSeconds(delay);
		
		// Skips the destroy if the object has already been destroyed or returned to its pool
		// during the wait.
		if(null != instance && (null == managed || managed.Returns == returns))
		{
			Destroy(instance, DestroyIfNotFound);
		}
	}
	
	protected static GameObjectPool GetPoolByPrefab(GameObject prefab)
	{
		GameObjectPool pool = null;
		
		if(_poolsByPrefab.TryGetValue(prefab, out pool))
		{
			return pool;
		}
		
		// The holder for every pool is the manager's own transform.
		pool = new GameObjectPool(prefab, Instance.transform);
		_poolsByPrefab.Add(prefab, pool);
		
		return pool;
	}
}
