/*
 * Fills three NGUI bars with the selected car's acceleration, speed and handling. Base values come
 * from the prefab's SimpleVehicle. SimpleVehicle.getAffectedParameterValue then applies saved
 * upgrades using index 0 (acceleration), 1 (speed) or 2 (handling), and each result is scaled
 * against a best value, handling between its best and worst values. Shop items call
 * UpdateInfoForParam with the same index after changing an upgrade, so only that bar is redrawn.
 */
using UnityEngine;

public class MenuBarsController : MonoBehaviour {
	public UISlider accelerationSlider;
	public UISlider speedSlider;
	public UISlider handlingSlider;
	
	public GameObject currentCarPrefab;
	
	int basicSpeed = 0;
	int basicAccell = 0;
	int basicHandling= 0;
	
	public int bestSpeed = 400; // best value
	public int bestTorque = 420; // best value
	public int bestHandling = 70; // best value
	public int worstHandling = 200; // real worst value

	// Use this for initialization
	void Start () {
		GetBasicCarParams();
		UpdateSpeed();
		UpdateHandling();
		UpdateAcceleration();
	}

	void GetBasicCarParams() {
		SimpleVehicle vehicle = currentCarPrefab.GetComponent<SimpleVehicle>();
		// The speed bar's base comes from dragCoeff, truncated to an int.
		basicSpeed = (int)vehicle.dragCoeff;
		basicAccell = (int)vehicle.EngineTorque;
		basicHandling = (int)vehicle.mobileStearingCoeff;
	}

	public void UpdateInfoForParam(int effectIndex) {
		switch(effectIndex) {
		case 0:
			UpdateAcceleration();
			break;
		case 1:
			UpdateSpeed();
			break;
		case 2:
			UpdateHandling();
			break;
		}
	}

	void UpdateSpeed() {
		int currentSpeed = SimpleVehicle.getAffectedParameterValue(1, basicSpeed);
		UpdateSliderDataStraight(speedSlider, currentSpeed, bestSpeed);
	}

	void UpdateAcceleration() {
		int currentAcceleration = SimpleVehicle.getAffectedParameterValue(0, basicAccell);
		UpdateSliderDataStraight(accelerationSlider, currentAcceleration, bestTorque);
	}

	void UpdateHandling() {
		int currentHendling = SimpleVehicle.getAffectedParameterValue(2, basicHandling);
		UpdateSliderDataReversed(handlingSlider, currentHendling, bestHandling, worstHandling);
	}

	/// <summary>
	/// Clamps the value to the range 1 to best, then divides by best; 300 with best 400 gives 0.75.
	/// </summary>
	void UpdateSliderDataStraight(UISlider slider, int currentValue, int bestValue) {
		if(currentValue>bestValue) {
			currentValue = bestValue;
		}
		if(currentValue<1) {
			currentValue=1;
		}
		float c = currentValue*(100.0f/bestValue);
		c=c/100.0f;
		slider.sliderValue = c;
	}

	/// <summary>
	/// Maps best to 0 and worst to 1. Handling 135 with best 70 and worst 200 gives 65/130 = 0.5.
	/// The delta floor of 1 avoids dividing by zero when best meets worst.
	/// </summary>
	void UpdateSliderDataReversed(UISlider slider, int currentValue, int bestValue, int worstValue) {
		if(currentValue>worstValue) {
			currentValue = worstValue;
		}
		if(currentValue<bestValue) {
			currentValue = bestValue;
		}
		float delta = worstValue-bestValue;
		if(delta<1) {
			delta = 1;
		}
		float delta2 = currentValue-bestValue;
		float c=delta2/(delta/100.0f);
		c=c/100.0f;
		slider.sliderValue = c;
	}
}
