/*
 * Lets the attached game object hand itself back to the shared ObjectPool instance through
 * DestroyAndPool.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour {

	void Awake () {
	}

	public void DestroyAndPool () {
		ObjectPool.instance.PoolObject (gameObject);
	}

	
}
