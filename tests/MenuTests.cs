/*
 * Boots the game through Play for each test, with a fresh prefs file and Loading before MainMenu,
 * then drives the main menu with typed host commands such as click, wait, load, slide, type and
 * key. Each test asserts on the scene's active objects, PlayerPrefs, global engine state and the
 * records the engine kept of calls it could not really make. Every test builds its own Play in a
 * using block, so disposing it fails the test on any logged exception and deletes that run's prefs
 * file. The Menu prefix and the Shown and Count helpers only shorten paths.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Parent path of the main menu's buttons; callers append names such as "Button Play".
	/// </summary>
	const string Menu = "Screens/MainMenu/";

	/// <summary>
	/// Matches the bare object name anywhere in the scene, not a path, so the count catches
	/// duplicates of an object carried across scene loads wherever they end up.
	/// </summary>
	static int Count(string name) { return Engine.SceneObjects().Count(go => go.name == name); }

	[Fact]
	public void MenuStartKeepsTheScreenAwakePlaysMusicAndKeepsItsObjectsOnce()
	{
		// The setup action runs after the engine reset and before Loading, so the 0.5 music volume
		// is already saved when the music source is first set up at boot.
		using (var play = new Play(p => PlayerPrefs.SetFloat("musicVolume", 0.5f)))
		{
			var music = Play.Get<AudioSource>("CommonObjects/MusicSource");
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			Assert.True(music.isPlaying);
			Assert.Equal(0.5f, music.volume);
			// Boot stores ownership of the first car as the string "True", not as an int flag.
			Assert.Equal("True", PlayerPrefs.GetString("InCollectionCar1"));

			// Two reloads, each with half a second to set up, give every object kept across loads
			// two chances to appear again; each must still exist exactly once.
			play.Run("load MainMenu\nwait 0.5\nload MainMenu\nwait 0.5");
			foreach (var kept in new[] { "CommonObjects", "CommonUI", "MusicSource", "PerformanceSettings" })
				Assert.Equal(1, Count(kept));
			// Assert.Same compares references, so the music source kept at boot is the very
			// instance still found after both reloads.
			Assert.Same(music, Play.Get<AudioSource>("CommonObjects/MusicSource"));
		}
	}

	[Fact]
	public void FirstRunAsksOnceForTheNameAndSavesItUpperCased()
	{
		using (var play = new Play())
		{
			// On a fresh prefs file the naming screen is already up once boot ends.
			Assert.True(Shown("Naming/Input"));
			// Typing with no text after the path submits an empty name, which must leave
			// PlayerName unset.
			play.Run("type Screens/Naming/Input");
			Assert.False(PlayerPrefs.HasKey("PlayerName"));
			// The text after the path, "ace driver", is saved and shown upper-cased as "ACE
			// DRIVER".
			play.Run("type Screens/Naming/Input ace driver");
			Assert.Equal("ACE DRIVER", PlayerPrefs.GetString("PlayerName"));
			Assert.Equal("ACE DRIVER", Play.Text("Screens/Naming/Name"));

			NotificationCenter.DefaultCenter.PostNotification(null, "userClosedAdsInMainMenu");
			// After the notification the logs still hold exactly one ShowNamingScreen line, so
			// this trigger did not ask for the name a second time.
			Assert.Single(play.Logs, l => l.EndsWith("ShowNamingScreen"));
			play.Run("click Screens/Naming/Button OK");
			Assert.False(Shown("Naming"));

			// Even after a reload and the same notification, with a name saved, the screen stays
			// hidden and the count of ShowNamingScreen lines stays at one.
			play.Run("load MainMenu\nwait 0.5");
			NotificationCenter.DefaultCenter.PostNotification(null, "userClosedAdsInMainMenu");
			Assert.False(Shown("Naming"));
			Assert.Single(play.Logs, l => l.EndsWith("ShowNamingScreen"));
		}
	}

	/// <summary>
	/// Play.Shown relies on GameObject.Find, which returns only active objects, so a hidden screen
	/// counts as not shown.
	/// </summary>
	static bool Shown(string screen) { return Play.Shown("Screens/" + screen); }

	[Fact]
	public void PlayShowsLoadingAndStartsTheRaceTwoSecondsLater()
	{
		using (var play = new Play())
		{
			// The two waits bracket a two-second delay: at 1.9 s Loading shows and MainMenu is
			// still the level, while at 2.1 s Asphalt2 has loaded.
			play.Run("click " + Menu + "Button Play\nwait 1.9");
			Assert.True(Shown("Loading"));
			Assert.Equal("MainMenu", Application.loadedLevelName);
			play.Run("wait 0.2");
			Assert.Equal("Asphalt2", Application.loadedLevelName);
		}
	}

	[Fact]
	public void OptionsChangeAndKeepTheVolumesAndTheName()
	{
		using (var play = new Play(p => PlayerPrefs.SetString("PlayerName", "ACE")))
		{
			Assert.False(Shown("UIPanel - Settings"));
			play.Run("click " + Menu + "Button Options");
			Assert.Equal("ACE", Play.Text("Screens/UIPanel - Settings/Player Name/Label"));
			// The music slider sets the music source's own volume, while the SFX slider sets the
			// global AudioListener.volume.
			play.Run("slide Screens/UIPanel - Settings/Slider - Music 0.3\nslide Screens/UIPanel - Settings/Slider - SFX 0.6");
			Assert.Equal(0.3f, Play.Get<AudioSource>("CommonObjects/MusicSource").volume);
			Assert.Equal(0.6f, AudioListener.volume);
			// The typed name "bee" is saved upper-cased as "BEE" once Close is clicked.
			play.Run("type Screens/UIPanel - Settings/Player Name bee\nclick Screens/UIPanel - Settings/Button Close");
			Assert.False(Shown("UIPanel - Settings"));
			Assert.Equal("BEE", PlayerPrefs.GetString("PlayerName"));

			// After the reload the sliders read back 0.3 and 0.6, the values saved under
			// musicVolume and sfxVolume.
			play.Run("load MainMenu\nwait 0.5\nclick " + Menu + "Button Options");
			Assert.Equal(0.3f, Play.Get<UISlider>("Screens/UIPanel - Settings/Slider - Music").sliderValue);
			Assert.Equal(0.6f, Play.Get<UISlider>("Screens/UIPanel - Settings/Slider - SFX").sliderValue);
			Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVolume"));
			Assert.Equal(0.6f, PlayerPrefs.GetFloat("sfxVolume"));
		}
	}

	[Fact]
	public void TheTutorialStepsThroughItsPagesAndGivesThePlayButtonBack()
	{
		using (var play = new Play())
		{
			// OK closes the naming screen a fresh prefs file shows at boot. Help first slides Play
			// off to y -400; at 1.1 s the tutorial is still hidden and it appears by 1.3 s.
			play.Run("click Screens/Naming/Button OK\nwait 1\nclick " + Menu + "Button Help\nwait 1.1");
			Assert.False(Shown("Tutorial"));
			Assert.Equal(-400f, Play.Find(Menu + "Button Play").transform.localPosition.y);
			play.Run("wait 0.2");
			Assert.True(Shown("Tutorial/Page 1") && Shown("Tutorial/Button Next"));
			Assert.False(Shown("Tutorial/Button Previous") || Shown("Tutorial/Button Quit"));

			// Two Nexts reach Page 3, the last page, where Previous and Quit show and Next hides.
			// Only one page is active at a time.
			play.Run("click Screens/Tutorial/Button Next\nclick Screens/Tutorial/Button Next");
			Assert.True(Shown("Tutorial/Page 3") && Shown("Tutorial/Button Previous") && Shown("Tutorial/Button Quit"));
			Assert.False(Shown("Tutorial/Page 2") || Shown("Tutorial/Button Next"));
			play.Run("click Screens/Tutorial/Button Previous");
			Assert.True(Shown("Tutorial/Page 2") && Shown("Tutorial/Button Next"));
			Assert.False(Shown("Tutorial/Button Quit"));

			// Quit hides the tutorial, and within a second Play is back at y 100, its slid-in
			// spot.
			play.Run("click Screens/Tutorial/Button Next\nclick Screens/Tutorial/Button Quit\nwait 1");
			Assert.False(Shown("Tutorial"));
			Assert.Equal(100f, Play.Find(Menu + "Button Play").transform.localPosition.y);
		}
	}

	[Fact]
	public void LeaderBoardAndAchievementsSubmitWhatProgressEarned()
	{
		// Written before boot: a leaderboard score of 120, two achievement flags already earned,
		// and three race counters.
		Action<Play> progress = p =>
		{
			PlayerPrefs.SetInt("LeaderBoardScores", 120);
			PlayerPrefs.SetInt("Achievement1", 1);
			PlayerPrefs.SetInt("Achievement3", 1);
			PlayerPrefs.SetInt("Games", 5);
			PlayerPrefs.SetInt("Freezers", 4);
			PlayerPrefs.SetInt("shields", 6);
		};
		using (var play = new Play(progress))
		{
			// The host has no game services, so the connection attempt fails and logs
			// SERVICE_MISSING, yet submissions are still recorded below.
			Assert.True(Play.Recorded("GooglePlay connect: no game services here"));
			Assert.Contains("Log: SERVICE_MISSING", play.Logs);
			// The first click sends the score, then achievements 8, 6, 3 and 1. The second sends
			// the score with only 8 and 6, since flags such as Achievement1 are cleared once sent.
			// No achievement 7 goes out with Freezers at 4.
			play.Run("click " + Menu + "Button LeaderBoard\nclick " + Menu + "Button Achievements");
			var sent = Engine.Records.Where(r => r.StartsWith("GooglePlay score") || r.StartsWith("GooglePlay achievement ")).ToArray();
			Assert.Equal(new[]
			{
				"GooglePlay score YOUR_LEADERBOARD_ID 120", "GooglePlay achievement YOUR_ACHIEVEMENT_8_ID", "GooglePlay achievement YOUR_ACHIEVEMENT_6_ID",
				"GooglePlay achievement YOUR_ACHIEVEMENT_3_ID", "GooglePlay achievement YOUR_ACHIEVEMENT_1_ID",
				"GooglePlay score YOUR_LEADERBOARD_ID 120", "GooglePlay achievement YOUR_ACHIEVEMENT_8_ID", "GooglePlay achievement YOUR_ACHIEVEMENT_6_ID"
			}, sent);
			Assert.True(Play.Recorded("GooglePlay leaderboard YOUR_LEADERBOARD_ID: not shown") && Play.Recorded("GooglePlay achievements: not shown"));
			Assert.Equal(0, PlayerPrefs.GetInt("Achievement1"));
		}
	}

	[Fact]
	public void RaceCountersRiseForAchievementsSixToEight()
	{
		// Each counter starts at 4, so one event of each kind lifts it to 5.
		using (var play = new Play(p => { PlayerPrefs.SetInt("shields", 4); PlayerPrefs.SetInt("Freezers", 4); PlayerPrefs.SetInt("Games", 4); }))
		{
			// The g key skips the countdown. The car is then moved through the shield bonus and
			// away, and FreezeForSeconds is sent straight to it, which raises Freezers.
			play.Run("load Asphalt2\nkey g");
			var shield = Play.Find("Bonuses/Bonus Shield").transform.position;
			play.Run("move PlayerCarBasic " + shield.x + " 0 " + shield.z + "\nwait 0.1\nmove PlayerCarBasic 0 0 5\nwait 0.1");
			Play.Find("PlayerCarBasic").SendMessage("FreezeForSeconds", 1f);
			Assert.Equal(new[] { 5, 5, 5 }, new[] { "shields", "Freezers", "Games" }.Select(k => PlayerPrefs.GetInt(k)));

			// Back on the menu, the counters at 5 now send achievements 6, 7 and 8.
			play.Run("load MainMenu\nwait 0.5\nclick " + Menu + "Button Achievements");
			foreach (var id in new[] { 6, 7, 8 })
				Assert.True(Play.Recorded("GooglePlay achievement YOUR_ACHIEVEMENT_" + id + "_ID"));
		}
	}

	[Fact]
	public void RateAndCrossPromotionOpenTheirPagesAndThePictureBreathes()
	{
		using (var play = new Play())
		{
			var pic = Play.Find("Screens/Cross Promotion/Pic").transform;
			// The times count from the end of boot: the picture is under 0.4 scale at 1.85 s and
			// over 0.9 a second later, so it grows and shrinks.
			play.Run("wait 1.85");
			Assert.True(pic.localScale.x < 0.4f);
			play.Run("wait 1");
			Assert.True(pic.localScale.x > 0.9f);

			play.Run("click " + Menu + "Button Rate");
			// The records must be in click order: Rate opens the racing game's page, then each
			// promo button opens its own page.
			foreach (var n in new[] { 1, 2, 3 }) play.Run("click Screens/Cross Promotion/Button Promo " + n);
			Assert.Equal(new[] { "racegame", "promogame1", "promogame2", "promogame3" }.Select(id => "OpenURL https://play.google.com/store/apps/details?id=com.example." + id),
				Engine.Records.Where(r => r.StartsWith("OpenURL")));
			play.Run("click Screens/Cross Promotion/Button Cancel");
			Assert.False(Shown("Cross Promotion"));
		}
	}

	[Fact]
	public void TheStoreButtonOpensTheStoreAfterASecond()
	{
		using (var play = new Play())
		{
			// The Store level loads between 1.1 s and 1.3 s after the click.
			play.Run("click " + Menu + "Button Store\nwait 1.1");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			play.Run("wait 0.2");
			Assert.Equal("Store", Application.loadedLevelName);
		}
	}

	[Fact]
	public void EscapeQuitsWhenNoAdTakesTheBackKey()
	{
		using (var play = new Play())
		{
			// With no ad holding the back key, escape requests a quit, and that request is
			// recorded.
			play.Run("key escape");
			Assert.True(Engine.QuitRequested);
			Assert.True(Play.Recorded("Application.Quit"));
		}
	}

	[Fact]
	public void MenuButtonsSlideInAndHelpSendsThemAway()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			var y = new[] { "Play", "Options", "Store" }.Select(b => Play.Find(Menu + "Button " + b).transform).ToArray();
			// A second after boot the buttons have slid in 60 apart, to y 100, 40 and -20; Help
			// sends all three to y -400.
			Assert.Equal(new[] { 100f, 40f, -20f }, y.Select(t => t.localPosition.y));
			play.Run("click " + Menu + "Button Help\nwait 1");
			Assert.All(y, t => Assert.Equal(-400f, t.localPosition.y));
		}
	}

	[Fact]
	public void PerformanceSettingsCapTheFrameRateAndCollectGarbage()
	{
		using (var play = new Play())
		{
			Assert.Equal(30, Application.targetFrameRate);
			Assert.False(Camera.main.useOcclusionCulling);
			// GC.CollectionCount(2) counts full collections, so the number rising within a second
			// shows a forced collection ran.
			int collections = GC.CollectionCount(2);
			play.Run("wait 1");
			Assert.True(GC.CollectionCount(2) > collections);
		}
	}
}
