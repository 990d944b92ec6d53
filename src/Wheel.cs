/*
 * Makes a wheel model follow its WheelCollider in each physics step. The model takes the
 * collider's centre position, rolls by the collider's rpm and turns by its steer angle. The same
 * step reads the ground contact, passes the sideways slip to the vehicle, and puffs skid smoke
 * when the slip is large.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
	private void Start()
	{
		this.CorrespondingTransform = this.CorrespondingCollider.transform;
		this.thisTransform = base.transform;
		// The vehicle must sit two levels above this wheel in the hierarchy.
		this.vehicle = this.thisTransform.parent.parent.GetComponent<SimpleVehicle>();
	}

	private void FixedUpdate()
	{
		this.ColliderCenterPoint = this.CorrespondingTransform.TransformPoint(this.CorrespondingCollider.center);
		this.thisTransform.position = this.ColliderCenterPoint;
		// rpm × 6 converts revolutions per minute into degrees per second (360 / 60). The spin is
		// accumulated so the model keeps rolling.
		this.RotationValue += this.CorrespondingCollider.rpm * 6f * Time.deltaTime;
		this.thisTransform.rotation = this.CorrespondingTransform.rotation * Quaternion.Euler(this.RotationValue, this.CorrespondingCollider.steerAngle, 0f);
		// The bool result is ignored. When the wheel is airborne, the hit keeps whatever values it
		// holds.
		this.CorrespondingCollider.GetGroundHit(out this.CorrespondingGroundHit);
		this.vehicle.SetSkidParam(this.CorrespondingGroundHit.sidewaysSlip);
		// Smoke is throttled to one burst per slipSmokeTime. Because the last-emit time starts at
		// negative infinity, the first qualifying slip emits at once.
		if (Mathf.Abs(this.CorrespondingGroundHit.sidewaysSlip) > this.slipSmokeThrashold && this.slideEmitter != null && Time.time > this.lastParticleEmittedTime + this.slipSmokeTime)
		{
			this.lastParticleEmittedTime = Time.time;
			this.slideEmitter.Emit();
		}
	}

	public WheelCollider CorrespondingCollider;

	private float RotationValue;

	private WheelHit CorrespondingGroundHit;

	private Transform CorrespondingTransform;

	private Transform thisTransform;

	private SimpleVehicle vehicle;

	public ParticleEmitter slideEmitter;

	public float slipSmokeThrashold = 3f;

	public float slipSmokeTime = 0.1f;

	private Vector3 smokeOffset = new Vector3(0f, 0.5f, 0f);

	private Vector3 ColliderCenterPoint = Vector3.zero;

	private float lastParticleEmittedTime = float.NegativeInfinity;
}
