/*
 * Controls a missile's lifetime and impact. It expires after lifeTime seconds, on a game restart,
 * or when its trigger touches a collider whose parent is not the launching object. On impact it
 * sends influenceName with influenceAmount up the struck object's hierarchy. WarheadKill acts once
 * per activation: it stops the flight sound, places a pooled explosion and sends DestroyAndPool up
 * the hierarchy.
 */
using UnityEngine;


public class MissileWarhead : MonoBehaviour {

	public float lifeTime = 10.0f;
	private bool isWarheadAlive = true;
	
	public AudioClip flightSound;
	private AudioSource flightAudio;
	
	/// <summary>
	/// Instance ID of the object whose child colliders this missile ignores. Activate resets it to
	/// -1, so launchers set it after activating.
	/// </summary>
	public int activatorID = -1;
	
	public int ownerCarID = -1;
	
	private float lifeTimer;
	
	public string influenceName;
	public float influenceAmount;
	
	public string explosionEffectName = "CarGameExplosion1";
	
	private bool isShuttingDown;
		
	void Start () {
		
		NotificationCenter.DefaultCenter.AddObserver(this, "GameRestart");
		
		SetupSounds();
	}
	
	void OnApplicationQuit() {

        // While quitting, OnDestroy skips removing the observer because that is already done here.
        isShuttingDown = true;
        RemoveNotificationEventObservers();
        
    }

	void OnDestroy() {
        if(isShuttingDown == false) {
            RemoveNotificationEventObservers();
        }
    }
	
	void RemoveNotificationEventObservers() {
        if(!NotificationCenter.DefaultCenter) {
            return;
        }
        
        NotificationCenter.DefaultCenter.RemoveObserver(this, "GameRestart");

    }
	
	public void GameRestart(){
		WarheadKill();
	}
	
	public void Activate(){
		activatorID = -1;
		
		lifeTimer = 0.0f;
		isWarheadAlive = true;
		
		if (flightAudio) {
			flightAudio.Play();
		}
	}
	
	void SetupSounds(){
		if (flightSound != null)
		{
			flightAudio = gameObject.AddComponent("AudioSource") as AudioSource;
			flightAudio.loop = true;
			flightAudio.playOnAwake = false;
			flightAudio.minDistance = 10;
			flightAudio.maxDistance = 50;
			
			flightAudio.clip = flightSound;
			
		}
	}
	
	void Update () {
		UpdateLifeTime();
	}
	
	void UpdateLifeTime(){
		// A negative lifeTime turns off expiry.
		if (lifeTime < 0.0f) {
			return;
		}
		
		lifeTimer += Time.deltaTime;
		
		if (lifeTimer > lifeTime) {
			WarheadKill();
		}
	}
	
	void OnTriggerEnter(Collider other){
		GameObject view=other.transform.parent != null ? other.transform.parent.gameObject : null;
				
		if(view != null) {
			// Colliders whose parent is the launching object do not count as hits.
			if( (view.gameObject.GetInstanceID()) == activatorID) {
				return;
			}
			
			other.gameObject.SendMessageUpwards(influenceName, influenceAmount, SendMessageOptions.DontRequireReceiver);
			
			WarheadKill();
		}
	}
	
	void WarheadKill(){
		
		// Stops a second trigger, expiry or restart from exploding the missile again before
		// Activate re-arms it.
		if (!isWarheadAlive) {
			return;	
		}
		
		isWarheadAlive = false;
		
		if (flightAudio) {
			flightAudio.Stop();
		}
		
		if (explosionEffectName != null) {
			GameObject explosionGO = ObjectPool.instance.GetObjectForType(explosionEffectName, false);
			if (explosionGO != null) {
				explosionGO.transform.position = transform.position;
				explosionGO.transform.parent = null;
			}
		}
		
		gameObject.SendMessageUpwards("DestroyAndPool", SendMessageOptions.DontRequireReceiver);
	}
	
}
