/*
 * Moves a pooled projectile straight ahead at a constant speed until its range is used up or it
 * touches a trigger. On a trigger it damages the CarHealth two levels up. Both endings return it
 * to ObjectPool.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

	private Transform thisTransform;
	public float speed = 5.0f;
	public float DMG = 10.0f;
	private float distance;
	
	
	public void ActivateBullet(float dist) {
	 	// Sets the remaining range. A reused bullet that skipped this call would keep a range of
	 	// zero or less and go back to the pool on its next frame.
	 	distance = dist;
	}
	
	void Start() {
		thisTransform = transform;	
	}
	
	void Update () {
		
		Vector3 previousPos = transform.position;
		
		//move the object with a constant velocity
		Vector3 newPosition = previousPos + transform.forward * (Time.deltaTime * speed);
		
		//determine how much ground the object has covered and reduce the remaining distance
		float covered = (newPosition - previousPos).magnitude; 
	    // Example: speed 5 and a 0.02 s frame cover 0.1 units, so a range of 10 lasts about 100
	    // frames.
	    distance -= covered;
		
		transform.position = newPosition;
	    
    	if (distance <= 0f) {
	    	//the object has travelled it's maximum distance; destroy it
    		Kill();
    	}
    	
	}
	
	void Kill() {
		ObjectPool.instance.PoolObject(gameObject);
	}
	
	
	void OnTriggerEnter(Collider other) {
		
		// The collider must sit two levels below the car root; both parent lookups need those
		// parents to exist.
		CarHealth car = other.transform.parent.transform.parent.gameObject.GetComponent<CarHealth>();
		if (car != null) {
			// The hit passes the bullet's position and the reverse of its flight direction.
			car.Hit(DMG, transform.position, -transform.forward);
		}
		// The bullet goes back to the pool on any trigger, whether or not a car was found.
		Kill();
	}
}
