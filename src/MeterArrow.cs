/*
 * Turns a speed value into a needle rotation about z.
 */
using UnityEngine;

public class MeterArrow : MonoBehaviour {

	public float maxIndicationValue = 220.0f;

	void Start () {

	}

	public void SetSpeed(float speed) {
		if(speed < 0) {
			speed = 0;
		}

		if(speed > maxIndicationValue) {
			speed = maxIndicationValue;
		}

		// The angle is 140 minus the clamped speed: 100 gives 40 degrees, and 220 gives -80.
		transform.localEulerAngles = new Vector3(0, 0, 140 - speed);
	}
}
