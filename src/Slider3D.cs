/*
 * Shows a bar whose x scale follows sliderValue as a fraction of its starting scale. Start records
 * that scale and hides both slider and frame until Activate is called.
 */
using UnityEngine;

public class Slider3D : MonoBehaviour {

	public Transform sliderTransform;
	public Transform frameTransform;

	private Vector3 initialScale;

	public bool enabled = false;

	public float sliderValue = 1.0f;
	private float previousSliderValue = 1.0f;
	// Use this for initialization
	void Start () {
		if(sliderTransform) {
			initialScale = sliderTransform.localScale;
		}

		previousSliderValue = sliderValue;

		Deactivate();
	}

	public void Activate() {
		sliderTransform.gameObject.SetActive(true);
		frameTransform.gameObject.SetActive(true);

		enabled = true;
	}

	public void Deactivate() {
		sliderTransform.gameObject.SetActive(false);
		frameTransform.gameObject.SetActive(false);

		enabled = false;
	}

	void Update () {
		// Rescales only when the value changes: an initial x of 2 and a value of 0.5 give x 1.
		if(previousSliderValue != sliderValue) {
			sliderTransform.localScale = new Vector3(initialScale.x * sliderValue, initialScale.y, initialScale.z);
			previousSliderValue = sliderValue;
		}
	}
}
