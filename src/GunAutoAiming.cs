/*
 * Turret aimer that turns its transform toward a moving car and drives a MachineGun. A coroutine
 * picks the nearest car from TrackData every trackingInterval seconds once CountDownFinished sets
 * isActive. Each frame, Update leads the current target and slerps toward it. OnRestart stops
 * tracking and firing until the next countdown.
 */
using UnityEngine;
using System.Collections;

public class GunAutoAiming : MonoBehaviour
{
	public bool autoFire = true;
	public float minShootingDistance = 10.0f;
	public float minAimingAngle = 1.0f;
	public float aimingSpeed = 100;
	
	public GameObject carsContainer;
	
	public float lowestZangle;
	public float highestZangle = 45.0f;
	
	public float startFiringAngle = 10.0f;
	
	public MachineGun gun;
	
	public RocketLauncher rocket;
	
	public float radius = 10.0f;
	
	public float aimingInterval = 0.1f;
	public float trackingInterval = 0.5f;
	
	private Transform thisTransform;
	public Transform currentTargetTransform;
	public Rigidbody currentRigidBody;

	public bool isActive = false;

	private TrackData trackData;


	private Rigidbody selfRigidBody;
	// Use this for initialization
	void Start()
	{
		GameObject trackDataGO = GameObject.Find("TrackData");
		trackData = trackDataGO.GetComponent<TrackData>();
		
		thisTransform = transform;
		
		// The physics body may sit on the parent or the grandparent; its velocity is needed to
		// lead targets.
		selfRigidBody = transform.parent.GetComponent<Rigidbody>();
		if(selfRigidBody == null) {
			if(transform.parent.parent != null) {
				selfRigidBody = transform.parent.parent.GetComponent<Rigidbody>();
			}
		}
		if(selfRigidBody == null) {
			Debug.LogError("NO RIGIDBODY");
		}

		StartTracking();
	}

	public void OnRestart() {
		StopTracking();
		if(autoFire) {
			gun.FireStop();
		}

		isActive = false;
		currentTargetTransform = null;
	}
	
	// Update is called once per frame
	void Update()
	{
		Aim();
		
		DebugInput();
	}
	
	private void DebugInput()
	{
		if (autoFire)
		{
			return;
		}
	}
	
	private void StartTracking()
	{
		// Stopping first keeps a second call from running two targeting loops at once.
		StopCoroutine("Targeting");
		
		StartCoroutine("Targeting");
	}
	
	private void StopTracking()
	{
		StopCoroutine("Targeting");
	}
	
	private IEnumerator Targeting()
	{
		while (true)
		{
			FindTarget();
			
			yield return new WaitForSeconds(trackingInterval);
		}
	}
	
	private void FindTarget()
	{
		// Until CountDownFinished runs, the loop keeps ticking but picks no target.
		if(!isActive) {
			return;
		}
		SwitchTarget();
	}

	public void CountDownFinished() {
		isActive = true;
		StartTracking();
	}
	
	private void Aim()
	{
		Quaternion wanted;
		if (currentTargetTransform != null && currentRigidBody != null)
		{
			
			float dist = Vector3.Distance(thisTransform.position, currentTargetTransform.position);
			
			// Closing speed of target and self, floored at 0.001 so the division below is never by
			// zero. Example: target speed 30, self 20 and distance 20 give 10 and a lead time of 2
			// seconds, so with velocity (0,0,30) the aim point is 60 units ahead.
			float muzzleV = Mathf.Max(Mathf.Abs(currentRigidBody.velocity.magnitude - selfRigidBody.velocity.magnitude), 0.001f);

			float time = dist / muzzleV;
			
			Vector3 aimTargetPositition = currentTargetTransform.position + currentRigidBody.velocity * time;
			Vector3 testDelta = aimTargetPositition - thisTransform.position;
			
			
			wanted = Quaternion.LookRotation(testDelta, Vector3.up);
			
			float angle = Vector3.Angle(thisTransform.forward, testDelta);
			// Firing starts once the barrel is within startFiringAngle degrees of the lead point.
			if (autoFire && angle < startFiringAngle)
			{
				gun.FireStart();
			}
		}
		else
		{
			if (autoFire)
			{
				gun.FireStop();
			}

			// With no target, the gun swings back to the parent's forward direction.
			wanted = Quaternion.LookRotation(thisTransform.parent.forward, Vector3.up);
		}
		
		
		// Slerp clamps t to 1, so with aimingSpeed 100 and a 0.016 s frame the rotation reaches
		// wanted at once.
		thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, wanted, Time.deltaTime * aimingSpeed);
	}
	
	/// <summary>
	/// Solves |delta + vr·t| = muzzleV·t for t, taking the root in the form 2c/(sqrt(det) - b);
	/// returns -1 when the discriminant is not positive.
	/// </summary>
	protected float AimAhead (Vector3 delta, Vector3 vr, float muzzleV) {
		float interceptTime;
 
		float a = Vector3.Dot(vr,vr) - muzzleV*muzzleV;
		float b = 2f*Vector3.Dot(vr, delta);
		float c = Vector3.Dot(delta,delta);
 
		float det = b*b - 4f*a*c;
		if( det > 0f )
		{
			interceptTime = 2f * c / (Mathf.Sqrt(det) - b);
		}
		else
		{
		     //enemy is impossible to hit even if he's coming towards us
			interceptTime = -1;
		}

		
		return interceptTime;
	}
	
	
	
	private void SwitchTarget()
	{
		currentTargetTransform = trackData.NearestAliveForwardCarTransform(radius, thisTransform.parent, 2.0f, -1);
		
		if (currentTargetTransform == null)
		{
			if (autoFire)
			{
				gun.FireStop();
			}
		}
		else {
			UpdateCurrentTargetRigidBody();
		}
		
		// Only a changed target is pushed to the gun.
		if (gun.target != currentTargetTransform)
		{
			gun.SetNewTargetTransform(currentTargetTransform);
		}
	}

	private void UpdateCurrentTargetRigidBody() {
		if(currentTargetTransform == null) {
			return;
		}

		currentRigidBody = currentTargetTransform.rigidbody;
	}
}
