/*
 * Drives the Store, MainMenu and Asphalt2 scenes through Play scripts (load, wait, click, show)
 * and checks PlayerPrefs, UI text and visibility, scene objects and the billing entries in
 * Engine.Records. Each test opens a Play in a using block, often seeding PlayerPrefs through the
 * callback given to its constructor; the Store helper then loads the Store scene and waits
 * briefly. The static helpers read whatever scene is loaded when they are called, so they must
 * follow the Run that brings that scene in. When a test reloads a scene in the same Play, the new
 * scene sees PlayerPrefs written earlier in that test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	/// <summary>
	/// Root of the store's browse controls; AssertOnSale reads Status, Lock, Price Tag and Price
	/// under it.
	/// </summary>
	const string Panel = "StoreMenu/Default Panel/";
	/// <summary>
	/// Prefix of a click command; the button label follows, such as "200 Coins", "Remove Ads",
	/// "Restore" or "Close".
	/// </summary>
	const string Buy = "click StoreMenu/Buy Panel/Button ";
	/// <summary>
	/// Holds the Notification and Coins labels; the tests read them in the Store scene and also
	/// after buying from the MainMenu coins window.
	/// </summary>
	const string Kept = "CommonObjects/Store/";
	const string Upgrades = "StoreMenu/Upgrades/";
	/// <summary>
	/// One child per car under the race player car; the selected car is the active one.
	/// </summary>
	const string Models = "Cars/PlayerCarBasic/Models/";
	/// <summary>
	/// Billing product prefix. The tests pair suffix 1 with the 200-coin pack, 2 with 500 coins, 3
	/// with 1200 coins and 4 with Remove Ads.
	/// </summary>
	const string Sku = "com.zalnotra.fastcarwarrace3d.";

	/// <summary>
	/// Starts a Play with the optional PlayerPrefs seeding, loads the Store scene directly and
	/// waits 0.1 s so its startup has run before anything is read. The caller owns and disposes the
	/// returned Play.
	/// </summary>
	static Play Store(Action<Play> prefs = null)
	{
		var play = new Play(prefs);
		play.Run("load Store\nwait 0.1");
		return play;
	}

	static string Paint(string path)
	{
		// Returns the name of the material's main texture, or null when there is no texture, which
		// is what the wheel check in the colour test expects.
		var texture = Play.Get<Renderer>(path).material.mainTexture;
		return texture == null ? null : texture.name;
	}

	/// <summary>
	/// Slider value of an upgrade bar, kept between 0 and 1 as the clamping test shows.
	/// </summary>
	static float Bar(string name) { return Play.Get<UISlider>(Upgrades + "Bar " + name).sliderValue; }

	/// <summary>
	/// These four parts switch together: a car for sale shows BUY with lock, price tag and price,
	/// and an owned car shows SELECT and hides the other three.
	/// </summary>
	static void AssertOnSale(bool onSale)
	{
		Assert.Equal(onSale ? "BUY" : "SELECT", Play.Text(Panel + "Status"));
		Assert.Equal(onSale, Play.Shown(Panel + "Lock"));
		Assert.Equal(onSale, Play.Shown(Panel + "Price Tag"));
		Assert.Equal(onSale, Play.Shown(Panel + "Price"));
	}

	static void AssertNotice(string text)
	{
		Assert.Equal(text, Play.Text(Kept + "Notification"));
	}

	/// <summary>
	/// Loads the race scene in the same Play and returns its PlayerStats component, whose values
	/// reflect the seeded levels and coins.
	/// </summary>
	static PlayerStats RaceStats(Play play)
	{
		play.Run("load Asphalt2\nwait 0.1");
		return Play.Get<PlayerStats>("PlayerStats");
	}

	/// <summary>
	/// Car1 counts as owned without any InCollection key. Next from Car1 shows Car2 at 300,
	/// Previous from Car1 wraps to Car7 at 2000, and Next from Car7 wraps back to Car1, so the
	/// seven cars form a ring. Entering through the main menu keeps MyColour 2, but moving to
	/// another car resets it to 0, and a colour picked before a move does not survive it.
	/// </summary>
	[Fact]
	public void NextAndPreviousBrowseTheSevenCarsWrappingBothWays()
	{
		using (var play = new Play(p => PlayerPrefs.SetInt("MyColour", 2)))
		{
			play.Run("click Screens/MainMenu/Button Store\nwait 1.3");
			Assert.Equal("Store", Application.loadedLevelName);
			AssertOnSale(false);
			Assert.Equal(2, PlayerPrefs.GetInt("MyColour"));

			play.Run("click " + Panel + "Button Next");
			Assert.True(Play.Shown("Showroom/Base/Car2"));
			Assert.False(Play.Shown("Showroom/Base/Car1"));
			Assert.True(Play.Shown("StoreMenu/Details 2"));
			Assert.False(Play.Shown("StoreMenu/Details 1"));
			AssertOnSale(true);
			Assert.Equal("300", Play.Text(Panel + "Price"));
			Assert.Equal(0, PlayerPrefs.GetInt("MyColour"));

			play.Run("click " + Panel + "Button Colour\nclick " + Panel + "Button Previous");
			Assert.True(Play.Shown("Showroom/Base/Car1"));
			AssertOnSale(false);
			Assert.Equal(0, PlayerPrefs.GetInt("MyColour"));

			play.Run("click " + Panel + "Button Previous");
			Assert.True(Play.Shown("Showroom/Base/Car7"));
			Assert.False(Play.Shown("Showroom/Base/Car1"));
			Assert.Equal("CAR 7: SPEED 210 ARMOR 220", Play.Text("StoreMenu/Details 7"));
			AssertOnSale(true);
			Assert.Equal("2000", Play.Text(Panel + "Price"));

			play.Run("click " + Panel + "Button Next");
			Assert.True(Play.Shown("Showroom/Base/Car1"));
			Assert.False(Play.Shown("Showroom/Base/Car7"));
			Assert.True(Play.Shown("StoreMenu/Details 1"));
			AssertOnSale(false);
		}
	}

	/// <summary>
	/// Worked example: 500 coins minus Car2's 300 leaves 200, the car is saved as owned and the
	/// panel flips to SELECT. With 200 left, Car3 is refused with LESS COINS and nothing is
	/// written. Each notice is hidden after 1.1 s and the store stays loaded.
	/// </summary>
	[Fact]
	public void SelectBuysACarNotOwnedOnlyWithEnoughCoins()
	{
		using (var play = Store(p => PlayerPrefs.SetInt("Coins", 500)))
		{
			Assert.Equal("500", Play.Text(Kept + "Coins"));
			play.Run("click " + Panel + "Button Next\nclick " + Panel + "Button Select");
			Assert.Equal(200, PlayerPrefs.GetInt("Coins"));
			Assert.Equal("True", PlayerPrefs.GetString("InCollectionCar2"));
			Assert.Equal("200", Play.Text(Kept + "Coins"));
			AssertNotice("PURCHASED");
			AssertOnSale(false);
			play.Run("wait 1.1");
			Assert.False(Play.Shown(Kept + "Notification"));

			play.Run("click " + Panel + "Button Next\nclick " + Panel + "Button Select");
			AssertNotice("LESS COINS");
			Assert.Equal(200, PlayerPrefs.GetInt("Coins"));
			Assert.Equal("200", Play.Text(Kept + "Coins"));
			Assert.False(PlayerPrefs.HasKey("InCollectionCar3"));
			AssertOnSale(true);
			play.Run("wait 1.1");
			Assert.False(Play.Shown(Kept + "Notification"));
			Assert.Equal("Store", Application.loadedLevelName);
		}
	}

	/// <summary>
	/// Two Colour clicks from 0 give colour 2, which paints Car3 with "Car3 Paint 3", so the
	/// texture number is the colour index plus one. Select on an owned car saves SelectedCar, shows
	/// Loading at once and has the race loaded 0.1 s later, with the same paint on the child Hood.
	/// </summary>
	[Fact]
	public void SelectingAnOwnedCarLoadsTheRaceWithThatCarInTheSavedColour()
	{
		using (var play = Store(p => PlayerPrefs.SetString("InCollectionCar3", "True")))
		{
			play.Run("click " + Panel + "Button Next\nclick " + Panel + "Button Next\nclick " + Panel + "Button Colour\nclick " + Panel + "Button Colour");
			play.Run("click " + Panel + "Button Select");
			Assert.Equal("Car3", PlayerPrefs.GetString("SelectedCar"));
			Assert.True(Play.Shown("StoreMenu/Loading"));
			play.Run("wait 0.1");
			Assert.Equal("Asphalt2", Application.loadedLevelName);
			Assert.True(Play.Shown(Models + "Car3"));
			Assert.False(Play.Shown(Models + "Car1"));
			Assert.Equal("Car3 Paint 3", Paint(Models + "Car3/Paint"));
			Assert.Equal("Car3 Paint 3", Paint(Models + "Car3/Paint/Hood"));
		}
	}

	/// <summary>
	/// With nothing saved, the race shows only Car1, unrotated, in colour 0 (Paint 1). An unknown
	/// name such as Car9 leaves every model hidden rather than showing Car1.
	/// </summary>
	[Fact]
	public void TheRaceShowsCar1InColour0WhenNothingIsSavedAndNoCarForAnUnknownName()
	{
		using (var play = new Play())
		{
			play.Run("load Asphalt2\nwait 1");
			var models = Play.Find(Models.TrimEnd('/')).transform;
			// Collects the names of active children only, so the single expected name proves Car1
			// is the one model shown.
			Assert.Equal(new[] { "Car1" }, models.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
			Assert.Equal("Car1 Paint 1", Paint(Models + "Car1/Paint"));
			Assert.Equal(Quaternion.identity, Play.Find(Models + "Car1").transform.localRotation);

			PlayerPrefs.SetString("SelectedCar", "Car9");
			play.Run("load Asphalt2\nwait 0.1");
			models = Play.Find(Models.TrimEnd('/')).transform;
			Assert.DoesNotContain(models.Cast<Transform>(), t => t.gameObject.activeSelf);
		}
	}

	/// <summary>
	/// Colour cycles 0, 1, 2 and back to 0. One click gives Paint 2 and MyColour 1, and two more
	/// give Paint 1 and MyColour 0. The texture reaches Body and its children but not the wheels.
	/// </summary>
	[Fact]
	public void NextColourPaintsTheShownCarsBodyWrappingAndSavesIt()
	{
		using (var play = Store())
		{
			const string car = "Showroom/Base/Car2/";
			play.Run("click " + Panel + "Button Next\nclick " + Panel + "Button Colour");
			Assert.Equal("Car2 Paint 2", Paint(car + "Body"));
			Assert.Equal("Car2 Paint 2", Paint(car + "Body/Hood"));
			Assert.Equal("Car2 Paint 2", Paint(car + "Body/Doors"));
			Assert.Null(Paint(car + "Wheel FL"));
			Assert.Equal(1, PlayerPrefs.GetInt("MyColour"));

			play.Run("click " + Panel + "Button Colour\nclick " + Panel + "Button Colour");
			Assert.Equal("Car2 Paint 1", Paint(car + "Body"));
			Assert.Equal("Car2 Paint 1", Paint(car + "Body/Doors"));
			Assert.Equal(0, PlayerPrefs.GetInt("MyColour"));
		}
	}

	/// <summary>
	/// Without payment, the 200 Coins (sku 1) and Remove Ads (sku 4) requests are recorded as
	/// unpaid, nothing is consumed, no coins or RemoveAds key are written and no notice shows. Once
	/// payment is accepted, 200 + 500 + 1200 = 1900 coins are granted and packs 1 to 3 are
	/// consumed, while Remove Ads (4) is consumed only by Restore.
	/// </summary>
	[Fact]
	public void CoinPacksAndRemoveAdsAreGrantedOnlyWhenPaid()
	{
		using (var play = Store())
		{
			play.Run(Buy + "200 Coins\n" + Buy + "Remove Ads\n" + Buy + "Restore\nwait 0.1");
			Assert.True(Play.Recorded("Billing purchase " + Sku + "1: unpaid"));
			Assert.True(Play.Recorded("Billing purchase " + Sku + "4: unpaid"));
			Assert.DoesNotContain(Engine.Records, r => r.StartsWith("Billing consume"));
			Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
			Assert.False(PlayerPrefs.HasKey("RemoveAds"));
			Assert.False(Play.Shown(Kept + "Notification"));

			// From here on in this test every SKU is paid.
			AndroidInAppPurchaseManager.PaymentAccepted = sku => true;
			play.Run(Buy + "200 Coins\nwait 0.1");
			Assert.Equal(200, PlayerPrefs.GetInt("Coins"));
			Assert.Equal("200", Play.Text(Kept + "Coins"));
			AssertNotice("PURCHASED");
			// The 1.1 s wait lets the first notice close, so the PURCHASED checked next comes from
			// the later purchases.
			play.Run("wait 1.1\n" + Buy + "500 Coins\n" + Buy + "1200 Coins\n" + Buy + "Remove Ads\nwait 0.1");
			Assert.Equal(1900, PlayerPrefs.GetInt("Coins"));
			Assert.Equal("1900", Play.Text(Kept + "Coins"));
			Assert.Equal(1, PlayerPrefs.GetInt("RemoveAds"));
			AssertNotice("PURCHASED");
			foreach (var pack in new[] { "1", "2", "3" }) Assert.True(Play.Recorded("Billing consume " + Sku + pack));
			Assert.DoesNotContain(Engine.Records, r => r.StartsWith("Billing consume " + Sku + "4"));

			play.Run(Buy + "Restore");
			Assert.True(Play.Recorded("Billing consume " + Sku + "4"));
		}
	}

	/// <summary>
	/// Runs the same purchases from the coins window of the starting scene, with no Store load, and
	/// the coin label under CommonObjects/Store shows the same 1900 total.
	/// </summary>
	[Fact]
	public void TheMainMenuCoinsWindowBuysThroughTheKeptStore()
	{
		using (var play = new Play())
		{
			const string window = "click Screens/Coins Window/Button ";
			play.Run(window + "200 Coins\n" + window + "500 Coins\nwait 0.1");
			Assert.True(Play.Recorded("Billing purchase " + Sku + "2: unpaid"));
			Assert.Equal(0, PlayerPrefs.GetInt("Coins"));

			AndroidInAppPurchaseManager.PaymentAccepted = sku => true;
			play.Run(window + "200 Coins\n" + window + "500 Coins\n" + window + "1200 Coins\n" + window + "Remove Ads\nwait 0.1");
			Assert.Equal(1900, PlayerPrefs.GetInt("Coins"));
			Assert.Equal("1900", Play.Text(Kept + "Coins"));
			Assert.Equal(1, PlayerPrefs.GetInt("RemoveAds"));
			AssertNotice("PURCHASED");
			Assert.True(Play.Recorded("Billing consume " + Sku + "2"));
			play.Run(window + "Restore");
			Assert.True(Play.Recorded("Billing consume " + Sku + "4"));
		}
	}

	/// <summary>
	/// A paid Remove Ads runs first. Then isInited is cleared and the record count is taken, so
	/// only entries after that point are checked. None of the five buttons reach billing and no
	/// coins are granted.
	/// </summary>
	[Fact]
	public void NothingIsSentToBillingBeforeItIsConnected()
	{
		using (var play = Store())
		{
			AndroidInAppPurchaseManager.PaymentAccepted = sku => true;
			play.Run(Buy + "Remove Ads\nwait 0.1");
			GPaymnetManagerExample.isInited = false;
			int before = Engine.Records.Count;
			play.Run(Buy + "200 Coins\n" + Buy + "500 Coins\n" + Buy + "1200 Coins\n" + Buy + "Remove Ads\n" + Buy + "Restore\nwait 0.1");
			Assert.DoesNotContain(Engine.Records.Skip(before), r => r.StartsWith("Billing"));
			Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
		}
	}

	/// <summary>
	/// After 0.6 s the Coins button has moved the buy panel to y = -100 and the default panel to
	/// 110, and Close returns them to -310 and -100. Positions are compared to three decimal
	/// places.
	/// </summary>
	[Fact]
	public void BuyCoinsAndCloseSlideTheBuyAndDefaultPanels()
	{
		using (var play = Store())
		{
			var buy = Play.Find("StoreMenu/Buy Panel").transform;
			var main = Play.Find("StoreMenu/Default Panel").transform;
			play.Run("click " + Panel + "Button Coins\nwait 0.6");
			Assert.Equal(-100f, buy.localPosition.y, 3);
			Assert.Equal(110f, main.localPosition.y, 3);
			play.Run(Buy + "Close\nwait 0.6");
			Assert.Equal(-310f, buy.localPosition.y, 3);
			Assert.Equal(-100f, main.localPosition.y, 3);
		}
	}

	/// <summary>
	/// The show command returns a text dump of the screen that starts with the loaded level and
	/// lists buttons with their labels.
	/// </summary>
	[Fact]
	public void BackLoadsTheMainMenu()
	{
		using (var play = Store())
		{
			var screen = play.Run("click " + Panel + "Button Back\nwait 0.1\nshow");
			Assert.StartsWith("level: MainMenu", screen);
			Assert.Contains("Screens/MainMenu/Button Play [button] PLAY", screen);
		}
	}

	/// <summary>
	/// Over one second, the base and the shown car each turn about 6 degrees in yaw and the
	/// front-left wheel about 30 degrees in pitch. DeltaAngle keeps the difference right when an
	/// angle wraps past 360.
	/// </summary>
	[Fact]
	public void TheShownCarItsWheelsAndTheBaseTurnInTheStore()
	{
		using (var play = Store())
		{
			var turntable = Play.Find("Showroom/Base").transform;
			var car = Play.Find("Showroom/Base/Car1").transform;
			var wheel = Play.Find("Showroom/Base/Car1/Wheel FL").transform;
			var before = new[] { turntable.localEulerAngles.y, car.localEulerAngles.y, wheel.localEulerAngles.x };
			play.Run("wait 1");
			Assert.InRange(Mathf.DeltaAngle(before[0], turntable.localEulerAngles.y), 5.5f, 6.5f);
			Assert.InRange(Mathf.DeltaAngle(before[1], car.localEulerAngles.y), 5.5f, 6.5f);
			Assert.InRange(Mathf.DeltaAngle(before[2], wheel.localEulerAngles.x), 29f, 31f);
		}
	}

	/// <summary>
	/// Each bar shows the prefab value plus the saved total, divided by the best value.
	/// Acceleration is 300/420 with no total and 360/420 after Turbo adds 60, and unchecking takes
	/// the 60 back and writes 0. Engine adds 40 to the seeded Speed 10, giving 50 and a Speed bar
	/// of 250/400, so the Speed prefab value is 200. Handling stays at 0.5.
	/// </summary>
	[Fact]
	public void UpgradeTogglesAddAndTakeBackTheirEffectAndRedrawTheBar()
	{
		using (var play = Store(p => PlayerPrefs.SetInt("Speed", 10)))
		{
			const string turbo = Upgrades + "Upgrade Turbo";
			Assert.False(Play.Shown(turbo + "/Check"));
			Assert.Equal(300f / 420f, Bar("Acceleration"), 4);
			play.Run("click " + turbo);
			Assert.True(Play.Shown(turbo + "/Check"));
			Assert.Equal(60, PlayerPrefs.GetInt("Acceleration"));
			Assert.Equal(1, PlayerPrefs.GetInt("ShopItemTurboActivated"));
			Assert.Equal(360f / 420f, Bar("Acceleration"), 4);

			play.Run("click " + turbo);
			Assert.False(Play.Shown(turbo + "/Check"));
			Assert.Equal(0, PlayerPrefs.GetInt("Acceleration"));
			Assert.Equal(0, PlayerPrefs.GetInt("ShopItemTurboActivated"));
			Assert.Equal(300f / 420f, Bar("Acceleration"), 4);

			play.Run("click " + Upgrades + "Upgrade Engine");
			Assert.Equal(50, PlayerPrefs.GetInt("Speed"));
			Assert.Equal(250f / 400f, Bar("Speed"), 4);
			Assert.Equal(0.5f, Bar("Handling"), 4);
		}
	}

	/// <summary>
	/// A saved Tyres value of 2 is not shown as checked, while the toggles write 1. After Back and
	/// a return through the main menu, Engine and Tyres are still checked and the totals are Speed
	/// 40 and Handling 15. In the race the player car gets the changed drag, steering and torque,
	/// while Bot1 keeps drag 100.
	/// </summary>
	[Fact]
	public void UpgradesStayCheckedOnTheNextLoadAndTheRaceCarStartsWithTheTotals()
	{
		using (var play = Store(p => PlayerPrefs.SetInt("ShopItemTyresActivated", 2)))
		{
			Assert.False(Play.Shown(Upgrades + "Upgrade Tyres/Check"));
			play.Run("click " + Upgrades + "Upgrade Engine\nclick " + Upgrades + "Upgrade Tyres");
			play.Run("click " + Panel + "Button Back\nwait 0.1\nclick Screens/MainMenu/Button Store\nwait 1.3");
			Assert.Equal("Store", Application.loadedLevelName);
			Assert.True(Play.Shown(Upgrades + "Upgrade Engine/Check"));
			Assert.True(Play.Shown(Upgrades + "Upgrade Tyres/Check"));
			Assert.False(Play.Shown(Upgrades + "Upgrade Turbo/Check"));
			Assert.Equal(40, PlayerPrefs.GetInt("Speed"));
			Assert.Equal(15, PlayerPrefs.GetInt("Handling"));

			play.Run("load Asphalt2\nwait 0.1");
			var player = Play.Get<SimpleVehicle>("Cars/PlayerCarBasic");
			Assert.Equal(240f, player.dragCoeff);
			Assert.Equal(150f, player.mobileStearingCoeff);
			Assert.Equal(300f, player.EngineTorque);
			Assert.Equal(100f, Play.Get<SimpleVehicle>("Cars/Bot1").dragCoeff);
		}
	}

	/// <summary>
	/// Worked example: 300 + 60 over 420 gives 360/420; adding 1000 to Speed clamps the bar to 1;
	/// and -100 on Handling clamps it to 0.
	/// </summary>
	[Fact]
	public void BarsShowThePrefabValuesPlusTheTotalsClampedToOneAndBest()
	{
		using (var play = Store(p =>
		{
			PlayerPrefs.SetInt("Acceleration", 60);
			PlayerPrefs.SetInt("Speed", 1000);
			PlayerPrefs.SetInt("Handling", -100);
		}))
		{
			Assert.Equal(360f / 420f, Bar("Acceleration"), 4);
			Assert.Equal(1f, Bar("Speed"), 4);
			Assert.Equal(0f, Bar("Handling"), 4);
		}
	}

	/// <summary>
	/// Levels and coins come from the playersLevel and playerCoins keys. Engine from level 0 to 1
	/// costs 100 (250 to 150), and Nitro from 0 to 1 costs another 100 (down to 50).
	/// UpdatePlayerComponents then sets the car: Armor 1 gives 10 deflection, Engine 1 a top speed
	/// of 165, Guns 2 damage 150 and Nitro 1 a use time of 6.
	/// </summary>
	[Fact]
	public void PlayerStatsLoadUpgradeSaveAndApplyTheLevels()
	{
		using (var play = new Play(p =>
		{
			PlayerPrefs.SetInt("playersLevelArmor", 1);
			PlayerPrefs.SetInt("playersLevelGuns", 2);
			PlayerPrefs.SetInt("playerCoins", 250);
		}))
		{
			var stats = RaceStats(play);
			Assert.Equal(250, stats.CurrentCoinsNumber);
			Assert.Equal(1, stats.GetCurrentLevelForStat(StatsNames.Armor));
			Assert.Equal(2, stats.GetCurrentLevelForStat(StatsNames.Guns));
			Assert.Equal(0, stats.GetCurrentLevelForStat(StatsNames.Engine));

			stats.UpgradeStat(StatsNames.Engine);
			Assert.Equal(1, stats.GetCurrentLevelForStat(StatsNames.Engine));
			Assert.Equal(150, stats.CurrentCoinsNumber);
			stats.UpgradeStat(StatsNames.Nitro);
			Assert.Equal(50, stats.CurrentCoinsNumber);
			stats.SaveStatsToPlayerPrefs();
			Assert.Equal(1, PlayerPrefs.GetInt("playersLevelEngine"));
			Assert.Equal(1, PlayerPrefs.GetInt("playersLevelNitro"));
			Assert.Equal(2, PlayerPrefs.GetInt("playersLevelGuns"));
			Assert.Equal(50, PlayerPrefs.GetInt("playerCoins", -1));

			stats.UpdatePlayerComponents();
			var car = Play.Find("Cars/PlayerCarBasic");
			Assert.Equal(10f, car.GetComponent<CarHealth>().DAMAGE_DEFLECTION_PERSENT);
			Assert.Equal(165f, car.GetComponent<SimpleVehicle>().fakeMaxSpeed);
			Assert.Equal(150f, car.GetComponentInChildren<MachineGun>().DAMAGE_PERSENT);
			Assert.Equal(6f, car.GetComponent<ManualNitro>().useTime);
		}
	}

	/// <summary>
	/// With no playerCoins key, the stats start at 100 coins. Guns costs 250 at level 2 and returns
	/// -1 past the entries (level 4). Two upgrades from level 2 end at level 3, which is then
	/// reported as the maximum.
	/// </summary>
	[Fact]
	public void PlayerStatsStopAtTheLastCostAndAnswerFromTheEntries()
	{
		using (var play = new Play(p => PlayerPrefs.SetInt("playersLevelGuns", 2)))
		{
			var stats = RaceStats(play);
			Assert.Equal(100, stats.CurrentCoinsNumber);
			Assert.False(stats.isStatHasMaximumLevel(StatsNames.Guns));
			Assert.Equal(250f, stats.GetCostForStatLevel(StatsNames.Guns, 2));
			Assert.Equal(-1f, stats.GetCostForStatLevel(StatsNames.Guns, 4));
			stats.UpgradeStat(StatsNames.Guns);
			stats.UpgradeStat(StatsNames.Guns);
			Assert.Equal(3, stats.GetCurrentLevelForStat(StatsNames.Guns));
			Assert.True(stats.isStatHasMaximumLevel(StatsNames.Guns));
		}
	}

	/// <summary>
	/// Reads the values the countdown set on the player car, checking armor as both maximum and
	/// current HP.
	/// </summary>
	static void AssertBalance(float engine, float nitro, float armor, float gun)
	{
		var car = Play.Find("Cars/PlayerCarBasic");
		Assert.Equal(engine, car.GetComponent<SimpleVehicle>().fakeMaxSpeed);
		Assert.Equal(nitro, car.GetComponent<ManualNitro>().useTime);
		Assert.Equal(armor, car.GetComponent<CarHealth>().HP_MAX);
		Assert.Equal(armor, car.GetComponent<CarHealth>().HP_CUR);
		Assert.Equal(gun, car.GetComponentInChildren<MachineGun>().damage);
	}

	/// <summary>
	/// Each load is followed by 5 s so the countdown has run. Basic values are 150 speed, 8 nitro
	/// time, 100 HP and 5 damage, and purchased ones are 180, 16, 200 and 10. Godmode alone gives
	/// all four purchased values. PlayerPrefs change between loads in the same Play, and each load
	/// picks up the new states.
	/// </summary>
	[Fact]
	public void TheCountdownGivesThePlayerCarTheBasicOrPurchasedValues()
	{
		using (var play = new Play(p =>
		{
			PlayerPrefs.SetInt("purchaseStateEngine", 1);
			PlayerPrefs.SetInt("purchaseStateArmor", 1);
			PlayerPrefs.SetInt("purchaseStateNitrous", 0);
		}))
		{
			play.Run("load Asphalt2\nwait 5");
			AssertBalance(180f, 8f, 200f, 5f);

			PlayerPrefs.SetInt("purchaseStateEngine", 0);
			PlayerPrefs.SetInt("purchaseStateArmor", 0);
			PlayerPrefs.SetInt("purchaseStateNitrous", 1);
			PlayerPrefs.SetInt("purchaseStateMachinegun", 1);
			play.Run("load Asphalt2\nwait 5");
			AssertBalance(150f, 16f, 100f, 10f);

			PlayerPrefs.SetInt("purchaseStateNitrous", 0);
			PlayerPrefs.SetInt("purchaseStateMachinegun", 0);
			PlayerPrefs.SetInt("purchaseStateGodmode", 1);
			play.Run("load Asphalt2\nwait 5");
			AssertBalance(180f, 16f, 200f, 10f);
		}
	}
}
