// Weapons, damage, bonuses, freeze and nitro, played in the host's race (Asphalt2): cars
// are placed with `move`, and cars, bullets, rockets, orbs and bonuses meet in the physics step.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class CombatTests
{
	/// <summary>
	/// Hierarchy path of the player's car; the paths of its children are built by appending to it.
	/// </summary>
	const string P = "Cars/PlayerCarBasic";

	/// <summary>A first race just past GO (Terms 5: GO about 7.7 s after the load), with repeatable
	/// random draws and an optional purchase.</summary>
	static Play Race(string purchase = null, float wait = 8f)
	{
		var play = new Play(p =>
		{
			PlayerPrefs.SetInt("Terms", 5);
			if (purchase != null) PlayerPrefs.SetInt("purchaseState" + purchase, 1);
		});
		Random.seed = 3;
		play.Run("load Asphalt2\nwait " + wait);
		return play;
	}

	static void Move(Play play, string car, float x, float y, float z)
	{
		// InvariantCulture writes a decimal point whatever the machine's culture, so 1.5 goes out
		// as "1.5" and not as "1,5", which the command would misread.
		play.Run(string.Format(CultureInfo.InvariantCulture, "move {0} {1} {2} {3}", car, x, y, z));
	}

	static void Move(Play play, string car, Vector3 at) { Move(play, car, at.x, at.y, at.z); }

	/// <summary>Drives the player into a bonus and out again.</summary>
	static void Pickup(Play play, string bonus, float x = -4f, float z = 12f)
	{
		// Standing in the bonus for 0.1 s lets the physics step register the touch; moving off
		// again at Bot2's height leaves the trigger, so a later Pickup enters it anew.
		Move(play, P, Pos("Bonuses/" + bonus));
		play.Run("wait 0.1");
		Move(play, P, x, Pos("Cars/Bot2").y, z);
	}

	/// <summary>A finger on the screen where the car is seen, lifted again.</summary>
	static void Tap(Play play, string car)
	{
		// Viewport coordinates run from 0 to 1, so they are scaled to pixels: (0.5, 0.3) on an
		// 800×600 screen becomes a touch at (400, 180).
		var at = Camera.main.WorldToViewportPoint(Pos(car));
		play.Run(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}\nwait 0.1\nuntouch\nwait 0.1", at.x * Screen.width, at.y * Screen.height));
	}

	static void Restart(Play play)
	{
		// Key y brings up the results screen, whose Retry button restarts the race with a new
		// countdown.
		play.Run("key y\nwait 0.3\nclick Screens/Results/Button Retry\nwait 0.1");
	}

	/// <summary>Bot1 takes the freeze bonus while the player stands where its orb flies.</summary>
	static void FreezePlayer(Play play)
	{
		var bonus = Pos("Bonuses/Bonus Freeze");
		// Lerp with 0.5 takes the midpoint between 5 m past the bonus and track point 5.
		Move(play, P, Vector3.Lerp(bonus + Vector3.forward * 5f, Scenes.TrackPoint(5), 0.5f));
		Move(play, "Cars/Bot1", bonus);
		play.Run("wait 0.5");
	}

	/// <summary>Lines the bots up beside the player, so that none has a car ahead to shoot.</summary>
	static void Abreast(Play play)
	{
		// Bots 2 to 5 stand at x = 12, 20, 28 and 36, all at z 12 and at the player's height.
		for (int i = 2; i <= 5; i++) Move(play, "Cars/Bot" + i, 8f * i - 4f, Pos(P).y, 12f);
	}

	static Vector3 Pos(string path) { return Play.Find(path).transform.position; }
	static CarHealth Health(string car) { return Play.Get<CarHealth>(car); }
	static float HP(string car) { return Health(car).HP_CUR; }
	/// <summary>
	/// Counts only active objects with exactly this name, so bullets waiting in the pool are left
	/// out; Pooled counts the children of ObjectPool with the name instead.
	/// </summary>
	static int Out(string name) { return Engine.SceneObjects().Count(go => go.name == name && go.activeInHierarchy); }
	static int Pooled(string name) { return Play.Find("ObjectPool").transform.Cast<Transform>().Count(t => t.name == name); }

	static IEnumerable<string> Playing(string path)
	{
		// Searches the children too, and returns the clip names of the sources playing at that
		// moment.
		return Play.Find(path).GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name);
	}

	/// <summary>Runs frame by frame, collecting every clip heard under the path.</summary>
	static HashSet<string> Listen(Play play, string path, float seconds)
	{
		var heard = new HashSet<string>();
		// Thirty steps of 0.034 s per second, so 14 s means 420 steps, about 14.3 s; sampling
		// every step catches clips too short to be heard at the end.
		for (int i = 0; i < seconds * 30f; i++)
		{
			play.Run("wait 0.034");
			heard.UnionWith(Playing(path));
		}
		return heard;
	}

	static void Until(Play play, System.Func<bool> done)
	{
		// Polls for at most 600 steps, about 20 s, and the final assert fails the test if the
		// condition never came true.
		for (int i = 0; i < 600 && !done(); i++) play.Run("wait 0.034");
		Assert.True(done());
	}

	[Fact]
	public void BotGunsAimAtTheNearestCarAheadAndFireOnceTheRaceHasStarted()
	{
		// The scene has been loaded for only 2 s, so the race has not started yet.
		using (var play = Race(null, 2f))
		{
			Move(play, P, -4f, 0f, 12f);
			Move(play, "Cars/Bot1", 4f, 0f, 0f);
			play.Run("wait 5");
			var gun = Play.Get<MachineGun>("Cars/Bot1/Weapons/MachineGun");
			// About 7 s after the load, still before GO, the bot has not fired a round.
			Assert.Equal(50, gun.ammo);
			var heard = Listen(play, P, 5f);
			Assert.Same(Play.Find(P).transform, gun.target);
			// From Bot1 the player is 8 m to the left and 12 m ahead, so a barrel aimed at it is
			// about 34° off straight ahead, well over 10°.
			Assert.True(Vector3.Angle(gun.transform.forward, Vector3.forward) > 10f);
			Assert.True(gun.ammo < 45);
			Assert.True(HP(P) < 100f);
			Assert.Contains("BulletHit", heard);
			Assert.Contains("Ricochet", heard);
			Assert.True(Play.Shown(P + "/Effects/Fire"));
			var shot = Pos(P) - Pos("Cars/Bot1");
			// Sparks and smoke point along the line of fire from Bot1 to the player.
			Assert.True(Vector3.Angle(Play.Find(P + "/Sparks(Clone)").transform.forward, shot) < 15f);
			Assert.True(Vector3.Angle(Play.Find(P + "/HitSmoke(Clone)").transform.forward, shot) < 15f);
			// A target crossing the gun's sights is led by its velocity times the closing time.
			for (int i = 0; i < 10; i++)
			{
				// The velocity is set again each frame, so the car keeps crossing sideways at 10
				// m/s whatever the physics does to it.
				Play.Find(P).rigidbody.velocity = new Vector3(-10f, 0f, 0f);
				play.Run("wait 0.0333");
			}
			// A barrel aimed straight at the car would show 0°, so 20 to 40° shows that the aim is
			// ahead of it.
			Assert.InRange(Vector3.Angle(gun.transform.forward, Pos(P) - gun.transform.position), 20f, 40f);
			// After a restart, the gun looks for targets again once the new countdown ends.
			Restart(play);
			// The clip is full again straight after the restart.
			Assert.Equal(50, gun.ammo);
			// The new countdown runs out before the cars are placed.
			play.Run("wait 8");
			Move(play, P, -4f, Pos(P).y, 12f);
			Move(play, "Cars/Bot1", 4f, Pos(P).y, 0f);
			play.Run("wait 2");
			Assert.NotNull(Play.Get<GunAutoAiming>("Cars/Bot1/Weapons/MachineGun").currentTargetTransform);
			Assert.True(gun.ammo < 50);
		}
	}

	[Fact]
	public void BotGunsIgnoreCarsOutOfRangeAndStopWhenEmpty()
	{
		// Armor gives the player 200 HP, so it outlives a whole clip; 42 m behind is out of range.
		using (var play = Race("Armor"))
		{
			Move(play, P, -4f, 0f, 12f);
			Move(play, "Cars/Bot1", -4f, 0f, -30f);
			// Past GO, an unchanged count over the next second shows that the bot ignores the car
			// 42 m away.
			play.Run("wait 0.6");
			var gun = Play.Get<MachineGun>("Cars/Bot1/Weapons/MachineGun");
			int ammo = gun.ammo;
			play.Run("wait 1");
			Assert.Equal(ammo, gun.ammo);
			Move(play, "Cars/Bot1", -4f, Pos(P).y, 0f);
			// With the bot 12 m behind the player, 13 s is enough to fire the whole clip of 50.
			play.Run("wait 13");
			Assert.Equal(0, gun.ammo);
			float hp = HP(P);
			// The player is damaged but alive, which the 200 HP from armor allows.
			Assert.InRange(hp, 1f, 199f);
			play.Run("wait 1");
			// With the clip empty, no further damage arrives.
			Assert.Equal(hp, HP(P));
			Assert.False(Play.Get<Renderer>("Cars/Bot1/Weapons/MachineGun/MuzzleFlash").enabled);
		}
	}

	[Fact]
	public void FirePressShootsPooledBulletsStraightIntoTheCarAhead()
	{
		using (var play = Race())
		{
			// Bot2 is the car straight ahead at the start, so it takes the hits.
			play.Run("press UI/Button Fire\nwait 0.1");
			Assert.True(Play.Get<Renderer>(P + "/Weapons/MachineGun/MuzzleFlash").enabled);
			Assert.Contains("GunShot", Playing(P + "/Weapons/MachineGun"));
			play.Run("wait 1.9\nrelease UI/Button Fire\nwait 0.2");
			// Two seconds of holding fire used 8 of the 50 rounds.
			Assert.Equal("42", Play.Text("UI/Ammo"));
			Assert.False(Play.Get<Renderer>(P + "/Weapons/MachineGun/MuzzleFlash").enabled);
			Assert.True(HP("Cars/Bot2") < 100f);
			Assert.Equal(0, Out("Bullet"));
			// The spent bullets are inactive again and parked under ObjectPool.
			Assert.True(Pooled("Bullet") > 0);
		}
	}

	[Fact]
	public void TheGunRunsOutClicksEmptyBulletsFlyTheirRangeAndARestartReloadsAndEndsRockets()
	{
		using (var play = Race())
		{
			Abreast(play);
			// At x = -100 no car is ahead, so the bullets fly free and holding fire empties the
			// clip.
			Move(play, P, -100f, 0f, 12f);
			play.Run("press UI/Button Fire");
			Assert.Contains("outOfAmmo", Listen(play, "PlayerSFX", 14f));
			Assert.Equal("0", Play.Text("UI/Ammo"));
			// Bullets are still in flight when the clip runs out.
			Assert.True(Out("Bullet") > 0);
			play.Run("release UI/Button Fire\npress UI/Button Fire\nwait 0.1");
			Assert.Contains("emptyClipSound", Playing("PlayerSFX"));
			play.Run("release UI/Button Fire\nwait 7");
			// Seven seconds later every bullet has ended its flight and gone back to the pool.
			Assert.Equal(0, Out("Bullet"));
			play.Run("press UI/Button Rocket\nrelease UI/Button Rocket\nwait 0.2");
			Assert.Equal(1, Out("HomingMissile"));
			Restart(play);
			// The restart removes the flying missile and refills the gun to 50 and the rockets to
			// 3.
			Assert.Equal(0, Out("HomingMissile"));
			Assert.Equal("50", Play.Text("UI/Ammo"));
			Assert.Equal("3", Play.Text("UI/Rockets"));
		}
	}

	[Fact]
	public void RocketPressThenReleaseLaunchesOneHomingMissileIntoTheCarAhead()
	{
		using (var play = Race())
		{
			play.Run("press UI/Button Rocket\nwait 0.1");
			// Pressing alone launches nothing; the launch comes on release.
			Assert.Equal(0, Out("HomingMissile"));
			play.Run("release UI/Button Rocket\nwait 0.1");
			Assert.Equal("0", Play.Text("UI/Rockets"));
			Assert.Equal(1, Out("HomingMissile"));
			play.Run("wait 0.4");
			// One missile hit costs 35 HP: 100 - 35 = 65.
			Assert.Equal(65f, HP("Cars/Bot2"));
			Assert.Equal(0, Out("HomingMissile"));
			// The missile is parked in the pool, and one explosion plays where it hit.
			Assert.Equal(1, Pooled("HomingMissile"));
			Assert.Equal(1, Out("CarGameExplosion1"));
		}
	}

	[Fact]
	public void AmmoBonusesAddUpToTheMaximumOrSwitchTheRocketType()
	{
		using (var play = Race())
		{
			Abreast(play);
			// A short burst uses some rounds, and the bullet bonus refills the gun to 50 and no
			// higher.
			play.Run("press UI/Button Fire\nwait 0.4\nrelease UI/Button Fire");
			Pickup(play, "Bonus Bullets");
			Assert.Equal("50", Play.Text("UI/Ammo"));
			// Each pickup adds a rocket up to 3, so 1 goes to 2, 2 to 3, and 3 stays 3; the 5.1 s
			// wait lets the bonus come back between pickups.
			foreach (var rockets in new[] { "2", "3", "3" })
			{
				Pickup(play, "Bonus Rocket");
				Assert.Equal(rockets, Play.Text("UI/Rockets"));
				play.Run("wait 5.1");
			}
			// The frozen missile bonus, left towards (12, 0), replaces the rockets with a single
			// frozen missile.
			Pickup(play, "Bonus Frozen Missile", 12f, 0f);
			Assert.Equal("1", Play.Text("UI/Rockets"));
			play.Run("press UI/Button Rocket\nrelease UI/Button Rocket\nwait 0.1");
			Assert.Equal(1, Out("HomingFrozenMissile"));
			play.Run("wait 0.4");
			Assert.True(Play.Shown("Cars/Bot2/Effects/Ice"));
			// The ice on Bot2 is there 0.5 s after the launch and gone by 5 s.
			play.Run("wait 4.6");
			Assert.False(Play.Shown("Cars/Bot2/Effects/Ice"));
		}
	}

	[Fact]
	public void AMissileOvertakenByItsOwnCarFliesOnAndDiesAtTheEndOfItsLife()
	{
		using (var play = Race())
		{
			Abreast(play);
			Move(play, P, -4f, 0f, 80f);
			// At 100 m/s the player passes its own missile, and the missile does not hit it.
			Play.Get<Rigidbody>(P).velocity = new Vector3(0f, 0f, 100f);
			play.Run("press UI/Button Rocket\nrelease UI/Button Rocket\nwait 0.3");
			Assert.True(Pos(P).z > Pos("HomingMissile").z);
			Assert.Equal(100f, HP(P));
			play.Run("wait 3");
			Assert.InRange(Vector3.Distance(Pos("HomingMissile"), new Vector3(Scenes.TrackRadius, 0f, 0f)), 140f, 160f);
			Assert.True(Pos("HomingMissile").x > 60f);
			// The missile is still out 9.8 s after launch (0.3 + 3 + 6.5) and gone, with an
			// explosion, by 10.3 s.
			play.Run("wait 6.5");
			Assert.Equal(1, Out("HomingMissile"));
			play.Run("wait 0.5");
			Assert.Equal(0, Out("HomingMissile"));
			Assert.Equal(1, Out("CarGameExplosion1"));
		}
	}

	[Fact]
	public void ThePlayerKilledByGunfireSlowsTimeThenRespawnsAtTheNextWaypoint()
	{
		using (var play = Race())
		{
			Move(play, P, -4f, 0f, 12f);
			// All five bots stand behind the player at x = -12, -8, -4, 0 and 4, so every gun
			// finds it.
			for (int i = 1; i <= 5; i++) Move(play, "Cars/Bot" + i, 4f * i - 16f, 0f, 0f);
			Until(play, () => !Health(P).isAlive);
			Assert.Contains("playerKilled", Playing("PlayerSFX"));
			play.Run("wait 0.1");
			// Just after the death, time runs slower and the crash flash shows.
			Assert.True(Time.timeScale < 1f);
			Assert.True(Play.Get<UISprite>("UI/Crash Screen/Flash").alpha > 0f);
			Until(play, () => Health(P).isAlive);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(100f, HP(P));
			// The player comes back at full health near track point 1.
			Assert.InRange(Vector3.Distance(Pos(P), Scenes.TrackPoint(1)), 0f, 2f);
			Assert.False(Play.Get<Renderer>(P + "/Body").enabled);
			Assert.Equal(18, Play.Find(P + "/CarCollidersSet/Player").layer);
			Assert.Equal(0f, Pos("Cars/Bot1").z);
			play.Run("wait 1.1");
			// For about a second the body is hidden and the player's collider is on layer 18;
			// afterwards it is shown again on layer 17, and the fade has cleared.
			Assert.Equal(17, Play.Find(P + "/CarCollidersSet/Player").layer);
			Assert.True(Play.Get<Renderer>(P + "/Body").enabled);
			Assert.Equal(0f, Play.Get<UISprite>("UI/Crash Screen/Fade").alpha);
		}
	}

	[Fact]
	public void BotsRespawnAtOnceWhenKilledTurnedOverOrStuck()
	{
		using (var play = Race("Machinegun"))
		{
			// The rocket and the held fire take Bot2 down for one kill.
			play.Run("press UI/Button Rocket\nrelease UI/Button Rocket\npress UI/Button Fire");
			var score = Play.Get<ScoreCollector>("Score");
			Until(play, () => score.kills == 1);
			Assert.Equal(100f, HP("Cars/Bot2"));
			Assert.InRange(Vector3.Distance(Pos("Cars/Bot2"), Scenes.TrackPoint(1)), 0f, 2f);
			play.Run("release UI/Button Fire");
			// Turned upside down, Bot3 respawns at once, upright and further along, and no kill is
			// counted for it.
			Play.Find("Cars/Bot3").transform.rotation = Quaternion.Euler(0f, 0f, 180f);
			Play.Get<Rigidbody>("Cars/Bot5").velocity = new Vector3(0f, 0f, 10f);
			play.Run("wait 0.1");
			Assert.Contains("Respawn", Playing("Cars/Bot3"));
			Assert.True(Play.Find("Cars/Bot3").transform.up.y > 0.9f);
			Assert.True(Pos("Cars/Bot3").z > 60f);
			Assert.Equal(1, score.kills);
			float z = Pos("Cars/Bot5").z;
			play.Run("wait 3");
			// Pushed at 10 m/s, Bot5 moves less than 15 m in 3 s, and it later comes back past z =
			// 60.
			Assert.InRange(Pos("Cars/Bot5").z, z, z + 15f);
			Until(play, () => Pos("Cars/Bot5").z > 60f);
		}
	}

	[Fact]
	public void DamageIsScaledByTheGunLessTheDeflectionAndNoneWhileShielded()
	{
		using (var play = Race())
		{
			// No script sets these two in the race (PlayerStats.UpdatePlayerComponents is never called).
			Play.Get<MachineGun>(P + "/Weapons/MachineGun").DAMAGE_PERSENT = 300f;
			Health("Cars/Bot2").DAMAGE_DEFLECTION_PERSENT = 20f;
			play.Run("press UI/Button Fire\nwait 2\nrelease UI/Button Fire");
			// At these settings each hit costs exactly 12 HP, so the loss is a whole number of
			// hits: 64 HP left gives 36 / 12 = 3.
			float hits = (100f - HP("Cars/Bot2")) / 12f;
			Assert.InRange(hits, 0.9f, 8f);
			Assert.Equal(System.Math.Round(hits), hits, 3);
			// The health bar shows the HP as a fraction of 100.
			Assert.Equal(HP("Cars/Bot2") / 100f, Health("Cars/Bot2").healthBar.GetComponent<UISlider>().sliderValue);
			Pickup(play, "Bonus Shield");
			Move(play, "Cars/Bot1", 4f, Pos(P).y, 0f);
			play.Run("wait 2");
			Assert.True(Play.Get<MachineGun>("Cars/Bot1/Weapons/MachineGun").ammo < 40);
			// Bot1 fires more than 10 rounds at the shielded player, who keeps full health.
			Assert.Equal(100f, HP(P));
		}
	}

	[Fact]
	public void AFastHitOnAnObstacleHurtsPlaysTheImpactAndSparks()
	{
		using (var play = Race())
		{
			Move(play, P, Scenes.TrackPoint(3) + new Vector3(0f, 0f, 8f));
			// Placed 8 m past track point 3 at 40 m/s, the car hits the obstacle within 0.2 s and
			// loses 3 to 3.2 HP.
			Play.Get<Rigidbody>(P).velocity = new Vector3(0f, 0f, 40f);
			play.Run("wait 0.2");
			Assert.InRange(HP(P), 96.8f, 97f);
			Assert.Contains("Crash", Playing(P));
			Assert.True(Play.Get<ParticleEmitter>(P + "/CollideSparks(Clone)").particleCount > 0);
		}
	}

	[Fact]
	public void ARearEndHurtsTheSlowerCarTwiceAndASlowBumpDoesNoHarm()
	{
		using (var play = Race())
		{
			var body = Play.Get<Rigidbody>(P);
			body.velocity = new Vector3(0f, 0f, 20f);
			play.Run("wait 0.4");
			Assert.Contains("Crash", Playing(P));
			// At 20 m/s the rear-end plays a crash sound but harms neither car.
			Assert.Equal(100f, HP(P));
			Assert.Equal(100f, HP("Cars/Bot2"));
			Move(play, P, -4f, Pos("Cars/Bot2").y, 12f);
			body.velocity = new Vector3(0f, 0f, 40f);
			play.Run("wait 0.2");
			float hurt = 100f - HP(P);
			Assert.InRange(hurt, 10f, 12f);
			// At 40 m/s Bot2, the slower car and the one hit from behind, loses twice the player's
			// 10 to 12 HP.
			Assert.Equal(2f * hurt, 100f - HP("Cars/Bot2"), 3);
		}
	}

	[Fact]
	public void ACarDrivingIntoABonusPicksItUpAndItComesBackAfterItsCooldown()
	{
		using (var play = Race())
		{
			var bonus = Play.Get<BasicBonus>("Bonuses/Bonus Shield");
			Pickup(play, "Bonus Shield");
			Assert.Contains("Pickup", Playing("Bonuses/Bonus Shield"));
			Assert.Equal(1, Out("PickupBonus"));
			// Once picked up, the bonus hides its graphic, and the player gets the shield and a
			// raised shields count.
			Assert.False(bonus.graphicObject.renderer.enabled);
			Assert.True(Play.Shown(P + "/Effects/ShieldEffect"));
			Assert.Contains("shieldActivated", Playing("PlayerSFX"));
			Assert.Equal(1, PlayerPrefs.GetInt("shields"));
			play.Run("wait 1");
			Pickup(play, "Bonus Shield");
			// A second touch 1 s later, while the bonus is away, counts nothing.
			Assert.Equal(1, PlayerPrefs.GetInt("shields"));
			Assert.Contains("BonusRespawn", Listen(play, "Bonuses/Bonus Shield", 4f));
			Assert.True(bonus.graphicObject.renderer.enabled);
			Assert.Equal(1, Out("RespawnBonus"));
			// A renewed shield lasts its whole time: the first pickup's timer no longer ends it.
			Pickup(play, "Bonus Shield");
			// This third pickup comes about 5.3 s after the first, so the check 5 s later falls
			// about 10.3 s after the first pickup; 10.2 s after the renewal the shield is off.
			Assert.Equal(2, PlayerPrefs.GetInt("shields"));
			play.Run("wait 5");
			Assert.True(Play.Shown(P + "/Effects/ShieldEffect"));
			play.Run("wait 5.2");
			Assert.False(Play.Shown(P + "/Effects/ShieldEffect"));
		}
	}

	[Fact]
	public void RepairAndNitroBonusesTopUpThePlayerAndStartABotsNitro()
	{
		using (var play = Race())
		{
			Move(play, P, -4f, 0f, 12f);
			Move(play, "Cars/Bot1", 4f, 0f, 0f);
			Move(play, "Cars/Bot2", -8f, 0f, 0f);
			// Held nitro and the bots' fire lower the meter and the HP before the bonuses are
			// taken.
			play.Run("press UI/Button Nitro\nwait 3");
			float hp = HP(P), meter = Play.Get<UISlider>("UI/Button Nitro").sliderValue;
			// These pickups end at x = 100, away from the other cars.
			Pickup(play, "Bonus Repair", 100f);
			Assert.Equal(hp + 25f, HP(P));
			Pickup(play, "Bonus Nitro", 100f);
			// The nitro bonus adds between 0.1 and 0.15 of a full meter.
			Assert.InRange(Play.Get<UISlider>("UI/Button Nitro").sliderValue, meter + 0.1f, meter + 0.15f);
			play.Run("wait 5");
			var bot = Play.Get<SimpleVehicle>("Cars/Bot1");
			Move(play, "Cars/Bot1", Pos("Bonuses/Bonus Nitro"));
			play.Run("wait 1.5");
			// A bot that takes the nitro bonus boosts at once: its drag multiplier rises above 3
			// and is back at 1 within 3.5 s.
			Assert.True(bot.dragCoeffMultiplayer > 3f);
			play.Run("wait 2");
			Assert.Equal(1f, bot.dragCoeffMultiplayer);
		}
	}

	[Fact]
	public void AFreezeOrbSlowsThePlayerUntilTapsOnTheCarBreakTheIce()
	{
		using (var play = Race())
		{
			FreezePlayer(play);
			var car = Play.Get<SimpleVehicle>(P);
			// The player runs at a quarter of its speed, while Bot1, which took the bonus, is not
			// slowed.
			Assert.Equal(0.25f, car.fakeSlowDownCoeff);
			Assert.True(Play.Shown(P + "/Effects/Ice"));
			Assert.Equal(1, Out("SnowTrail"));
			Assert.True(Play.Shown("UI/Messages/Frozen"));
			Assert.Contains("frozen", Playing("PlayerSFX"));
			Assert.Equal(1, PlayerPrefs.GetInt("Freezers"));
			Assert.Equal(1f, Play.Get<SimpleVehicle>("Cars/Bot1").fakeSlowDownCoeff);
			Tap(play, P);
			Assert.False(Play.Shown("UI/Messages/Frozen"));
			Assert.Contains("frozenTapSound", Playing("PlayerSFX"));
			// The first tap only hides the message; five more, six in all, break the ice.
			for (int i = 0; i < 5; i++) Tap(play, P);
			Assert.Contains("unfrozenSound", Listen(play, "PlayerSFX", 0.5f));
			Assert.Equal(1f, car.fakeSlowDownCoeff);
			Assert.False(Play.Shown(P + "/Effects/Ice"));
			Assert.Equal(0, Out("SnowTrail"));
		}
	}

	[Fact]
	public void TheFreezeMessageHidesAfterTwoSecondsAndARestartThaws()
	{
		using (var play = Race())
		{
			FreezePlayer(play);
			play.Run("wait 2");
			Assert.False(Play.Shown("UI/Messages/Frozen"));
			Assert.True(Play.Shown(P + "/Effects/Ice"));
			Restart(play);
			Assert.False(Play.Shown(P + "/Effects/Ice"));
			Assert.Equal(1f, Play.Get<SimpleVehicle>(P).fakeSlowDownCoeff);
			Assert.Contains("unfrozenSound", Playing("PlayerSFX"));
			play.Run("wait 3.5"); // the camera's fly-through
			Tap(play, P);
			// After the restart, a tap makes no tap sound, so the ice is gone.
			Assert.DoesNotContain("frozenTapSound", Playing("PlayerSFX"));
		}
	}

	[Fact]
	public void HoldingNitroBoostsDrainsTheMeterAndWidensTheView()
	{
		using (var play = Race())
		{
			var car = Play.Get<SimpleVehicle>(P);
			var meter = Play.Get<UISlider>("UI/Button Nitro");
			var trail = Play.Get<TrailLight>(P + "/Effects/NitroTrail");
			play.Run("press UI/Button Nitro\nwait 0.1");
			Assert.Equal(1.02f, car.fakeOvertackingBoostCoeff);
			Assert.Contains("nitroStartSound", Playing("PlayerSFX"));
			Assert.True(trail.flare.enabled && trail.trail.enabled);
			play.Run("wait 1.9");
			// After 2 s of nitro the meter reads 0.7 to 0.78 of full.
			Assert.InRange(meter.sliderValue, 0.7f, 0.78f);
			// The view widens past 61°, and the nitro sound plays above its normal pitch.
			Assert.True(Camera.main.fieldOfView > 61f);
			Assert.Contains(Play.Find("PlayerSFX").GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "nitroPitchSound" && a.pitch > 1f);
			play.Run("release UI/Button Nitro\nwait 0.1");
			Assert.False(trail.flare.enabled || trail.trail.enabled);
			play.Run("wait 2");
			// Within 2 s of the release the meter is full again and the boost is back at 1.
			Assert.Equal(1f, meter.sliderValue);
			Assert.Equal(1f, car.fakeOvertackingBoostCoeff);
			Assert.DoesNotContain("nitroPitchSound", Playing("PlayerSFX"));
		}
	}

	[Fact]
	public void NitroWaitsForTheStartAndPostsDepletedWhenTheMeterRunsOut()
	{
		using (var play = Race(null, 3f))
		{
			var car = Play.Get<SimpleVehicle>(P);
			// a slow refill, as a prefab may set, stays under the threshold for the abort
			Play.Get<ManualNitro>(P).regenerationSpeed = 0.4f;
			play.Run("press UI/Button Nitro\nwait 1\nrelease UI/Button Nitro");
			// Pressed during the countdown, nitro neither drains the meter nor boosts the car.
			Assert.Equal(1f, Play.Get<UISlider>("UI/Button Nitro").sliderValue);
			Assert.Equal(1f, car.fakeOvertackingBoostCoeff);
			// By now the race is past GO, so holding nitro drains the meter to zero.
			play.Run("wait 5\npress UI/Button Nitro");
			var meter = Play.Get<UISlider>("UI/Button Nitro");
			var heard = new HashSet<string>();
			Until(play, () => { heard.UnionWith(Playing("PlayerSFX")); return meter.sliderValue == 0f; });
			play.Run("wait 0.3");
			heard.UnionWith(Playing("PlayerSFX"));
			// The depleted line can start after the meter reaches zero, so sounds are collected
			// for a further 0.3 s.
			Assert.Contains("mentorBoostDepleted", heard);
			play.Run("release UI/Button Nitro\npress UI/Button Nitro");
			// Pressing again with an empty meter plays the abort sound.
			Assert.Contains("nitroAbortSound", Playing("PlayerSFX"));
		}
	}

	[Fact]
	public void ABotsRocketClosingOnTheFastPlayerWarnsThePlayer()
	{
		using (var play = Race())
		{
			// No bot launches rockets in the race, so one is taken from the pool as a bot's would be,
			// away from the bots' guns.
			var bot = Play.Find("Cars/Bot1").transform;
			var missile = ObjectPool.instance.GetObjectForType("HomingMissile", false).transform;
			missile.GetComponent<MissileWarhead>().ownerCarID = bot.GetInstanceID();
			missile.SendMessage("Activate");
			missile.position = Scenes.TrackPoint(6) + Vector3.up * Pos(P).y;
			missile.rotation = Quaternion.LookRotation(Scenes.TrackDirection(6));
			var player = Play.Get<Rigidbody>(P);
			Until(play, () =>
			{
				// Each step puts the player 9 m in front of the missile, driving at it at 100 m/s,
				// until the warning plays.
				player.transform.position = missile.position + missile.forward * 9f;
				player.velocity = -missile.forward * 100f;
				return Playing("PlayerSFX").Contains("incomingMissile");
			});
		}
	}

	[Fact]
	public void PlayerSfxWarnsOfGunfireAndHoldsMentorLinesWhileAWarningPlays()
	{
		using (var play = Race())
		{
			Move(play, P, -4f, 0f, 12f);
			Move(play, "Cars/Bot1", 4f, 0f, 0f);
			// Bot1 behind the player opens fire, and the gunfire warning plays.
			Until(play, () => Playing("PlayerSFX").Contains("watchOut"));
			Pickup(play, "Bonus Shield");
			// The shield line is held back while the warning plays.
			Assert.DoesNotContain("shieldActivated", Playing("PlayerSFX"));
			Assert.Contains("underFire", Listen(play, "PlayerSFX", 1.5f));
			Pickup(play, "Bonus Repair");
			Assert.Contains("mentorRepaired", Playing("PlayerSFX"));
		}
	}

	[Fact]
	public void EffectsPlayThenPoolAndFlashesPulsesAndBarsFollowTheirCars()
	{
		using (var play = Race())
		{
			play.Run("press UI/Button Rocket\nrelease UI/Button Rocket\nwait 0.5");
			var boom = Engine.SceneObjects().First(go => go.name == "CarGameExplosion1" && go.activeInHierarchy);
			Assert.True(boom.GetComponent<ParticleEmitter>().particleCount > 0);
			Assert.True(boom.GetComponent<AudioSource>().isPlaying);
			// After another 1.5 s the explosion is inactive and its particles are cleared.
			play.Run("wait 1.5");
			Assert.False(boom.activeSelf);
			Assert.Equal(0, boom.GetComponent<ParticleEmitter>().particleCount);
			play.Run("press UI/Button Fire\nwait 0.1");
			var flash = Play.Find(P + "/Weapons/MachineGun/MuzzleFlash").transform;
			var scale = flash.localScale;
			play.Run("wait 0.034");
			// The muzzle flash changes its scale from one frame to the next.
			Assert.NotEqual(scale, flash.localScale);
			var bar = Health("Cars/Bot3").healthBar.transform;
			var at = bar.position;
			Move(play, "Cars/Bot3", 8f, Pos("Cars/Bot3").y, 30f);
			play.Run("wait 0.034");
			Assert.NotEqual(at, bar.position);
			// Bot3's bar moves with the car; its name shows at z = 30, ahead of the player, and
			// hides at z = -40.
			Assert.True(bar.Find("Name").gameObject.activeSelf);
			Move(play, "Cars/Bot3", 8f, Pos("Cars/Bot3").y, -40f);
			play.Run("wait 0.034");
			Assert.False(bar.Find("Name").gameObject.activeSelf);
			Pickup(play, "Bonus Shield");
			var glow = Play.Get<Renderer>(P + "/Effects/ShieldEffect").material;
			var pulse = new List<float>();
			for (int i = 0; i < 50; i++) { play.Run("wait 0.034"); pulse.Add(glow.GetFloat("_Strength")); }
			Assert.InRange(pulse.Min(), 0.5f, 0.6f);
			Assert.InRange(pulse.Max(), 2.4f, 2.5f);
			// No script drives the player's Slider3D, so its value is set here.
			var bar3D = Play.Get<Slider3D>(P + "/HealthBar3D");
			float width = bar3D.sliderTransform.localScale.x;
			bar3D.sliderValue = 0.5f;
			play.Run("wait 0.034");
			// A half-full slider halves the bar's x scale.
			Assert.Equal(width / 2f, bar3D.sliderTransform.localScale.x);
		}
	}
}
