using UnityEngine;
using System.Collections.Generic;

public class VehicleBotControlFirst : MonoBehaviour
{
	public SimpleVehicle vehicle;
	
	private List<Transform> cars; //contains the cars that are near 
	
	public GameObject carsContainer;
	
	public Transform frontPoint;

	private float turningCheckDistance = 0;
	
	public float frontDistThrashold = 80f; //the radius that we're considering cars as being close
	private float nearStateRadius = 40f;
	
	public float nearCollFrontWidth = 1.5f; //like a small cylinder around the car
	
	private bool isAlive = true;
	private float frontDist;
	
	//input data
	private float overtakeCoeff;
	
	//situation input data
	private bool nearColLeftFront; //the respective side is too close to another vehicle 
	private bool nearColRightFront;
	private bool nearColStraightFront;
	private bool nearColLeftBack;
	private bool nearColRightBack;	
	//AI Input Data
	public bool isOvertaking; //implies that we are overtaking vehidles (changes the racing line)
	public float turningCheckFrontDist = 10f;
	public float turningCheckSideDist = 2f;

	private float overtakingTimer;
	private float overtakingTime = 2f; //time to stop overtaking
	
	private Transform frontColTransform;
	private Transform frontRightColTransform;
	private Transform frontLeftColTransform;
	
	private float handBrakeTimer;
	private float handBrakeTime = 0.25f;
	
	private Vector3 currentTargetingDirection = Vector3.zero;
	
	public float softBreakingCoeff = 0.3f;
	public float hardBreakingCoedff = 0.5f;
	
	public float turningSpeedCoeff = 4f;
	
	public float frontCollisionSensorDistance = 30f;
	
	public float WayPointTurningSpeed = 0.1f;
	
	private Vector3 castPosition = Vector3.zero;
	
	private enum PlacementSide{
		Left,
		Middle,
		Right
	}

	// Use this for initialization
	void Start ()
	{
		GetCars();

		currentTargetingDirection = transform.forward;
		turningCheckDistance = new Vector3(turningCheckFrontDist, 0, turningCheckSideDist).magnitude;
	}
	
	public void OnKill()
	{
		isAlive = false;
	}
	
	public void OnRespawn()
	{
		isAlive = true;
	}
	
	public void OnRestart()
	{
		isAlive = true;
	}

	void Update ()
	{
		//if we are alive, we go into the AI settings
		if(isAlive)
		{
			CalculateAI();
		}
		else //we reset the controls when we are dead
		{
			vehicle.inputSteer = 0f;
			vehicle.inputBreak = 0f;
			vehicle.inputTorque = 0f;
		}
	}

	void FixedUpdate(){
		bool isBehind = isBehindWPPoint();
		if(!isBehind){
			vehicle.SwitchWP();
		}	
	}
	
	private void GetCars()
	{
		//gets all the cars into our array - the cars should be childs of a container and the script is placed on a car, they are dynamic
		cars = new List<Transform>();
	    Transform[] cts = carsContainer.GetComponentsInChildren<Transform>();
	    foreach (Transform ct in cts) 
	    {
	        if (ct != carsContainer.transform && ct != transform && ct.rigidbody != null) 
	        {
				cars.Add(ct);
	        }
	    }
	}
	
	private void StartHandBraking()
	{
		overtakeCoeff = 0f;
		vehicle.inputSteer = 0f;
		vehicle.inputBreak = 1f;
		vehicle.HandBrake = true;
		handBrakeTimer = 0f;
	}
	private void CalculateAutoBreaking(){
		if(vehicle.hardBrake == 0 && vehicle.softBrake == 0 || vehicle.carSpeed < vehicle.softBrake){
			vehicle.inputBreak = 0;
		}else{
			if(vehicle.carSpeed < vehicle.hardBrake && vehicle.carSpeed > vehicle.softBrake){
				vehicle.inputBreak = softBreakingCoeff;
			}
			if(vehicle.carSpeed > vehicle.hardBrake){
				vehicle.inputBreak = hardBreakingCoedff;
			}
		}
	}
	private bool isBehindWPPoint(){
		float turnAngle = 0;
		turnAngle = Vector3.Dot( (vehicle.nextWPpos - vehicle.transform.position ).normalized, vehicle.nextWP.right);
		if(Mathf.Abs(turnAngle)>0.5f){
			return false;
		}
		return true;
	}
	
