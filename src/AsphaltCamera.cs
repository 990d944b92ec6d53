/*
 * A chase camera that stays still while an intro fly-through animation plays. After the animation,
 * each LateUpdate it moves behind and above a target with damped yaw, pulls back further for a
 * moment after a player rocket fires, and eases its up vector toward a tilted copy of another
 * transform's up. Notifications registered in OnEnable drive the state: CountdownStarted replays
 * the intro and stops following until FlyThroughAnimationFinished is called, while
 * PlayerRocketTriggered and GameRestart change the distance multiplier. It also moves a
 * "MusicSource" object under itself and hands it back to its stored parent before a scene change,
 * or to "CommonObjects" on destroy.
 */
using UnityEngine;
using System.Collections;

public class AsphaltCamera : MonoBehaviour
{
    public Transform upVectorTarget;
    public Transform target;
    public SimpleVehicle vehicle;
    public float zRotation = 0.0f;
    /// <summary>
    /// Velocity state that SmoothDamp reads and writes by ref, so it has to persist from one frame
    /// to the next.
    /// </summary>
    private float yVelocity = 0.0f;
    public Vector3 targetOffset = Vector3.zero;
    public SimpleVehicle playerVehicle;

    public float distance = 10.0f;
    public float height = 5.0f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
    public float zRotationSpeed = 10.0f;
    /// <summary>
    /// Smoothed up vector passed to LookAt. It starts at world up and is blended a little each
    /// frame.
    /// </summary>
    private Vector3 currentUp = Vector3.up;

    private Transform musicSourceTransform;
    private Transform commonObjectTransform;
    private Transform musicSourceNativeParent;

    public Animation flyThroughAnimation;
    private bool isShuttingDown = false;

    /// <summary>
    /// Target multiplier on distance: 1 in normal play and 2 during the rocket window.
    /// </summary>
    private float additionalDistance = 1.0f;
    /// <summary>
    /// Eased value that follows additionalDistance. Only this value scales the offset, so the
    /// distance change is gradual.
    /// </summary>
    private float additionalDistanceCurrent = 1.0f;

    /// <summary>
    /// Starts true, so the camera does not follow until FlyThroughAnimationFinished is called.
    /// </summary>
    private bool isInFlyThrough = true;

    public void CountdownStarted()
    {
        isInFlyThrough = true;
        if (flyThroughAnimation != null)
        {
            // Rewinding before Play restarts the clip from its first frame even if it has played
            // before. StopAll stops any other clip on the same Animation.
            flyThroughAnimation.Rewind("CameraFlighThrough");
            flyThroughAnimation.Play("CameraFlighThrough", PlayMode.StopAll);
        }
    }

    public void FlyThroughAnimationFinished()
    {
        isInFlyThrough = false;
    }

    void OnEnable()
    {
        // These notification names match the public methods of the same names below.
        // RemoveNotificationEventObservers removes the same four.
        NotificationCenter.DefaultCenter.AddObserver(this, "GameBeforeSceneChanged");
        NotificationCenter.DefaultCenter.AddObserver(this, "GameRestart");
        NotificationCenter.DefaultCenter.AddObserver(this, "PlayerRocketTriggered");
        NotificationCenter.DefaultCenter.AddObserver(this, "CountdownStarted");

        // because of Unity 3 handle missing music problem
         var musicGo = GameObject.Find("MusicSource");
        if (musicGo)
        {
            musicSourceTransform = musicGo.transform;
            if (musicSourceTransform)
            {
                musicSourceNativeParent = musicSourceTransform.parent;
                // Parents the music source under the camera. The previous parent is kept so
                // GameBeforeSceneChanged can restore it.
                musicSourceTransform.parent = transform;
                musicSourceTransform.position = Vector3.zero;
            }
        }
        
        var commonObjectGo = GameObject.Find("CommonObjects");
        if (commonObjectGo)
        {
           commonObjectTransform = commonObjectGo.transform;
        }
    }
    
    void OnApplicationQuit()
    {
        // Observers are removed here, and the flag makes OnDestroy skip that work and the music
        // reparenting while the application quits.
        isShuttingDown = true;
        
        RemoveNotificationEventObservers();
    }
    
    void OnDestroy()
    {
        if (!isShuttingDown)
        {
            RemoveNotificationEventObservers();
            
            // return music source back to its native place in hierarchy
            if (musicSourceTransform && commonObjectTransform)
            {
                musicSourceTransform.parent = commonObjectTransform;
            }
         }
    }

