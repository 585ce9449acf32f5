/*
 * Removes its object destroyTime seconds after Start or PoolAwake, handing pooled objects to
 * GameObjectPoolManager and destroying others outright.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {

	public float destroyTime = 1f;
	
	private void Start () {
		QueueDestroy();
	}
	
	private void PoolAwake () {
		QueueDestroy();
	}
	
	private void QueueDestroy () {
		if (gameObject.GetComponent<GameObjectPoolManaged>() != null) {
            GameObjectPoolManager.Destroy(gameObject, destroyTime, true);
		}
		else {
			Destroy(gameObject, destroyTime);
		}
	}
}
