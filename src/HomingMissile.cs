/*
 * Steers a pooled missile that flies forward every frame and turns toward either a chosen car or
 * the nearest forward track waypoint. Activate hides the trail, and 0.1 seconds later Update
 * restores it and starts TrackTargets, which picks a target again every quarter second through
 * SwitchTarget. Update refreshes the waypoint, and LateUpdate steers and then moves. When the
 * target is a fast player, MoveForward adds a sideways aim offset and may mark the target as
 * skipped in turns. Inside a danger distance that grows or shrinks, it can also match the player's
 * speed, posting a notification the first time.
 */
using UnityEngine;
using System.Collections;
public class HomingMissile : MonoBehaviour {
	
	private TrackData trackData;
	
	public float movementSpeed = 20;
	
	/// <summary>
	/// Index into trackData.waypoints, refreshed from NearestForwardWPIndex while the missile
	/// steers by waypoint.
	/// </summary>
	public int currentWaypoint;
	
	private Vector3 wpPosition = Vector3.zero;
	
	

	/// <summary>
	/// Sideways aim offset picked in SwitchTarget; currentTargetingOffset eases toward it, or
	/// toward ten times its x while the player is in a turn.
	/// </summary>
	private Vector3 targetingOffset = Vector3.zero;
 	private Vector3 currentTargetingOffset = Vector3.zero;
	private Vector3 localTargetCoords = Vector3.zero;
	
	private TrailRenderer trail;
	private float railTimeDefault;
	
	private float trailTimer;
	/// <summary>
	/// Navigate does not steer until this counts down to zero; Activate sets it to 0.1 seconds.
	/// </summary>
	private float unnavigatedFlightTimer = 2.0f;
	
	private float dangerDistance = 8;
	
	public float aimingSpeed = 20;
	
	private MissileWarhead warhead;
	public float currentMovementSpeed;
	private float dangerDistanceCurrent;
	
	/// <summary>
	/// Set when the player is more than 3 units sideways during a turn. While it is set the missile
	/// follows waypoints instead, until the next SwitchTarget clears it.
	/// </summary>
	private bool skipping;
	/// <summary>
	/// Makes the trigger notification post once per chase; cleared when the target stops being a
	/// fast player.
	/// </summary>
	private bool followThePlayer;
	public float currentAimingSpeed;
	
   	private Transform currentTargetTransform;
	
	
	public float seekRadius = 500;
	
	public string playerRocketTriggeredNotification = "PlayerRocketTriggered";
 
	void Awake () {
		warhead = gameObject.GetComponent<MissileWarhead>();
		
		GameObject trackDataGO = GameObject.Find("TrackData");
		trackData = trackDataGO.GetComponent<TrackData>();
		
		trail = gameObject.GetComponent<TrailRenderer>();
		railTimeDefault = trail.time;
		
		Activate();
	}
	
	
	public void Activate() {
		trail.time = 0;
		trailTimer = 0.1f;
		unnavigatedFlightTimer = 0.1f;
		
		
		currentTargetTransform = null;
		
		currentMovementSpeed = movementSpeed;
	}
	
	public void LookAtNearestWP(){
		currentWaypoint = trackData.NearestForwardWPIndex(transform.position);
		wpPosition = trackData.waypoints[currentWaypoint].position;
		// Moving the waypoint to the missile's own height keeps the turn horizontal.
		wpPosition.y = transform.position.y;
		transform.rotation = Quaternion.LookRotation(wpPosition-transform.position);
	}

	public void Deactivate() {
		StopAllCoroutines();
	}
	
	void LateUpdate() {
		Navigate();
	}
	
	void Update() {
		// resetting trail timer
		if (trailTimer > 0.0f) {
			trailTimer -= Time.deltaTime;
			if (trailTimer <= 0.0f) {
				trail.time = railTimeDefault;
				// StopCoroutine with a name only stops coroutines started with that name, so both
				// calls use the string to keep a single tracking loop running.
				StopCoroutine("TrackTargets");
				StartCoroutine("TrackTargets");
			}
		}
		
		
		// Waypoints are refreshed every frame except while chasing the player without skipping.
		if ((currentTargetTransform != null) && (!skipping)) {
			if (currentTargetTransform != trackData.playerTransform) {
				CheckWPSwitching();
			}
		} else {
			CheckWPSwitching();
		}
		
	}
	
	void Navigate(){
		if (unnavigatedFlightTimer > 0.0f) {
			unnavigatedFlightTimer -= Time.deltaTime;
			
			
			if (unnavigatedFlightTimer <= 0.0f) {
				LookAtNearestWP();
			}
		}
		
		if (unnavigatedFlightTimer <= 0.0f) {
			if ((currentTargetTransform != null) && (!skipping)) {
					NavigateTowardTarget();
			} else {
					NavigateTowardNextWP();	
			}	
		}
		
		MoveForward();
	}
	
