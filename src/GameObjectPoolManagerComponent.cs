/*
 * Empties the pool manager's prefab and instance maps whenever the object carrying this component
 * awakes.
 */
using UnityEngine;
 
 

public class GameObjectPoolManagerComponent : MonoBehaviour
{
	void Awake()
	{
		GameObjectPoolManager.ClearPools();
	}
}
