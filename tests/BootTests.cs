/*
 * Smoke tests that boot the game through the Engine stub and the Play host, which takes
 * newline-separated commands such as load, wait and show, checking that scenes load, that the main
 * menu is reached and that no lookup errors are logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void LoadingMovesOnToTheMainMenuAfterOneSecond()
	{
		Engine.Reset(null);
		Host.Scenes.Register();
		Engine.LoadNow("Loading");
		// The two runs bracket the one-second switch: the scene is still Loading at 0.9 s and
		// MainMenu by 1.1 s, and MainMenu is level index 1.
		Engine.Run(0.9f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Engine.Run(0.2f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void EveryScenePlaysWithoutMissingObjects()
	{
		using (var play = new Play())
		{
			foreach (var scene in new[] { "Asphalt2", "Store", "SciFiCityDemo" })
			{
				play.Run("load " + scene + "\nwait 15");
				Assert.Equal(scene, Application.loadedLevelName);
			}
			// Errors are collected across all three scenes, and none may contain any of these
			// lookup-failure phrases.
			Assert.DoesNotContain(play.Errors, e => new[] { "Can't find", "not setted", "There is no" }.Any(e.Contains));
		}
	}

	[Fact]
	public void AGameSceneLoadedFirstKeepsItsObjectsAndPlays()
	{
		foreach (var scene in new[] { "Asphalt2", "Store" })
		{
			// Loading either game scene first is expected to leave the level at MainMenu with
			// exactly one StoreController alive.
			using (var play = new Play(p => p.Run("load " + scene + "\nwait 2")))
			{
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.Single(Object.FindObjectsOfType(typeof(StoreController)));
			}
		}
	}

	[Fact]
	public void TheHostShowsTheMainMenu()
	{
		using (var play = new Play())
		{
			var screen = play.Run("wait 1\nshow");
			Assert.StartsWith("level: MainMenu", screen);
			Assert.Contains("Screens/MainMenu/Button Play [button] PLAY", screen);
		}
	}
}
