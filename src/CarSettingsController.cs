/*
 * Gives a car-tuning screen with sliders for steering, drag, torque, angular drag, centre of mass,
 * side force and torque force. CarHaveStarted copies the vehicle's current values onto each slider
 * and label, then sets carStarted. Until then, every slider handler returns at once, so the
 * initial slider positions cannot overwrite the car's settings. Afterwards, each handler maps the
 * slider's 0 to 1 value into its min/max range, writes it to the vehicle or rigidbody, and
 * refreshes the matching label.
 */
using UnityEngine;

public class CarSettingsController : MonoBehaviour
{
	/// <summary>
	/// This must be called after the vehicle has its starting values, and before any slider change
	/// is meant to take effect.
	/// </summary>
	public void CarHaveStarted()
	{
		this.SetSliderProgress(this.sliderTurn, this.vehicle.mobileStearingCoeff, this.turnMin, this.turnMax);
		this.UpdateLabel(this.labelTurn, this.vehicle.mobileStearingCoeff);
		this.SetSliderProgress(this.sliderAngle, this.vehicle.maxStearingAngle, this.angleMin, this.angleMax);
		this.UpdateLabel(this.labelAngle, this.vehicle.maxStearingAngle);
		this.SetSliderProgress(this.sliderDrag, this.vehicle.dragCoeff, this.dragMin, this.dragMax);
		this.UpdateLabel(this.labelDrag, this.vehicle.dragCoeff);
		this.SetSliderProgress(this.sliderTorque, this.vehicle.torqueLowerByStearingCoeff, this.torqueMin, this.torqueMax);
		this.UpdateLabel(this.labelTorque, this.vehicle.torqueLowerByStearingCoeff);
		this.SetSliderProgress(this.sliderAngular, this.vehicleRigidBody.angularDrag, this.angularMin, this.angularMax);
		this.UpdateLabel(this.labelAngular, this.vehicleRigidBody.angularDrag);
		// The centre-of-mass Z is shifted by +2 so that -2..2 fits the 0..4 slider range. For
		// example, z = 0 is shown as 2/4 = 0.5.
		this.SetSliderProgress(this.sliderMassZ, this.vehicleRigidBody.centerOfMass.z + 2f, this.massZMin, this.massZrMax);
		this.UpdateLabel(this.labelMassZ, this.vehicleRigidBody.centerOfMass.z);
		this.SetSliderProgress(this.sliderTurnCoeff, this.vehicle.fakeTurnCoeff, this.turnCoeffMin, this.turnCoeffMax);
		this.UpdateLabel(this.labelTurnCoeff, this.vehicle.fakeTurnCoeff);
		this.SetSliderProgress(this.sliderSideForce, this.vehicle.sideForce, this.SideForcefMin, this.SideForceMax);
		this.UpdateLabel(this.labelSideForce, this.vehicle.sideForce);
		this.SetSliderProgress(this.sliderTorqueForce, this.vehicle.torqueForce, this.TorqueForcefMin, this.TorqueForceMax);
		this.UpdateLabel(this.labelTorqueForce, this.vehicle.torqueForce);
		// Setting this flag last keeps the handlers inert while the sliders above are being
		// positioned.
		this.carStarted = true;
	}

