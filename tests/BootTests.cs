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
		Engine.Run(0.9f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Engine.Run(0.2f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(1, Application.loadedLevel);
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
