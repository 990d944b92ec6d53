// A race in Asphalt2 played through the host, from the countdown to the results.
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class RaceTests
{
	/// <summary>
	/// Position string for the move command; reaching it after the last waypoint crosses the finish
	/// line.
	/// </summary>
	const string Finish = "0 0 5";
	/// <summary>
	/// Pauses, opens the settings panel from the pause menu and starts a slide of the music slider;
	/// callers append the value.
	/// </summary>
	const string Options = "click UI/Button Pause\nclick Screens/Pause/Button Options\nslide Screens/UIPanel - Settings/Slider - Music ";

	static SimpleVehicle Car(string name) { return Play.Get<SimpleVehicle>("Cars/" + name); }
	static SimpleVehicle Player { get { return Car("PlayerCarBasic"); } }
	static GameFlowController Flow { get { return Play.Get<GameFlowController>("GameFlow"); } }
	static ScoreCollector Score { get { return Play.Get<ScoreCollector>("Score"); } }
	/// <summary>
	/// Finds MusicSource by name alone, so it reads whichever object of that name is active.
	/// </summary>
	static float Music { get { return Play.Get<AudioSource>("MusicSource").volume; } }
	static string Clip(AudioSource source) { return source.clip.name; }
	/// <summary>
	/// Picks, from the car's sound controller, the AudioSource whose clip has the given name; First
	/// throws if there is none.
	/// </summary>
	static AudioSource Sound(string car, string clip) { return Play.Find("Cars/" + car + "/CarSoundController").GetComponents<AudioSource>().First(a => Clip(a) == clip); }
	/// <summary>
	/// Invariant culture keeps a dot as the decimal mark whatever the machine's locale, so (1.5, 0,
	/// -2) always becomes "1.5 0 -2" for the move command.
	/// </summary>
	static string At(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", v.x, v.y, v.z); }

	/// <summary>Puts a car at a position, then waits (a frame by default).</summary>
	static string Move(string car, Vector3 to, string wait = "0.0333") { return "move Cars/" + car + " " + At(to) + "\nwait " + wait; }

	/// <summary>A third race (GO 7 s after the load), run to just after GO.</summary>
	static Play Race(System.Action prefs = null)
	{
		// The seed is fixed before boot so random draws during the race repeat from run to run.
		Random.seed = 6;
		// With Terms at 5 the race skips the hints and the long countdown that the first and
		// second races get, as the tests below show for no value and for 1.
		var play = new Play(p => { PlayerPrefs.SetInt("Terms", 5); prefs?.Invoke(); });
		// GO comes 7 s after the load, so 7.2 s leaves the race just after it.
		play.Run("load Asphalt2\nwait 7.2");
		return play;
	}

	/// <summary>Moves a car to waypoints 1 to last in turn (12 is WP0).</summary>
	static void Drive(Play play, string car, int last, string wait = "0.1")
	{
		// i % 12 turns 12 into 0, so driving to 12 ends on WP0; each step is a move followed by
		// the given wait.
		for (int i = 1; i <= last; i++) play.Run(Move(car, Scenes.TrackPoint(i % 12), wait));
	}

	/// <summary>Drives a car round the track and through the finish line.</summary>
	static void Lap(Play play, string car = "PlayerCarBasic", string wait = "0.1")
	{
		Drive(play, car, 12, wait);
		// After passing every waypoint back to WP0, moving to Finish counts the lap.
		play.Run("move Cars/" + car + " " + Finish + "\nwait " + wait);
	}

	[Fact]
	public void TheFirstRaceCountsDownFromTheLoadToGo()
	{
		// Engine and armor purchases are saved before boot; they show below as a top speed of 180
		// against the bot's 160, and as 200 HP.
		using (var play = new Play(p => { PlayerPrefs.SetInt("purchaseStateEngine", 1); PlayerPrefs.SetInt("purchaseStateArmor", 1); }))
		{
			// The load's fade posts ScenesTransactionFinished a second after the load, then 8 s to "3".
			play.Run("load Asphalt2\nwait 0.9");
			// At 0.9 s the bot still has its scene name and no warm-up sound. By 1.2 s, after the
			// fade's notification at 1 s, it has a new nickname on its health bar and its engine
			// warms up.
			SimpleVehicle player = Player, bot = Car("Bot2");
			var label = Play.Get<UILabel>("UI/CountDown");
			var gun = player.GetComponentInChildren<MachineGun>();
			Assert.Equal("Bot2", bot.nickName);
			Assert.False(Sound("Bot2", "EngineWarmUp").isPlaying);
			play.Run("wait 0.3");
			Assert.NotEqual("Bot2", bot.nickName);
			Assert.Equal(bot.nickName, bot.GetComponent<CarHealth>().healthBar.nameLabel.text);
			Assert.Equal(160f, bot.fakeMaxSpeed);
			Assert.Equal(180f, player.fakeMaxSpeed);
			Assert.Equal(200f, player.GetComponent<CarHealth>().HP_MAX);
			Assert.True(Sound("Bot2", "EngineWarmUp").isPlaying);
			// The label is still empty at 8.7 s. It reads 3, 2 and 1 at 9.7, 10.7 and 11.7 s, each
			// with its matching clip, and GO! at 12.7 s.
			play.Run("wait 7.5");
			Assert.Equal("", label.text);
			foreach (var step in new[] { "3 Three", "2 Two", "1 One" })
			{
				play.Run("wait 1");
				Assert.Equal(step, label.text + " " + Clip(Flow.countdownSoundSource));
			}
			// Fire during the countdown neither shoots nor starts the car; after GO the same press
			// shoots.
			play.Run("press UI/Button Fire");
			Assert.False(gun.isShooting);
			Assert.False(player.isStarted);
			play.Run("release UI/Button Fire\nwait 1\npress UI/Button Fire");
			Assert.Equal("GO! Go", label.text + " " + Clip(Flow.countdownSoundSource));
			Assert.True(player.isStarted && bot.isStarted);
			Assert.True(gun.isShooting);
			Assert.False(Sound("Bot2", "EngineWarmUp").isPlaying);
			// After GO the music plays at 0.8; before GO it is halved, for example to 0.4 after a
			// retry.
			Assert.Equal(0.8f, Music);
			Assert.True(Score.currentLapTime > 0f);
			Assert.True(label.enabled);
			// The countdown label hides one second after GO.
			play.Run("release UI/Button Fire\nwait 1");
			Assert.False(label.enabled);
		}
	}

	[Fact]
	public void TheFirstRaceSlidesItsHintsInOverTheHiddenControls()
	{
		using (var play = new Play())
		{
			// Hints at 5 s (back 3 s later), controls at 7 s, boost at 8 s, shoot at 11 s; tweens take 0.7 s.
			play.Run("load Asphalt2\nwait 0.1");
			string[] controls = { "UI/Button Nitro", "UI/Button Fire", "UI/Button Rocket", "UI/Button Pause" };
			Transform tilt = Play.Find("UI/Intro/Info Tilt").transform, boost = Play.Find("UI/Intro/Boost Hint").transform;
			Transform shoot = Play.Find("UI/Intro/Shoot Hint").transform, arrow = Play.Find("UI/Intro/Boost Hint/Arrow").transform;
			// Play.Shown serves as the predicate: none of the four controls may be active yet.
			Assert.DoesNotContain(controls, Play.Shown);
			// From the load the checks fall at 4.9, 5.9, 7.2, 8.9, 10.1, 11.9, 14.5 and 15 s. The
			// tilt hints are still off screen at 4.9 s and in place by 5.9 s. The controls appear
			// by 7.2 s. Boost is in and the tilt hints are gone by 8.9 s.
			play.Run("wait 4.8");
			Assert.Equal(-500f, tilt.localPosition.y);
			play.Run("wait 1");
			Assert.Equal(new Vector3(-200f, 0f, 0f), tilt.localPosition);
			Assert.Equal(new Vector3(200f, 0f, 0f), Play.Find("UI/Intro/Info Brake").transform.localPosition);
			Assert.DoesNotContain(controls, Play.Shown);
			play.Run("wait 1.3");
			Assert.All(controls, c => Assert.True(Play.Shown(c)));
			play.Run("wait 1.7");
			Assert.Equal(new Vector3(300f, -150f, 0f), boost.localPosition);
			Assert.Equal(-500f, tilt.localPosition.y);
			// The boost arrow moves between 8.9 and 10.1 s. By 11.9 s the shoot hint has replaced
			// the boost hint, and from 14.5 to 15 s the arrow stays still.
			var y = arrow.localPosition.y;
			play.Run("wait 1.2");
			Assert.NotEqual(y, arrow.localPosition.y);
			play.Run("wait 1.8");
			Assert.Equal(new Vector3(-300f, -150f, 0f), shoot.localPosition);
			Assert.Equal(-500f, boost.localPosition.y);
			play.Run("wait 2.6");
			y = arrow.localPosition.y;
			play.Run("wait 0.5");
			Assert.Equal(y, arrow.localPosition.y);
		}
	}

	[Fact]
	public void TheSecondRaceStillHintsAndWaitsEightSecondsTheThirdDoesNeither()
	{
		using (var play = new Play(p => PlayerPrefs.SetInt("Terms", 1)))
		{
			// In the second race, at 4.5 s, there are no controls and no count yet, and "3" shows
			// by 9.3 s. In the reload that follows, the third race, both are up at 4.5 s.
			play.Run("load Asphalt2\nwait 4.5");
			Assert.False(Play.Shown("UI/Button Fire"));
			Assert.Equal("", Play.Text("UI/CountDown"));
			play.Run("wait 4.8");
			Assert.Equal("3", Play.Text("UI/CountDown"));
			play.Run("load Asphalt2\nwait 4.5");
			Assert.True(Play.Shown("UI/Button Fire"));
			Assert.Equal("3", Play.Text("UI/CountDown"));
		}
	}

	[Fact]
	public void ThePlayerSteersByTiltDrivesAtFullThrottleAndBrakesWhileTheScreenIsHeld()
	{
		using (var play = new Play(p => { PlayerPrefs.SetInt("Terms", 5); PlayerPrefs.SetString("PlayerName", "ACE"); }))
		{
			// At 2 s the camera's fly-through clip still runs (it ends 3 s after the countdown starts).
			play.Run("load Asphalt2\nwait 2");
			var car = Player;
			var camera = Camera.main.transform;
			var wheels = new[] { car.FrontLeftWheel, car.FrontRightWheel, car.BackLeftWheel, car.BackRightWheel };
			Assert.Equal("ACE", car.GetComponent<CarHealth>().healthBar.nameLabel.text);
			// At 2 s the camera is over 20 m from the car; by 7.3 s, after GO, it follows at 10 to
			// 12 m.
			Assert.True(Vector3.Distance(camera.position, car.transform.position) > 20f);
			Assert.All(wheels, w => Assert.Equal(0f, w.motorTorque));
			Assert.False(Sound("PlayerCarBasic", "Engine5").isPlaying);
			play.Run("wait 5.2\ntilt 0.5\nwait 0.1");
			Assert.InRange(Vector3.Distance(camera.position, car.transform.position), 10f, 12f);
			// Tilt sets the steer input directly. The front wheel colliders and the front wheel
			// meshes turn 4 degrees, while the rear meshes stay straight.
			Assert.Equal(0.5f, car.inputSteer);
			Assert.Equal(4f, car.FrontLeftWheel.steerAngle);
			Assert.Equal(4f, car.FrontRightWheel.steerAngle);
			Assert.Equal(4f, car.frontLeft.localEulerAngles.y, 3);
			Assert.Equal(0f, car.backLeft.localEulerAngles.y, 3);
			// Full throttle gives the same negative motor torque on all four wheels, and a second
			// later the torque is more negative still.
			Assert.Equal(1f, car.inputTorque);
			float torque = car.BackLeftWheel.motorTorque;
			Assert.True(torque < 0f);
			Assert.All(wheels, w => Assert.Equal(torque, w.motorTorque));
			Assert.True(Sound("PlayerCarBasic", "Engine5").isPlaying);
			play.Run("wait 1");
			Assert.True(car.BackLeftWheel.motorTorque < torque);
			// Holding the screen brakes fully and cuts the throttle. The brake torque stays above
			// zero for three frames of 0.0333 s each.
			play.Run("touch 10 10\nwait 0.1");
			Assert.Equal(1f, car.inputBreak);
			Assert.Equal(0f, car.inputTorque);
			for (int i = 0; i < 3; i++)
			{
				Assert.True(car.BackRightWheel.brakeTorque > 0f);
				play.Run("wait 0.0333");
			}
			play.Run("untouch\nwait 0.1");
			Assert.Equal(1f, car.inputTorque);
			// A tap ends with its first frame: a car in the screen's corner does not take a later hold.
			play.Run(Move("Bot1", Camera.main.ScreenPointToRay(Vector3.zero).GetPoint(15f)) + "\ntouch " + (Screen.width - 10) + " " + (Screen.height - 10) + "\nwait 0.2");
			Assert.Equal(1f, car.inputBreak);
			play.Run("untouch\nwait 0.1");
			// At 20 m/s along +Z, the arrow's Z angle must fall between 100 and 110 degrees.
			car.rigidbody.velocity = new Vector3(0f, 0f, 20f);
			play.Run("wait 0.1");
			Assert.InRange(Play.Find("ArrowOffset").transform.localEulerAngles.z, 100f, 110f);
			// Raising the wheel collider's center by 0.3 moves the wheel mesh up by 0.3 within a
			// frame.
			car.FrontLeftWheel.center = new Vector3(0f, 0.3f, 0f);
			play.Run("wait 0.0333");
			Assert.Equal(0.3f, car.frontLeft.position.y - car.FrontLeftWheel.transform.position.y, 3);
		}
	}

	[Fact]
	public void BotsSteerForTheirWaypointsBrakeForCarsAndTurnsAndHeadForBonuses()
	{
		using (var play = Race())
		{
			SimpleVehicle first = Car("Bot1"), bot = Car("Bot4"), hunter = Car("Bot5");
			var ai = hunter.GetComponent<VehicleBotControl>();
			// Bot4 at (60, 0, 40) steers left toward its waypoint while Bot1 steers right.
			play.Run(Move("Bot4", new Vector3(60f, 0f, 40f)));
			Assert.True(first.inputSteer > 0f);
			Assert.True(bot.inputSteer < 0f);
			// With the player 6 m straight ahead of Bot2 on the same X, Bot2 pulls its handbrake.
			play.Run("move Cars/Bot2 -4 0 22\n" + Move("PlayerCarBasic", new Vector3(-4f, 0f, 28f), "0.1"));
			Assert.True(Car("Bot2").HandBrake);
			// A nearer car ahead on the right is the closest one, so the player straight ahead no longer brakes Bot2.
			play.Run(Move("Bot1", new Vector3(-1.5f, 0f, 25f), "0.4"));
			Assert.False(Car("Bot2").HandBrake);
			// Reaching WP1 makes WP2 the bot's target waypoint.
			play.Run(Move("Bot4", Scenes.TrackPoint(1)));
			Assert.Equal(2, bot.currentWaypoint);
			var ahead = (Scenes.TrackPoint(2) - Scenes.TrackPoint(1)).normalized;
			// WP2 asks for a soft brake from 150 km/h and a hard one from 190 km/h.
			foreach (var (speed, brake) in new[] { (60f, 0.5f), (48f, 0.3f), (30f, 0f) })
			{
				bot.rigidbody.velocity = ahead * speed;
				play.Run("wait 0.07");
				Assert.Equal(brake, bot.inputBreak);
			}
			// Bots face +Z, so each waits 8 m short of a bonus, ahead of it on the road (cars sink on the stand-in).
			Drive(play, "Bot5", 5);
			var nitro = Play.Find("Bonuses/Bonus Nitro").transform.position;
			// From 8 m short of the nitro the bot commits to it and aims at its exact position.
			// Taking it lifts the drag multiplier above 3, and the multiplier is back to 1 two
			// seconds later.
			play.Run(Move("Bot5", nitro - new Vector3(0f, 0f, 8f), "1.1"));
			Assert.True(ai.willTakeBonus);
			Assert.Equal(nitro, hunter.targetNormalPoint);
			play.Run(Move("Bot5", nitro, "1.5"));
			Assert.True(hunter.dragCoeffMultiplayer > 3f);
			play.Run("wait 2");
			Assert.Equal(1f, hunter.dragCoeffMultiplayer);
			var repair = Play.Find("Bonuses/Bonus Repair").transform.position;
			var health = hunter.GetComponent<CarHealth>();
			health.HP_CUR = health.HP_MAX;
			var beforeRepair = Move("Bot5", repair - new Vector3(0f, 0f, 8f), "1.1");
			// Going through WP6 first puts the repair ahead on the route. A bot at full HP passes
			// it by, while one at 50 HP goes for it.
			play.Run(Move("Bot5", Scenes.TrackPoint(6)) + "\n" + beforeRepair);
			Assert.False(ai.willTakeBonus);
			health.HP_CUR = 50f;
			play.Run(beforeRepair);
			Assert.True(ai.willTakeBonus);
			// Short of the last waypoint, a shield just past it, before waypoint 0, is ahead too.
			Drive(play, "Bot3", 10);
			var spot = new Vector3(25f, 0f, -45f);
			var shield = Play.Get<BasicBonus>("Bonuses/Bonus Shield");
			// The bonus is given the index the track finds for its new spot, WP0, before it is
			// moved there.
			shield.nearestForwardWPIndex = Play.Get<TrackData>("TrackData").NearestForwardWPIndex(spot);
			Assert.Equal(0, shield.nearestForwardWPIndex);
			play.Run("move Bonuses/Bonus Shield " + At(spot) + "\n" + Move("Bot3", new Vector3(25f, 0f, -85f), "1.1"));
			// Bot3, 40 m short and still heading for WP11, also takes a bonus indexed at WP0,
			// which wraps past the last waypoint.
			Assert.Equal(11, Car("Bot3").currentWaypoint);
			Assert.True(Play.Get<VehicleBotControl>("Cars/Bot3").willTakeBonus);
		}
	}

	[Fact]
	public void TheFirstBotOvertakesASlowerCarAheadWithASteerThatFadesOverTwoSeconds()
	{
		using (var play = Race())
		{
			var bot = Car("Bot1");
			var ai = bot.GetComponent<VehicleBotControlFirst>();
			// Bot3 sits 14 m ahead of Bot1 in the same lane. Bot1's speed is reset to 5 m/s every
			// frame for 90 frames, about 3 s.
			play.Run("move Cars/Bot3 4 0 30\n" + Move("Bot1", new Vector3(4f, 0f, 16f)));
			var steers = new System.Collections.Generic.List<float>();
			for (int i = 0; i < 90; i++)
			{
				bot.rigidbody.velocity = new Vector3(0f, 0f, 5f);
				play.Run("wait 0.0333");
				if (ai.isOvertaking) steers.Add(bot.inputSteer);
			}
			// Over more than 30 overtaking frames the steer peaks between 0.5 and 1, then falls
			// below 0.2.
			Assert.True(steers.Count > 30);
			Assert.InRange(steers.Max(), 0.5f, 1f);
			Assert.True(steers.Min() < 0.2f);
		}
	}

	[Fact]
	public void ABotPullsAwayFromAClosePlayerSettlesWhenItIsFarAndChasesAPlayerAhead()
	{
		using (var play = Race())
		{
			var bot = Car("Bot2");
			// The coefficient is 1.5 with the player close and 1 with the player 90 m behind.
			Assert.Equal(1.5f, bot.fakeDistanceSpeedCoeff);
			play.Run(Move("PlayerCarBasic", new Vector3(-4f, 0f, -90f)));
			Assert.Equal(1f, bot.fakeDistanceSpeedCoeff);
			// With the player ahead at WP1 and moving at 20 m/s, the coefficient reaches 1.4 to
			// 1.6 after 1 s and 2 after 2.5 s.
			play.Run(Move("PlayerCarBasic", Scenes.TrackPoint(1)));
			Player.rigidbody.velocity = new Vector3(0f, 0f, 20f);
			play.Run("wait 1");
			Assert.InRange(bot.fakeDistanceSpeedCoeff, 1.4f, 1.6f);
			play.Run("wait 1.5");
			Assert.Equal(2f, bot.fakeDistanceSpeedCoeff);
			// Four waypoints ahead and past its top speed, the bot eases off while the player lags.
			Drive(play, "Bot2", 5);
			// Both speeds are reset every frame for 30 frames: the bot holds 70 m/s, the player
			// stands still.
			for (int i = 0; i < 30; i++)
			{
				Player.rigidbody.velocity = Vector3.zero;
				bot.rigidbody.velocity = new Vector3(0f, 0f, 70f);
				play.Run("wait 0.0333");
			}
			Assert.InRange(bot.fakeDistanceSpeedCoeff, 0.4f, 0.6f);
		}
	}

	[Fact]
	public void BotTopSpeedGrowsWithTheNextRaceNumber()
	{
		using (var play = new Play())
		{
			// Bot3's top speed, shown and real, follows the saved next race number: 1 gives 160, 2
			// gives 170, 5 gives 200, 6 gives 230 - 160/7, about 207.143, and 9 gives 214.
			foreach (var (race, speed) in new[] { (1, 160f), (2, 170f), (5, 200f), (6, 230f - 160f / 7f), (9, 214f) })
			{
				PlayerPrefs.SetInt("NextRaceNumber", race);
				play.Run("load Asphalt2\nwait 1.2");
				Assert.Equal(speed, Car("Bot3").fakeMaxSpeed, 3);
				Assert.Equal(speed, Play.Get<BotDistanceController>("Cars/Bot3").maxRealSpeed, 3);
			}
		}
	}

	[Fact]
	public void CarsArePlacedByLapWaypointAndDistanceAndThePlayersLapsShow()
	{
		using (var play = Race())
		{
			string[] bots = { "Bot1", "Bot2", "Bot3", "Bot4", "Bot5" };
			// At the start the player is 6th of 6 and the bots are ranked in reverse, Bot5 first
			// and Bot1 fifth.
			Assert.Equal("6 / 6", Play.Text("UI/Place"));
			Assert.Equal(new[] { 5, 4, 3, 2, 1 }, bots.Select(b => Car(b).currentPlaceOnTheTrack));
			// Reaching WP1 puts Bot1 ahead on waypoints, so it moves into first place.
			play.Run(Move("Bot1", Scenes.TrackPoint(1), "0.1"));
			Assert.Equal(2, Car("Bot1").currentWaypoint);
			Assert.Equal(1, Car("Bot1").currentPlaceOnTheTrack);
			Assert.Equal("1/2", Play.Text("UI/Lap"));
			// After one lap the player leads, Bot1 is second, the label reads 2/2 and Games is 1.
			// With two laps to run, no results show yet.
			Lap(play);
			Assert.Equal(2, Player.currentLap);
			Assert.Equal("1 / 6", Play.Text("UI/Place"));
			Assert.Equal(2, Car("Bot1").currentPlaceOnTheTrack);
			Assert.Equal("2/2", Play.Text("UI/Lap"));
			Assert.Equal(1, PlayerPrefs.GetInt("Games"));
			Assert.True(Score.bestLapTime < 2f);
			Assert.False(Play.Shown("Screens/Results"));
		}
	}

	[Fact]
	public void ABotsFinishShowsNothingAndKeepsItsPlaceSoThePlayerComesSecond()
	{
		using (var play = Race())
		{
			var bot = Car("Bot3");
			// The bot's finish shows no results and leaves the player's lap label and Games
			// untouched.
			Lap(play, "Bot3");
			Assert.Equal(2, bot.currentLap);
			Lap(play, "Bot3", "0.0333"); // a frame a waypoint: its distance is counted from WP11, ahead of the player's
			Assert.True(bot.isFinished);
			Assert.Equal("1/2", Play.Text("UI/Lap"));
			Assert.False(PlayerPrefs.HasKey("Games"));
			Assert.False(Play.Shown("Screens/Results"));
			// Two player laps end the race. Bot3 keeps first place, so the player is second, gets
			// the SecondPlace clip and one rate count. No win is saved, and NextRaceNumber stays
			// unset.
			Lap(play);
			Lap(play);
			play.Run("wait 0.1");
			Assert.Equal(1, bot.currentPlaceOnTheTrack);
			Assert.Equal("YOU PLACED SECOND", Play.Text("Screens/Results/Lose/Header"));
			Assert.False(Play.Shown("Screens/Results/Win"));
			Assert.Equal("SecondPlace", Clip(Flow.countdownSoundSource));
			Assert.Equal(1, PlayerPrefs.GetInt("rateCounter"));
			Assert.Equal(0, PlayerPrefs.GetInt("PlayerHasWonLastRace"));
			Assert.False(PlayerPrefs.HasKey("NextRaceNumber"));
			Assert.Equal(bot.nickName, Play.Text("Screens/Results/Place 1/Name"));
		}
	}

	[Fact]
	public void AFirstPlaceThroughTheFinishLineWinsAndTheAiTakesTheCar()
	{
		using (var play = Race())
		{
			var player = Player;
			var gun = player.GetComponentInChildren<MachineGun>();
			Lap(play);
			// The second lap runs at one frame a waypoint, with Fire held as the car crosses the
			// line.
			Drive(play, "PlayerCarBasic", 12, "0.0333");
			play.Run("press UI/Button Fire\nmove Cars/PlayerCarBasic " + Finish + "\nwait 0.0333");
			// On finishing, the AI takes the car with the handbrake on and the gun stops. The race
			// number becomes 2 and a win is saved. The Congratulations clip plays, with FirstPlace
			// on the delayed source.
			Assert.True(player.isFinished);
			Assert.False(player.ControlledByPlayer);
			Assert.True(player.HandBrake);
			Assert.False(gun.isShooting);
			Assert.Equal(2, PlayerPrefs.GetInt("NextRaceNumber"));
			Assert.Equal(1, PlayerPrefs.GetInt("PlayerHasWonLastRace"));
			Assert.Equal("Congratulations", Clip(Flow.countdownSoundSource));
			Assert.Equal("FirstPlace", Clip(Flow.delayedSoundSource));
			Assert.True(Flow.delayedSoundSource.isPlaying);
			Assert.False(Play.Shown("Screens/Results"));
			// With results not yet up, the lap timer is frozen, tilt no longer steers and the race
			// UI is hidden.
			var lapTime = Score.currentLapTime;
			play.Run("tilt 1\nwait 0.1");
			Assert.Equal(lapTime, Score.currentLapTime);
			Assert.NotEqual(1f, player.inputSteer);
			Assert.False(Play.Shown("UI"));
			// The results list places by finishing order: the player, then Bot5 down to Bot1. A
			// win leaves rateCounter unset.
			var names = new[] { "PlayerCarBasic", "Bot5", "Bot4", "Bot3", "Bot2", "Bot1" }.Select(c => Car(c).nickName);
			Assert.Equal(names, Enumerable.Range(1, 6).Select(i => Play.Text("Screens/Results/Place " + i + "/Name")));
			Assert.Equal("PREPARE FOR FASTER CARS IN RACE 3", Play.Text("Screens/Results/Win/Header"));
			Assert.False(Play.Shown("Screens/Results/Lose"));
			Assert.False(PlayerPrefs.HasKey("rateCounter"));
		}
	}

	[Fact]
	public void ResultButtonsRetryStartTheNextRaceReloadForUpgradesOrLeaveForTheMenu()
	{
		using (var play = Race())
		{
			var player = Player;
			// The y key ends the race at the current place and shows results. Retry puts the
			// player back at the start, about (-4, 0.5, 12), on waypoint 1, neither started nor
			// finished, with music halved to 0.4.
			play.Run(Move("PlayerCarBasic", Scenes.TrackPoint(1), "0.1") + "\nkey y\nwait 0.2\nclick Screens/Results/Button Retry\nwait 0.1");
			Assert.False(Play.Shown("Screens/Results"));
			Assert.True(Play.Shown("UI/Place"));
			Assert.InRange(Vector3.Distance(new Vector3(-4f, 0.5f, 12f), player.transform.position), 0f, 0.2f);
			Assert.Equal(1, player.currentWaypoint);
			Assert.False(player.isFinished || player.isStarted);
			Assert.Equal(0.4f, Music);
			// The retry must log an error ending in "cam playing animation".
			Assert.Contains(play.Errors, e => e.EndsWith("cam playing animation"));
			// The retried race reaches GO within 6 s, with music back at 0.8.
			play.Run("wait 6");
			Assert.Equal("GO!", Play.Text("UI/CountDown"));
			Assert.Equal(0.8f, Music);
			Assert.Equal("1/2", Play.Text("UI/Lap"));
			Lap(play);
			Assert.Equal("2/2", Play.Text("UI/Lap"));
			// Next resets the lap to 1 and the car to not started.
			play.Run("key y\nwait 0.2\nclick Screens/Results/Button Next\nwait 0.1");
			Assert.False(Play.Shown("Screens/Results"));
			Assert.True(Play.Shown("UI/Place"));
			Assert.Equal(1, player.currentLap);
			Assert.Equal("1/2", Play.Text("UI/Lap"));
			Assert.False(player.isStarted);
			// Upgrade records a small activity indicator and destroys the player's car, and a
			// destroyed Unity object converts to false.
			play.Run("key y\nwait 0.2\nclick Screens/Results/Button Upgrade\nwait 0.1");
			Assert.True(Play.Recorded("ActivityIndicator Small"));
			Assert.False(player);
			Assert.Equal("1/2", Play.Text("UI/Lap"));
			// Menu mutes the music and the listener at once and keeps MusicSource. Asphalt2
			// remains at 0.2 s, and MainMenu has loaded by 0.3 s.
			play.Run("key y\nwait 0.2\nclick Screens/Results/Button Menu");
			Assert.Equal(0f, Music);
			Assert.Equal(0f, AudioListener.volume);
			Assert.True(Play.Shown("CommonObjects/MusicSource"));
			play.Run("wait 0.2");
			Assert.Equal("Asphalt2", Application.loadedLevelName);
			play.Run("wait 0.1");
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void PauseMutesAndFreezesTheRaceUntilContinueAndItsMenuLeaves()
	{
		using (var play = Race())
		{
			// Pause sets the time scale to 0 and mutes everything, so the lap time stays the same
			// through a full second's wait.
			play.Run("click UI/Button Pause\nwait 0.5");
			Assert.True(Play.Shown("Screens/Pause/Button Continue"));
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(0f, Music);
			Assert.Equal(0f, AudioListener.volume);
			var lapTime = Score.currentLapTime;
			play.Run("wait 1");
			Assert.Equal(lapTime, Score.currentLapTime);
			// Continue restores the time scale to 1, the music to 0.8 and the listener to 1, and
			// the lap time moves again.
			play.Run("click Screens/Pause/Button Continue\nwait 0.5");
			Assert.False(Play.Shown("Screens/Pause"));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0.8f, Music);
			Assert.Equal(1f, AudioListener.volume);
			Assert.True(Score.currentLapTime > lapTime);
			play.Run("click UI/Button Pause\nclick Screens/Pause/Button Menu\nwait 0.3");
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void DebugKeysSkipToGoFinishAtTheCurrentPlaceAndSaveScreenshots()
	{
		// The folder serves both as the current directory and as the data path's parent, so the
		// screenshot files land in it and the finally block can delete them.
		var folder = Path.Combine(Path.GetTempPath(), "race-keys-" + System.Guid.NewGuid().ToString("N"));
		string dataPath = Application.dataPath, current = Directory.GetCurrentDirectory();
		Directory.CreateDirectory(folder);
		try
		{
			Application.dataPath = Path.Combine(folder, "Data");
			Directory.SetCurrentDirectory(folder);
			// With screenshot1.png already present, the l key below must write screenshot2.png.
			File.WriteAllText("screenshot1.png", "");
			using (var play = new Play(p => PlayerPrefs.SetInt("Terms", 5)))
			{
				// The g key skips straight to GO at 2 s.
				play.Run("load Asphalt2\nwait 2\nkey g");
				Assert.True(Player.isStarted);
				Assert.Equal("Go", Clip(Flow.countdownSoundSource));
				// The y key finishes the player at its current place, third here, which adds one
				// rate count.
				play.Run("move Cars/PlayerCarBasic 0 0 27\nwait 0.1\nkey y\nwait 0.1");
				Assert.True(Player.isFinished);
				Assert.Equal("ThirdPlace", Clip(Flow.countdownSoundSource));
				Assert.Equal("YOU PLACED THIRD", Play.Text("Screens/Results/Lose/Header"));
				Assert.Equal(1, PlayerPrefs.GetInt("rateCounter"));
				// A y-key win on the retry shows the RACE 2 header but saves no race number and
				// adds no rate count.
				play.Run("click Screens/Results/Button Retry\n" + Move("PlayerCarBasic", Scenes.TrackPoint(1), "0.1") + "\nkey y\nwait 0.1");
				Assert.Equal("PREPARE FOR FASTER CARS IN RACE 2", Play.Text("Screens/Results/Win/Header"));
				Assert.False(PlayerPrefs.HasKey("NextRaceNumber"));
				Assert.Equal(1, PlayerPrefs.GetInt("rateCounter"));
				// With no move after Retry, the y key finishes the player sixth, and the rate
				// count rises to 2.
				play.Run("click Screens/Results/Button Retry\nwait 0.1\nkey y\nwait 0.1");
				Assert.Equal("YOU PLACED SIXTH", Play.Text("Screens/Results/Lose/Header"));
				Assert.Equal(2, PlayerPrefs.GetInt("rateCounter"));
				play.Run("key k\nkey l");
				// The k key writes testscreen-0.png to the data path's parent folder.
				Assert.True(File.Exists(Path.Combine(folder, "testscreen-0.png")));
				Assert.True(File.Exists("screenshot2.png"));
			}
		}
		finally
		{
			// Restored even when an assert fails, so later tests see the real data path and
			// directory.
			Application.dataPath = dataPath;
			Directory.SetCurrentDirectory(current);
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void AMusicSliderChangeKeepsTheMusicHalvedBeforeGoAndSetsItAfter()
	{
		using (var play = new Play(p => PlayerPrefs.SetInt("Terms", 5)))
		{
			// Before GO a slide to 0.6 saves 0.6 but plays the music at half, 0.3.
			play.Run("load Asphalt2\nwait 2\n" + Options + "0.6");
			Assert.Equal(0.3f, Music, 3);
			Assert.Equal(0.6f, PlayerPrefs.GetFloat("musicVolume"));
			// At 7.5 s, past GO at 7 s, the music plays at the full 0.6. A later slide to 0.5
			// applies directly.
			play.Run("click Screens/UIPanel - Settings/Button Close\nclick Screens/Pause/Button Continue\nwait 5.5");
			Assert.Equal(0.6f, Music);
			play.Run(Options + "0.5");
			Assert.Equal(0.5f, Music);
		}
	}

	[Fact]
	public void CarSettingsShowTheCarsValuesAndTheirSlidersSetThem()
	{
		using (var play = new Play())
		{
			play.Run("load Asphalt2\nwait 0.1");
			// The angle value 15 sits at slider 1/3, and a slide to 0.5 gives 22.5; both pairs fit
			// angle = 45 × slider.
			Assert.Equal("15.00", Play.Text("UI/Car Settings/Value Angle"));
			Assert.Equal(1f / 3f, Play.Get<UISlider>("UI/Car Settings/Slider Angle").sliderValue, 3);
			Assert.Equal("10000.00", Play.Text("UI/Car Settings/Value TorqueForce"));
			play.Run("slide UI/Car Settings/Slider Angle 0.5\nslide UI/Car Settings/Slider MassZ 0.75");
			Assert.Equal(22.5f, Player.maxStearingAngle);
			Assert.Equal("22.50", Play.Text("UI/Car Settings/Value Angle"));
			// A MassZ slide to 0.75 sets the center of mass Z to 1 and shows "1.00".
			Assert.Equal(1f, Player.rigidbody.centerOfMass.z);
			Assert.Equal("1.00", Play.Text("UI/Car Settings/Value MassZ"));
		}
	}

	[Fact]
	public void ScoreCountsBotKillsAndKeepsTheBestLapTime()
	{
		// The machine gun is bought before boot so the player can shoot.
		using (var play = Race(() => PlayerPrefs.SetInt("purchaseStateMachinegun", 1)))
		{
			var score = Score;
			Lap(play);
			Assert.InRange(score.bestLapTime, 1.3f, 1.6f);
			var best = score.bestLapTime;
			// Bots 1 to 4 are parked far off at (-100 × i, 0, -200), leaving Bot5 15 m ahead of
			// the player as the only target.
			for (int i = 1; i <= 4; i++) play.Run(Move("Bot" + i, new Vector3(-100f * i, 0f, -200f)));
			play.Run(Move("PlayerCarBasic", new Vector3(0f, 0f, -100f)) + "\n" + Move("Bot5", new Vector3(0f, 0f, -85f)) + "\npress UI/Button Fire");
			Assert.Equal(0, score.kills);
			// Ten seconds of fire score one kill, and Bot5 ends past Z -60.
			play.Run("wait 10\nrelease UI/Button Fire");
			Assert.True(Car("Bot5").transform.position.z > -60f);
			Assert.Equal(1, score.kills);
			// This lap includes the 10 s of firing, so it is slower and the best lap time stays
			// the same.
			Lap(play);
			Assert.Equal(best, score.bestLapTime);
		}
	}

	/// <summary>Drives the player onto a coin and back to its start.</summary>
	static void Coin(Play play, string coin = "Coin1")
	{
		// Moves onto the coin for 0.1 s, then back to the player's start at (-4, 0, 12) for 0.1 s.
		play.Run(Move("PlayerCarBasic", Play.Find("Coins/" + coin).transform.position, "0.1") + "\nmove Cars/PlayerCarBasic -4 0 12\nwait 0.1");
	}

	[Fact]
	public void ThePlayerThroughACoinSavesItAndTheCoinHidesForFiveSeconds()
	{
		using (var play = new Play(p => PlayerPrefs.SetInt("Coins", 7)))
		{
			play.Run("load Asphalt2\nwait 0.1");
			var coin = Play.Find("Coins/Coin1");
			Coin(play);
			// One coin lifts Coins from 7 to 8, the HUD shows 8, and the leaderboard score is also
			// 8.
			Assert.Equal(8, PlayerPrefs.GetInt("Coins"));
			Assert.Equal("8", Play.Text("UI/Race HUD/Coins"));
			Assert.Equal(8, PlayerPrefs.GetInt("LeaderBoardScores"));
			Assert.False(coin.renderer.enabled);
			Assert.False(Play.Shown("Coins/Coin1/Sparkle"));
			// Driving through again while the coin is hidden adds nothing.
			Coin(play);
			Assert.Equal(8, PlayerPrefs.GetInt("Coins"));
			// Bot2 crossing the coin adds nothing. About 4.7 s after the pickup it is still
			// hidden, and about 0.2 s later it and its sparkle are back.
			play.Run(Move("Bot2", coin.transform.position, "4.5"));
			Assert.Equal(8, PlayerPrefs.GetInt("Coins"));
			Assert.False(coin.renderer.enabled);
			play.Run("wait 0.2");
			Assert.True(coin.renderer.enabled);
			Assert.True(Play.Shown("Coins/Coin1/Sparkle"));
		}
	}

	[Fact]
	public void CoinsRaiseEachAchievementFlagOnceAtItsThreshold()
	{
		using (var play = new Play())
		{
			// Coins start one below each threshold. The first coin reaches the threshold with no
			// flag, and the second, one past it, raises both Ach and Achievement. For example, 48
			// becomes 49 with no flag, then 50 raises flag 1.
			foreach (var (coins, flag) in new[] { (49, 1), (99, 2), (499, 3), (999, 4), (4999, 5) })
			{
				PlayerPrefs.SetInt("Coins", coins - 1);
				// Each reload shows the coins again, since a coin taken stays hidden for about
				// five seconds.
				play.Run("load Asphalt2\nwait 0.1");
				Coin(play);
				Assert.False(PlayerPrefs.HasKey("Ach" + flag));
				Coin(play, "Coin2");
				Assert.Equal(1, PlayerPrefs.GetInt("Ach" + flag));
				Assert.Equal(1, PlayerPrefs.GetInt("Achievement" + flag));
			}
			// With Achievement5 cleared and Coins past 5000, one more coin leaves it at 0, so each
			// flag is raised only once.
			PlayerPrefs.SetInt("Achievement5", 0);
			Coin(play, "Coin3");
			Assert.Equal(5001, PlayerPrefs.GetInt("Coins"));
			Assert.Equal(0, PlayerPrefs.GetInt("Achievement5"));
		}
	}

	[Fact]
	public void TheLoadingScreenFadesInAndOutOverTheRaceLoadButNotTheMenus()
	{
		using (var play = new Play(p => PlayerPrefs.SetFloat("sfxVolume", 0.6f)))
		{
			var fade = Play.Get<UISprite>("CommonUI/Fade");
			// A second after boot the fade is clear and the objects it hides are inactive.
			play.Run("wait 1");
			Assert.Equal(0f, fade.alpha);
			Assert.False(Play.Shown("CommonUI/ObjectsToHide"));
			// Over the race load the fade is 0.3 to 0.6 at 0.5 s, 0.9 to 1 at 1 s, and clear again
			// by 2.2 s.
			play.Run("load Asphalt2\nwait 0.5");
			Assert.InRange(fade.alpha, 0.3f, 0.6f);
			play.Run("wait 0.5");
			Assert.InRange(fade.alpha, 0.9f, 1f);
			play.Run("wait 1.2");
			Assert.Equal(0f, fade.alpha);
			Assert.False(Play.Shown("CommonUI/ObjectsToHide"));
			// The sounds fade back in to the player's setting, and no higher.
			Assert.Equal(0.6f, AudioListener.volume);
		}
	}

	[Fact]
	public void SceneryFacesTheCameraBlinksAndTurnsAndTheMarkerFollowsThePlayer()
	{
		using (var play = new Play())
		{
			// At 1.5 s the signal light and the billboard face the camera within one degree.
			play.Run("load Asphalt2\nwait 1.5");
			var camera = Camera.main.transform.position;
			foreach (var path in new[] { "Scenery/Signal Light", "Scenery/Billboard" })
			{
				var t = Play.Find(path).transform;
				Assert.InRange(Vector3.Angle(t.forward, camera - t.position), 0f, 1f);
			}
			var flash = Play.Find("Scenery/Signal Light/Flash").renderer;
			var windmill = Play.Find("Scenery/Windmill").transform;
			var marker = Play.Find("UI/Race HUD/Player Marker").transform;
			float turn = windmill.eulerAngles.y, x = marker.position.x;
			// Within 15 frames the flash is seen both on and off, the windmill turns, and the
			// marker moves right as the player moves to X 16.
			play.Run("move Cars/PlayerCarBasic 16 0 12");
			Assert.Equal(2, Enumerable.Range(0, 15).Select(i => { play.Run("wait 0.0333"); return flash.enabled; }).Distinct().Count());
			Assert.NotEqual(turn, windmill.eulerAngles.y);
			Assert.True(marker.position.x > x);
		}
	}
}