	public void OnTorqueCoeffSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		this.vehicle.torqueForce = this.SliderToValue(val, this.TorqueForcefMin, this.TorqueForceMax);
		this.UpdateLabel(this.labelTorqueForce, this.vehicle.torqueForce);
	}

	public void OnSideForceSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		this.vehicle.sideForce = this.SliderToValue(val, this.SideForcefMin, this.SideForceMax);
		this.UpdateLabel(this.labelSideForce, this.vehicle.sideForce);
	}

	public void OnTurnCoeffSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		this.vehicle.fakeTurnCoeff = this.SliderToValue(val, this.turnCoeffMin, this.turnCoeffMax);
		this.UpdateLabel(this.labelTurnCoeff, this.vehicle.fakeTurnCoeff);
	}

	public void OnMassOffsetSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		// This undoes the +2 offset used in CarHaveStarted. A slider at 0.5 gives 0 + 4 × 0.5 = 2,
		// then 2 - 2 = 0, so x and y of the centre of mass are kept.
		this.vehicleRigidBody.centerOfMass = new Vector3(this.vehicleRigidBody.centerOfMass.x, this.vehicleRigidBody.centerOfMass.y, this.SliderToValue(val, this.massZMin, this.massZrMax) - 2f);
		this.UpdateLabel(this.labelMassZ, this.vehicleRigidBody.centerOfMass.z);
	}

	public void OnAngularSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		this.vehicleRigidBody.angularDrag = this.SliderToValue(val, this.angularMin, this.angularMax);
		this.UpdateLabel(this.labelAngular, this.vehicleRigidBody.angularDrag);
	}

	public void OnTorqueSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		this.vehicle.torqueLowerByStearingCoeff = this.SliderToValue(val, this.torqueMin, this.torqueMax);
		this.UpdateLabel(this.labelTorque, this.vehicle.torqueLowerByStearingCoeff);
	}

	public void OnDragSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		this.vehicle.dragCoeff = this.SliderToValue(val, this.dragMin, this.dragMax);
		this.UpdateLabel(this.labelDrag, this.vehicle.dragCoeff);
	}

	public void OnTurnSpeedSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		this.vehicle.mobileStearingCoeff = this.SliderToValue(val, this.turnMin, this.turnMax);
		this.UpdateLabel(this.labelTurn, this.vehicle.mobileStearingCoeff);
	}

	public void OnAngleSliderChange(float val)
	{
		if (!this.carStarted)
		{
			return;
		}
		this.vehicle.maxStearingAngle = this.SliderToValue(val, this.angleMin, this.angleMax);
		this.UpdateLabel(this.labelAngle, this.vehicle.maxStearingAngle);
	}

	/// <summary>
	/// The min argument is not subtracted. The min fields are private and never assigned, so they
	/// stay 0 and the value is current / range. For example, 250 with a turn range of 0..500 gives
	/// 250 / 5 / 100 = 0.5.
	/// </summary>
	private void SetSliderProgress(UISlider slider, float current, float min, float max)
	{
		float range = max - min;
		slider.sliderValue = current / (range / 100f) / 100f;
	}

	/// <summary>
	/// This is the linear inverse used by the handlers. For example, 0.5 on the 0..45 angle range
	/// gives 22.5.
	/// </summary>
	private float SliderToValue(float sliderValue, float min, float max)
	{
		float range = max - min;
		return min + range * sliderValue;
	}

	private void UpdateLabel(UILabel label, float result)
	{
		if (label != null)
		{
			// The "#.00" format drops a leading zero, so 0.5 shows as ".50" and 0 as ".00".
			label.text = result.ToString("#.00");
		}
	}

	public SimpleVehicle vehicle;

	public Rigidbody vehicleRigidBody;

	private bool carStarted;

	public UISlider sliderTurn;

	public UILabel labelTurn;

	/// <summary>
	/// Each *Min field is private and has no initializer, so every range runs from 0 to its *Max.
	/// </summary>
	private float turnMin;

	public UISlider sliderAngle;

	public UILabel labelAngle;

	private float angleMin;

	public UISlider sliderDrag;

	public UILabel labelDrag;

	private float dragMin;

	public UISlider sliderTorque;

	public UILabel labelTorque;

	private float torqueMin;

	public UISlider sliderAngular;

	public UILabel labelAngular;

	private float angularMin;

	public UISlider sliderMassZ;

	public UILabel labelMassZ;

	private float massZMin;

	public UISlider sliderTurnCoeff;

	public UILabel labelTurnCoeff;

	private float turnCoeffMin;

	public UISlider sliderSideForce;

	public UILabel labelSideForce;

	private float SideForcefMin;

	public UISlider sliderTorqueForce;

	public UILabel labelTorqueForce;

	private float TorqueForcefMin;

	private float turnMax = 500f;

	private float angleMax = 45f;

	private float dragMax = 300f;

	private float torqueMax = 1000f;

	private float angularMax = 20f;

	private float massZrMax = 4f;

	private float turnCoeffMax = 500f;

	/// <summary>
	/// This is 10,000,000, so small slider moves change side force by large amounts.
	/// </summary>
	private float SideForceMax = 1E+07f;

	private float TorqueForceMax = 100000f;
}