	private PlacementSide placementOnTheRoad(Transform target){
		Vector3 possibleProjectedPoint = ClosestPoint(vehicle.nextWPpos, vehicle.previousWPPos, target.position);
		int side = Vector3.Dot(target.position - possibleProjectedPoint, vehicle.nextWP.right) > 0 ? 1 : -1;
		float dist = Vector3.Distance(possibleProjectedPoint, target.position);
		
		float oneThird = vehicle.wpData.roadWidth/3f/2f;
		if(side == 1 && dist > oneThird){
			return PlacementSide.Right;
		}
		else if(side == -1 && dist > oneThird){
			return PlacementSide.Left;
		}
		else{
			return PlacementSide.Middle;
		}
	}
	
	private PlacementSide placementDueToTransform(Transform target){
		Vector3 possibleProjectedPoint = ClosestPoint(vehicle.nextWPpos, vehicle.previousWPPos, target.position);
		Vector3 locallCoords = target.InverseTransformPoint(possibleProjectedPoint);
		float width = vehicle.wpData.roadWidth;
		
		if (locallCoords.x > width/3f/2) {
			return PlacementSide.Left;
		} else if (locallCoords.x < -width/3f/2) {
			return PlacementSide.Right;
		}else{
			return PlacementSide.Middle;
		}
	}

	private void CalculateAI()
	{

		CalculateDistances(); //calculate distance to one another
		
		//if we are breaking, we count this timer to end breaking - stopping
		if(vehicle.HandBrake)
		{
			handBrakeTimer+=Time.deltaTime;
			if(handBrakeTimer>handBrakeTime){
				vehicle.HandBrake = false;
			}
			return;
		}
		
		vehicle.inputBreak = 0f;
		CalculateAutoBreaking();
		if(isOvertaking && (frontColTransform == null || overtakingTimer > overtakingTime)){
			isOvertaking = false;
		}
		
		
		//naive method to avoid cars
		if(frontDist<frontDistThrashold && overtakeCoeff != 0 && !isOvertaking)
		{
			isOvertaking = true;
			overtakingTimer = 0f;
		}
		
		//if we are overtaking, we also start a timer, so we don't overtake a lot of times in a situation - we could crash
		if(isOvertaking){
			overtakingTimer += Time.deltaTime;
						
			if(overtakeCoeff > 1f)
				overtakeCoeff = 1f;
			if(overtakeCoeff < -1f)
				overtakeCoeff = -1f;
			
			vehicle.inputSteer = overtakeCoeff*((overtakingTime - overtakingTimer)/overtakingTime);
		}else{
			//go towards way point
			NavigateTowardsWaypoint();
		}
		
		if(nearColRightFront)
		{
			if(frontDist < 2f){
				StartHandBraking();
			}
		}
		if(nearColLeftFront)
		{
			if(frontDist < 2f){
				StartHandBraking();
			}
		}
		
		overtakeCoeff = 0f; 
		bool forcedHandBray = false;
		
		float distToFront = 0;
		float multiplier = 0;
		if(frontColTransform != null){
			//if the speed is smaller than ours
			if(frontColTransform.rigidbody.velocity.magnitude< transform.rigidbody.velocity.magnitude){
				//and the angle is si that we are heading towards him
				if(Vector3.Angle(transform.forward, frontColTransform.position - transform.position) < 90){
					Vector3 localCoords = transform.InverseTransformPoint( frontColTransform.position );
					
					
					PlacementSide placementOfTheCar = placementOnTheRoad(frontColTransform);
					
					distToFront = Vector3.Distance(transform.position, frontColTransform.position);
					multiplier = frontDistThrashold/(distToFront + 0.001f) * (1.25f - vehicle.carSpeed/180f);
					if(multiplier > 3)
						multiplier = 3;
					
					//where is the other car on the road - middle, left, right
					//if we are in the middle - then we try flipping the coords, to see if we can turn there - free space
					//turn to the opposite direction - this doesn't really matter now all that much
						//checking for obstacles - if turning is possible

					if(placementOfTheCar == PlacementSide.Left){
						    if(CanSteerInDirection(getRightStearingDirectionVector(), turningCheckDistance))
				            {
					            overtakeCoeff = (turningSpeedCoeff / localCoords.magnitude)*multiplier;
				            }
				            else
				            {
	                            forcedHandBray = true;
				            }
		            }else if(placementOfTheCar == PlacementSide.Right){
	                        if(CanSteerInDirection(getLeftStearingDirectionVector(), turningCheckDistance))
		                    {
							overtakeCoeff = (-turningSpeedCoeff / localCoords.magnitude)*multiplier;
			                   }else{
                               forcedHandBray = true;
		                    }
                	   }else if(placementOfTheCar == PlacementSide.Middle){
		                        if(CanSteerInDirection(getRightStearingDirectionVector(), turningCheckDistance))
		                    	{
					            overtakeCoeff = (turningSpeedCoeff / localCoords.magnitude)*multiplier;
		                    	}else if(CanSteerInDirection(getLeftStearingDirectionVector(), turningCheckDistance)){
				                overtakeCoeff = (-turningSpeedCoeff / localCoords.magnitude)*multiplier;
		                    	}else{
                                forcedHandBray = true;
		                    	}
		            }
					
					
				}else{
					//CALCULATE IF THE ANGLE is < 90; if it is then don't hand break
					//if it is greater, then we are breaking
					StartHandBraking();
				}
			}
		}
		if(forcedHandBray){
			StartHandBraking();
		}
	}
	
