/*
 * Drives the city demo's random generator through the Play harness: each test loads the demo with
 * a fixed seed, presses GUI buttons by their labels, and checks the generator's pieces, child
 * count, layout string, transforms and material names. A button's label shows the current setting,
 * and pressing it rebuilds the city with the next setting in its cycle. The helpers find and count
 * pieces by name prefix and print vectors rounded to two places, so they compare as strings.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CityTests
{
	/// <summary>
	/// This is a getter, so the generator is looked up again on every read and each assertion sees
	/// it as the latest command left it.
	/// </summary>
	static RandomCityGenerator City { get { return Play.Get<RandomCityGenerator>("City"); } }

	static Play Demo()
	{
		var play = new Play();
		// The seed is set before the load, so the generator's random picks, such as which space
		// blocks are turned upside down, repeat on every run.
		UnityEngine.Random.seed = 8;
		// The first F1 brings up the demo's buttons, which every gui command needs; a second F1
		// hides them again, as the day/night test shows.
		play.Run("load SciFiCityDemo\nwait 0.1\nkey f1");
		return play;
	}

	static string V(Vector3 v)
	{
		// Adding 0.0 turns a rounded negative zero into plain zero, and "0.##" drops trailing
		// zeros, so (7, -0.001, 1.5) prints as "7 0 1.5".
		return string.Join(" ", new[] { v.x, v.y, v.z }.Select(f => (Math.Round(f, 2) + 0.0).ToString("0.##")));
	}

	static GameObject Piece(string name)
	{
		// Returns the first piece whose name starts with the prefix and throws when none does; the
		// tests end a prefix with "_" so that "CityIntersection_1_" cannot match
		// "CityIntersection_12_".
		return City.CityGOs.First(g => g.name.StartsWith(name));
	}

	static string Art(GameObject piece)
	{
		// sharedMaterial gives the material asset itself, so its name has no " (Instance)" suffix,
		// which reading .material would add.
		return piece.GetComponent<Renderer>().sharedMaterial.name;
	}

	static int Count(string kind)
	{
		return City.CityGOs.Count(g => g.name.StartsWith(kind));
	}

	/// <summary>The lists the city's art came from, without the prefab numbers.</summary>
	static string Lists()
	{
		// TrimEnd strips trailing 1s and 2s, so "BlueCityBlocks1" and "BlueCityBlocks2" both
		// become "BlueCityBlocks"; Distinct and the sort then give one stable comma-joined string.
		return string.Join(",", City.CityGOs.Select(g => Art(g).TrimEnd('1', '2')).Distinct().OrderBy(s => s));
	}

	[Fact]
	public void StartBuildsTheSixteenBySixteenCityAndRandomizeReplacesIt()
	{
		using (var play = Demo())
		{
			Assert.Equal(256, City.CityGOs.Count);
			Assert.Equal(256, City.transform.childCount);
			// Streets run on every third line, so 6 of the 16 lines (0, 3, ..., 15) are street
			// lines: 6×6 = 36 intersections, 6×10 = 60 pieces of each street kind and 10×10 = 100
			// blocks, 256 in all.
			Assert.Equal(36, Count("CityIntersection_"));
			Assert.Equal(60, Count("CityStreetHorz_"));
			Assert.Equal(60, Count("CityStreetVert_"));
			Assert.Equal(100, Count("CityBlock"));
			// each piece's art comes from the Brown ground list of its kind
			Assert.All(City.CityGOs, g => Assert.StartsWith(g.name.Substring(0, 9), Art(g)));
			var lines = City.CityLayoutString.Split('\n');
			Assert.Equal(17, lines.Length);
			for (int i = 0; i < 16; i++)
				Assert.Equal(i % 3 == 0 ? "3113113113113113" : "2002002002002002", lines[i]);

			var corner = Piece("CityIntersection_1_");
			// At scale 1 the pieces sit one unit apart and run from 8 down to -7 on both axes, so
			// the first intersection is at (8, 0, 8) and the 36th at (-7, 0, -7).
			Assert.Equal("8 0 8", V(corner.transform.position));
			Assert.Equal("1 1 1", V(corner.transform.localScale));
			Assert.Equal("-7 0 -7", V(Piece("CityIntersection_36_").transform.position));
			var horz = Piece("CityStreetHorz_1_").transform;
			Assert.Equal("7 0 8", V(horz.position));
			Assert.Equal("1 0 0", V(horz.forward));
			var vert = Piece("CityStreetVert_1_").transform;
			Assert.Equal("8 0 7", V(vert.position));
			Assert.Equal("0 0 1", V(vert.forward));
			Assert.Equal("7 0 7", V(City.CityGOs.Single(g => g.name.Contains("_1_-7R -7C")).transform.position));

			play.Run("gui Randomize City Layout");
			// Unity's overloaded == makes a destroyed object equal null, so this shows that the
			// old pieces were destroyed rather than reused, and 256 new ones were built.
			Assert.True(corner == null);
			Assert.Equal(256, City.transform.childCount);
			Assert.Equal(256, City.CityGOs.Count);
		}
	}

	[Fact]
	public void TheCityButtonsRegenerateWithTheirNewSetting()
	{
		using (var play = Demo())
		{
			play.Run("gui Change City Color: Brown");
			// The label names the current colour, so pressing "Brown" moves on to the Blue art.
			Assert.Equal("BlueCityBlocks,BlueCityIntersections,BlueCityStreets", Lists());
			play.Run("gui Change Scale: Small");
			// Medium scales the pieces by 1.5 and spreads them out by the same factor: 8 × 1.5 =
			// 12.
			Assert.Equal("1.5 1.5 1.5", V(Piece("CityIntersection_1_").transform.localScale));
			Assert.Equal("12 0 12", V(Piece("CityIntersection_1_").transform.position));
			play.Run("gui Layout Scale: Huge_16x16");
			// Huge_16x16 is followed by Small_4x4: four rows of four, 16 pieces.
			Assert.Equal("3113\n2002\n2002\n3113\n", City.CityLayoutString);
			Assert.Equal(16, City.transform.childCount);
			play.Run("gui Environment: Ground");
			Assert.Equal("BlueSpaceBlocks,BlueSpaceIntersections,BlueSpaceStreets", Lists());
			var screen = play.Run("wait 0.1\nshow");
			Assert.Contains("gui button: Change City Color: Blue", screen);
			Assert.Contains("gui button: Change Scale: Medium", screen);
			Assert.Contains("gui button: Environment: OuterSpace", screen);
			Assert.Contains("gui button: Layout Scale: Small_4x4", screen);
		}
	}

	[Fact]
	public void F1AndTheDemoButtonsSwitchSkyLightTerrainAndCamera()
	{
		using (var play = Demo())
		{
			Assert.Contains("gui button: Cycle Day/Night", play.Run("show"));
			var light = Play.Get<Light>("Directional Light");
			Assert.Equal("DaySkybox", RenderSettings.skybox.name);
			Assert.Equal(Color.yellow, light.color);
			play.Run("gui Cycle Day/Night");
			Assert.Equal("NightSkybox", RenderSettings.skybox.name);
			Assert.Equal(0.2f, light.intensity);
			Assert.Equal(Color.blue, light.color);
			play.Run("gui Change Scale: Small");
			Assert.Equal("10 2 -10", V(Play.Find("Camera Rig/Main Camera").transform.localPosition));
			play.Run("gui Environment: Ground");
			Assert.Equal("SpaceSkybox", RenderSettings.skybox.name);
			Assert.Equal(1f, light.intensity);
			Assert.False(Play.Shown("Terrain"));

			play.Run("key f1");
			Assert.DoesNotContain("gui ", play.Run("show"));
			var piece = City.CityGOs[0];
			play.Run("gui Randomize City Layout");
			// With the buttons hidden, the command presses nothing, so the old piece survives.
			Assert.True(piece != null);
		}
	}

	[Fact]
	public void TheAntennaSpinsAndTheWatcherFacesTheCamera()
	{
		using (var play = Demo())
		{
			var antenna = Play.Find("Antenna").transform;
			float before = antenna.eulerAngles.y;
			play.Run("wait 1");
			Assert.Equal(before + 5f, antenna.eulerAngles.y, 2);
			var watcher = Play.Find("Watcher").transform;
			Assert.Equal(V(new Vector3(2f, -2f, -12f).normalized), V(watcher.forward));
			play.Run("move Camera Rig/Main Camera 5 3 -5\nwait 0.1");
			Assert.Equal("0 0 -1", V(watcher.forward));
		}
	}

	[Fact]
	public void SizeLayoutAndColourCycleInOrderAndWrap()
	{
		using (var play = Demo())
		{
			// Each step reads "current:next:camera position"; the third step wraps back to Small.
			foreach (var step in new[] { "Small:Medium:10 2 -10", "Medium:Large:13 3 -13", "Large:Small:7 1 -7" })
			{
				var s = step.Split(':');
				play.Run("gui Change Scale: " + s[0] + "\nwait 0.1");
				Assert.Contains("Change Scale: " + s[1], play.Run("show"));
				Assert.Equal(s[2], V(Play.Find("Camera Rig/Main Camera").transform.localPosition));
			}
			Assert.Equal("1 1 1", V(City.CityGOs[0].transform.localScale));
			// Each count is for the next size: 4×4 = 16, 8×8 = 64, 12×12 = 144, 16×16 = 256.
			foreach (var step in new[] { "Huge_16x16:16", "Small_4x4:64", "Medium_8x8:144", "Large_12x12:256" })
			{
				var s = step.Split(':');
				play.Run("gui Layout Scale: " + s[0]);
				Assert.Equal(int.Parse(s[1]), City.transform.childCount);
			}
			var colours = new[] { "Brown", "Blue", "Red", "Dark", "Yellow", "White", "Gray", "Brown", "Blue" };
			for (int i = 0; i < 8; i++)
			{
				play.Run("gui Change City Color: " + colours[i] + "\nwait 0.1");
				Assert.Contains("Change City Color: " + colours[i + 1], play.Run("show"));
				Assert.StartsWith((colours[i + 1] == "Brown" ? "" : colours[i + 1]) + "CityBlocks", Art(Piece("CityBlock")));
			}
		}
	}

	/// <summary>The generator's layout rule: streets every third line and column.</summary>
	static string Layout(int rows, int collums)
	{
		// The outer loop writes one line per collum and the inner loop one character per row, so
		// Layout(4, 4) gives "3113\n2002\n2002\n3113\n".
		string layout = "";
		for (int i = 0; i < collums; i++)
		{
			for (int j = 0; j < rows; j++)
			{
				bool line = i % 3 == 0, column = j % 3 == 0;
				layout += line && column ? "3" : line ? "1" : column ? "2" : "0";
			}
			layout += "\n";
		}
		return layout;
	}

	[Fact]
	public void WidthHeightButtonsAndCustomOptionsReshapeTheGrid()
	{
		using (var play = Demo())
		{
			foreach (var rows in new[] { 19, 3, 6 })
			{
				// The label carries the current width, and presses step it through 16, 19, 3 and
				// 6.
				play.Run("gui City Width: " + City.Rows + "\nwait 0.1");
				Assert.Equal(rows, City.Rows);
				Assert.Equal(Layout(rows, 16), City.CityLayoutString);
				Assert.Equal(rows * 16, City.transform.childCount);
			}
			foreach (var collums in new[] { 19, 3, 6 })
			{
				play.Run("gui City Height: " + City.Collums + "\nwait 0.1");
				Assert.Equal(collums, City.Collums);
				Assert.Equal(Layout(6, collums), City.CityLayoutString);
				Assert.Equal(6 * collums, City.transform.childCount);
			}

			City.SetupCityOptions(CityColorTypes.Red, CityEnvironmentTypes.OuterSpace, LayoutGridSizeTypes.Medium_8x8, false, 2, 2);
			Assert.Equal(8, City.Rows);
			Assert.Equal(8, City.Collums);
			// SetupCityOptions sets Rows and Collums from the grid size but builds nothing, so the
			// list still holds the 6×6 = 36 pieces of the last city.
			Assert.Equal(36, City.CityGOs.Count);
			City.SetupCityOptions(CityColorTypes.Red, CityEnvironmentTypes.OuterSpace, LayoutGridSizeTypes.Medium_8x8, true, 5, 7);
			City.GenerateRandomCity();
			// With the flag true, the custom 5 and 7 are used: 5×7 = 35 pieces.
			Assert.Equal(35, City.CityGOs.Count);
			play.Run("wait 0.1");
			Assert.Equal(35, City.transform.childCount);
			Assert.Equal("RedSpaceBlocks,RedSpaceIntersections,RedSpaceStreets", Lists());
		}
	}

	[Fact]
	public void OnlySpaceBlocksMayStandUpsideDown()
	{
		using (var play = Demo())
		{
			Assert.All(City.CityGOs, g => Assert.Equal("0 1 0", V(g.transform.up)));
			Assert.All(City.CityGOs.Where(g => g.name.StartsWith("CityBlock")), g => Assert.Contains(V(g.transform.forward), new[] { "0 0 1", "1 0 0", "-1 0 0", "0 0 -1" }));
			play.Run("gui Environment: Ground");
			var down = City.CityGOs.Where(g => g.transform.up.y < -0.99f).ToList();
			// Only space blocks flip, and with this seed between 10 and 45 of the 100 blocks do.
			Assert.InRange(down.Count, 10, 45);
			Assert.All(down, g => Assert.StartsWith("CityBlock", g.name));
			Assert.Equal(256 - down.Count, City.CityGOs.Count(g => V(g.transform.up) == "0 1 0"));
		}
	}

	[Fact]
	public void SpaceHidesDayNightAndGroundBringsBackDayAndTerrain()
	{
		using (var play = Demo())
		{
			play.Run("gui Cycle Day/Night\ngui Environment: Ground\nwait 0.1");
			Assert.DoesNotContain("Cycle Day/Night", play.Run("show"));
			play.Run("gui Cycle Day/Night");
			Assert.Equal("SpaceSkybox", RenderSettings.skybox.name);
			play.Run("gui Environment: OuterSpace\nwait 0.1");
			Assert.Contains("gui button: Cycle Day/Night", play.Run("show"));
			Assert.Equal("DaySkybox", RenderSettings.skybox.name);
			Assert.Equal(Color.yellow, Play.Get<Light>("Directional Light").color);
			Assert.True(Play.Shown("Terrain"));
			Assert.Equal("CityBlocks,CityIntersections,CityStreets", Lists());
		}
	}
}
