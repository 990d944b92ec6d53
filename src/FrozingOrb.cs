/*
 * Projectile that flies straight along its forward axis, freezes whatever it hits and retires
 * itself after lifeTime seconds. Update advances the timer and the position, KillObject asks an
 * ancestor to pool the orb, and Activate resets the timer and alive flag so a pooled orb can fly
 * again.
 */
using UnityEngine;

public class FrozingOrb : MonoBehaviour {
	public float freezeTime = 6.0f;
	public float lifeTime = 10.0f;
	private float lifeTimer = 0.0f;

	public float speed = 50.1f;

	private bool isObjectAlive = true;

	public int parentID = -1;

	public void Activate() {
		lifeTimer = 0;
		isObjectAlive = true;
	}

	void Update () {
		lifeTimer += Time.deltaTime;
		if(lifeTimer > lifeTime) {
			KillObject();
		}
		transform.position += transform.forward * speed * Time.deltaTime;
	}

	void OnTriggerEnter(Collider other) {
		Transform parentTransform = other.transform.parent;
		GameObject parentObject = parentTransform != null ? parentTransform.gameObject : null;
		if(parentObject != null) {
			// Skip the shooter itself, whose GameObject instance ID is kept in parentID.
			if(parentObject.gameObject.GetInstanceID() == parentID) {
				return;
			}
			other.gameObject.SendMessageUpwards("FreezeForSeconds",
			                                       freezeTime,
			                                       SendMessageOptions.DontRequireReceiver);
		}
	}


	void KillObject() {
		// Guard so the pooling message goes out only once per activation, even though Update keeps
		// calling this after the timeout.
		if(!isObjectAlive) {
			return;
		}

		isObjectAlive = false;

		gameObject.SendMessageUpwards("DestroyAndPool", SendMessageOptions.DontRequireReceiver);
	}
}
