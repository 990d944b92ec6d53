/*
 * Drives one race car, player or bot, by setting motor torque, brake torque and steer angle on
 * four WheelColliders each physics step, and follows the track's waypoint chain to count laps and
 * rank itself. Start caches components, reads stored upgrade values and records the start pose.
 * FixedUpdate ranks the car, reads tilt and touch input for the player, then runs FakeControlls2.
 * Update handles stall and flip detection, skid sound, waypoint switching and tilt damping.
 * LateUpdate refreshes carSpeed in km/h for the next frame. A kill leads through
 * KillAnimationEnded and RespawnAfterKill to Respawn, which places the car on the path behind the
 * next waypoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SimpleVehicle : MonoBehaviour {
	public string nickName = "Player";
    /// <summary>
    /// Found in Start by searching for an object named "ArrowOffset"; Update uses it only when
    /// showSpeed is on.
    /// </summary>
    MeterArrow speedArrow;
    public CarSettingsController settingsController;
	public WheelCollider FrontLeftWheel;
	public WheelCollider FrontRightWheel;
	public WheelCollider BackLeftWheel;
	public WheelCollider BackRightWheel;
	public float maxSpeed = 150.0f;
	/// <summary>
	/// Speed in km/h, written only in LateUpdate as velocity magnitude times 3.6, so Update and
	/// FixedUpdate read the value from the last LateUpdate.
	/// </summary>
	public float carSpeed = 0.0f;
	float carPrevSpeed = 0.0f;
    public float steeringAngleNormalizingSpeed = 200.0f;
    public float currStearingCoeff = 0.0f;
    public float currStearingMultiplayer = 2000.0f;
	public float breackingCoeff = 0.01f;
    public float dragCoeff = 100.0f;
    public float dragCoeffMultiplayer = 1.0f;
    public float dragCoeffAdded = 0.01f;
	/// <summary>
	/// Index into GearRatio for Normalontrols and ShiftGears, so GearRatio needs at least one entry
	/// whenever those run.
	/// </summary>
	public int CurrentGear = 0;
	public List<float> GearRatio = new List<float>();
	float EngineRPM = 0.0f;
	public float DifferentialRatio = 3.1f;
	public float EngineTorque = 600.0f;
	public float MaxEngineRPM = 3000.0f;
	public float MinEngineRPM = 1000.0f;
	public bool HandBrake = false;
	public bool IsReversing = false;
	public int BrakeTorqueFront = 40;
	public int BrakeTorqueRear = 60;
	public int HandBrakeTorque = 100;
	public bool RearDrive = true;
	Vector3 initialPos = Vector3.zero;
    public int currentLap = 1;
    /// <summary>
    /// Chooses between the 50000 and 10000 downward force in FakeControlls2; restart and respawn
    /// clear it, and EnableAdditionalGravity sets it again after 0.5 s.
    /// </summary>
    bool isNeedToApplyAdditionalGravityForce = true;
    public string respawnEffectPrefabName = "RespawnCar";
    public float normalMaxAngleVelocity = 0.3f;
    public GameObject waypointContainer;
    List<Transform> waypoints;
    public int currentWaypoint;
    public float editorStearingCoeff = 4.0f;
    public float editorTorqueCoeff = 1.0f;
	public float inputSteer = 0f;
    public float mobileStearingCoeff = 0.5f;
	public float inputTorque = 0f;
	public float inputBreak = 0f;
	public bool FrontDrive = false;
    public bool ControlledByPlayer;
    public float torqueLowerByStearingCoeff = 5.0f;
	public AudioSource skidSound;
	public AudioSource effectsSound;
	public AudioClip crashSound;
    string collisionHurtMessage = "Hurt";
    /// <summary>
    /// Other cars' transforms, filled by GetCars and checked by IsOtherCarHere so that a respawn
    /// keeps 10 units away from them.
    /// </summary>
    List<Transform> cars;
    public GameObject carsContainer;
    int topGear = 6;
    float gearShiftTime = 0.1f;
    public float respawnTime = 2.0f;
    public float respawnSpeedThrash = 5.0f;
    Quaternion initialRotation;
    string PlayerKilledNotification = "PlayerKilled";
    string BotKilledNotification = "BotKilled";
    public int currentPlaceOnTheTrack;
    public float estimateDistance;
    public bool isFinished = false;
    public bool isStarted = false;
    [HideInInspector]public CarSoundController soundController;
    /// <summary>
    /// Indices 0, 1 and 2 are the PlayerPrefs keys read by getParamValue; Start adds index 0 to
    /// EngineTorque, 1 to dragCoeff and 2 to mobileStearingCoeff.
    /// </summary>
    [HideInInspector]public static string[] effectNames = { "Acceleration", "Speed", "Handling" };
    string playerRespawnEventName = "PlayerRespawn";
    string playerRestartEventName = "PlayerRestart";
    public string explosionEffectName = "CarGameExplosion1";
    public TrackData trackData;
    /// <summary>
    /// Cached in Start; DisableCollisions and EnableCollisions change the layer of each collider's
    /// object.
    /// </summary>
    Collider[] colliders;
    public GameObject collideEffect;
    ParticleEmitter collideEmitter;
    float maxSkidPitch = 2.0f;
    float skidPitchVolume = 2.5f;
    public Vector3 currentPosition = Vector3.zero;
    public bool underControl = true;
    Vector3 newAngles = Vector3.zero;
    public Transform bodyTransform;
    public Transform frontLeft;
    public Transform frontRight;
    public Transform backLeft;
    public Transform backRight;
    CarHealth health;
    bool isShuttingDown;
    bool controlledByPlayerBackup;
    /// <summary>
    /// This and controlledByPlayerBackup hold the values from Start, and LevelRestart restores
    /// both.
    /// </summary>
    int currentWaypointBackup;
    /// <summary>
    /// SetSkidParam raises skidParam and restarts skidTime; TrackSkidTime counts skidTime down and
    /// resets skidParam.
    /// </summary>
    float skidParam;
    float skidTime;
    bool shiftingGear;
    int gear;
    /// <summary>
    /// Base torque that UpdateCurrentTorque scales by a FakeGearRatio entry.
    /// </summary>
    public float fake2Torque = 8000;
    /// <summary>
    /// This and the next two factors multiply the drive torque in FakeControlls2; at their default
    /// of 1 they leave it unchanged.
    /// </summary>
    public float fakeOvertackingBoostCoeff = 1f;
    public float fakeSlowDownCoeff = 1f;
    public float fakeDistanceSpeedCoeff = 1f;
    /// <summary>
    /// OnKill clears both flags and RespawnAfterKill sets them again; while torque is out of
    /// control FakeControlls2 forces full braking input.
    /// </summary>
    bool isSteeringUnderControl = true;
    bool isTorqueUnderControl = true;
    public float fakeMaxSpeed = 150.0f;
    /// <summary>
    /// Each entry is both a speed fraction of fakeMaxSpeed and a torque fraction of fake2Torque for
    /// that gear; LevelRestart and releasing the throttle set fakeCurrentGear to 5, so at least six
    /// entries are needed.
    /// </summary>
    public List<float> FakeGearRatio = new List<float>();
    [HideInInspector] public int maxEngine = 5;
    public float fake2BreakingSpeed = 100f;
    public float fake2BreakingMin = 0.5f;
	public float sideForce = 5000000f;
	public float torqueForce = 10000f;
	public float fakeTurnCoeff = 50f;
	public float maxStearingAngle = 15f;
    public float stearNormalizingTharshold = 0.25f;
	public Vector3 targetNormalPoint = Vector3.zero;
	public Vector3 currentNormalDirection = Vector3.zero;
	public Vector3 nextWPpos = Vector3.zero;
	public Vector3 previousWPPos = Vector3.zero;
	public Transform nextWP;
	public Vector3 rightBorderPoint = Vector3.zero;
	public Vector3 leftBorderPoint = Vector3.zero;
	public Vector3 closestWPPoint = Vector3.zero;
	public Vector3 closestPathPoint = Vector3.zero;
	public float WPSwitchRadius = 10f;
	public WayPoint wpData;
	public float distanceFromPreviousWP = 0f;
	public float distanceToNextWP = 0f;
    public bool showSpeed = false;
	/// <summary>
	/// Fetched in Awake so the component is ready before any Start or countdown call reaches
	/// SetNameLabel.
	/// </summary>
	void Awake() {
        health = gameObject.GetComponent<CarHealth>();
        if (health == null) {
            Debug.LogError ("Can't find health component");
        }
	}
	/// <summary>
	/// The calls run in dependency order: waypoint and car lists come before SetCurrentWPPoint and
	/// UpdateWPData, which read trackData and currentWaypoint, and the start pose is saved only
	/// after the upgrades are applied.
	/// </summary>
	void Start () {
        respawnDeadTimer = 0.0f;
        isFinished = false;
        isStarted = false;
		SetCenterOfMass();
		GetWaypoints();
        GetCars();
        SetCurrentWPPoint();
		UpdateWPData();
        SetupSounds();
        if (ControlledByPlayer) {
            // The float is cast to int before the stored bonus is added, so a dragCoeff of 100.7
            // with a stored bonus of 20 becomes 120; mobileStearingCoeff gets only the bonus,
            // because its base is 0.
            dragCoeff = getAffectedParameterValue(1,(int)dragCoeff);
            mobileStearingCoeff += getAffectedParameterValue(2,0);
            EngineTorque = getAffectedParameterValue(0,(int)EngineTorque);
        }
        if (settingsController != null) {
            settingsController.CarHaveStarted();
        } 
        initialPos = transform.position;
        initialRotation = transform.rotation;
		currentWaypointBackup = currentWaypoint;
        controlledByPlayerBackup = ControlledByPlayer;
        isFinished = false;
        GetNonFXRenderers();
        colliders = gameObject.GetComponentsInChildren<Collider>();
        // The prefab reference is replaced by an instance parented to the car; emission stays off
        // so particles appear only through the Emit calls in OnCollisionEnter.
        if (collideEffect != null) {
            collideEffect = Instantiate (collideEffect,transform.position,Quaternion.identity) as GameObject;
            collideEffect.transform.parent = transform;
            collideEmitter = collideEffect.GetComponent<ParticleEmitter>();
            collideEmitter.emit = false;
        }
		// The clip is set once here; PlayImpactSample only changes volume and pitch before
		// replaying it.
		effectsSound.clip = crashSound;
        // ConstrainAngles lowers this cap to 0.1 for a while, and NormalizeAngularVelocity
        // restores this value.
        rigidbody.maxAngularVelocity = normalMaxAngleVelocity;
        // Only player cars listen for KillAnimationEnded; bots call it directly from OnKill.
        // RemoveNotificationEventObservers removes this observer.
        if (ControlledByPlayer) {
            NotificationCenter.DefaultCenter.AddObserver(this,"KillAnimationEnded");
        }
        
        GameObject speedArrowObj = GameObject.Find("ArrowOffset");
        if (speedArrowObj != null) { 
            speedArrow = speedArrowObj.GetComponent<MeterArrow>();
        }
        if (ControlledByPlayer) {
           MakePlayerNickName();
        }
	}
    /// <summary>
    /// Removes the observer at quit and sets the flag, so OnDestroy, which runs during shutdown
    /// too, does not remove it a second time.
    /// </summary>
    void OnApplicationQuit () {
        isShuttingDown = true;
        RemoveNotificationEventObservers();
    }

    void OnDestroy () {
        if (!isShuttingDown) {
            RemoveNotificationEventObservers();
        }
    }

    /// <summary>
    /// Returns early when DefaultCenter evaluates false, so teardown does not call into a
    /// notification center that is already gone.
    /// </summary>
    void RemoveNotificationEventObservers () {
        if (!NotificationCenter.DefaultCenter) {
            return;
        }

        NotificationCenter.DefaultCenter.RemoveObserver(this, "KillAnimationEnded");
    }
    /// <summary>
    /// Renderers on the "FX" layer are left out, so Blinking toggles only the renderers that remain
    /// in this list.
    /// </summary>
    void GetNonFXRenderers () {
        renderers = new List<Renderer>();
        int fxLayer = LayerMask.NameToLayer("FX");
        Renderer[] rends = gameObject.GetComponentsInChildren<Renderer>();
        
        foreach(Renderer rend in rends) {
            if (rend.gameObject.layer != fxLayer) {
                renderers.Add (rend);
            } 
        }
    }
    /// <summary>
    /// Points currentNormalDirection along the nearest forward waypoint without changing
    /// currentWaypoint; CheckWPSwitching overwrites the direction on the next Update.
    /// </summary>
    void SetCurrentWPPoint () {
        int WP = trackData.NearestForwardWPIndex(transform.position);
        Transform wp = trackData.waypoints[WP];
        currentNormalDirection = wp.forward;
    }
	/// <summary>
	/// isStarted is set before BroadcastMessage, which also reaches this component; the re-entered
	/// call finds isStarted true and does not broadcast again. The skid sound starts playing
	/// silently so TrackSkidTime only has to raise the volume.
	/// </summary>
	public void CountDownFinished () {
        if (isStarted == false) {
            isStarted = true;
            BroadcastMessage("CountDownFinished",SendMessageOptions.DontRequireReceiver);
        }
        skidSound.volume = 0.0f;
        skidSound.Play();
	}
    /// <summary>
    /// Respawn starts this at 0.15 s, after EnableRigidBody has made the body non-kinematic at 0.1
    /// s, since a kinematic body ignores AddForce.
    /// </summary>
    IEnumerator AdditionalForce(float delay) {
         yield return new WaitForSeconds(delay);
         rigidbody.AddForce(transform.forward*65,ForceMode.VelocityChange);
    }
    IEnumerator EnableRigidBody(float delay) {
         yield return new WaitForSeconds(delay);
         rigidbody.isKinematic = false;
    }
    IEnumerator EnableAdditionalGravity(float delay) {
         yield return new WaitForSeconds(delay);
         isNeedToApplyAdditionalGravityForce = true;
    }
    /// <summary>
    /// Puts the car back at its start pose 0.5 units higher and resets lap, waypoint, input and
    /// gear state; the body is kinematic for 0.1 s and the extra gravity is off for 0.5 s so the
    /// car settles before physics takes over again.
    /// </summary>
    public void LevelRestart () {
        Debug.LogWarning("RESTART");
        skidSound.volume = 0.0f;
        ControlledByPlayer = controlledByPlayerBackup;
        isFinished = false;
        isStarted = false;
        isNeedToApplyAdditionalGravityForce = false;
        currentLap = 1;
        transform.position = initialPos + Vector3.up * 0.5f;
        transform.rotation = initialRotation;
        inputBreak = 0f;
        inputSteer = 0f;
        inputTorque = 0f;
        respawnDeadTimer = 0.0f;
        CurrentGear = 0;
        currentWaypoint = currentWaypointBackup;

        Transform WP = trackData.waypoints[currentWaypoint];
        currentNormalDirection = WP.forward;

        UpdateWPData();
        // A velocity change equal to minus the current velocity stops the car within one step.
        rigidbody.AddForce(-rigidbody.velocity,ForceMode.VelocityChange);
        rigidbody.AddForce(Vector3.up*10);
        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.isKinematic = true;
        StartCoroutine("EnableRigidBody", 0.1f);
        StartCoroutine("EnableAdditionalGravity", 0.5f);

        // Sets the same gear and curve start that UpdateCurrentTorque uses when there is no
        // throttle.
        fakeCurrentGear = 5;
        fake2CurrentTorque = 1f;
        currentAccelerationCurveTime = 0.0f;
        BroadcastMessage("OnRestart",SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Bots get a random name here; for the player MakeNickname only writes the stored name to the
    /// label again.
    /// </summary>
    public void CountDownStarted () {
        if (soundController != null) {
            soundController.CountDownStart();
        }
        MakeNickname();
	}
    public void MakePlayerNickName () {
        nickName = PlayerPrefs.GetString("PlayerName","PLAYER");
        SetNameLabel();
    }
    public void MakeNickname () {
        if (!ControlledByPlayer) {
            nickName = RandomNaming.instance.GetRandomName();
        }
        SetNameLabel();
    }
    public void SetNameLabel () {
        if (health != null && health.healthBar != null && health.healthBar.nameLabel != null) {
            health.healthBar.nameLabel.text = nickName;
        }
    }
    /// <summary>
    /// Returns the int stored under effectNames[paramIndex], or defaultValue when the key is
    /// absent; an index outside 0 to 2 throws IndexOutOfRangeException.
    /// </summary>
    public static int getParamValue (int paramIndex, int defaultValue) {
        int value = defaultValue;
        if(PlayerPrefs.HasKey(effectNames[paramIndex])) {
            value = PlayerPrefs.GetInt(effectNames[paramIndex]);
        }
        return value;
    }
    /// <summary>
    /// The default is 0, so a missing key returns basicValue unchanged.
    /// </summary>
    public static int getAffectedParameterValue (int effectIndex, int basicValue) {
        int value = getParamValue(effectIndex,0);
        int returnedValue = basicValue + value;
        return returnedValue;
    }
	/// <summary>
	/// GetComponentsInChildren also returns the container itself and every nested transform, so
	/// only transforms with a rigidbody that are neither the container nor this car are kept.
	/// </summary>
	void GetCars () {
		cars = new List<Transform>();
		Transform[] carTransforms = carsContainer.GetComponentsInChildren<Transform>();
		foreach (Transform car in carTransforms) {
			if (car != carsContainer.transform && car != transform && car.rigidbody != null) {
				cars.Add(car);
			}
		}
	}
    void SetupSounds () {
    }
	/// <summary>
	/// Puts the centre of mass 0.75 units below the car's origin in local space, which makes
	/// rolling over harder.
	/// </summary>
	void SetCenterOfMass() {
		rigidbody.centerOfMass = new Vector3(0.0f, -0.75f, 0.0f);
	}
	/// <summary>
	/// The player steers by tilting, since inputSteer takes the accelerometer's x directly, and
	/// throttle is full unless the screen is touched, in which case it brakes fully. Above 50 km/h
	/// steering takes some throttle away: with inputSteer 0.5, coefficient 5 and a 0.02 s step,
	/// torque is 1 − 0.05 = 0.95, never below 0.
	/// </summary>
	void UpdateInputControls() {
        float throttle = 0.0f;
        float steer = 0.0f;
		inputBreak = 0.0f;
        float accelerometr = 0.0f;
        if (Input.acceleration.x > 0.1f) {
            accelerometr = 1f;
        }
        if (Input.acceleration.x < -0.1f) {
            accelerometr = -1f;
        }
        accelerometr = Input.acceleration.x;
        inputSteer = accelerometr;
        throttle = 1f;
        if (isScreenTouched) {
            throttle = 0f;
        }
        if (throttle > 0f) { //ACCELERATION
			if (carSpeed > 50f) {
                 inputTorque = throttle - (Mathf.Abs(inputSteer * torqueLowerByStearingCoeff * Time.deltaTime));
                if (inputTorque < 0f) {
                    inputTorque = 0f;
                }
			} else {
				 inputTorque = throttle;
			}
			inputBreak = 0.0f;
		} else {
			inputTorque = 0f;
			inputBreak = 1f;
		}
	}
	/// <summary>
	/// Caps relative speed at 250 and measures the hit direction in the car's local space; an angle
	/// above 60 degrees from local up leaves out hits coming mainly from above.
	/// </summary>
	void OnCollisionEnter (Collision collInfo) {
		float velocity = collInfo.relativeVelocity.magnitude;
		if (velocity > 250f) {
			velocity = 250f;
		}
        float angle = Vector3.Angle(Vector3.up,transform.InverseTransformDirection(collInfo.relativeVelocity.normalized));
        float currCarAngle = Vector3.Angle(Vector3.up,transform.up);
		Vector3 velocityOnXandZ = new Vector3(collInfo.relativeVelocity.x,0,collInfo.relativeVelocity.z);
        float otherCollisionAngle = 0.0f;
        foreach (ContactPoint pt in collInfo.contacts) {
            // The loop keeps only the last contact's angle.
            otherCollisionAngle = Vector3.Angle(pt.normal,transform.InverseTransformDirection(collInfo.relativeVelocity.normalized));
        }
        if (angle > 60f && carSpeed > 100f) {
            // Obstacle hit: bounces the car's horizontal motion off the contact normal at half
            // strength. At the 250 cap damage is 5 + 1 = 6, sent as 6 / 100 × 60 = 3.6.
            if (collInfo.gameObject.tag == "Obstacle" && collInfo.contacts.Length > 0) {
                Vector3 newForceVector = new Vector3(collInfo.contacts[0].normal.x,0,collInfo.contacts[0].normal.z);
                rigidbody.AddForce(Vector3.Reflect(-velocityOnXandZ.normalized, newForceVector) * 0.5f, ForceMode.VelocityChange);
                PlayImpactSample(1f);
                float damage = 5f + velocity/250f;
                gameObject.SendMessageUpwards(collisionHurtMessage,(damage/100) * 60);
            }
            if (collInfo.gameObject.tag == "Vehicle") {
                // Reacts only when the other car is in front of this one, with a positive local z.
                if(transform.InverseTransformPoint(collInfo.gameObject.transform.position).z > 0) {
                    inputBreak = 1f;
                    inputSteer = 0f;
                    inputTorque = 0f;

                    rigidbody.AddForce(-rigidbody.velocity*0.25f,ForceMode.VelocityChange);
                    rigidbody.angularVelocity = Vector3.zero;
                    PlayImpactSample(1f);
                    // At 125 relative speed damage is 5 + 0.5 × 40 = 25; the slower of the two
                    // cars takes double, here 50.
                    float damage = 5f + velocity/250f * 40;
                    if (collInfo.gameObject.rigidbody.velocity.magnitude > rigidbody.velocity.magnitude) {
                        collInfo.gameObject.SendMessageUpwards(collisionHurtMessage,damage);
                        gameObject.SendMessageUpwards(collisionHurtMessage,damage*2);
                    } else {
                        collInfo.gameObject.SendMessageUpwards(collisionHurtMessage,damage*2);
                        gameObject.SendMessageUpwards(collisionHurtMessage,damage);
                    }
                }
            }
            if (collideEffect != null) {
                collideEffect.transform.position = collInfo.contacts[0].point;
                if (collideEmitter != null) {
                    collideEmitter.Emit(10);
                }
            }
        } 
        // A second, lower speed threshold for sparks on glancing side hits, judged by the
        // contact-normal angle.
        if (otherCollisionAngle > 45 && angle > 80 && carSpeed > 40f) {
            if (collideEffect != null) {
                collideEffect.transform.position = collInfo.contacts[0].point;
                if (collideEmitter != null) {
                    collideEmitter.Emit(10);
                }
            }
        }
		// Runs for every collision, so an obstacle or vehicle hit in the branch above plays the
		// sample twice.
		PlayImpactSample(1f);
	}
	/// <summary>
	/// Pitch grows with volume: volume 1 gives pitch 1, volume 0 gives 0.5.
	/// </summary>
	void PlayImpactSample (float volume) {
		effectsSound.volume = volume;
		effectsSound.pitch = 0.5f + volume/2.0f;
		effectsSound.Play();
	}
	void ShutDown () {
		CurrentGear = 0;
		BackLeftWheel.motorTorque = 0.0f;
		BackRightWheel.motorTorque = 0.0f;
		FrontLeftWheel.motorTorque = 0.0f;
		FrontRightWheel.motorTorque = 0.0f;
		FrontLeftWheel.brakeTorque = 0.0f;
		FrontRightWheel.brakeTorque = 0.0f;
		BackLeftWheel.brakeTorque = 0.0f;
		BackRightWheel.brakeTorque = 0.0f;
	}
    /// <summary>
    /// Keeps only the largest value and restarts the 0.25 s window only for a larger one; once
    /// TrackSkidTime resets skidParam to 0, smaller values are accepted again.
    /// </summary>
    public void SetSkidParam (float newSkidParam) {
        if (newSkidParam > skidParam) {
            skidParam = newSkidParam;
            skidTime = 0.25f;
        }
    }
    /// <summary>
    /// True when any car in the list is within 10 units of pos.
    /// </summary>
    bool IsOtherCarHere (Vector3 pos) {
        foreach (Transform car in cars) {
            if (car.gameObject.GetInstanceID() == transform.gameObject.GetInstanceID()) {
                break;
            }
            
            float dist= Vector3.Distance(car.position,pos);
            if (dist < 10) {
                return true;
            }
        } 
        return false;
    }
    /// <summary>
    /// Starts at the next waypoint and steps 2 units back toward the previous waypoint until no car
    /// is within 10 units; a car sitting right on the waypoint pushes the spot five steps, to 10
    /// units back.
    /// </summary>
    Vector3 RespawnPosition () {
        Vector3 startRespPosition =  nextWPpos;
        Vector3 vecToPrevious = (previousWPPos - nextWPpos).normalized;
        float toside = 2f;
        while (IsOtherCarHere(startRespPosition)) {
            startRespPosition = startRespPosition + vecToPrevious*toside;
        }
        return startRespPosition;
    }
    /// <summary>
    /// Takes away control at once; the player waits for the KillAnimationEnded notification before
    /// respawning, while a bot respawns right away.
    /// </summary>
    public void OnKill () {
        isSteeringUnderControl = false;
        isTorqueUnderControl = false;
        StartCoroutine("Explosions");
        if (ControlledByPlayer) {
            NotificationCenter.DefaultCenter.PostNotification(this,PlayerKilledNotification);
        } else {
            NotificationCenter.DefaultCenter.PostNotification(this,BotKilledNotification);
            KillAnimationEnded();
        }
        
    }
    /// <summary>
    /// Spawns two explosions in the same frame.
    /// </summary>
    IEnumerator Explosions () {
        RandomExplosion();
        RandomExplosion();
        yield return null;
    }
    void RandomExplosion () {
        GameObject expl = ObjectPool.instance.GetObjectForType(explosionEffectName,false);
        if (expl != null) {
            // Offsets each explosion by up to one unit forward or back and one unit left or right
            // of the car.
            expl.transform.position = transform.position + transform.forward * (-1f + UnityEngine.Random.value * 2f) + transform.right * (-1f + UnityEngine.Random.value * 2f);
            expl.transform.parent = transform;
        }
    }
    /// <summary>
    /// Stops any running RespawnAfterKill first, so a repeated kill never leaves two respawn
    /// sequences running.
    /// </summary>
    public void KillAnimationEnded () {
        StopCoroutine("RespawnAfterKill");
        StartCoroutine("RespawnAfterKill");
    }
    /// <summary>
    /// Collision layers stay switched for 1 s, which matches the blink time, and control comes back
    /// straight away.
    /// </summary>
    IEnumerator RespawnAfterKill () {
        DisableCollisions();
        Respawn();
        Blink();
        isSteeringUnderControl = true;
        isTorqueUnderControl = true;
        yield return new WaitForSeconds(1f);
        EnableCollisions();
    }
    /// <summary>
    /// Moves the car to a free spot on the path, facing from the previous to the next waypoint,
    /// cancels its velocity, and uses the same kinematic and gravity delays as LevelRestart, plus a
    /// forward push at 0.15 s.
    /// </summary>
    public void Respawn () {
        GameObject expl = ObjectPool.instance.GetObjectForType(respawnEffectPrefabName,false);
        if (expl != null) {
            expl.transform.parent = transform;
            expl.transform.position = transform.position;
        }
        isNeedToApplyAdditionalGravityForce = false;
        respawnTimer = 0.0f;
        respawnDeadTimer = 0.0f;
        transform.position = RespawnPosition() + new Vector3(0,1f,0);
        transform.rotation = Quaternion.LookRotation(nextWPpos - previousWPPos);
        rigidbody.AddForce(-rigidbody.velocity,ForceMode.VelocityChange);
        rigidbody.isKinematic = true;
        StartCoroutine("EnableRigidBody", 0.1f);
        StartCoroutine("EnableAdditionalGravity", 0.5f);
        StartCoroutine("AdditionalForce",0.15f);
        // Stall tracking stays off until LateUpdate sees the speed rise above respawnSpeedThrash,
        // so standing at the respawn point does not trigger another respawn.
        needToTrackRespawn = false;
        BroadcastMessage("OnRespawn",SendMessageOptions.DontRequireReceiver);
        if (ControlledByPlayer) {
            NotificationCenter.DefaultCenter.PostNotification(this,playerRespawnEventName);
        }
        SetCurrentWPPoint();
        if (bodyTransform != null) {
            bodyTransform.localRotation = Quaternion.identity;
        }
    }
    public float respawnTimer = 0.0f;
    public float respawnDeadTimer = 0.0f;
    public bool needToTrackRespawn;
    /// <summary>
    /// Does nothing before the start or after the finish. Tilted more than 90 degrees, the car
    /// respawns at once. Otherwise, staying below respawnSpeedThrash longer than respawnTime, 5
    /// km/h for 2 s by default, also respawns it.
    /// </summary>
    void TrackRespawning () {
        if (isFinished || !isStarted) {
            return;
        }
        float currCarAngle = Vector3.Angle(Vector3.up,transform.up);
        if (currCarAngle > 90f) {
            Suicide();
        }
        if (!needToTrackRespawn) {
            return;
        }
        if (carSpeed < respawnSpeedThrash) {
            respawnDeadTimer+= Time.deltaTime;
            if (respawnDeadTimer > respawnTime) {
                Suicide();
            }
        } else {
            respawnDeadTimer = 0.0f;
        }
    }
    /// <summary>
    /// Respawn with an explosion and blinking, but with no kill notification and no collision-layer
    /// switch.
    /// </summary>
    public void Suicide () {
        GameObject expl = ObjectPool.instance.GetObjectForType(explosionEffectName,false);
        if (expl != null) {
            expl.transform.position = transform.position;
            expl.transform.parent = transform;
        }
        Respawn();
        Blink();
    }
    /// <summary>
    /// The skid sound plays only while the latest skidParam exceeds 2 in magnitude and its 0.25 s
    /// window is open.
    /// </summary>
    void TrackSkidTime () {
        if (!isStarted) {
            return;
        }
        if (skidTime > 0f) {
           skidTime-= Time.deltaTime; 
        }
        if ((Mathf.Abs(skidParam) > 2.0f) && (skidTime > 0f)) {
            skidSound.volume = skidPitchVolume;
            skidSound.pitch = 1f;
        } else {
            skidParam = 0.0f;
            skidSound.volume = 0f;
        }
    }
    void Update () {
        // Updates the needle only when the speed changed, passing half the km/h value.
        if (showSpeed && carPrevSpeed != carSpeed && speedArrow) {
            speedArrow.SetSpeed(carSpeed / 2.0f);
        }
    	currentPosition = transform.position;
        TrackRespawning();
        TrackSkidTime();
        CheckWPSwitching();
        UpdateWPVariables();
        ConstrainAngles();
	}
    float bodyZAngle = 0f;
    /// <summary>
    /// Tilts the visual body against the local roll rate: 0.1 rad/s gives a target of −5 degrees,
    /// and targets under 1 degree become 0. The angle moves toward the target at 40 degrees per
    /// second and is snapped to 0 when it would cross zero, then the body's z angle eases a quarter
    /// of the way there.
    /// </summary>
    void FakeBodyRotation () {
        Vector3 relativeVel = transform.InverseTransformDirection(rigidbody.angularVelocity);

        if (bodyTransform != null) {
            float maxAngle = 5f;
            float needAngle = -relativeVel.z * 50;
            if (Mathf.Abs(needAngle) < 1f) {
                needAngle = 0f;
            }
            float rotationSpeed = 40f;
            float rotationSpeed2 = 40f;
            float bodyAngleBackup = bodyZAngle;
            rotationSpeed2 = rotationSpeed;
            if ((bodyAngleBackup > 0f) && (bodyZAngle < bodyAngleBackup) || (bodyAngleBackup < 0f) && (bodyZAngle > bodyAngleBackup)) {
                rotationSpeed2 = rotationSpeed * 1f;
            }
            if (bodyZAngle < needAngle) {
                bodyZAngle+= Time.deltaTime * rotationSpeed2;
                if (bodyAngleBackup < 0 && bodyZAngle > 0) {
                    bodyZAngle = 0f;
                }
            } else if (bodyZAngle > needAngle) {
                bodyZAngle-= Time.deltaTime * rotationSpeed2;
                if (bodyAngleBackup > 0 && bodyZAngle < 0) {
                    bodyZAngle = 0f;
                }
            }
            newAngles.x = bodyTransform.localEulerAngles.x;
            newAngles.y = bodyTransform.localEulerAngles.y;
            newAngles.z = Mathf.LerpAngle(bodyTransform.localEulerAngles.z, bodyZAngle, 0.25f);
            bodyTransform.localEulerAngles = newAngles;
        }
    }
    /// <summary>
    /// When the local roll or pitch rate goes above 1 rad/s, angular speed is capped at 0.1 with an
    /// opposing torque; each trigger restarts the 1 s coroutine, so the normal cap returns 1 s
    /// after the last spike.
    /// </summary>
    void ConstrainAngles () {
        Vector3 relativeVel = transform.InverseTransformDirection(rigidbody.angularVelocity);
        if (((relativeVel.z < -1) || (relativeVel.z > 1) ||(relativeVel.x > 1) || (relativeVel.x < -1))) {
            rigidbody.maxAngularVelocity = 0.1f;
            rigidbody.AddTorque(-rigidbody.angularVelocity*2,ForceMode.Force);
            StopCoroutine("NormalizeAngularVelocity");
            StartCoroutine("NormalizeAngularVelocity",1.0f);
        }
    }
    IEnumerator NormalizeAngularVelocity (float delay) {
        yield return new WaitForSeconds(delay);
        rigidbody.maxAngularVelocity = normalMaxAngleVelocity;
    }
    /// <summary>
    /// Ranking runs every step, player input only while racing and under control, and
    /// FakeControlls2 whenever underControl is set.
    /// </summary>
    void FixedUpdate () {
        UpdatePlaceOnTrack();
        if ((ControlledByPlayer) && (!isFinished) && (isStarted) && (underControl)) {
            UpdateInputControls();
        }
        if (underControl) {
            FakeControlls2();
        }
	}
    /// <summary>
    /// Score is lap × 100000 + previous waypoint index × 1000 + distance along the segment; lap 2,
    /// waypoint 7 and 35 units give 207035. The ordering holds only while segments are shorter than
    /// 1000 and indices below 100. Place is the vehicle count minus the others not ahead, so with
    /// this car in the list the leader gets 1 and ties share the better place.
    /// </summary>
    void UpdatePlaceOnTrack() {
        if (isFinished) {
            return;
        }
        int wp = PreviousWPIndex();
        estimateDistance = currentLap * 100000+ wp * 1000 + distanceFromPreviousWP;
        int notAheadCount = 0;
        for (int i = 0; i < trackData.vehicles.Count; i++) {
            SimpleVehicle veh = trackData.vehicles[i];
            if ((veh != this) && (veh.estimateDistance <= estimateDistance)) {
                notAheadCount+= 1;
            }
        }
        currentPlaceOnTheTrack = trackData.vehicles.Count - notAheadCount;
    }

    /// <summary>
    /// Hands the car over from player input, cuts throttle and brakes at half strength; child
    /// components receive StartHandBraking and OnFinish.
    /// </summary>
    public void Finish () {
        isFinished = true;
        ControlledByPlayer = false;
        inputTorque = 0f;
        inputBreak = 0.5f;
        BroadcastMessage("StartHandBraking",0.5f,SendMessageOptions.DontRequireReceiver);
        BroadcastMessage("OnFinish",SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Steering is inputSteer × 8 degrees. Drive torque is the negated curve torque times the four
    /// multipliers. Brake torque is derived from that drive torque, so zeroing it before the start,
    /// after the finish or after a kill also removes braking. The downward force is scaled by
    /// deltaTime.
    /// </summary>
    public void FakeControlls2 () {
        UpdateCurrentTorque();
        Vector3 forwardWithoutY = new Vector3(transform.forward.x,0,transform.forward.z).normalized;

        if (isSteeringUnderControl) {
            FrontLeftWheel.steerAngle = inputSteer*0.5f*16;
            FrontRightWheel.steerAngle = inputSteer*0.5f*16;
        }
        if (isTorqueUnderControl) {
            currentTorque = -fake2CurrentTorque*dragCoeffMultiplayer*fakeOvertackingBoostCoeff*fakeSlowDownCoeff*fakeDistanceSpeedCoeff;
        } else {
            currentTorque = 0f;
            inputBreak = 1f;
        }
        UpdateBreakCoeffValue();
        if (isFinished || !isStarted) {
            currentTorque = 0f;
        }

        float currBrakeCoeff = -currentTorque*fake2CurrentBrakeCoeff;
        BackLeftWheel.brakeTorque = currBrakeCoeff;
        BackRightWheel.brakeTorque = currBrakeCoeff;
        FrontLeftWheel.brakeTorque = currBrakeCoeff;
        FrontRightWheel.brakeTorque = currBrakeCoeff;
        BackLeftWheel.motorTorque = currentTorque;
        BackRightWheel.motorTorque = currentTorque;
        FrontLeftWheel.motorTorque = currentTorque;
        FrontRightWheel.motorTorque = currentTorque;
        if (isNeedToApplyAdditionalGravityForce) {
            rigidbody.AddForce(-Vector3.up*50000f*Time.deltaTime);
        } else {
            rigidbody.AddForce(-Vector3.up*10000f* Time.deltaTime);
        }
    }
    /// <summary>
    /// Returns the first index from 1 up whose threshold, fakeMaxSpeed × ratio, is below carSpeed,
    /// or 0 if there is none.
    /// </summary>
    int GearForCarSpeed () {
        for (int i = 1, l = FakeGearRatio.Count; i < l ; i++) {
            if (carSpeed > fakeMaxSpeed * FakeGearRatio[i]) {
                return i;
            } 
        }
        return 0;
    }
    /// <summary>
    /// Torque moves from the previous gear's value to the current gear's value along
    /// torqueChangingCurve. The curve time approaches 1 by Lerp with factor deltaTime × 0.1, so
    /// reaching 0.98 takes about ln 50 / 0.1 ≈ 39 s of throttle, whatever the step size. The gear
    /// then goes up, but the new torque values apply only from the next call.
    /// </summary>
    void UpdateCurrentTorque () {
        float prevSpeed = 0f;
        if (fakeCurrentGear > 0) {
            prevSpeed = fakeMaxSpeed * FakeGearRatio[fakeCurrentGear - 1];
        }
        nextSwitchSpeed = fakeMaxSpeed * FakeGearRatio[fakeCurrentGear];
        float prevTorque = 0f;
        if (fakeCurrentGear > 0f) {
            prevTorque = fake2Torque*FakeGearRatio[fakeCurrentGear - 1];
        }
        float nextTorque = fake2Torque * FakeGearRatio[fakeCurrentGear];
        if (inputTorque > 0f) {
            currentAccelerationCurveTime = Mathf.Lerp(currentAccelerationCurveTime,1f,Time.deltaTime*0.1f);
            if ((currentAccelerationCurveTime > 0.98f) && (fakeCurrentGear < FakeGearRatio.Count - 1)) {
                fakeCurrentGear+=1;
                currentAccelerationCurveTime = 0f;
            }
        } else {
            // Releasing the throttle jumps to gear 5 with the curve at its start, so torque
            // becomes prevTorque + (nextTorque − prevTorque) × curve(0) for that gear.
            fakeCurrentGear = 5;
            currentAccelerationCurveTime = 0f;
        }
        currentAccelerationCurveValue = torqueChangingCurve.Evaluate(currentAccelerationCurveTime);
        fake2CurrentTorque = prevTorque + (nextTorque-prevTorque)*currentAccelerationCurveValue;
        if (fake2CurrentTorque < 0f) {
            fake2CurrentTorque = 0f;
        }
    }
    public float currentAccelerationCurveTime;
    public float currentAccelerationCurveValue;
    public float fake2CurrentBrakeCoeff;
    public float currentTorque;
    public AnimationCurve torqueChangingCurve;
    public float fake2CurrentTorque;
    public float nextSwitchSpeed;
    public int fakeCurrentGear;
    public float angleRightRoad = 0f;
    public bool showMobileStearing = false;
    float mobileStearing = 0f;
    /// <summary>
    /// Adds to inputSteer the sideways share (−1 to 1) of the direction toward the nearest point on
    /// the road line across the next waypoint, scaled by strength and deltaTime.
    /// </summary>
    void SteerToPathDirection (float strength) {
        Vector3 carOnRoadPos = ClosestPoint(rightBorderPoint,leftBorderPoint, transform.position);
        Vector3 relativePosToClosest = transform.InverseTransformPoint(new Vector3(carOnRoadPos.x,transform.position.y,carOnRoadPos.z));
        inputSteer+=(relativePosToClosest.x/relativePosToClosest.magnitude) * strength * Time.deltaTime;
    }
    /// <summary>
    /// Mathf.Lerp clamps its factor, so with the default speed of 100 and a 0.02 s step the factor
    /// is 2 and the coefficient jumps to 1 on the first braking step; it stays there until braking
    /// stops and it resets to 0.
    /// </summary>
    void UpdateBreakCoeffValue () {
            if ((inputBreak > 0) && (fake2CurrentBrakeCoeff < fake2BreakingMin)) {
                fake2CurrentBrakeCoeff = Mathf.Lerp(fake2CurrentBrakeCoeff,1f,Time.deltaTime*fake2BreakingSpeed);
            } else if (inputBreak <= 0) {
                fake2CurrentBrakeCoeff = 0.0f;
            }
    }
    /// <summary>
    /// Below 200 km/h pushes the car along the road direction and steers it with side force and yaw
    /// torque. Speed/200, clamped to 0–1, sets angular drag up to 0.8 and the wheel factor 1.25 −
    /// that value, 0.75 at 100 km/h. The wheels turn only when the car is within 87–92 degrees of
    /// the road's right-hand side or the steering sign points back toward the road direction;
    /// otherwise they straighten.
    /// </summary>
    public void FakeControlls () {
        if (carSpeed < 200f) {
            rigidbody.AddForce(currentNormalDirection*Time.deltaTime*250000);
        }
		rigidbody.AddForce(transform.right * Time.deltaTime * sideForce*inputSteer);
        float angleForCenter = Vector3.Angle(currentNormalDirection,transform.forward);
        float speedForAngularDrag = carSpeed / 200f;
        if (speedForAngularDrag < 0f) {
            speedForAngularDrag = 0f;
        }
        if (speedForAngularDrag > 1f) {
            speedForAngularDrag = 1f;
        }
        float turnCoeffForce = 1.25f - speedForAngularDrag;
        rigidbody.angularDrag = 0.8f*speedForAngularDrag;
        angleRightRoad = Vector3.Angle(currentNormalDirection,transform.right);
        bool turnByNormals = false;
        bool needToTurnAnyWay = false;
        if ((angleRightRoad <  87f) && (inputSteer >= 0f)) {
            turnByNormals = true;
            needToTurnAnyWay = true;
        }
        if ((angleRightRoad >  92f) && (inputSteer <= 0f)) {
            turnByNormals = true;
            needToTurnAnyWay = true;
        }
        if ((angleRightRoad <= 92f) && (angleRightRoad >= 87f)) {
            needToTurnAnyWay = true;
        }
        float coeff1 = 1f;
        rigidbody.AddRelativeTorque(new Vector3(0f,inputSteer*Time.deltaTime*torqueForce*coeff1,0));

		closestWPPoint = ClosestPoint (rightBorderPoint, leftBorderPoint, transform.position);
        Vector3 relativePosToClosest = transform.InverseTransformPoint(new Vector3(closestWPPoint.x,transform.position.y,closestWPPoint.z));
        inputSteer+=(relativePosToClosest.x/relativePosToClosest.magnitude)*2f*Time.deltaTime;
        if (needToTurnAnyWay) {
                FrontLeftWheel.steerAngle = fakeTurnCoeff*inputSteer*coeff1*turnCoeffForce;
                FrontRightWheel.steerAngle = fakeTurnCoeff*inputSteer*coeff1*turnCoeffForce;
        } else {
            FrontLeftWheel.steerAngle = 0f;
            FrontRightWheel.steerAngle = 0f;
            
        }
    }
  	/// <summary>
  	/// Drag grows with speed: 30 m/s with dragCoeff 100 gives 0.3 + 0.01. Motor torque is
  	/// −EngineTorque / ratio × differential × input × 100, so 600, ratio 2, 3.1 and full throttle
  	/// give −93000. Braking adds breackingSpeed toward zero and stops the torque at 0.
  	/// </summary>
  	public void Normalontrols () {
		rigidbody.drag = rigidbody.velocity.magnitude/(dragCoeff * dragCoeffMultiplayer) + dragCoeffAdded;
		EngineRPM = Mathf.Abs(BackLeftWheel.rpm + BackRightWheel.rpm) * GearRatio [CurrentGear] * DifferentialRatio;
		if (EngineRPM > MaxEngineRPM) {
			EngineRPM = MaxEngineRPM;
		}
		if (EngineRPM < 0) {
			EngineRPM = 0;
		}
		ShiftGears();
		if (inputBreak == 0f && !HandBrake) {
            ResetBrakeTorques();
			BackLeftWheel.motorTorque = -EngineTorque/GearRatio[CurrentGear] * DifferentialRatio * inputTorque*100;
			BackRightWheel.motorTorque = -EngineTorque/GearRatio[CurrentGear] * DifferentialRatio * inputTorque*100;
			FrontLeftWheel.motorTorque =  -EngineTorque/GearRatio[CurrentGear] * DifferentialRatio * inputTorque*100;
			FrontRightWheel.motorTorque =  -EngineTorque/GearRatio[CurrentGear] * DifferentialRatio * inputTorque*100;
		}
		if (HandBrake) {
			BackLeftWheel.brakeTorque = HandBrakeTorque;
			BackRightWheel.brakeTorque = HandBrakeTorque;
			FrontLeftWheel.brakeTorque =  HandBrakeTorque;
			FrontRightWheel.brakeTorque = HandBrakeTorque;
		} else if (inputBreak > 0f) {
			float breackingSpeed = breackingCoeff * Time.deltaTime;
			if (BackLeftWheel.motorTorque + breackingSpeed > 0) {
				breackingSpeed = -BackLeftWheel.motorTorque;
			}
			BackLeftWheel.motorTorque+= breackingSpeed;
			BackRightWheel.motorTorque+= breackingSpeed;
			FrontLeftWheel.motorTorque += breackingSpeed;
			FrontRightWheel.motorTorque += breackingSpeed;
		}
        if (ControlledByPlayer) {
            NormalizedStearing();
        } else {
            FrontLeftWheel.steerAngle = 35*inputSteer;
            FrontRightWheel.steerAngle = 35*inputSteer;
        }
	}
    float TimeForSpeed () {
        return 0;
    }

    /// <summary>
    /// Each call adds inputSteer × deltaTime × 2000 degrees, so 0.5 at 0.02 s adds 20 degrees,
    /// which is clamped to ±maxStearingAngle. Inside the dead zone the angle also returns toward
    /// centre at steeringAngleNormalizingSpeed degrees per second, and the final check sets it to 0
    /// if that return crossed zero.
    /// </summary>
    void NormalizedStearing () {
        mobileStearing = inputSteer;
        float oldStearingValue = FrontLeftWheel.steerAngle;
        float mulValue = inputSteer * 1.0f * Time.deltaTime * currStearingMultiplayer;
        FrontLeftWheel.steerAngle+= mulValue;
        FrontRightWheel.steerAngle+= mulValue;
        	if (FrontLeftWheel.steerAngle > maxStearingAngle) {
			FrontLeftWheel.steerAngle = maxStearingAngle;
		}
		if (FrontLeftWheel.steerAngle < -maxStearingAngle) {
			FrontLeftWheel.steerAngle = -maxStearingAngle;
		}
		if (FrontRightWheel.steerAngle > maxStearingAngle) {
			FrontRightWheel.steerAngle = maxStearingAngle;
		}
		if (FrontRightWheel.steerAngle < -maxStearingAngle) {
			FrontRightWheel.steerAngle = -maxStearingAngle;
		}
        bool leftNormalization = false;
        bool rightNormalization = false;
		if (Mathf.Abs(inputSteer) < stearNormalizingTharshold) {
            float normalizationValue = 0f;
            if (oldStearingValue > 0f) {
                leftNormalization = true;
                normalizationValue = -steeringAngleNormalizingSpeed*Time.deltaTime;
                if (oldStearingValue - normalizationValue < 0) {
                    normalizationValue-= normalizationValue - oldStearingValue;
                }
            } else if (oldStearingValue < 0f) {
                rightNormalization = true;
                normalizationValue = steeringAngleNormalizingSpeed*Time.deltaTime;
                if (oldStearingValue + normalizationValue > 0) {
                    normalizationValue-= normalizationValue + oldStearingValue;
                }
            }
			FrontLeftWheel.steerAngle+= normalizationValue;
			FrontRightWheel.steerAngle+= normalizationValue;
		}
        float newStearingValue = FrontLeftWheel.steerAngle;
        if (leftNormalization) {
            if (newStearingValue < 0) {
                FrontLeftWheel.steerAngle = 0;
                FrontRightWheel.steerAngle = 0;
            }
        } else {
            if (rightNormalization) {
                if (newStearingValue > 0) {
                    FrontLeftWheel.steerAngle = 0;
                    FrontRightWheel.steerAngle = 0;
                }
            }
        }
    }
	/// <summary>
	/// Runs after physics and Update, so carSpeed reflects this frame's motion; stall tracking is
	/// armed once the car has moved faster than the threshold.
	/// </summary>
	void LateUpdate () {
        carPrevSpeed = carSpeed;
		carSpeed = rigidbody.velocity.magnitude * 3.6f;
        if (!needToTrackRespawn) {
            if (carSpeed > respawnSpeedThrash) {
                needToTrackRespawn = true;
            }
        }
		FakeBodyRotation();
    }
    public bool isScreenTouched;
	/// <summary>
	/// At or above max RPM takes the first gear index whose average rear-wheel RPM × ratio ×
	/// differential falls below max; at or below min RPM takes the highest index whose value rises
	/// above min. With no match the gear stays as it was.
	/// </summary>
	void ShiftGears () {
		int AppropriateGear = CurrentGear;
		if (EngineRPM >= MaxEngineRPM) {
			for (int i = 0; i < GearRatio.Count; i ++) {
				if ( Mathf.Abs( BackLeftWheel.rpm + BackRightWheel.rpm )/2f * GearRatio [i] * DifferentialRatio < MaxEngineRPM ) {
					AppropriateGear = i;
					break;
				}
			}
			CurrentGear = AppropriateGear;
		}
		if (EngineRPM <= MinEngineRPM) {
			AppropriateGear = CurrentGear;
			for (int j = GearRatio.Count-1; j >= 0; j --) {
				if ( Mathf.Abs( BackLeftWheel.rpm + BackRightWheel.rpm )/2f * GearRatio [j] * DifferentialRatio > MinEngineRPM ) {
					AppropriateGear = j;
					break;
				}
			}
			CurrentGear = AppropriateGear;
		}
	}
	/// <summary>
	/// Every transform under the container except the container itself, in hierarchy order.
	/// </summary>
	void GetWaypoints () {
		Transform[] trans = waypointContainer.GetComponentsInChildren<Transform>();
		waypoints = new List<Transform>();
		foreach (Transform tr in trans) {
			if (tr != waypointContainer.transform) {
				waypoints.Add (tr);
			}
		}
	}

	/// <summary>
	/// Reads the target waypoint and its data at the same index, so waypointsDATA has to run
	/// parallel to waypoints. The road edges lie half a roadWidth either side along the waypoint's
	/// right: a width of 12 puts them 6 units out.
	/// </summary>
	void UpdateWPData () {
        if (trackData.waypoints == null) {
            return;
        }
        if (trackData.waypoints.Capacity == 0) {
            return;
        }
        nextWP = trackData.waypoints[currentWaypoint];
		nextWPpos = nextWP.position;
		previousWPPos = trackData.waypoints[PreviousWPIndex()].position;
		wpData = trackData.waypointsDATA[currentWaypoint];
		softBrake = wpData.softBrake;
		hardBrake = wpData.hardBrake;
		rightBorderPoint = nextWPpos+ nextWP.right * wpData.roadWidth * 0.5f;
    	leftBorderPoint = nextWPpos - nextWP.right * wpData.roadWidth * 0.5f;
	}
	/// <summary>
	/// Copied from the current waypoint's data by UpdateWPData.
	/// </summary>
	public int softBrake = 0;
	public int hardBrake = 0;

	void UpdateWPVariables () {
	}
	/// <summary>
	/// Measures progress on the previous-to-next segment, then switches waypoints when the car has
	/// passed the next waypoint's plane or is within WPSwitchRadius of it along the path; at most
	/// one switch happens per Update.
	/// </summary>
	void CheckWPSwitching () {
        currentNormalDirection = (nextWPpos - transform.position).normalized;
		closestWPPoint = ClosestPoint (rightBorderPoint, leftBorderPoint, transform.position);
		closestPathPoint = ClosestPoint (nextWPpos, previousWPPos, transform.position);
		distanceToNextWP = Vector3.Distance(nextWPpos,closestPathPoint);
		distanceFromPreviousWP = Vector3.Distance(previousWPPos,closestPathPoint);
		if (isBeforeNextWP()) {
			float distBetween = Vector3.Distance(closestPathPoint,nextWPpos);
			if (distBetween < WPSwitchRadius) {
				SwitchWP();
			}
		} else {
			SwitchWP();
		}
	}
	/// <summary>
	/// True when the direction to the next waypoint lies between 60 and 120 degrees from that
	/// waypoint's right axis.
	/// </summary>
	bool isBehindWPPoint () {
		float dot = 0f;
		dot = Vector3.Dot((nextWPpos - transform.position).normalized,nextWP.right);
		if (Mathf.Abs(dot) > 0.5f) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// True while the car is on or behind the next waypoint's plane, with a local z of 0 or less.
	/// </summary>
	public bool isBeforeNextWP () {
		if (nextWP.InverseTransformPoint(transform.position).z <= 0f) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// currentWaypoint is the target, so it becomes 1 just after waypoint 0 is passed; that is when
	/// the lap count goes up. With 10 waypoints the step from 9 to 0 leaves the lap alone and the
	/// step from 0 to 1 adds one.
	/// </summary>
	public void SwitchWP () {
		currentWaypoint++;
		if (currentWaypoint >= trackData.waypoints.Count) {
			currentWaypoint = 0;
		}
		if (currentWaypoint == 1) {
			currentLap++;
		}
		UpdateWPData();
	}

	/// <summary>
	/// Projects vPoint onto segment A–B and clamps it to the ends: A(0,0,0), B(10,0,0) and P(4,0,3)
	/// give (4,0,0), while P(−2,0,0) gives A. When A equals B the direction is zero, so t is 0 and
	/// A is returned.
	/// </summary>
	Vector3 ClosestPoint(Vector3 vA, Vector3 vB, Vector3 vPoint) { 
		var vVector1 = vPoint - vA; 
		var vVector2 = (vB - vA).normalized; 
		var linelength = Vector3.Distance(vA,vB);
		var t = Vector3.Dot(vVector2, vVector1);
		if(t <= 0) {
	    	return vA; 
		}
		if(t >= linelength) {
	    	return vB; 
		}
		var vVector3 = vVector2 * t; 
		var vClosestPoint = vA + vVector3; 
		return vClosestPoint; 
	} 
	void ResetBrakeTorques () {
		FrontLeftWheel.brakeTorque = 0f;
		FrontRightWheel.brakeTorque = 0f;
		BackLeftWheel.brakeTorque = 0f;
		BackRightWheel.brakeTorque = 0f;
	}
	/// <summary>
	/// Index after currentWaypoint, wrapping to 0 past the last waypoint.
	/// </summary>
	int NextWPIndex () {
		int nextIndex = currentWaypoint+1;
		int count = trackData.waypoints.Count;
		if (nextIndex >=  count) {
			nextIndex = 0;
		}
		return nextIndex;
	}
	/// <summary>
	/// Index before currentWaypoint, wrapping to the last waypoint; an empty list gives 0.
	/// </summary>
	public int PreviousWPIndex () {
		int prevIndex = 0;
		if (currentWaypoint == 0) {
			if (trackData.waypoints.Count > 0) {
				prevIndex = trackData.waypoints.Count-1;
			} else {
				prevIndex = 0;
			}
		} else {
			if (trackData.waypoints.Count > 0) {
				prevIndex = currentWaypoint-1;
			} else {
				prevIndex = 0;
			}
		}
		return prevIndex;
	}
    public void Blink () {
        StartCoroutine("Blinking",1.0f);
    }
    /// <summary>
    /// Hides and shows the listed renderers every 0.1 s until blinkTime has passed, about five
    /// cycles for 1 s; each pass ends with them shown, so the car is visible when the loop stops.
    /// </summary>
    IEnumerator Blinking (float blinkTime) {
        float endTime = Time.time + blinkTime;
        while (Time.time < endTime) {
            DisableRenderers();
            yield return new WaitForSeconds(0.1f);
            EnableRenderers();
            yield return new WaitForSeconds(0.1f);
        }
    }
    public List<Renderer> renderers;
    public void EnableRenderers () {
        foreach (Renderer rend in renderers) {
            rend.enabled = true;
        }
    }
    public void DisableRenderers () {
        foreach (Renderer rend in renderers) {
            rend.enabled = false;
        }
    }
    /// <summary>
    /// Puts each cached collider's object on layer 17, whatever layer it had before
    /// DisableCollisions.
    /// </summary>
    public void EnableCollisions () {
        foreach (Collider col in colliders) {
            col.gameObject.layer = 17;
        }
    }
    /// <summary>
    /// RespawnAfterKill keeps every collider's object on layer 18 for the first second after a
    /// respawn.
    /// </summary>
    public void DisableCollisions () {
        foreach (Collider col in colliders) {
            col.gameObject.layer = 18;
        }
    }
}
