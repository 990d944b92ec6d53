/*
 * Collects the track's waypoints, cars and bonuses from three container objects on Awake. It keeps
 * them in parallel lists, so one index reaches both a transform and its component. Waypoint order
 * comes from the hierarchy and is treated as a loop. Next and Previous wrap at the ends, and the
 * forward-index and gap helpers build on them. The car and bonus queries scan those lists for the
 * closest live target that lies ahead of a source transform and within range.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackData : MonoBehaviour {
	
	public GameObject waypointContainer;
	public GameObject carsContainer;
	public GameObject bonusesContainer;
	public List<Transform> waypoints;
	public List<WayPoint> waypointsDATA;
	public List<Transform> cars;
	public List<SimpleVehicle> vehicles;
	public List<CarHealth> carsHealths;
	public List<Transform> bonuses;
	public List<BasicBonus> basicBonuses;
	public int wayPointsCount;
	public Transform playerTransform;
	public SimpleVehicle playerVehicle;
	
	/// <summary>
	/// The queries below read these lists, so they have to be filled before any of them is called.
	/// </summary>
	void Awake () {
		GetWaypoints();
		GetBonuses();
		GetCars();
		if (playerTransform == null) {
			Debug.LogError("playerTransform not setted for TrackData");
		}
	}

	private void GetCars() {
		// Leaves out this object's parent, the container itself and any child without a rigidbody.
		Transform player = transform.parent;
		
		cars = new List<Transform>();
		carsHealths = new List<CarHealth>();
		// Searches all descendants, not just direct children, and returns the container's own
		// transform as well.
		Component[] carTransforms = carsContainer.GetComponentsInChildren<Transform>();
		foreach (Transform sceneObject in carTransforms) {
			if (sceneObject != carsContainer.transform && sceneObject != player && sceneObject.rigidbody != null) {
				cars.Add(sceneObject);
				// cars, vehicles and carsHealths are filled together, so one index picks the same
				// car in each list.
				vehicles.Add(sceneObject.GetComponent<SimpleVehicle>());
				carsHealths.Add(sceneObject.GetComponent<CarHealth>());
			}
		}
	}

	private void GetBonuses() {
		bonuses = new List<Transform>();
		basicBonuses = new List<BasicBonus>();
		// Enumerating a transform yields only its direct children, in hierarchy order.
		foreach (Transform sceneObject in bonusesContainer.transform) {
			if (sceneObject != bonusesContainer.transform) {
				bonuses.Add(sceneObject);
				basicBonuses.Add(sceneObject.GetComponent<BasicBonus>());
			} 
		} 
	}
	private void GetWaypoints() {
		// Children come back in hierarchy order, and that order sets the track sequence used by
		// NextWPIndex and PreviousWPIndex.
		Transform[] wp = waypointContainer.GetComponentsInChildren<Transform>();
		waypoints = new List<Transform>();
		waypointsDATA = new List<WayPoint>();
		foreach (Transform waypoint in wp) {
			if (waypoint != waypointContainer.transform) {
				waypoints.Add(waypoint);
				waypointsDATA.Add(waypoint.gameObject.GetComponent<WayPoint>());
			}
		}
		wayPointsCount = waypoints.Count;
	}
	
	public Transform nearestWPTransform(Vector3 toPosition) {
		// Linear scan that returns null for an empty list; on a tie the earlier waypoint wins.
		Transform result = null;
		
		float currentDist = Mathf.Infinity;
		
		float distance = 0;
		
		foreach (Transform wpTransform in waypoints) {
			distance = Vector3.Distance(toPosition, wpTransform.position);
			if (distance < currentDist) {
				currentDist = distance;
				result = wpTransform;
			}
		}
		return result;
	}
	
	public int nearestWPIndex(Vector3 toPosition) {
		// A result of -1 means the waypoint list is empty.
		int result = -1;
		
		int index = 0;
		float currentDist = Mathf.Infinity;
		
		float distance = 0;
		
		foreach (Transform wpTransform in waypoints) {
			distance = Vector3.Distance(toPosition, wpTransform.position);
			if (distance < currentDist) {
				currentDist = distance;
				result = index;
			}
			index++;
		}
		
		return result;
	}
	
	public int NearestForwardWPIndex(Vector3 toPosition) {
		// Needs at least one waypoint, because -1 would index out of range.
		int result = nearestWPIndex(toPosition);
		Transform nearestWaypoint = waypoints[result];
		
		// A position still behind its nearest waypoint has that waypoint ahead, so it is kept.
		// Otherwise the waypoint has been passed and the next one is used.
		if (isPositionBeforeTransform(toPosition, nearestWaypoint)) {
			return result;
		} else {
			return NextWPIndex(result);
		}
	}
	
	public bool isPositionBeforeTransform(Vector3 pos, Transform trans) {
		// A negative local z means pos lies behind the transform along its forward axis.
		return (trans.InverseTransformPoint(pos).z < 0);
	}
	
	public int NextWPIndex(int currentWaypoint) {
		int result = currentWaypoint + 1;
		int count = waypoints.Count;
				
		// Wraps past the end: with 10 waypoints, 9 gives 0.
		if (result >= count)
		{
			result = 0;
		}
				
		return result;
	}
	
	public int PreviousWPIndex(int currentWaypoint) {
		int previousWaypoint = 0;

		// Index 0 wraps to the last waypoint, so with 10 waypoints 0 gives 9; an empty list gives
		// 0.
		if (currentWaypoint == 0)
		{
			if (waypoints.Count > 0) {
				previousWaypoint = waypoints.Count - 1;
			} else {
				previousWaypoint = 0;
			}
		} else {
			if (waypoints.Count > 0) {
				previousWaypoint = currentWaypoint - 1;
			} else {
				previousWaypoint = 0;
			}
		}
				
		return previousWaypoint;
	}
	
	public int WayPointsCountBetweenWaypoints(int fromWP, int toWP) {
		// Counts forward steps around the loop. With 10 waypoints, 3 to 7 gives 4, and 8 to 2
		// gives 10 - 8 + 2 = 4.
		if (fromWP <= toWP) {
			return toWP - fromWP;
		} else {
			 if (fromWP > toWP) {
				return wayPointsCount - fromWP + toWP;
			} else {
				return 0;
			}
		}
	}
	
	/// <summary>
	/// Returns the closest car that is alive, lies more than minForwardDistance ahead along
	/// sourceTransform's forward axis, and is no farther than minDistance. Returns null if none
	/// qualifies. excludedID is matched against each car Transform's instance ID.
	/// </summary>
	public Transform NearestAliveForwardCarTransform(float minDistance, Transform sourceTransform, float minForwardDistance, int excludedID = -1) {
		Transform result = null;
		
		CarHealth ch;
		float currentDist = Mathf.Infinity;
		
		float distance = 0;
		Vector3 forwardVector;
		
		int index = 0;
		foreach (Transform carTransform in cars) {
			// index still advances on a skip, so carsHealths stays aligned with cars.
			if ((excludedID != -1) && (carTransform.GetInstanceID() == excludedID)) {
				index++;
				continue;
			}
			
			ch = carsHealths[index];
			if (ch.isAlive) {
				
				forwardVector = sourceTransform.InverseTransformPoint(carTransform.position);
				if (forwardVector.z > minForwardDistance) {
					distance = Vector3.Distance(carTransform.position, sourceTransform.position);
					if (distance < currentDist) {
						if (distance <= minDistance) {
							currentDist = distance;
							result = carTransform;
						}
					}
				}
			}
			index++;
		}
		return result;
	}


	// Bonus
	public int NearestActiveForwardBonusIndex(float minDistance, Transform sourceTransform, float minForwardDistance) {
		// Uses the same filtering as the car search but over active bonuses. Returns an index into
		// bonuses and basicBonuses, or -1 if none qualifies.
		int result = -1;
		
		BasicBonus bon;
		float currentDist = Mathf.Infinity;
		
		float distance = 0;
		Vector3 forwardVector;
		
		int index = 0;
		foreach (Transform bonusTransform in bonuses) {
			bon = basicBonuses[index];
			if (bon.isActive) {
				
				forwardVector = sourceTransform.InverseTransformPoint(bonusTransform.position);
				if (forwardVector.z > minForwardDistance) {
					distance = Vector3.Distance(bonusTransform.position, sourceTransform.position);
					if (distance < currentDist) {
						if (distance <= minDistance) {
							currentDist = distance;
							result = index;
						}
					}
				}
			}
			index++;
		}
		return result;
	}
	
	/// <summary>
	/// Like NearestActiveForwardBonusIndex, but first keeps only bonuses whose
	/// nearestForwardWPIndex is nextWPIndex or the one after it around the loop; with nextWPIndex 5,
	/// only 5 and 6 pass, and with the last waypoint, it and 0 pass.
	/// </summary>
	public int NearestActiveForwardBonusIndexFast(float minDistance, Transform sourceTransform, float minForwardDistance, int nextWPIndex) {
		int result = -1;
		
		BasicBonus bon;
		float currentDist = Mathf.Infinity;
		
		float distance = 0;
		Vector3 forwardVector;
		
		int index = 0;
		
		foreach (Transform bonusTransform in bonuses) {
			bon = basicBonuses[index];
			
			if (bon.nearestForwardWPIndex == nextWPIndex || bon.nearestForwardWPIndex == (nextWPIndex+1) % wayPointsCount) {
				if (bon.isActive) {
					
					forwardVector = sourceTransform.InverseTransformPoint(bonusTransform.position);
					if (forwardVector.z > minForwardDistance) {
						distance = Vector3.Distance(bonusTransform.position, sourceTransform.position);
						if (distance < currentDist) {
							if (distance <= minDistance) {
								currentDist = distance;
								result = index;
							}
						}
					}
				}				
			}
			index++;
		}
		return result;
	}
}
