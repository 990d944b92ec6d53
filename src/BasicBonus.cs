/*
 * Base class for track pickups. While active, a trigger hit plays a pickup sound at a random
 * pitch, spawns a pooled effect, and calls the virtual FireEffect that subclasses override; if
 * set, it then hides the pickup for coolDownTime seconds. Update counts that cooldown down, then
 * shows the graphic again and plays the respawn sound and effect. Repeated hits whose colliders
 * share a parent object are ignored for about a second.
 */
using UnityEngine;
using System.Collections;

public enum BonusType
{
	Bullet,
	Freeze,
	Nitro,
	Repair,
	Rocket,
	Shield,
	SimpleMissile
}

public class BasicBonus : MonoBehaviour
{
	public BonusType bonusType;
	public GameObject graphicObject;
	public float coolDownTime = 5;
	/// <summary>
	/// A value above zero means the pickup is hidden and counting down to respawn.
	/// </summary>
	public float coolDownTimer;
	public bool mustBeCooledDownAfterActivation = true;
	/// <summary>
	/// When true, Start hides the pickup and Update returns at once, so it never respawns.
	/// </summary>
	public bool deactivateAfterStart = false;
	public bool isActive;
    public bool drawGizmo = true;
    public int nearestForwardWPIndex = -1;

    public AudioClip pickupSound;
    public string bonusEffectPrefabName = "PickupBonus";
    public AudioClip respawnSound;
    public string bonusRespawnEffectPrefabName = "RespawnBonus";
	private AudioSource bonusAudio;
	
	
    /// <summary>
    /// Instance ID of the parent of the last collider that hit. -1 means none.
    /// </summary>
    int lastTriggeredObjectID = -1;
    
    void Start()
    {
        if (deactivateAfterStart)
        {
            Deactivate();
        }
        SetupSounds();
        
        GameObject trackGo = GameObject.Find("TrackData");
        var td = trackGo.GetComponent<TrackData>();
        nearestForwardWPIndex = td.NearestForwardWPIndex(transform.position);
    }
    
    void SetupSounds()
    {
        // Pickup sound
        if (pickupSound != null)
        {
            // The AudioSource is added only when pickupSound is set. The respawn sound therefore
            // also plays only then, because PlayRespawnSound needs bonusAudio.
            bonusAudio = gameObject.AddComponent("AudioSource") as AudioSource;
            bonusAudio.loop = false;
            bonusAudio.playOnAwake = false;
            bonusAudio.minDistance = 10.0f;
            bonusAudio.clip = pickupSound;
       }
    }
    
    void OnTriggerEnter(Collider other)
    {
        // save trigger owner id and check it. cause about 3-4 triggers sometimes is the same owner
        GameObject gameObjectOwner = other.transform.parent.gameObject;
        int triggerOwnerID = -1;
        if (gameObjectOwner != null)
        {
            triggerOwnerID = gameObjectOwner.GetInstanceID();
            
            // A new clear coroutine starts on every hit from an owner, including repeats. The
            // earliest pending one resets the ID one second after it began.
            StartCoroutine("ClearLastTriggeredID");
            
            if (triggerOwnerID == lastTriggeredObjectID)
            {
                return;
            }
        }
        
        // A collider with no parent object stores -1 here, so it is never treated as a repeat.
        lastTriggeredObjectID = triggerOwnerID;
        
        if (isActive)
        {
            PlayPickupSound();
            SpawnVisualEffect();
            FireEffect(other.gameObject);
            if (mustBeCooledDownAfterActivation)
            {
               Deactivate();
            }

        }
    }

	IEnumerator ClearLastTriggeredID()
	{ 
        yield return new WaitForSeconds(1.0f);
        
        lastTriggeredObjectID = -1;
    }

	// disable bonus on scene and reset cooldown timer
	void Deactivate()
	{
		graphicObject.renderer.enabled =false;
		coolDownTimer =  coolDownTime;
		isActive = false;
	}
	
	void Update()
	{
		if (deactivateAfterStart)
        {
            return;
        }
		
        // Example: with coolDownTime 5, the pickup reappears on the first frame after about 5
        // seconds of accumulated deltaTime.
        if (coolDownTimer > 0) // bonus is not active on scene
		{
			coolDownTimer -= Time.deltaTime;
			if(coolDownTimer <= 0)
			{
				PlayRespawnSound();
				PlaceRespawnVisualEffect();
				isActive = true;
				graphicObject.renderer.enabled = true; 	// shows rotating bonus object
			}
		}
	}
	
	public virtual void FireEffect(GameObject targetGO)
	{
	}

    private void PlayPickupSound()
    {
        if (pickupSound == null)
        {
            return;
        }
        
        if (bonusAudio)
        {
            // Pitch lands in the range 0.9 to 1.1, so repeated pickups sound slightly different.
            bonusAudio.pitch = (0.9f + UnityEngine.Random.value * 0.2f);
            bonusAudio.clip = pickupSound;
            bonusAudio.Play();
        }
       
    }

    private void PlayRespawnSound()
    {
        if (respawnSound == null)
        {
            return;
        }
        
        if (bonusAudio)
        {
            bonusAudio.pitch = (0.9f + UnityEngine.Random.value * 0.2f);
            bonusAudio.clip = respawnSound;
            bonusAudio.Play();
        }
    }
    
    void SpawnVisualEffect()
    {
        var go = ObjectPool.instance.GetObjectForType(bonusEffectPrefabName, false);
        if (go != null)
        {
            go.transform.position = transform.position;
            // Clearing the parent leaves the pooled effect at this world position, independent of
            // any pool container.
            go.transform.parent = null;
        }
    }

    void PlaceRespawnVisualEffect()
    {
        var go = ObjectPool.instance.GetObjectForType(bonusRespawnEffectPrefabName, false);
        if (go != null)
        {
            go.transform.position = transform.position;
            go.transform.parent = null;
        }
    }
    
    void OnDrawGizmos()
    {
        if (drawGizmo)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position, 1.0f);
        }
    }
}