    private void RemoveNotificationEventObservers()
    {
        // Returns early when the notification center object no longer exists, so the removals
        // below are not attempted.
        if (!NotificationCenter.DefaultCenter)
        {
            return;
        }
        
        NotificationCenter.DefaultCenter.RemoveObserver(this, "GameBeforeSceneChanged");
        NotificationCenter.DefaultCenter.RemoveObserver(this, "GameRestart");
        NotificationCenter.DefaultCenter.RemoveObserver(this, "PlayerRocketTriggered");
        NotificationCenter.DefaultCenter.RemoveObserver(this, "CountdownStarted");
    }
    
    public void GameRestart()
    {
        Debug.LogError(" ! ! ! ! ! ! ! ! ! ! ! ! !  cam playing animation");
        // Both values are reset together, so the camera snaps back to normal distance with no
        // easing. The pending return coroutine is cancelled.
        additionalDistance = 1.0f;
        additionalDistanceCurrent = 1.0f;
        StopCoroutine("ReturnCamOffset");
    }

    public void PlayerRocketTriggered()
    {
        additionalDistance = 2.0f;
        // Stopping before starting restarts the one-second window from the latest rocket. Repeated
        // rockets keep the camera pulled back.
        StopCoroutine("ReturnCamOffset");
        StartCoroutine("ReturnCamOffset");
    }

	private IEnumerator ReturnCamOffset()
	{   
        yield return new WaitForSeconds(1.0f);
        // Only the target goes back to 1. FollowStraightBefore then eases
        // additionalDistanceCurrent back down.
        additionalDistance = 1.0f;
    }
    
    public void GameBeforeSceneChanged()
    {
        // return music source back to its native place in hierarchy
        if(musicSourceNativeParent != null)
        {
            // Runs only if OnEnable found a music source that had a parent.
            musicSourceTransform.parent = musicSourceNativeParent;
            musicSourceTransform.position = Vector3.zero;
        }
    }

    void LateUpdate()
    {
        // Following is skipped during the fly-through, so the animation alone drives the
        // transform.
        if (!isInFlyThrough)
        {
            FollowStraightBefore();
        }
    }

    public void FollowStraightBefore()
    {
        if (target == null)
        {
            Debug.LogError(" ! ! ! ! ! ! ! ! ! ! ! ! !  cam Can't find target to follow");
            return;
        }

        // Smooth distance mults
        if (additionalDistance > 1.0f)
        {
            // Pulling out uses rate 1.0 and returning uses 0.8. At 60 fps, Lerp(1, 2, 0.0167)
            // gives about 1.017 on the first frame.
            additionalDistanceCurrent = Mathf.Lerp(additionalDistanceCurrent, additionalDistance, 1.0f * Time.deltaTime);
        }
        else
        {
            additionalDistanceCurrent = Mathf.Lerp(additionalDistanceCurrent, additionalDistance, 0.8f * Time.deltaTime);
        }
        
        // Calculate the current rotation angles
        float wantedRotationAngle = target.eulerAngles.y;
        float currentRotationAngle = transform.eulerAngles.y;
        float wantedHeight = target.position.y + height;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.SmoothDamp(currentHeight, wantedHeight, ref yVelocity, heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        transform.position = target.position;
        // The result is the target position minus the yawed forward vector times distance times
        // the multiplier, raised by height. With distance 10, multiplier 2, yaw 0 and height 5,
        // the camera sits 20 back on z and 5 up.
        transform.position -= currentRotation * Vector3.forward * distance * additionalDistanceCurrent - new Vector3(0.0f, height, 0.0f);

        // Doubling z exaggerates upVectorTarget's tilt along that axis. The vector is not
        // normalized, and LookAt uses it only as a direction hint.
        Vector3 tempUp = new Vector3(upVectorTarget.up.x, upVectorTarget.up.y, upVectorTarget.up.z * 2.0f);

        currentUp = Vector3.Slerp(currentUp, tempUp, Time.deltaTime*zRotationSpeed); 
        // When the target's up differs from world up by any angle, a second Slerp in the same
        // frame pulls currentUp back toward world up.
        if(Vector3.Angle(target.up, Vector3.up) > 0.0)
            currentUp = Vector3.Slerp(currentUp, Vector3.up, Time.deltaTime*zRotationSpeed);

        transform.LookAt(target.position + targetOffset, currentUp);
    }
}