	void NavigateTowardNextWP(){
		AimToPosition(wpPosition);
	}
			
	void NavigateTowardTarget(){
		if (currentTargetTransform == null) {
			return;
		}
		
		AimToPosition(currentTargetTransform.position + currentTargetingOffset);
	}
	
	void MoveForward(){
		if (currentTargetTransform != null) {
			// carSpeed/3.6*0.92 must exceed 80. For example, carSpeed 320 gives about 81.8 and
			// enables the chase logic, while 300 gives about 76.7 and only eases the speed back.
			if((currentTargetTransform == trackData.playerTransform) && (trackData.playerVehicle.carSpeed/3.6f * 0.92f > 80)) {
				float distTarget = Vector3.Distance(currentTargetTransform.position, transform.position);
				
				bool curInTurn = trackData.waypointsDATA[trackData.playerVehicle.currentWaypoint].inTurn;
					
				if (curInTurn) {
					  	currentTargetingOffset.x = Mathf.Lerp(currentTargetingOffset.x, targetingOffset.x * 10, 0.5f * Time.deltaTime);
						localTargetCoords = transform.InverseTransformPoint(currentTargetTransform.position);
						dangerDistanceCurrent += 1.0f*Time.deltaTime;
					
						// The target's local x is its sideways distance from the missile's
						// heading.
						if (Mathf.Abs(localTargetCoords.x) > 3.0f){
							skipping = true;
						}
				} else {
					   dangerDistanceCurrent = Mathf.Max(0.0f,dangerDistanceCurrent - Time.deltaTime* 0.1f);
	  				   currentTargetingOffset.x = Mathf.Lerp(currentTargetingOffset.x, targetingOffset.x, 1.0f * Time.deltaTime);
					   
				}
				
				if ((distTarget < dangerDistanceCurrent) && (!skipping)) {
						if (!followThePlayer) {
							followThePlayer = true;
							NotificationCenter.DefaultCenter.PostNotification(this, playerRocketTriggeredNotification);
						}
						// A lerp factor of 1.0 sets the speed to the player's converted speed
						// outright, so the missile paces the car instead of overtaking it.
						currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, trackData.playerVehicle.carSpeed/3.6f, 1.0f);
				} else {
					currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, movementSpeed, 1.0f * Time.deltaTime);
				}
				
			} else {
				followThePlayer = false;
				currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, movementSpeed, 1.0f * Time.deltaTime);
			}
		}
		
		transform.position += transform.forward * (currentMovementSpeed) * Time.deltaTime;
	}
	
	void AimToPosition(Vector3 targetPos){
		Quaternion newRotation = Quaternion.LookRotation(targetPos - transform.position, Vector3.up);
		// Time.deltaTime*currentAimingSpeed is the fraction turned per frame. With 20 and a 0.016
		// second frame it is 0.32, and the rotation snaps fully once the factor reaches 1.
		transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, Time.deltaTime * currentAimingSpeed);
	}
	
	void CheckWPSwitching(){
		currentWaypoint = trackData.NearestForwardWPIndex(transform.position);
		wpPosition = trackData.waypoints[currentWaypoint].position;
		wpPosition.y = transform.position.y;
	}

  IEnumerator TrackTargets(){
	  while(true){	
			SwitchTarget();			
			// The first SwitchTarget runs inside StartCoroutine, so a target is chosen in the same
			// frame that tracking starts.
			yield return new WaitForSeconds(0.25f);
  	 }
  }
	
	void SwitchTarget(){
		Transform newTargetTransform = trackData.NearestAliveForwardCarTransform(seekRadius, transform, 5, warhead.ownerCarID);
		currentTargetTransform = newTargetTransform;
		
		skipping = false;
		
		if (currentTargetTransform == trackData.playerTransform) {
				// Each lock on the player gets a random offset in [-3, 3], so missiles do not all
				// head for the car's centre line.
				targetingOffset.x = -3 + Random.value * 6;
				currentTargetingOffset = targetingOffset;
				currentAimingSpeed = aimingSpeed;
				// dangerDistanceCurrent starts again at dangerDistance (8) each time the missile
				// picks a new target.
				dangerDistanceCurrent = dangerDistance;
		} else {
			 	targetingOffset.x = 0;
				currentAimingSpeed = aimingSpeed;
			 	currentTargetingOffset = Vector3.zero;
		}
		
		
		
	}
	
	private bool TargetInLOS(Vector3 sourcePosition, Vector3 targetPosition) {
		float dist = Vector3.Distance(targetPosition, sourcePosition);
		
		RaycastHit hit;
	    if(Physics.Raycast( sourcePosition, (targetPosition - sourcePosition), out hit, dist)) {
			return true;
		}
		return false;
	}
	
}
