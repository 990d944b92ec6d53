/*
 * Keeps a bot close to the player by changing its vehicle's fakeDistanceSpeedCoeff each frame.
 * When the bot is ahead, it pulls away up to a cap while the player is within takeOffDistance, and
 * settles to 1 or below once it is farther ahead. When the bot is behind, it speeds up beyond
 * catchMinDistance and eases off once close. isPlayerBehind compares laps and waypoints, and it
 * also refreshes wayPointsBetweenCars, which the far-ahead branch reads. Both distance thresholds
 * grow during the race, and CountDownFinished resets them to the values captured in Start.
 */
using UnityEngine;

public class BotDistanceController : MonoBehaviour {
	public SimpleVehicle playerVehicle;

	public int pretendingPlace=1; // 1 - firts place, 5 - fifth

	public int waypointsBeforeSlowDown=3;
	public int waypointsBeforeSpeedUp=3;

	public float takeOffCoeff=1.2f;
	public float takeOffSpeed=.25f;
	public float takeOffMaxSpeedCoeff=1.5f;
	public float takeOffDistance=50;
	public float minFarSpeed=200;
	public float farSlowDownSpeed=.5f;

	public float catchMinDistance=50;
	public float catchSpeedCoeff=2;
	public float catchNormalizationCoeff=1.2f;
	public float catchSpeedChanging=.5f;
	public float catchNormalizationSpeed=.5f;

	public float maxRealSpeed=200;

	private TrackData trackData;
	private SimpleVehicle vehicle;
	private int wayPointsBetweenCars;
	private Transform playerTransform;
	private bool isAfterPlayer; // true, if player is behind of us

	/// <summary>
	/// Needs playerVehicle assigned in the inspector, plus a scene object named "TrackData" that
	/// carries a TrackData component, or the lookups below fail.
	/// </summary>
	void Start () {
		vehicle = gameObject.GetComponent<SimpleVehicle>();
		GameObject trackDataObject = GameObject.Find("TrackData");
		trackData = trackDataObject.GetComponent<TrackData>();
		playerTransform = playerVehicle.gameObject.transform;
		// Keeps the inspector values so CountDownFinished can undo the growth Update applies.
		initialTakeOffDistance=takeOffDistance;
		initialCatchMinDistance=catchMinDistance;
	}


	float initialTakeOffDistance;
	float initialCatchMinDistance;
	public void CountDownFinished() {
		takeOffDistance = initialTakeOffDistance;
		catchMinDistance=initialCatchMinDistance;
	}
	