	//Navigation towards objects - Way Points
	private void NavigateTowardsWaypoint()
	{
		if(vehicle.HandBrake)
			return;
		
		if(vehicle.wpData == null)
			return;

		//project our point onto the
		Vector3 possibleProjectedPoint = ClosestPoint(vehicle.nextWPpos, vehicle.previousWPPos, transform.position);
		float distFromTheRoad = Vector3.Distance(possibleProjectedPoint, transform.position);
		
		if(distFromTheRoad > vehicle.wpData.roadWidth/2){
			vehicle.targetNormalPoint = vehicle.nextWPpos;
		}else{
			vehicle.targetNormalPoint = vehicle.closestWPPoint;
		}
		
		Vector3 localTargetPos = transform.InverseTransformPoint(new Vector3(vehicle.targetNormalPoint.x,transform.position.y, vehicle.targetNormalPoint.z));

		vehicle.inputSteer =  (localTargetPos.x / localTargetPos.magnitude)*WayPointTurningSpeed;;
		
		if(Mathf.Abs(vehicle.inputSteer)  < 1){
			vehicle.inputTorque = 1;
		}else{
			vehicle.inputTorque = 0;
		}
	}
	
	Vector3 getRightStearingDirectionVector(){
		Vector3 direction =  (frontPoint.position + transform.forward * turningCheckFrontDist + transform.right * turningCheckSideDist) - frontPoint.position;
		return direction;
	}
	
	Vector3 getLeftStearingDirectionVector(){
		Vector3 direction =  (frontPoint.position + transform.forward * turningCheckFrontDist - transform.right * turningCheckSideDist) - frontPoint.position;
		return direction;
	}
	
	private bool CanSteerInDirection(Vector3 direction, float dist){
		castPosition = Vector3.zero;
		RaycastHit rayCast;
		if(Physics.Raycast(transform.position, direction, out rayCast, dist)){
			castPosition = rayCast.point;
			return false;
		}else{
			return true;
		}
	}
	
