// The race scene (Asphalt2): a looping track of waypoints with a finish line, coins and bonuses,
// six cars (the player and five bots), the pooled effects and projectiles, the follow camera, the
// race HUD and the pause and result screens.
using System.Linq;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Twelve waypoints lie on a circle of radius 150 centred on (150, 0, 0), so the track
		/// passes through the origin.
		/// </summary>
		public const int WaypointCount = 12;
		public const float TrackRadius = 150f;

		/// <summary>Waypoint i of the round track, and the way cars go there.</summary>
		public static Vector3 TrackPoint(int i)
		{
			// The angle starts at π and falls by 30° per index. TrackPoint(0) is (0, 0, 0),
			// TrackPoint(3) is (150, 0, 150), TrackPoint(6) is (300, 0, 0) and TrackPoint(9) is
			// (150, 0, -150).
			float angle = Mathf.PI - i * 2f * Mathf.PI / WaypointCount;
			return new Vector3(TrackRadius + TrackRadius * Mathf.Cos(angle), 0f, TrackRadius * Mathf.Sin(angle));
		}

		public static Vector3 TrackDirection(int i)
		{
			float angle = Mathf.PI - i * 2f * Mathf.PI / WaypointCount;
			// This is the derivative of TrackPoint's circle as the angle falls, a unit vector
			// along the road. At index 0 it is (0, 0, 1), the way the cars at z 12 to 32 face.
			return new Vector3(Mathf.Sin(angle), 0f, -Mathf.Cos(angle));
		}

		/// <summary>
		/// Shared state that the builder steps fill in one after another; each step reads fields
		/// set by the steps before it.
		/// </summary>
		sealed class RaceParts
		{
			public GameObject common, flow, screens, cars, waypoints, ui, hudCamera, panel2D, settings;
			public TrackData track;
			public GameObject[] prefabs;
			public Camera camera;
			public Easyflow blur;
			public SimpleVehicle player;
		}

		static void Race()
		{
			// Common()'s result is kept in r.common and later passed to Settings.
			var r = new RaceParts { common = Common() };
			r.waypoints = Obj("Waypoints");
			for (int i = 0; i < WaypointCount; i++)
			{
				var wp = Obj("WP" + i, r.waypoints, TrackPoint(i)).AddComponent<WayPoint>();
				wp.transform.rotation = Quaternion.LookRotation(TrackDirection(i));
				wp.roadWidth = 20f;
				wp.inTurn = true;
				// Waypoints 2, 5, 8 and 11 carry braking values; the others keep their defaults.
				if (i % 3 == 2)
				{
					wp.softBrake = 150;
					wp.hardBrake = 190;
				}
			}
			r.cars = Obj("Cars");
			var trackGo = Obj("TrackData");
			r.track = trackGo.AddComponent<TrackData>();
			r.track.waypointContainer = r.waypoints;
			r.track.carsContainer = r.cars;
			r.track.bonusesContainer = Obj("Bonuses");
			Obj("RandomNaming").AddComponent<RandomNaming>();
			r.prefabs = RacePrefabs();
			Obj("ObjectPool").AddComponent<ObjectPool>().objectPrefabs = r.prefabs;

			r.flow = Obj("GameFlow");
			r.screens = Obj("Screens");
			// RaceCameras adds the GameScreensController that RaceHud reads. RaceHud then makes
			// the UI children the player car looks up (Ammo, Rockets, the buttons, Car Settings),
			// so this order must hold.
			RaceCameras(r);
			RaceHud(r);

			// The player is built before the bots because each bot's BotDistanceController takes
			// r.player.
			r.player = RaceCar(r, "PlayerCarBasic", -1, new Vector3(-4f, 0f, 12f));
			r.track.playerTransform = r.player.transform;
			r.track.playerVehicle = r.player;
			var botSpots = new[] { new Vector3(4f, 0f, 12f), new Vector3(-4f, 0f, 22f), new Vector3(4f, 0f, 22f), new Vector3(-4f, 0f, 32f), new Vector3(4f, 0f, 32f) };
			// Bot indices run from 0 to 4; index 0 gets VehicleBotControlFirst in RaceCar.
			for (int i = 0; i < botSpots.Length; i++) RaceCar(r, "Bot" + (i + 1), i, botSpots[i]);

			Intro(r);
			TrackObjects(r);
			GameFlow(r);
			Scenery(r);
		}

		/// <summary>
		/// A pooled effect prefab with one emitter and a sound clip named after the effect plus
		/// "Sound", lasting length seconds.
		/// </summary>
		static GameObject Effect(string name, float length)
		{
			var go = Obj(name);
			// Set after Obj because an object without a parent keeps the default layer.
			go.layer = FxLayer;
			var effect = go.AddComponent<PooledEffect>();
			effect.emitters = new[] { Emitter(go) };
			effect.audioSource = Audio(go, Clip(name + "Sound"));
			effect.effectLength = length;
			return Prefab(go);
		}

		static GameObject Missile(string name, string influence, float amount)
		{
			var go = Obj(name);
			go.layer = FxLayer;
			go.AddComponent<PooledObject>();
			go.AddComponent<TrailRenderer>().time = 0.5f;
			// The two missiles differ only in name and in the influence they carry: WaveHit with
			// 35, and FreezeForSeconds with 4.
			var warhead = go.AddComponent<MissileWarhead>();
			warhead.influenceName = influence;
			warhead.influenceAmount = amount;
			warhead.flightSound = Clip("RocketFlight", 2f);
			var missile = go.AddComponent<HomingMissile>();
			missile.movementSpeed = 60f;
			missile.aimingSpeed = 5f;
			go.AddComponent<SphereCollider>().isTrigger = true;
			return Prefab(go);
		}

		/// <summary>The ObjectPool's prefabs, by the names the scripts ask for.</summary>
		static GameObject[] RacePrefabs()
		{
			// Bullets get a thin 0.2 × 0.2 × 1 trigger box.
			var bullet = Obj("Bullet");
			bullet.layer = FxLayer;
			bullet.AddComponent<Bullet>();
			Box(bullet, new Vector3(0.2f, 0.2f, 1f), true);
			var orb = Obj("FrozingOrb");
			orb.layer = FxLayer;
			orb.AddComponent<PooledObject>();
			orb.AddComponent<FrozingOrb>();
			orb.AddComponent<SphereCollider>().isTrigger = true;
			var snowTrail = Obj("SnowTrail");
			Emitter(snowTrail);
			var snowTap = Obj("SnowTap");
			Emitter(snowTap);
			return new[]
			{
				Effect("CarGameExplosion1", 1.5f), Effect("RespawnCar", 1f), Effect("PickupBonus", 1f), Effect("RespawnBonus", 1f),
				Prefab(orb), Missile("HomingMissile", "WaveHit", 35f), Missile("HomingFrozenMissile", "FreezeForSeconds", 4f),
				Prefab(bullet), Prefab(snowTrail), Prefab(snowTap)
			};
		}

		static void RaceCameras(RaceParts r)
		{
			r.camera = Cam("Camera", null, true);
			// This places the camera behind the player's start at (-4, 0, 12); with the default
			// rotation it faces +z, the start direction.
			r.camera.transform.position = new Vector3(-4f, 5f, -10f);
			r.blur = r.camera.gameObject.AddComponent<Easyflow>();
			var fly = r.camera.gameObject.AddComponent<Animation>();
			var clip = new AnimationClip { name = "CameraFlighThrough" };
			// The fly-through moves local z from -60 to -10 over three seconds. The event at 3 s,
			// when the clip ends, names FlyThroughAnimationFinished as the function to call on the
			// camera object.
			clip.SetCurve("", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, -60f, 3f, -10f));
			clip.AddEvent(new AnimationEvent { functionName = "FlyThroughAnimationFinished", time = 3f });
			fly.AddClip(clip, clip.name);

			r.hudCamera = Obj("2D Camera");
			r.hudCamera.layer = GuiLayer;
			var hud = r.hudCamera.AddComponent<Camera>();
			hud.orthographic = true;
			hud.orthographicSize = 1f;
			// This camera draws only the GUI layer, the one the main camera leaves out.
			hud.cullingMask = 1 << GuiLayer;
			r.hudCamera.AddComponent<UICamera>();
			r.panel2D = Obj("UIPanel - 2D UI", r.hudCamera);
			// With orthographicSize 1 the view is 2 units tall, so scaling by 2 / Screen.height
			// makes one panel unit one pixel. At a height of 640 the scale is 0.003125, and 640
			// panel units span the full view.
			r.panel2D.transform.localScale = Vector3.one * (2f / Screen.height);
			var menuCamera = Obj("Menu Camera").AddComponent<Camera>();
			menuCamera.enabled = false;
			// GameScreensController sits on Screens and gets both cameras; RaceHud reads it back
			// with GetComponent.
			var screens = r.screens.AddComponent<GameScreensController>();
			screens.gameUICamera = hud;
			screens.menuCamera = menuCamera;
		}

		/// <summary>The race HUD under "UI", the pause, result and settings screens.</summary>
		static void RaceHud(RaceParts r)
		{
			var gameScreens = r.screens.GetComponent<GameScreensController>();
			r.ui = Obj("UI");
			// Set before the HUD children are made so they inherit the GUI layer through Obj.
			r.ui.layer = GuiLayer;
			gameScreens.gameUIGO = r.ui;
			var hudPanel = Obj("Race HUD");
			hudPanel.layer = GuiLayer;
			hudPanel.AddComponent<HUDPanel>();
			Label(hudPanel, "Coins", "0");
			var marker = Obj("Player Marker", hudPanel);
			marker.AddComponent<UISprite>();
			marker.AddComponent<posBar>();

			var flow = r.flow.AddComponent<GameFlowController>();
			flow.placeLabel = Label(r.ui, "Place", "");
			// Matches the two laps that GameFlow sets later.
			flow.lapLabel = Label(r.ui, "Lap", "1/2");
			flow.resultLabel = Label(r.ui, "Result", "");
			flow.countDownLabel = Label(r.ui, "CountDown", "");
			flow.countDownLabelFade = flow.countDownLabel.gameObject.AddComponent<TweenAlpha>();
			flow.countDownLabelFade.from = 1f;
			flow.countDownLabelFade.to = 0f;
			// Both count-down tweens are built disabled, so they stay still until enabled.
			flow.countDownLabelFade.enabled = false;
			flow.countDownLabelScale = flow.countDownLabel.gameObject.AddComponent<TweenScale>();
			flow.countDownLabelScale.from = Vector3.one * 2f;
			flow.countDownLabelScale.to = Vector3.one;
			flow.countDownLabelScale.enabled = false;
			Button(r.ui, "Button Pause", "PAUSE", r.flow, "ShowPauseMenu");
			var nitro = Obj("Button Nitro", r.ui);
			nitro.AddComponent<UILabel>().text = "NITRO";
			nitro.AddComponent<UISlider>();
			// Fire and Rocket get their press and release messages in RaceCar, for the player
			// only.
			Button(r.ui, "Button Fire", "FIRE", null, null);
			Button(r.ui, "Button Rocket", "ROCKET", null, null);
			Label(r.ui, "Ammo", "50");
			Label(r.ui, "Rockets", "1");
			Obj("ArrowOffset", r.ui).AddComponent<MeterArrow>();
			var rival = Label(r.ui, "Rival", "");
			rival.gameObject.AddComponent<PlayerNameLabel>().label = rival;
			var messages = Obj("Messages", r.ui).AddComponent<GameMessages>();
			// The text is read from FrozenMessage once, when the scene is built.
			messages.messageLabel = Label(messages.gameObject, "Frozen", messages.FrozenMessage);
			var crash = Obj("Crash Screen", r.ui).AddComponent<CrashScreen>();
			crash.tweenFadeIn = Fade(crash.gameObject, "Flash", 0f, 1f, 0.2f);
			crash.tweenFadeOut = Fade(crash.gameObject, "Fade", 1f, 0f, 1f);
			CarSettings(r);

			// Pause and Results are built hidden under Screens and handed to the screen
			// controller.
			var pause = Hidden(Obj("Pause", r.screens));
			gameScreens.pauseScreenGO = pause;
			Label(pause, "Title", "PAUSED");
			Button(pause, "Button Continue", "CONTINUE", r.flow, "PauseContinuePressed");
			Button(pause, "Button Menu", "MENU", r.flow, "PauseMenuPressed");
			Button(pause, "Button Options", "OPTIONS", r.screens, "ShowOtionsPressed");
			// Settings returns the options screen object, which the controller keeps as settingGO.
			r.settings = Settings(r.screens, r.common, r.screens);
			gameScreens.settingGO = r.settings;

			var results = Hidden(Obj("Results", r.screens));
			gameScreens.resultsGO = results;
			var panel = results.AddComponent<ResultScreenPanel>();
			// Six entries, one per car: the player and five bots.
			panel.Entries = Many(6, i =>
			{
				var entry = Obj("Place " + (i + 1), results);
				return new ResultScreenPanel.ResultRecord { number = Label(entry, "Number", (i + 1).ToString()), name = Label(entry, "Name", "") };
			});
			var win = Obj("Win", results);
			panel.WinLabelToAddRaceNumber = Label(win, "Header", "");
			panel.WinElements = new[] { win };
			var lose = Obj("Lose", results);
			panel.LoseLabelToAddPlace = Label(lose, "Header", "");
			panel.LoseElements = new[] { lose };
			// NEXT RACE sends UpgradesClosePressed; its UIButton and Arrow sprite are handed to
			// the result panel.
			var next = Button(results, "Button Next", "NEXT RACE", r.flow, "UpgradesClosePressed");
			panel.continueButton = next.AddComponent<UIButton>();
			panel.continueSymbol = Sprite(next, "Arrow");
			Button(results, "Button Retry", "RETRY", r.flow, "ResultScreenRetryPressed");
			Button(results, "Button Menu", "MENU", r.flow, "ResultScreenMenuPressed");
			Button(results, "Button Upgrade", "UPGRADE", r.flow, "OnUpgradeMenu");
			flow.resultScreen = panel;
			flow.screensController = gameScreens;
		}

		static TweenAlpha Fade(GameObject parent, string name, float from, float to, float duration)
		{
			var sprite = Sprite(parent, name);
			// The sprite starts fully transparent and its tween is disabled, so neither the flash
			// nor the fade shows until started.
			sprite.alpha = 0f;
			var tween = sprite.gameObject.AddComponent<TweenAlpha>();
			tween.from = from;
			tween.to = to;
			tween.duration = duration;
			tween.enabled = false;
			return tween;
		}

		static void CarSettings(RaceParts r)
		{
			var panel = Obj("Car Settings", r.ui);
			var settings = panel.AddComponent<CarSettingsController>();
			// Each slider starts at 0 and sends its change to the panel itself, which holds the
			// CarSettingsController.
			UISlider S(string name, string function) { return Slider(panel, "Slider " + name, 0f, panel, function); }
			UILabel L(string name) { return Label(panel, "Value " + name, ""); }
			settings.sliderTurn = S("Turn", "OnTurnSpeedSliderChange"); settings.labelTurn = L("Turn");
			settings.sliderAngle = S("Angle", "OnAngleSliderChange"); settings.labelAngle = L("Angle");
			settings.sliderDrag = S("Drag", "OnDragSliderChange"); settings.labelDrag = L("Drag");
			settings.sliderTorque = S("Torque", "OnTorqueSliderChange"); settings.labelTorque = L("Torque");
			settings.sliderAngular = S("Angular", "OnAngularSliderChange"); settings.labelAngular = L("Angular");
			settings.sliderMassZ = S("MassZ", "OnMassOffsetSliderChange"); settings.labelMassZ = L("MassZ");
			settings.sliderTurnCoeff = S("TurnCoeff", "OnTurnCoeffSliderChange"); settings.labelTurnCoeff = L("TurnCoeff");
			settings.sliderSideForce = S("SideForce", "OnSideForceSliderChange"); settings.labelSideForce = L("SideForce");
			settings.sliderTorqueForce = S("TorqueForce", "OnTorqueCoeffSliderChange"); settings.labelTorqueForce = L("TorqueForce");
		}

		/// <summary>The hints the first two races show, sliding in over the main controls.</summary>
		static void Intro(RaceParts r)
		{
			var intro = Obj("Intro", r.ui).AddComponent<Intro>();
			MybuttonTween Hint(string name, GameObject parent, Vector3 come)
			{
				// Hints start at y -500, the same spot as InfoGo; InfoCome is where they slide in
				// to. The arrow values run from InfoCome to 20 units above it.
				var hint = Obj(name, parent, new Vector3(0f, -500f, 0f));
				hint.AddComponent<UILabel>().text = name.ToUpperInvariant();
				var tween = hint.AddComponent<MybuttonTween>();
				tween.Others = new GameObject[0];
				tween.InfoCome = come;
				tween.InfoGo = new Vector3(0f, -500f, 0f);
				tween.ArrowDir1 = come;
				tween.ArrowDir2 = come + new Vector3(0f, 20f, 0f);
				return tween;
			}
			intro.Intro1 = Hint("Info Tilt", intro.gameObject, new Vector3(-200f, 0f, 0f));
			intro.Intro2 = Hint("Info Brake", intro.gameObject, new Vector3(200f, 0f, 0f));
			intro.Boost = Hint("Boost Hint", intro.gameObject, new Vector3(300f, -150f, 0f));
			// The arrow hints are children of the Boost and Shoot hints.
			Hint("Arrow", intro.Boost.gameObject, new Vector3(0f, 60f, 0f));
			intro.Shoot = Hint("Shoot Hint", intro.gameObject, new Vector3(-300f, -150f, 0f));
			Hint("Arrow Fire", intro.Shoot.gameObject, new Vector3(-40f, 60f, 0f));
			Hint("Arrow Rocket", intro.Shoot.gameObject, new Vector3(40f, 60f, 0f));
			// Looks the buttons up by name under UI; a missing name would make Find return null
			// and throw here.
			intro.MainUI = new[] { "Button Nitro", "Button Fire", "Button Rocket", "Button Pause" }.Select(n => r.ui.transform.Find(n).gameObject).ToArray();
		}

		/// <summary>A car: the player when index is -1, else a bot (bot 0 runs the leading AI).</summary>
		static SimpleVehicle RaceCar(RaceParts r, string name, int index, Vector3 position)
		{
			// Any negative index means the player; 0 to 4 are bots.
			bool player = index < 0;
			var car = Obj(name, r.cars, position);
			car.tag = "Vehicle";
			var body = car.AddComponent<Rigidbody>();
			body.mass = 1500f;
			body.drag = 1f;

			var colliders = Obj("CarCollidersSet", car);
			colliders.tag = "Vehicle";
			// Set before the hull is made so the hull inherits the Vehicle layer, the layer that
			// the guns' hit masks and the touch mask test.
			colliders.layer = VehicleLayer;
			var hull = Obj(player ? "Player" : "Body", colliders);
			hull.tag = "Vehicle";
			var hullBox = Box(hull, new Vector3(2f, 1.5f, 4.5f), false);

			// Each car gets its own set of engine, hit and explosion clips.
			var sound = Obj("CarSoundController", car).AddComponent<CarSoundController>();
			sound.warmingEngineSound = Clip("EngineWarmUp", 2f);
			sound.engine1Sound = Clip("Engine1", 1f);
			sound.engine2Sound = Clip("Engine2", 1f);
			sound.engine3Sound = Clip("Engine3", 1f);
			sound.engine4Sound = Clip("Engine4", 1f);
			sound.engine5Sound = Clip("Engine5", 1f);
			sound.respawnSound = Clip("Respawn");
			sound.ricochetSound = Clip("Ricochet");
			sound.bulletHitAudio = Clip("BulletHit");
			sound.explosionAudio = Clip("Explosion", 1.5f);

			// Every car except index 0 gets VehicleBotControl, including the player at index -1;
			// index 0 gets VehicleBotControlFirst further down instead.
			var bot = index == 0 ? null : car.AddComponent<VehicleBotControl>();
			var health = car.AddComponent<CarHealth>();
			var vehicle = car.AddComponent<SimpleVehicle>();
			vehicle.nickName = player ? "Player" : name;
			vehicle.ControlledByPlayer = player;
			vehicle.showSpeed = player;
			// Cars start between WP0 at the origin and WP1 at about (20, 0, 75), and
			// currentWaypoint points at WP1.
			vehicle.currentWaypoint = 1;
			vehicle.waypointContainer = r.waypoints;
			vehicle.carsContainer = r.cars;
			vehicle.trackData = r.track;
			vehicle.fakeMaxSpeed = 140f;
			if (player) PlayerCarValues(vehicle);
			// Six fake ratios from 0 to 1 go alongside five gear ratios.
			vehicle.FakeGearRatio = new System.Collections.Generic.List<float> { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };
			vehicle.GearRatio = new System.Collections.Generic.List<float> { 2.9f, 2.1f, 1.6f, 1.2f, 1f };
			vehicle.torqueChangingCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			// The skid source loops; the effects source has no clip until one is given.
			vehicle.skidSound = Audio(car, Clip("Skid", 1f), true);
			vehicle.effectsSound = Audio(car);
			vehicle.crashSound = Clip("Crash");
			vehicle.collideEffect = Prefab(WithEmitter("CollideSparks"));

			var wheelColliders = Obj("WheelColliders", car);
			var wheelsGo = Obj("Wheels", car);
			// The corners, the names and the assignments below share one order: front left, front
			// right, back left, back right.
			var corners = new[] { new Vector3(-0.9f, -0.4f, 1.4f), new Vector3(0.9f, -0.4f, 1.4f), new Vector3(-0.9f, -0.4f, -1.4f), new Vector3(0.9f, -0.4f, -1.4f) };
			var wheelNames = new[] { "FL", "FR", "BL", "BR" };
			var wheelCols = Many(4, i => Obj(wheelNames[i], wheelColliders, corners[i]).AddComponent<WheelCollider>());
			var wheelVisuals = Many(4, i =>
			{
				var w = Obj("Wheel " + wheelNames[i], wheelsGo, corners[i]);
				Visual(w);
				// Each visual wheel is paired with the collider of the same index.
				w.AddComponent<Wheel>().CorrespondingCollider = wheelCols[i];
				return w.transform;
			});
			vehicle.FrontLeftWheel = wheelCols[0];
			vehicle.FrontRightWheel = wheelCols[1];
			vehicle.BackLeftWheel = wheelCols[2];
			vehicle.BackRightWheel = wheelCols[3];
			vehicle.frontLeft = wheelVisuals[0];
			vehicle.frontRight = wheelVisuals[1];
			vehicle.backLeft = wheelVisuals[2];
			vehicle.backRight = wheelVisuals[3];

			var bodyGo = Obj("Body", car);
			Visual(bodyGo);
			vehicle.bodyTransform = bodyGo.transform;

			var effects = Obj("Effects", car);
			effects.layer = FxLayer;
			var shield = Obj("ShieldEffect", effects);
			Visual(shield);
			var pulse = shield.AddComponent<ShieldAnimation>();
			pulse.iShield = shield;
			pulse.iSpeed = 4f;
			// The fire object starts hidden and holds an emitter.
			health.fireEffectObject = Hidden(Obj("Fire", effects));
			Emitter(health.fireEffectObject);
			var freeze = car.AddComponent<FreezeEffect>();
			freeze.ice = Hidden(Obj("Ice", effects));
			Visual(freeze.ice);
			var carEffects = car.AddComponent<CarEffects>();
			carEffects.isPlayer = player;

			health.isPlayer = player;
			health.damageCollider = hullBox;
			health.carRigidBody = body;
			// Each car gets its own health bar prefab.
			health.healthbarPrefab = HealthBarPrefab();
			health.sparksEffect = Prefab(WithEmitter("Sparks"));
			health.hitEffect = Prefab(WithEmitter("HitSmoke"));

			// Weapons sit 0.8 units up; each firehole is 4 units ahead of its weapon and 0.3 units
			// down.
			var weapons = Obj("Weapons", car, new Vector3(0f, 0.8f, 0f));
			var gunGo = Obj("MachineGun", weapons);
			var gun = gunGo.AddComponent<MachineGun>();
			gun.firehole = Obj("Firehole", gunGo, new Vector3(0f, -0.3f, 4f)).transform;
			gun.muzzleFlashGO = Obj("MuzzleFlash", gunGo, new Vector3(0f, 0f, 2.6f));
			gun.muzzleFlashGO.layer = FxLayer;
			Visual(gun.muzzleFlashGO);
			gun.muzzleFlashGO.AddComponent<MuzzleFlashStill>().scaleMultiplyer = 1f;
			gun.shootAudioSource = Audio(gunGo, Clip("GunShot", 0.2f));
			gun.shootSound = Clip("GunShot", 0.2f);
			gun.bulletSpeed = 150f;
			gun.damage = 4f;
			// Only bit 17 is set (131072), so bullets test the Vehicle layer alone.
			gun.hitCollisionMask = 1 << VehicleLayer;

			if (player)
			{
				gun.isManualShooting = true;
				gun.showAmmo = true;
				gun.ammoLabel = r.ui.transform.Find("Ammo").GetComponent<UILabel>();
				var launcherGo = Obj("RocketLauncher", weapons);
				var launcher = launcherGo.AddComponent<RocketLauncher>();
				launcher.firehole = Obj("Firehole", launcherGo, new Vector3(0f, -0.3f, 4f)).transform;
				launcher.shootAudioSource = Audio(launcherGo, Clip("RocketLaunch", 0.5f));
				launcher.shootSound = Clip("RocketLaunch", 0.5f);
				launcher.isManualShooting = true;
				launcher.showAmmo = true;
				launcher.ammoLabel = r.ui.transform.Find("Rockets").GetComponent<UILabel>();
				launcher.ammo = 1;
				launcher.maxAmmo = 3;
				launcher.ammoType = AmmoType.HomingMissile;
				launcher.hitCollisionMask = 1 << VehicleLayer;

				var fire = r.ui.transform.Find("Button Fire").gameObject;
				// The gun fires while the button is held: press starts it and release stops it.
				Message(fire, gunGo, "FireStart", UIButtonMessage.Trigger.OnPress);
				Message(fire, gunGo, "FireStop", UIButtonMessage.Trigger.OnRelease);
				var rocket = r.ui.transform.Find("Button Rocket").gameObject;
				// The rocket works the other way round: press sends FireStop and release sends
				// FireStart, so a rocket leaves on release.
				Message(rocket, launcherGo, "FireStop", UIButtonMessage.Trigger.OnPress);
				Message(rocket, launcherGo, "FireStart", UIButtonMessage.Trigger.OnRelease);
				var nitroButton = r.ui.transform.Find("Button Nitro").gameObject;
				Message(nitroButton, car, "ManualNitroActivated", UIButtonMessage.Trigger.OnPress);
				Message(nitroButton, car, "ManualNitroDeactivated", UIButtonMessage.Trigger.OnRelease);

				car.AddComponent<ManualNitro>();
				car.AddComponent<PlayerBallanceSetup>();
				// The settings panel and the vehicle point at each other, so the panel holds this
				// car and its rigidbody.
				vehicle.settingsController = r.ui.transform.Find("Car Settings").GetComponent<CarSettingsController>();
				vehicle.settingsController.vehicle = vehicle;
				vehicle.settingsController.vehicleRigidBody = body;

				var trail = Obj("NitroTrail", effects);
				var trailLight = trail.AddComponent<TrailLight>();
				trailLight.trail = trail.AddComponent<TrailRenderer>();
				var flare = Obj("Flare", trail);
				trailLight.flare = Visual(flare);

				var models = Obj("Models", car);
				var customization = models.AddComponent<CarsCustomization>();
				// Seven hidden models with three paint textures each, named "Car1 Paint 1" to
				// "Car7 Paint 3".
				customization.Cars = Many(7, i =>
				{
					var model = Hidden(Obj("Car" + (i + 1), models));
					model.AddComponent<CustomCars>().MyColours = Many(3, c => Texture("Car" + (i + 1) + " Paint " + (c + 1)));
					var paint = Obj("Paint", model);
					Visual(paint);
					Visual(Obj("Hood", paint));
					return model;
				});

				var bar3D = Obj("HealthBar3D", car, new Vector3(0f, 2.5f, 0f));
				var slider3D = bar3D.AddComponent<Slider3D>();
				slider3D.sliderTransform = Obj("Bar", bar3D).transform;
				slider3D.frameTransform = Obj("Frame", bar3D).transform;

				// Only the player gets the input controller, tied to both cameras and to touches
				// on the Vehicle layer.
				var input = Obj("InputController").AddComponent<InputController>();
				input.gameCamera = r.camera;
				input.NGUICamera = r.hudCamera.GetComponent<UICamera>();
				input.playerVehicle = vehicle;
				input.carTouchLayerMask = 1 << VehicleLayer;
				// Turns ArrowOffset to 140° around z.
				r.ui.transform.Find("ArrowOffset").localEulerAngles = new Vector3(0f, 0f, 140f);
			}
			else
			{
				// Bots aim by themselves at cars within a radius of 40, with no buttons wired.
				var aim = gunGo.AddComponent<GunAutoAiming>();
				aim.gun = gun;
				aim.carsContainer = r.cars;
				aim.radius = 40f;
				var distance = car.AddComponent<BotDistanceController>();
				distance.playerVehicle = r.player;
				// Bot 0 pretends to be in place 1, and bot 4 in place 5.
				distance.pretendingPlace = index + 1;
				car.AddComponent<BotParamsSetup>();
				// Bot nitro gets the follow camera and its Easyflow blur.
				var nitro = car.AddComponent<NitroController>();
				nitro.playerCar = vehicle;
				nitro.cam = r.camera;
				nitro.motionBlur = r.blur;
			}

			// A point 2.5 units ahead of the car's centre, handed to whichever bot control the car
			// holds.
			var front = Obj("FrontPoint", car, new Vector3(0f, 0f, 2.5f)).transform;
			if (bot != null)
			{
				bot.vehicle = vehicle;
				bot.carsContainer = r.cars;
				bot.frontPoint = front;
			}
			else
			{
				var first = car.AddComponent<VehicleBotControlFirst>();
				first.vehicle = vehicle;
				first.carsContainer = r.cars;
				first.frontPoint = front;
			}
			return vehicle;
		}

		/// <summary>The player car prefab's driving values, which the store's bars also start from.</summary>
		static void PlayerCarValues(SimpleVehicle vehicle)
		{
			vehicle.dragCoeff = 200f;
			vehicle.EngineTorque = 300f;
			vehicle.mobileStearingCoeff = 135f;
		}

		static GameObject WithEmitter(string name)
		{
			var go = Obj(name);
			go.layer = FxLayer;
			Emitter(go);
			return go;
		}

		static GameObject HealthBarPrefab()
		{
			var bar = Obj("HealthBar");
			// Set before the sprites and label are made so they take the GUI layer.
			bar.layer = GuiLayer;
			bar.AddComponent<UISlider>();
			var hud = bar.AddComponent<UnitHUD>();
			hud.foregroundSprite = Sprite(bar, "Foreground");
			hud.foreground = hud.foregroundSprite;
			hud.backgroundSprite = Sprite(bar, "Background");
			hud.nameLabel = Label(bar, "Name", "");
			return Prefab(bar);
		}

		/// <summary>The finish line, the coins and one bonus of each kind along the track.</summary>
		static void TrackObjects(RaceParts r)
		{
			// The finish sits 5 units past WP0 and is 40 units wide. The cars start beyond it at z
			// 12 to 32, so they reach it only after going round.
			var finish = Obj("Finish", null, new Vector3(0f, 0f, 5f));
			finish.layer = IgnoreRaycastLayer;
			Box(finish, new Vector3(40f, 10f, 2f), true);
			finish.AddComponent<FinishCollider>().finishMessageReceiver = r.flow;

			var coinsManager = Obj("CoinsManager").AddComponent<CoinsManager>();
			// Found by a global search, so the Race HUD root from RaceHud must exist and be
			// active.
			coinsManager.CoinsLabel = GameObject.Find("Race HUD").transform.Find("Coins").GetComponent<UILabel>();
			var coins = Obj("Coins");
			for (int i = 0; i < 3; i++)
			{
				// Three coins sit a quarter, a half and three quarters of the way from WP1 to WP2.
				var coin = Obj("Coin" + (i + 1), coins, Vector3.Lerp(TrackPoint(1), TrackPoint(2), 0.25f * (i + 1)));
				coin.layer = IgnoreRaycastLayer;
				Visual(coin);
				Box(coin, new Vector3(3f, 3f, 3f), true);
				coin.AddComponent<CoinsStrategy>();
				Visual(Obj("Sparkle", coin));
			}

			// The Bonuses container made in Race and held by TrackData.
			var bonuses = r.track.bonusesContainer;
			Bonus<BulletBonus>(bonuses, "Bonus Bullets", 2);
			Bonus<RocketBonus>(bonuses, "Bonus Rocket", 3);
			// Only the frozen missile bonus sets its ammo type here.
			Bonus<SimpleMissileBonus>(bonuses, "Bonus Frozen Missile", 4).ammotype = AmmoType.FrozenMissile;
			Bonus<FreezeBonus>(bonuses, "Bonus Freeze", 5);
			Bonus<Nitro>(bonuses, "Bonus Nitro", 6);
			Bonus<RepairPersentsBonus>(bonuses, "Bonus Repair", 7);
			Bonus<ShieldBonus>(bonuses, "Bonus Shield", 8);
		}

		static T Bonus<T>(GameObject container, string name, int waypoint) where T : BasicBonus
		{
			// Places the bonus 20 units back along the road from the waypoint. For waypoint 6 at
			// (300, 0, 0), with direction (0, 0, -1), the bonus lands at (300, 0, 20).
			var go = Obj(name, container, TrackPoint(waypoint) - TrackDirection(waypoint) * 20f);
			go.layer = IgnoreRaycastLayer;
			Box(go, new Vector3(4f, 4f, 4f), true);
			var bonus = go.AddComponent<T>();
			bonus.graphicObject = Obj("Graphic", go);
			Visual(bonus.graphicObject);
			bonus.graphicObject.AddComponent<SimpleRotation>();
			bonus.pickupSound = Clip("Pickup");
			bonus.respawnSound = Clip("BonusRespawn");
			bonus.isActive = true;
			return bonus;
		}

		static void GameFlow(RaceParts r)
		{
			// The controller was added in RaceHud; this step fills in the rest.
			var flow = r.flow.GetComponent<GameFlowController>();
			flow.carsContainer = r.cars;
			flow.laps = 2;
			flow.startSound = Clip("Go");
			flow.oneSound = Clip("One");
			flow.twoSound = Clip("Two");
			flow.threeSound = Clip("Three");
			flow.firstPlaceSound = Clip("FirstPlace", 1.5f);
			flow.secondPlaceSound = Clip("SecondPlace", 1.5f);
			flow.thirdPlaceSound = Clip("ThirdPlace", 1.5f);
			flow.congratsSound = Clip("Congratulations", 1.2f);
			// 120 s at 44100 Hz gives 5,292,000 samples.
			flow.levelTrackSound = Clip("RaceMusic", 120f);
			flow.countdownSoundSource = Audio(r.flow);
			flow.delayedSoundSource = Audio(r.flow);
			var tutorial = r.flow.AddComponent<GameTutorial>();
			tutorial.gameController = flow;
			tutorial.gameScreens = r.screens.GetComponent<GameScreensController>();
			r.flow.AddComponent<ScreenShot>();
			r.flow.AddComponent<TakeScreenshot>();

			var stats = Obj("PlayerStats").AddComponent<PlayerStats>();
			// Four stats with four levels each; Stat gives every one the same four costs.
			stats.Entries = new[]
			{
				Stat(StatsNames.Armor, 0f, 10f, 20f, 30f), Stat(StatsNames.Engine, 150f, 165f, 180f, 200f),
				Stat(StatsNames.Guns, 100f, 125f, 150f, 200f), Stat(StatsNames.Nitro, 5f, 6f, 7f, 8f)
			};

			// The score labels are children of the Score object.
			var score = Obj("Score").AddComponent<ScoreCollector>();
			score.killLabel = Label(score.gameObject, "Kills", "");
			score.scoreLabel = Label(score.gameObject, "Score", "");

			var sfx = Obj("PlayerSFX").AddComponent<PlayerSFX>();
			// Fills every public AudioClip field of PlayerSFX with a 0.6 s clip named after the
			// field.
			foreach (var field in typeof(PlayerSFX).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
				field.SetValue(sfx, Clip(field.Name, 0.6f));

			var cameraGo = r.camera.gameObject;
			// The follow camera shares its object with the fly-through Animation and with the
			// Easyflow blur that the bots' nitro controllers hold.
			var follow = cameraGo.AddComponent<AsphaltCamera>();
			follow.target = r.player.transform;
			follow.upVectorTarget = r.player.transform;
			follow.vehicle = r.player;
			follow.playerVehicle = r.player;
			follow.flyThroughAnimation = cameraGo.GetComponent<Animation>();
			var marker = GameObject.Find("Race HUD").transform.Find("Player Marker").GetComponent<posBar>();
			// The HUD marker is given the player's transform.
			marker.actorPos = r.player.transform;
		}

		/// <summary>An upgradable stat: its value at each level and what each level costs.</summary>
		static PlayerStats.StatsEntry Stat(StatsNames name, params float[] values)
		{
			// Level 0 costs nothing; values line up with costs by index.
			return new PlayerStats.StatsEntry { statName = name, values = values, costs = new[] { 0f, 100f, 250f, 500f }, valueSign = "" };
		}

		/// <summary>What stands beside the track: signal lights, billboards and turning props.</summary>
		static void Scenery(RaceParts r)
		{
			var scenery = Obj("Scenery");
			// TrackPoint(0) is the origin, so the light stands at (-12, 4, 5), beside the finish.
			var light = Obj("Signal Light", scenery, TrackPoint(0) + new Vector3(-12f, 4f, 5f));
			var flash = Obj("Flash", light);
			light.AddComponent<SignalLight>().flashRenderer = Visual(flash);
			// At (125, 6, 150), just inside the circle at WP3.
			var billboard = Obj("Billboard", scenery, TrackPoint(3) + new Vector3(-25f, 6f, 0f));
			Visual(billboard);
			billboard.AddComponent<CameraFacingBillboard>();
			var sky = Obj("Panorama", scenery);
			Visual(sky);
			sky.AddComponent<Panorama>();
			// At (330, 0, 0), 30 units outside WP6.
			var windmill = Obj("Windmill", scenery, TrackPoint(6) + new Vector3(30f, 0f, 0f));
			Visual(windmill);
			windmill.AddComponent<SimpleRotation>();
			// At (150, 0, 164), 14 units outside WP3 at (150, 0, 150); it is a solid box, not a
			// trigger.
			var barrier = Obj("Barrier", scenery, TrackPoint(3) + new Vector3(0f, 0f, 14f));
			barrier.tag = "Obstacle";
			Box(barrier, new Vector3(6f, 3f, 2f), false);
			var road = Obj("Road", scenery);
			road.AddComponent<MeshFilter>();
			Visual(road);
			road.AddComponent<BoundsChecker>();
		}
	}
}