	void Update () {
		if (takeOffDistance < 2000) {
			// Grows by 0.1*(10-place) units per second until it passes 2000. Place 1 gives 0.9 per
			// second and place 5 gives 0.5, so leading bots keep pulling away over a wider range.
			takeOffDistance += Time.deltaTime * .1f * (10 - pretendingPlace) ;
		}
		// Only bots aiming for third place or lower widen this, so they hang back farther before
		// chasing.
		if (catchMinDistance < 3000 && pretendingPlace > 2 ) {
			catchMinDistance += Time.deltaTime * .1f * (10 - pretendingPlace);
		}
		// Starts from the previous frame's value, so every change below builds up over frames at a
		// per-second rate.
		float newSpeedCoeff = vehicle.fakeDistanceSpeedCoeff;
		float distance = Vector3.Distance(playerTransform.position, transform.position);
		if(isPlayerBehind() ) {
			if(distance < takeOffDistance) {
				if( playerVehicle.fakeOvertackingBoostCoeff>1) {
					// player is nitro, do not accelerate
				} else if(vehicle.carSpeed<playerVehicle.carSpeed * takeOffCoeff) {
					// Rises only while the bot is slower than 1.2 times the player's speed. With
					// takeOffSpeed 0.25, two seconds add 0.5 before the cap.
					newSpeedCoeff = newSpeedCoeff + Time.deltaTime * takeOffSpeed;
				}
				if(newSpeedCoeff>takeOffMaxSpeedCoeff) {
					newSpeedCoeff = takeOffMaxSpeedCoeff;
				}
			} else {
				if(wayPointsBetweenCars > waypointsBeforeSlowDown) {
					if(vehicle.carSpeed>playerVehicle.carSpeed && vehicle.carSpeed>minFarSpeed && vehicle.carSpeed>maxRealSpeed) {
						newSpeedCoeff = newSpeedCoeff - Time.deltaTime * farSlowDownSpeed;
					}
				} else {
					// Within a few waypoints of the player, the coefficient snaps back to the
					// neutral 1.
					newSpeedCoeff = 1;
				}
				// Stops an earlier take-off boost from carrying over once the player is out of
				// range.
				if(newSpeedCoeff>1) {
					newSpeedCoeff = 1;
				}
			}
		} else {
			if(distance > catchMinDistance) {
				if( playerVehicle.fakeOvertackingBoostCoeff>1) {
					// player is nitro, do not accelerate
				} else 
					if(vehicle.carSpeed<playerVehicle.carSpeed) {
					// Builds up only while the bot is slower than the player, and the cap below
					// limits it.
					newSpeedCoeff = newSpeedCoeff + Time.deltaTime * catchSpeedChanging;
				}
			} else {
				if( playerVehicle.fakeOvertackingBoostCoeff>1) {
					// player is nitro, do not normalize abnormal coeff, we need to catch faster
				} else if(vehicle.carSpeed>playerVehicle.carSpeed*catchNormalizationCoeff) {
					// Sheds the extra speed at catchNormalizationSpeed per second but never drops
					// below 1, so a bot that is close never runs slower than normal.
					newSpeedCoeff = newSpeedCoeff - Time.deltaTime*catchNormalizationSpeed;
					if(newSpeedCoeff<1) {
						newSpeedCoeff=1;
					}
				}
			}
			// This cap covers both the catching and the close-behind branches.
			if(newSpeedCoeff > catchSpeedCoeff) {
				newSpeedCoeff = catchSpeedCoeff;
			}
		}
		// This coefficient is the controller's only output.
		vehicle.fakeDistanceSpeedCoeff = newSpeedCoeff;
	}
	
	/// <summary>
	/// A higher lap counts as ahead. On the same lap, a tie in waypoints counts as the player being
	/// behind, and waypoint 0 (start/finish) gets its own cases. If both are at 0, the result is
	/// false. Example: with 20 waypoints, player at 0 and bot at 18, the player is ahead and the
	/// gap is 2.
	/// </summary>
	private bool isPlayerBehind() {
		bool result = false;
		int playerWaipoint = playerVehicle.currentWaypoint;
		int myWaypoint = vehicle.currentWaypoint;
		// The default gap is the plain index difference, and the start/finish cases overwrite it.
		wayPointsBetweenCars=Mathf.Abs(myWaypoint-playerWaipoint);
		if(playerVehicle.currentLap<vehicle.currentLap) {
			result=true;
		} else if (playerVehicle.currentLap>vehicle.currentLap) {
			result=false;
		} else if (playerVehicle.currentLap==vehicle.currentLap){
			if(playerWaipoint!=0 && myWaypoint !=0) {
				if(playerWaipoint <= myWaypoint) {
					result=true;
				}
			} else if (playerWaipoint==0 && myWaypoint !=0) { // player at start/finish, bot before
				result=false;
				wayPointsBetweenCars = trackData.wayPointsCount - myWaypoint;
			} else if (playerWaipoint!=0 && myWaypoint ==0) { // player before start/finish, bot at the start
				result=true;
				wayPointsBetweenCars = trackData.wayPointsCount - playerWaipoint;
			}
		}
		isAfterPlayer = result;
		return result;
	}

	void OnDrawGizmos() {
	}
}
