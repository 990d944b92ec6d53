/*
 * Drives a non-player car each physics step by writing steer, brake and torque inputs and a target
 * point onto the SimpleVehicle. When the car is not player-controlled, CalculateAI first rebuilds
 * the neighbour slots from the other cars. It then runs, in order: hand-brake timeout, speed-based
 * auto-braking, the boost and overtake timers, side separation, head-on overtaking and a
 * once-per-second bonus lookup. Steering comes last and aims at whichever target point those steps
 * left behind: a bonus, an overtake point or the waypoint segment. The car list is built only
 * once, in Start, so cars that appear later are never considered.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleBotControl : MonoBehaviour
{
    public SimpleVehicle vehicle;
    /// <summary>
    /// Other cars' transforms, filled once by GetCars; every entry has a rigidbody, which
    /// CalculateDistances relies on when it reads velocity.
    /// </summary>
    private List<Transform> cars;
    public GameObject carsContainer;

    public Transform frontPoint;
    /// <summary>
    /// Length of the diagonal to the turning-check point, sqrt(front² + side²); with the defaults
    /// 10 and 2 it is about 10.2.
    /// </summary>
    private float turningCheckDistance;
    TrackData trackData;

    /// <summary>
    /// Which part of the road a car occupies; Middle is the central third of the road width, Left
    /// and Right are the outer parts.
    /// </summary>
    enum PlacementSide
    {
        Left,
        Middle,
        Right
    }

    private CarHealth health;
    public bool willTakeBonus;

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

    private bool isAlive = true;

    /// <summary>
    /// Cars farther away than this are never placed in a front slot or a rear flag by
    /// CalculateDistances.
    /// </summary>
    public float frontDistThrashold = 80;

    private float frontDist;
    private float overtakeCoeff;

    private float nearStateRadius = 40f;
    /// <summary>
    /// Lateral half-width in local units: a car ahead whose local x lies within ±1.5 is the
    /// straight-ahead obstacle, beyond that it is front-left or front-right.
    /// </summary>
    public float nearCollFrontWidth = 1.5f;

    private bool nearColLeftFront;
    private bool nearColRightFront;
    private bool nearColStraightFront;
    private bool nearColLeftBack;
    private bool nearColRightBack;

    public bool isOvertaking;
    /// <summary>
    /// Seconds since the last StartOvetaking; isOvertaking ends once this passes overtakingTime, so
    /// overtake steering lasts only while an obstacle keeps re-triggering it.
    /// </summary>
    private float overtakingTimer;

    private float overtakingTime = .1f;
    private float overtakingBoostTime = 1f;
    private float overtakingBoostTimer;

    /// <summary>
    /// Neighbour slots, cleared and refilled every step by CalculateDistances; null means no car in
    /// that zone.
    /// </summary>
    private Transform frontColTransform, frontRightColTransform, frontLeftColTransform, sideRightColTransform, sideLeftColTransform;

    /// <summary>
    /// GameObject.Find returns null when no object named TrackData exists, and the GetComponent
    /// call on the next line would then throw.
    /// </summary>
    private void Start()
    {
        var trackDataGO = GameObject.Find("TrackData");
        trackData = trackDataGO.GetComponent<TrackData>();
        health = gameObject.GetComponent<CarHealth>();

        GetCars();

        currentTargetingDirection = transform.forward;

		turningCheckDistance = new Vector3(turningCheckFrontDist, 0, turningCheckSideDist).magnitude;
    }

    private void FixedUpdate()
    {
        UpdateControls();
    }

    /// <summary>
    /// While a player drives, the bot clears all three inputs every step instead of computing them.
    /// </summary>
    private void UpdateControls()
    {
        if (!vehicle.ControlledByPlayer)
        {
            CalculateAI();
        }
        else
        {
            vehicle.inputSteer = 0;
            vehicle.inputBreak = 0;
            vehicle.inputTorque = 0;
        }
    }

    /// <summary>
    /// GetComponentsInChildren also returns the container itself, so the container and this car are
    /// excluded; only objects with a rigidbody count as cars.
    /// </summary>
    private void GetCars()
    {
        cars = new List<Transform>();
        var carsTransforms = carsContainer.GetComponentsInChildren<Transform>();
        foreach (var carTransform in carsTransforms)
        {
            if (carTransform != carsContainer.transform && carTransform != this.transform && carTransform.rigidbody != null)
            {
                cars.Add(carTransform);
            }
        }
    }

    /// <summary>
    /// Counts up from zero after StartHandBraking; the hand brake is released once it exceeds
    /// handBrakeTime (0.25 s).
    /// </summary>
    private float handBrakeTimer;
    /// <summary>
    /// Holds +1 or -1 from the latest placementOnTheRoad call; the Middle case uses it to choose
    /// which side to try first.
    /// </summary>
    private float signOfLastPlacementOnTheRoad;
    /// <summary>
    /// Nearest car that is more than 5 units ahead and more than 3 to the side; while one exists
    /// and the car is below fakeMaxSpeed, a boost is started.
    /// </summary>
    private Transform overtakeCandidat;

    public float turningCheckFrontDist = 10.0f;
    public float turningCheckSideDist = 2.0f;

    private Vector3 currentTargetingDirection = Vector3.zero;
    public float softBreakingCoeff = 0.3f;
    public float hardBreakingCoedff = 0.5f;

    public float overtakingSpeedCoeff = 0.2f;
    public float overtakingMinDistance = 8;
    public float separationDistance = 5;
    public float separationBreakCoeff = .5f;

    /// <summary>
    /// Negative infinity makes Time.time minus this equal +infinity, so the very first step
    /// performs a bonus lookup.
    /// </summary>
    private float lastBonusResultTime = Mathf.NegativeInfinity;
    /// <summary>
    /// Cached bonus index reused between lookups; -1 means no bonus.
    /// </summary>
    private int lastBonusResult = -1;

    public float bonusSteerCoeff = 1.5f;
    public float overtakingTorqueMultiplayer = 1f;
    /// <summary>
    /// Cancels any boost, zeroes steering, applies the given brake and restarts the hand-brake
    /// timer. The zero steer holds only until a later steering call in the same step writes
    /// inputSteer again. Setting the boost timer to -1 still lets StartBoost restart a boost later
    /// in the same step.
    /// </summary>
    private void StartHandBraking(float breakCoeff)
    {
        overtakingBoostTimer = -1f;
        vehicle.fakeOvertackingBoostCoeff = 1f;

        vehicle.inputSteer = 0;
        vehicle.inputBreak = breakCoeff;
        vehicle.HandBrake = true;
        handBrakeTimer = 0;
    }
    private float handBrakeTime = 0.25f;

    /// <summary>
    /// softBrake and hardBrake are speed thresholds. Example with softBrake 20 and hardBrake 40:
    /// speed 10 gives 0, speed 30 gives 0.3, speed 50 gives 0.5. A speed exactly equal to a
    /// threshold matches no branch and keeps the 0 that CalculateAI wrote just before the call. If
    /// both thresholds are 0, no braking is applied.
    /// </summary>
    private void CalculateAutoBreaking()
    {
        if ((vehicle.hardBrake == 0 && vehicle.softBrake == 0) || vehicle.carSpeed < vehicle.softBrake)
        {
            vehicle.inputBreak = 0;
            return;
        }

        if (vehicle.carSpeed < vehicle.hardBrake && vehicle.carSpeed > vehicle.softBrake)
        {
            vehicle.inputBreak = softBreakingCoeff;
        }

        if (vehicle.carSpeed > vehicle.hardBrake)
        {
            vehicle.inputBreak = hardBreakingCoedff;
        }
    }

    private bool isBehindWPPoint()
    {
        float dotProductResult = 0;
        dotProductResult = Vector3.Dot((vehicle.nextWPpos - vehicle.transform.position).normalized, vehicle.nextWP.right);

        if (Mathf.Abs(dotProductResult) > 0.5f)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sideways offset of an overtake point from the blocking car, and the margin kept inside the
    /// road edge when that point is accepted.
    /// </summary>
    public float overtakeStrafeDistance = 2f;
    public float overtakeMinusWidth = 0.2f;
    /// <summary>
    /// Projects the target onto the previous-to-next waypoint segment, signs the offset with the
    /// next waypoint's right axis and compares its length with a sixth of the road width. Example
    /// with roadWidth 12: the limit is 2, so a car 3 right of the line is Right and one 1 right is
    /// Middle. An offset of exactly 0 gets sign -1. The sign is stored as a side effect.
    /// </summary>
    private PlacementSide placementOnTheRoad(Transform target)
    {
        var wpClosest = ClosestPoint(vehicle.nextWPpos, vehicle.previousWPPos, target.position);
        var rightValue = Vector3.Dot(target.position - wpClosest, vehicle.nextWP.right);
        var sign = rightValue > 0 ? 1 : -1;
        this.signOfLastPlacementOnTheRoad = sign;
        var distance = Vector3.Distance(wpClosest, target.position);

        if (sign == 1 && distance > vehicle.wpData.roadWidth / 3 / 2)
        {
            return PlacementSide.Right;
        }

        if (sign == -1 && distance > vehicle.wpData.roadWidth / 3 / 2)
        {
            return PlacementSide.Left;
        }

        return PlacementSide.Middle;
    }

    private PlacementSide placementDueToTransform(Transform target)
    {
        var wpClosest = ClosestPoint(vehicle.nextWPpos, vehicle.previousWPPos, target.position);

        var inverted = target.InverseTransformPoint(wpClosest);

        var roadWidth = vehicle.wpData.roadWidth;
        if (inverted.x > roadWidth / 3 / 2)
        {
            return PlacementSide.Left;
        }

        if (inverted.x < -roadWidth / 3 / 2)
        {
            return PlacementSide.Right;
        }

        return PlacementSide.Middle;
    }



    private void SetNextTargetNormalPoint(Vector3 targetPoint)
    {
        vehicle.targetNormalPoint = targetPoint;
    }

    private void CalculateAI()
    {
        //calculate distances
        vehicle.targetNormalPoint = vehicle.nextWPpos;
        // Neighbour slots must be rebuilt before any decision below reads them.
        CalculateDistances();

        // Each StartHandBraking resets the timer, so repeated triggers keep the hand brake on past
        // 0.25 s.
        if (vehicle.HandBrake)
        {
            handBrakeTimer += Time.deltaTime;
            if (handBrakeTimer > handBrakeTime)
            {
                vehicle.HandBrake = false;
            }
        }


        // autobreaking
        vehicle.inputBreak = 0;
        // Hand-brake calls further down can raise the brake input again in the same step.
        CalculateAutoBreaking();

        //calculate boost and overtake timers
        UpdateOvertakingBoostTime();
        // Timers advance before new overtakes or boosts start, so anything started this step
        // begins counting next step.
        UpdateOvertaking();

        //SEPARATION

        bool shouldOvertake = false;

        // Separation: the front slots hold only the single nearest car ahead, so frontRight being
        // set means that car is ahead on the right. When a side car is within separationDistance
        // (5 by default), the car steers around it to the left if the left side is empty, and
        // hand-brakes if both sides are occupied.
        if (sideRightColTransform != null && frontRightColTransform != null)
        {
            var separationColRight = Vector3.Distance(transform.position, sideRightColTransform.position);
            if (separationColRight < separationDistance)
            {
                if (sideLeftColTransform == null)
                {
                    var left = CanOvertakeToLeft(sideRightColTransform.position);
                    if (left != Vector3.zero)
                    {
                        SetNextTargetNormalPoint(left);
                    }
                }
                else
                {
                    StartHandBraking(separationBreakCoeff);
                }
            }
        }

        // Mirror of the right-side check; it runs second, so its target point replaces one set
        // above.
        if (sideLeftColTransform != null && frontLeftColTransform != null)
        {
            var separationColLeft = Vector3.Distance(transform.position, sideLeftColTransform.position);
            if (separationColLeft < separationDistance)
            {
                if (sideRightColTransform == null)
                {
                    var right = CanOvertakeToRight(sideLeftColTransform.position);
                    if (right != Vector3.zero)
                    {
                        SetNextTargetNormalPoint(right);
                    }
                }
                else
                {
                    StartHandBraking(separationBreakCoeff);
                }
            }
        }

        if (overtakeCandidat != null && vehicle.carSpeed < vehicle.fakeMaxSpeed)
        {
            //try to hit nitro
            StartBoost();
        }

        //END SEPARATION
        // steering calculations
        overtakeCoeff = 0;

        float straightColDist = 0;
        float backColDist = 0;

        // Only a car within 30° of the heading counts as a head-on obstacle. Closer than
        // overtakingMinDistance (8) forces a full hand brake, but a pass is still attempted.
        if (frontColTransform != null && Vector3.Angle(transform.forward, frontColTransform.position - transform.position) < 30f)
        {
            straightColDist = Vector3.Distance(transform.position, frontColTransform.position);

            if (straightColDist < overtakingMinDistance)
            {
                StartHandBraking(1);
            }
            var normPoint = transform.InverseTransformPoint(frontColTransform.position);
            // The car passes on the side opposite the blocker. If the offset point falls off the
            // road, shouldOvertake records that there is no gap, and torque is then cut below.
            var wpPlacement = placementOnTheRoad(frontColTransform);
            if (wpPlacement == PlacementSide.Left)
            {
                var rightPoint = CanOvertakeToRight(frontColTransform.position);
                if (rightPoint != Vector3.zero)
                {
                    vehicle.targetNormalPoint = rightPoint;
                    StartOvetaking();
                }
                else
                {
                    shouldOvertake = true;
                }
            }
            else if (wpPlacement == PlacementSide.Right)
            {
                var leftPoint = CanOvertakeToLeft(frontColTransform.position);
                if (leftPoint != Vector3.zero)
                {
                    vehicle.targetNormalPoint = leftPoint;
                    StartOvetaking();
                }
                else
                {
                    shouldOvertake = true;
                }
            }
            else if (wpPlacement == PlacementSide.Middle)
            {
                shouldOvertake = true;
                // The sign comes from the placementOnTheRoad call just above; a value of 0 or more
                // means the blocker sits right of the line, so the left side is tried first, then
                // the right.
                if (signOfLastPlacementOnTheRoad >= 0)
                {
                    var lPss = CanOvertakeToLeft(frontColTransform.position);
                    if (lPss != Vector3.zero)
                    {
                        vehicle.targetNormalPoint = lPss;
                        StartOvetaking();
                        shouldOvertake = false;
                    }
                    else
                    {
                        lPss = CanOvertakeToRight(frontColTransform.position);
                        if (lPss != Vector3.zero)
                        {
                            vehicle.targetNormalPoint = lPss;
                            StartOvetaking();
                            shouldOvertake = false;
                        }
                    }
                }
                else
                {
                    var rPos = CanOvertakeToRight(frontColTransform.position);
                    if (rPos != Vector3.zero)
                    {
                        vehicle.targetNormalPoint = rPos;
                        StartOvetaking();
                        shouldOvertake = false;
                    }
                    else
                    {
                        rPos = CanOvertakeToLeft(frontColTransform.position);
                        if (rPos != Vector3.zero)
                        {
                            vehicle.targetNormalPoint = rPos;
                            StartOvetaking();
                            shouldOvertake = false;
                        }
                    }
                }
            }


            // Torque is written only during a race that has started and not finished: 0 when no
            // gap was found, full when passing. This method writes inputTorque nowhere else, so
            // with no head-on obstacle the input keeps its last value.
            if (!vehicle.isFinished && vehicle.isStarted)
            {
                if (shouldOvertake)
                {
                    vehicle.inputTorque = 0;
                }
                else
                {
                    vehicle.inputTorque = 1f;
                }
            }
        }

        //check collision with bonus
        willTakeBonus = false;
        int nearestBonus = -1;
        // The lookup runs at most once per second; between lookups the cached index is reused,
        // including -1.
        if (Time.time - lastBonusResultTime > 1f)
        {
            lastBonusResultTime = Time.time;
            nearestBonus = trackData.NearestActiveForwardBonusIndexFast(65, transform, 5, vehicle.currentWaypoint);
            lastBonusResult = nearestBonus;
        }
        else
        {
            nearestBonus = lastBonusResult;
        }

        // A bonus is taken only when it lies within 10° of the heading. Nitro and Shield are
        // always taken, Repair only when HP is below maximum, and any other type is ignored.
        if (nearestBonus >= 0)
        {
            var bonusPos = trackData.bonuses[nearestBonus].position;
            var forwardBonusAngle = Vector3.Angle(transform.forward, bonusPos - transform.position);
            if (forwardBonusAngle < 10)
            {
                var bonus = trackData.basicBonuses[nearestBonus];
                if (bonus.bonusType == BonusType.Nitro)
                {
                    willTakeBonus = true;
                }
                else if (bonus.bonusType == BonusType.Shield)
                {
                    willTakeBonus = true;
                }
                else if (bonus.bonusType == BonusType.Repair && health.HP_CUR < health.HP_MAX)
                {
                    willTakeBonus = true;
                }
            }

        }

        // A bonus is dropped when any car is straight ahead, or when its side, given by the sign
        // of local x, has a front or side car. Otherwise it becomes the target. A bonus at x
        // exactly 0 is always targeted.
        if (willTakeBonus)
        {
            //check if way to take bonus is clear of cars
            if (frontColTransform == null)
            {
                var bonusNormPoint = transform.InverseTransformPoint(trackData.bonuses[nearestBonus].position);
                if (bonusNormPoint.x < 0 && (frontLeftColTransform != null || sideLeftColTransform != null))
                {
                    willTakeBonus = false;
                }
                else if (bonusNormPoint.x > 0 && (frontRightColTransform != null || sideRightColTransform != null))
                {
                    willTakeBonus = false;
                }
                else
                {
                    vehicle.targetNormalPoint = trackData.bonuses[nearestBonus].position;
                }
            }
            else
            {
                willTakeBonus = false;
            }
        }

        // Steering priority is bonus, then overtaking, then waypoint. NavigateTowardsWaypoint
        // replaces targetNormalPoint, so targets set earlier steer the car only in the first two
        // branches. The 1.1 boost here replaces the value that UpdateOvertakingBoostTime set this
        // step.
        if (willTakeBonus && !shouldOvertake && !vehicle.HandBrake)
        {
            NavigateTowardNormalPoint(bonusSteerCoeff);

            vehicle.fakeOvertackingBoostCoeff = 1.1f;
        }
        else if (isOvertaking)
        {
            NavigateTowardNormalPoint(overtakingSpeedCoeff);
        }
        else
        {
            NavigateTowardsWaypoint();

        }
    }

    /// <summary>
    /// Restarts the 0.1 s overtaking window, even while one is already running.
    /// </summary>
    private void StartOvetaking()
    {
        overtakingTimer = 0;
        isOvertaking = true;
    }

    /// <summary>
    /// Starts a boost only after the previous one has expired (timer ≤ 0); a running boost is not
    /// extended.
    /// </summary>
    private void StartBoost()
    {
        if (overtakingBoostTimer <= 0)
        {
            overtakingBoostTimer = overtakingBoostTime;
        }
    }

    private void UpdateOvertaking()
    {
        if (isOvertaking)
        {
            overtakingTimer += Time.deltaTime;
            if (overtakingTimer > overtakingTime)
            {
                isOvertaking = false;
            }
        }
    }

    /// <summary>
    /// While the timer is positive, the torque multiplier is applied; when it expires, and on every
    /// idle step, it is reset to 1. With a 0.02 s physics step, a 1 s boost lasts about 50 steps.
    /// </summary>
    private void UpdateOvertakingBoostTime()
    {
        if (overtakingBoostTimer > 0)
        {
            vehicle.fakeOvertackingBoostCoeff = overtakingTorqueMultiplayer;
            overtakingBoostTimer -= Time.deltaTime;
            if (overtakingBoostTimer < 0)
            {
                vehicle.fakeOvertackingBoostCoeff = 1f;
            }
        }
        else
        {
            vehicle.fakeOvertackingBoostCoeff = 1f;
        }
    }

    /// <summary>
    /// Vector3.zero means no room, so a real point at the origin would read as no gap. The offset
    /// point is accepted only when it lies closer than half the road width minus the margin to the
    /// waypoint segment; with roadWidth 12 and a margin of 0.2 the limit is 5.8.
    /// </summary>
    private Vector3 CanOvertakeToRight(Vector3 target)
    {
        var right = RightOvertakePoint(target);
        var wpClosest = ClosestPoint(vehicle.nextWPpos, vehicle.previousWPPos, right);
        if (Vector3.Distance(wpClosest, right) < vehicle.wpData.roadWidth / 1 / 2 - overtakeMinusWidth)
        {
            return right;
        }

        return Vector3.zero;
    }

    private Vector3 CanOvertakeToLeft(Vector3 target)
    {
        var left = LeftOvertakePoint(target);
        var wpClosest = ClosestPoint(vehicle.nextWPpos, vehicle.previousWPPos, left);
        if (Vector3.Distance(wpClosest, left) < vehicle.wpData.roadWidth / 1 / 2 - overtakeMinusWidth)
        {
            return left;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// In Unity's left-handed axes Cross(up, forward) gives right; for example
    /// Cross((0,1,0),(0,0,1)) = (1,0,0). The point lies overtakeStrafeDistance to the right of the
    /// target, seen from this car, with the vertical removed.
    /// </summary>
    private Vector3 RightOvertakePoint(Vector3 target)
    {
        var direction = target - transform.position;
        var right = Vector3.Cross(Vector3.up, direction);
        return target + right.normalized * overtakeStrafeDistance;
    }

    /// <summary>
    /// Same offset as RightOvertakePoint, subtracted, so the point lies to the left of the target
    /// as seen from this car.
    /// </summary>
    private Vector3 LeftOvertakePoint(Vector3 target)
    {
        var direction = target - transform.position;
        var right = Vector3.Cross(Vector3.up, direction);
        return target - right.normalized * overtakeStrafeDistance;
    }

    /// <summary>
    /// More than half the road width from the segment, the car heads for the next waypoint;
    /// otherwise it follows closestWPPoint. Without waypoint data, steering keeps its previous
    /// value.
    /// </summary>
    private void NavigateTowardsWaypoint()
    {
        if (vehicle.wpData == null)
        {
            return;
        }
        var closest = ClosestPoint(vehicle.nextWPpos, vehicle.previousWPPos, transform.position);
        var distance = Vector3.Distance(closest, transform.position);
        if (distance > vehicle.wpData.roadWidth / 2)
        {
            vehicle.targetNormalPoint = vehicle.nextWPpos;
        }
        else
        {
            vehicle.targetNormalPoint = vehicle.closestWPPoint;
        }
        NavigateTowardNormalPoint(WayPointTurningSpeed);
    }
    public float WayPointTurningSpeed = 0.1f;
    /// <summary>
    /// The target is flattened to the car's height; x/magnitude in local space is the sine of the
    /// bearing, between -1 and 1. Example: a target 45° to the right gives 0.707 × 0.1 × 0.02 ≈
    /// 0.0014 at the default waypoint coefficient.
    /// </summary>
    private void NavigateTowardNormalPoint(float steeringCoeff)
    {
        var relativePoint = transform.InverseTransformPoint(new Vector3(vehicle.targetNormalPoint.x, transform.position.y, vehicle.targetNormalPoint.z));
        vehicle.inputSteer = relativePoint.x / relativePoint.magnitude * steeringCoeff * Time.deltaTime;
    }
    Vector3 castPosition = Vector3.zero;
    public float frontCollisionSensorDistance = 30f;

    private Vector3 getRightStearingDirectionVector()
    {
        var direction = frontPoint.position + transform.forward * turningCheckFrontDist + transform.right * turningCheckSideDist - frontPoint.position;
        return direction;
    }

    private Vector3 getLeftStearingDirectionVector()
    {
        var direction = frontPoint.position + transform.forward * turningCheckFrontDist - transform.right * turningCheckSideDist - frontPoint.position;
        return direction;
    }

    private bool CanSteerInDirection(Vector3 direction, float dist)
    {
        castPosition = Vector3.zero;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, direction, out hit, dist))
        {
            castPosition = hit.point;
            return false;
        }
        return true;
    }

    private Vector3 GetCollisionPoint(Vector3 fromPos, Vector3 targetPos)
    {
        var dir = targetPos - fromPos;
        RaycastHit hit;
        if (Physics.Raycast(fromPos, dir, out hit, dir.magnitude))
        {
            return hit.point;
        }

        return Vector3.zero;
    }

    private void CalculateDistances()
    {
        float mySpeed = rigidbody.velocity.magnitude;
        frontDist = Mathf.Infinity;
        var overtakeCandidateDist = Mathf.Infinity;

        nearColLeftFront = false;
        nearColRightFront = false;

        nearColStraightFront = false;

        nearColLeftBack = false;
        nearColRightBack = false;

        frontColTransform = null;
        frontRightColTransform = null;
        frontLeftColTransform = null;
        sideRightColTransform = null;
        sideLeftColTransform = null;

        overtakeCandidat = null;

        // The side slots take the last matching car in list order, not the nearest one; a car with
        // local x exactly 0 fills neither side.
        foreach (var car in cars)
        {
            if (car.gameObject.GetInstanceID() == transform.gameObject.GetInstanceID())
            {
                break;
            }
            Vector3 localCoords = transform.InverseTransformPoint(new Vector3(car.position.x, car.position.y, car.position.z));
            var dist = Vector3.Distance(transform.position, car.transform.position);

            var otherSpeed = car.rigidbody.velocity.magnitude;


            if (localCoords.x < 0 && localCoords.z < 10 && dist < 25)
            {
                sideLeftColTransform = car;
            }

            if (localCoords.x > 0 && localCoords.z < 10 && dist < 25)
            {
                sideRightColTransform = car;
            }

            // Tracks the nearest car more than 5 ahead and more than 3 to the side as the overtake
            // candidate.
            if (localCoords.z > 5 && Mathf.Abs(localCoords.x) > 3)
            {

                if (overtakeCandidat != null && dist < overtakeCandidateDist)
                {
                    overtakeCandidateDist = dist;
                    overtakeCandidat = car;
                }
                else if (overtakeCandidat == null)
                {
                    overtakeCandidat = car;
                    overtakeCandidateDist = dist;
                }
            }

            if (dist < frontDistThrashold)
            {
                if (localCoords.z >= 0)
                {
                    // Only the nearest car ahead within the threshold is kept, and all three front
                    // slots are cleared first, so at most one is set. With width 1.5, local x = -2
                    // is front-left and x = 1 is straight ahead.
                    if (dist < frontDist)
                    {
                        frontDist = dist;
                        nearColLeftFront = nearColRightFront = nearColStraightFront = false;
                        frontColTransform = frontRightColTransform = frontLeftColTransform = null;
                        if (localCoords.x < -nearCollFrontWidth)
                        {
                            nearColLeftFront = true;
                            frontLeftColTransform = car;
                        }
                        else if (localCoords.x > nearCollFrontWidth)
                        {
                            nearColRightFront = true;

                            frontRightColTransform = car;
                        }
                        else
                        {
                            nearColStraightFront = true;
                            frontColTransform = car;
                        }
                    }
                }
                else
                {
                    // Cars behind within nearStateRadius (40) set the rear flags; those within
                    // ±nearCollFrontWidth set neither.
                    if (dist < nearStateRadius)
                    {
                        if (localCoords.x < -nearCollFrontWidth)
                        {
                            nearColLeftBack = true;
                        }
                        else
                        {
                            if (localCoords.x > nearCollFrontWidth)
                            {
                                nearColRightBack = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Projects the point onto segment A–B and clamps to its ends. Example with A(0,0,0),
    /// B(10,0,0): P(4,0,3) gives (4,0,0), P(-2,0,1) gives A and P(15,0,0) gives B. If A equals B,
    /// the direction is zero and A is returned.
    /// </summary>
    private Vector3 ClosestPoint(Vector3 vA, Vector3 vB, Vector3 vPoint)
    {
        var v_APoint = vPoint - vA;

        var direction = (vB - vA).normalized;
        var length = Vector3.Distance(vA, vB);
        var dotP = Vector3.Dot(direction, v_APoint);
        if (dotP <= 0) return vA;
        if (dotP >= length) return vB;

        var proj = direction * dotP;
        var closestPoint = vA + proj;
        return closestPoint;
    }

    private void OnDrawGizmos()
    {
        if (vehicle.ControlledByPlayer)
            return;
    }
}