	//logic for recognizing the closest cars to ours - current, right and left
	private void CalculateDistances()
	{
		float carSpeed = rigidbody.velocity.magnitude;
		frontDist = float.PositiveInfinity;
		
		nearColLeftFront = false;
		nearColRightFront = false;
		nearColStraightFront = false;
		nearColLeftBack = false;
		nearColRightBack = false;

		frontColTransform = null;
		frontRightColTransform = null;
		frontLeftColTransform = null;		
		
		foreach(Transform carTransform in cars)
		{
			//reach ourselves
			if(carTransform.gameObject.GetInstanceID() == transform.gameObject.GetInstanceID())
				break;
			//calculate position coordinates
			Vector3 localCoords = transform.InverseTransformPoint(new Vector3(carTransform.position.x, carTransform.position.y, carTransform.position.z));
	        float dist = Vector3.Distance(transform.position, carTransform.transform.position);
			float otherSpeed = carTransform.rigidbody.velocity.magnitude;
			
			//check to see if the car is in the area, that we need to calculate
			if(dist < frontDistThrashold)
			{
				if(localCoords.z >= 0)
				{
					//front
					if(dist < frontDist)
					{
						//this is the closest car to us
						frontDist = dist;
						nearColLeftFront = nearColRightFront = nearColStraightFront = false;
						frontColTransform = frontRightColTransform = frontLeftColTransform = null;
						if(localCoords.x< -nearCollFrontWidth)
						{
							nearColLeftFront = true;
							frontLeftColTransform = carTransform;
						}else if(localCoords.x> nearCollFrontWidth)
						{
							nearColRightFront = true;
							frontRightColTransform = carTransform;
						}else{
							nearColStraightFront = true;
							frontColTransform = carTransform;
						}
					}
				}
				else if(dist < nearStateRadius)
				{
					if(localCoords.x < -nearCollFrontWidth)
					{
						nearColLeftBack = true;	
					}else if(localCoords.x > nearCollFrontWidth)
					{
						nearColRightBack = true;
					}
				}	
			}
		}
	}
	
	Vector3 ClosestPoint(Vector3 vA, Vector3 vB, Vector3 vPoint) {
	    var vVector1 = vPoint - vA;
	    var vVector2 = (vB - vA).normalized;
	 
		var d = Vector3.Distance(vA, vB);
	 
		var t = Vector3.Dot(vVector2, vVector1);
		
	    if (t <= 0)
	  	  return vA;
	 
		if (t >= d) 
			return vB;
	 
		var vVector3 = vVector2 * t;
	 
		var vClosestPoint = vA + vVector3;
	 
	    return vClosestPoint;
	}
	
	
	void OnDrawGizmos()
	{
		//left and right cylinder area
		Gizmos.color = Color.yellow;
		Vector3 leftCylinder = (transform.position + transform.right*nearCollFrontWidth);
		Vector3 rightCylinder = (transform.position - transform.right*nearCollFrontWidth);
		Gizmos.DrawLine(leftCylinder, leftCylinder + transform.forward * frontDistThrashold);
		Gizmos.DrawLine(rightCylinder, rightCylinder + transform.forward * frontDistThrashold);
		
		Gizmos.DrawLine(frontPoint.position, frontPoint.position + getRightStearingDirectionVector());
		Gizmos.DrawLine(frontPoint.position, frontPoint.position + getLeftStearingDirectionVector());
		
		if(castPosition != Vector3.zero){
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(castPosition, 0.5f);
		}
			
		Vector3 colliderDim = new Vector3(3,3,3);
		if(frontColTransform != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(frontColTransform.position, colliderDim);
		}
		if(frontRightColTransform != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(frontRightColTransform.position, colliderDim);
		}
		if(frontLeftColTransform != null)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(frontLeftColTransform.position, colliderDim);
		}
		if(vehicle.inputBreak > 0)
		{
			Vector3 sectorM = new Vector3(0, 0.8f, 0);
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(transform.position + sectorM,0.5f);
		}
		if(vehicle.HandBrake)
		{
			Vector3 sectorM = new Vector3(0, 2, 0);	
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(transform.position + sectorM, (handBrakeTime - handBrakeTimer/handBrakeTime) * 0.25f);
		}
		if(nearColRightBack)
		{
			Vector3 sectorR = new Vector3(transform.right.x*0.4f,1f,transform.right.z);
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(transform.position + sectorR ,0.2f);
			
		}
		if(nearColLeftBack)
		{
			Vector3 sectorL = new Vector3(-transform.right.x*0.4f,1f,-transform.right.z);
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(transform.position + sectorL,0.2f);
		}
		
		Gizmos.color = Color.magenta;
		Gizmos.DrawLine(vehicle.targetNormalPoint,transform.position);
		Gizmos.DrawSphere(vehicle.targetNormalPoint, 0.5f);
		
		Gizmos.color = Color.white;
		Gizmos.DrawLine(vehicle.nextWPpos,transform.position);
	}
}
