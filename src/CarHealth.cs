/*
 * Tracks a car's hit points and drives the damage feedback around them. Start turns the effect
 * prefabs into child instances and builds a floating health bar under the UI panel when that panel
 * exists. Bullet hits (Hit), wave hits (WaveHit) and direct Hurt calls all end in Hurt, which
 * reduces HP_CUR, refreshes the bar and calls Kill once HP reaches zero. Kill explodes the car and
 * sends OnKill; OnRestart or OnRespawn revive it. Each health bar call does nothing when no bar
 * was created.
 */
using UnityEngine;

public class CarHealth : MonoBehaviour
{
	private void Start()
	{
		this.soundController = base.gameObject.GetComponentInChildren<CarSoundController>();
		this.vehicle = base.gameObject.GetComponent<SimpleVehicle>();
		// Each effect field starts as a prefab and is replaced by its instance. Emission is
		// switched off so particles appear only through the explicit Emit calls in Hit.
		if (this.sparksEffect != null)
		{
			this.sparksEffect = (UnityEngine.Object.Instantiate(this.sparksEffect, base.transform.position, Quaternion.identity) as GameObject);
			this.sparksEffect.transform.parent = base.transform;
			this.sparksEmitter = this.sparksEffect.GetComponent<ParticleEmitter>();
			this.sparksEmitter.emit = false;
		}
		if (this.hitEffect != null)
		{
			this.hitEffect = (UnityEngine.Object.Instantiate(this.hitEffect, base.transform.position, Quaternion.identity) as GameObject);
			this.hitEffect.transform.parent = base.transform;
			this.hitEmitter = this.hitEffect.GetComponent<ParticleEmitter>();
			this.hitEmitter.emit = false;
		}
		// The panel is looked up by exact name. If it is missing, healthBar stays null and the
		// show, hide and progress calls below quietly do nothing.
		GameObject uiPanel = GameObject.Find("UIPanel - 2D UI");
		if (uiPanel != null)
		{
			GameObject healthBarObject = UnityEngine.Object.Instantiate(this.healthbarPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			this.healthBar = healthBarObject.GetComponent<UnitHUD>();
			this.healthBarSlider = healthBarObject.GetComponent<UISlider>();
			healthBarObject.transform.parent = uiPanel.transform;
			this.healthBar.target = base.gameObject.transform;
		}
		// The bar is filled to the starting ratio and hidden until the first damage or repair
		// shows it.
		this.UpdateHealthBArProgress(this.HP_CUR / this.HP_MAX);
		this.HideHealthBar();
	}

	public void WaveHit(float damage)
	{
		if (this.invulnerable)
		{
			return;
		}
		this.Hurt(damage);
	}

	public Vector3 GetClosestPoint(Vector3 point)
	{
		return this.damageCollider.ClosestPointOnBounds(point);
	}

	/// <summary>
	/// Only about half of all calls do damage. A roll above 0.5 deflects the bullet, and a roll
	/// above 0.75, a quarter of calls, also plays a ricochet. Damage is applied before the effects
	/// are placed, so a killing hit still shows sparks.
	/// </summary>
	public void Hit(float damage, Vector3 point, Vector3 normal)
	{
		if (this.invulnerable)
		{
			return;
		}
		// This posts at most one warning every 10 seconds for the player. Because lastGunFireTime
		// starts at -1, the first warning can only post once Time.time passes 9.
		if (this.isPlayer && Time.time - this.lastGunFireTime > 10f)
		{
			this.lastGunFireTime = Time.time;
			NotificationCenter.DefaultCenter.PostNotification(this, this.GunFireWarningNotification);
		}
		float roll = UnityEngine.Random.value;
		if (roll > 0.5f)
		{
			if (roll > 0.75f && this.soundController != null)
			{
				this.soundController.PlayRicochetSound();
			}
			return;
		}
		if (this.soundController != null)
		{
			this.soundController.PlayBulletHitSound();
		}
		if (this.fireEffectObject != null)
		{
			this.fireEffectObject.SetActive(true);
		}
		this.Hurt(damage);
		if (this.sparksEffect != null)
		{
			this.sparksEffect.transform.position = point;
			this.sparksEffect.transform.rotation = Quaternion.LookRotation(normal, Vector3.up);
			if (this.sparksEmitter != null)
			{
				this.sparksEmitter.Emit();
			}
		}
		if (this.hitEmitter != null)
		{
			this.hitEffect.transform.position = point;
			this.hitEffect.transform.rotation = Quaternion.LookRotation(normal, Vector3.up);
			if (this.hitEmitter != null)
			{
				this.hitEmitter.Emit();
			}
		}
	}

	/// <summary>
	/// Removes a percentage of the damage before subtracting it. With damage 20 and
	/// DAMAGE_DEFLECTION_PERSENT 25, 5 is deflected and 15 is taken. A deflection above 100 would
	/// make the damage negative, so it is clamped to 0 and can never heal.
	/// </summary>
	public void Hurt(float damage)
	{
		if (this.invulnerable)
		{
			return;
		}
		this.ShowHealthBar();
		float deflectedDamage = damage / 100f * this.DAMAGE_DEFLECTION_PERSENT;
		damage -= deflectedDamage;
		if (damage < 0f)
		{
			damage = 0f;
		}
		this.HP_CUR -= damage;
		if (this.HP_CUR < 0f)
		{
			this.HP_CUR = 0f;
		}
		this.UpdateHealthBArProgress(this.HP_CUR / this.HP_MAX);
		// canExplode is cleared by Kill, so further hits on a dead car cannot kill it again until
		// OnRestart sets the flag back.
		if (this.HP_CUR <= 0f && this.canExplode)
		{
			this.Kill();
		}
	}

	/// <summary>
	/// Heals a share of HP_MAX and caps the result at HP_MAX. With HP_MAX 100 and 30, 30 HP is
	/// added, so 85 becomes 100, not 115.
	/// </summary>
	public void RepairPersents(int persents)
	{
		float repairAmount = this.HP_MAX / 100f * persents;
		this.HP_CUR += repairAmount;
		if (this.HP_CUR > this.HP_MAX)
		{
			this.HP_CUR = this.HP_MAX;
		}
		this.UpdateHealthBArProgress(this.HP_CUR / this.HP_MAX);
		this.ShowHealthBar();
		if (this.isPlayer)
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "PlayerRepaired");
		}
	}

	/// <summary>
	/// The flags are cleared before Explode and the OnKill message. Receivers of OnKill therefore
	/// already see isAlive as false.
	/// </summary>
	public void Kill()
	{
		this.canExplode = false;
		this.HideHealthBar();
		this.isAlive = false;
		this.Explode();
		base.gameObject.SendMessage("OnKill", SendMessageOptions.DontRequireReceiver);
	}

	private void Explode()
	{
		if (this.invulnerable)
		{
			return;
		}
		// The explosion comes from the shared pool by name and is parented to the car so it moves
		// with it. If the pool returns nothing, no effect is shown.
		GameObject explosion = ObjectPool.instance.GetObjectForType(this.explosionEffectName, false);
		if (explosion != null)
		{
			explosion.transform.position = base.transform.position;
			explosion.transform.parent = base.transform;
		}
	}

	public void OnRespawn()
	{
		this.OnRestart();
	}

	/// <summary>
	/// Restores full HP and re-arms canExplode. Without this, a car killed once could never be
	/// killed again.
	/// </summary>
	public void OnRestart()
	{
		this.isAlive = true;
		this.canExplode = true;
		this.HP_CUR = this.HP_MAX;
		if (this.fireEffectObject != null)
		{
			this.fireEffectObject.SetActive(false);
		}
		this.HideHealthBar();
		this.UpdateHealthBArProgress(1f);
	}

	/// <summary>
	/// Spawns a new sparks instance at each contact, rotated so its up axis follows the surface
	/// normal.
	/// </summary>
	public void Contact(ContactPoint contact)
	{
		Quaternion rotation = Quaternion.FromToRotation(Vector3.up, contact.normal);
		if (this.sparksPrefab != null)
		{
			UnityEngine.Object.Instantiate(this.sparksPrefab, contact.point, rotation);
		}
	}

	private void ShowHealthBar()
	{
		if (this.healthBar == null)
		{
			return;
		}
		// Each show restarts a one-second countdown, which TrackHealthBarHiding runs down in
		// Update.
		this.hideHealthBarTimer = 1f;
		this.healthBar.Activate();
	}

	private void HideHealthBar()
	{
		if (this.healthBar == null)
		{
			return;
		}
		this.healthBar.Deactivate();
	}

	private void UpdateHealthBArProgress(float persent)
	{
		if (this.healthBarSlider != null)
		{
			this.healthBarSlider.sliderValue = persent;
		}
	}

	private void Update()
	{
		this.TrackHealthBarHiding();
		if (this.healthBar != null)
		{
			this.healthBar.currentCarPlace = this.vehicle.currentPlaceOnTheTrack;
		}
	}

	private void TrackHealthBarHiding()
	{
		if (this.healthBar == null)
		{
			return;
		}
		// The countdown only runs while the bar component is enabled and has time left. A bar
		// shown again before it expires stays up for a further full second.
		if (this.healthBar.enabled && this.hideHealthBarTimer > 0f)
		{
			this.hideHealthBarTimer -= Time.deltaTime;
			if (this.hideHealthBarTimer <= 0f)
			{
				this.HideHealthBar();
			}
		}
	}

	/// <summary>
	/// A percentage, 0 to 100, removed from every amount passed to Hurt.
	/// </summary>
	public float DAMAGE_DEFLECTION_PERSENT;

	public GameObject sparksPrefab;

	public GameObject explosionPrefab;

	public GameObject fireEffectObject;

	public Rigidbody carRigidBody;

	public GameObject healthbarPrefab;

	[HideInInspector]
	public UnitHUD healthBar;

	private UISlider healthBarSlider;

	public bool invulnerable;

	private CarSoundController soundController;

	private float hideHealthBarTimer;

	public GameObject sparksEffect;

	private ParticleEmitter sparksEmitter;

	public GameObject hitEffect;

	private ParticleEmitter hitEmitter;

	public Collider damageCollider;

	public bool isPlayer;

	private SimpleVehicle vehicle;

	/// <summary>
	/// Cleared by Kill and set again by OnRestart.
	/// </summary>
	public bool isAlive = true;

	public float HP_MAX = 100f;

	public float HP_CUR = 100f;

	public string explosionEffectName = "CarGameExplosion1";

	/// <summary>
	/// Guards Kill so it runs once per life.
	/// </summary>
	private bool canExplode = true;

	private float lastGunFireTime = -1f;

	private string GunFireWarningNotification = "TakingGunFire";
}
