// The Store scene: the seven cars on a turntable, their details and prices, the coin packs and
// the upgrades with their bars. Its coins label and notification are the kept store's.
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Notify, TotalCoins and BE are the kept store's, so this scene shows the kept coin label
		/// and notice. If KeptStore returns null, the Find at the next step throws.
		/// </summary>
		static void Store()
		{
			var common = Common();
			var keptStore = KeptStore(common);
			Cam("Main Camera", null, true);
			Obj("Screens").AddComponent<GameScreensController>();

			var shop = Obj("StoreMenu");
			var store = shop.AddComponent<StoreController>();
			store.Notify = keptStore.Find("Notification").GetComponent<Notification>();
			store.TotalCoins = keptStore.Find("Coins").GetComponent<UILabel>();
			store.BE = keptStore.GetComponent<BillingExample>();
			store.MainSound = Clip("StoreMusic", 60f);

			var showroom = Obj("Showroom");
			var turntable = Obj("Base", showroom);
			turntable.AddComponent<Base>();
			int[] prices = { 0, 300, 600, 900, 1200, 1500, 2000 };
			// Car1 costs 0 and is the only car shown at start. For example, Car3 takes prices[2],
			// which is 600.
			store.CarsToDisplay = Many(7, i => ShowroomCar(turntable, "Car" + (i + 1), prices[i], i == 0));
			store.CarsDetails = Many(7, i =>
			{
				// Worked for i = 2, this gives "CAR 3: SPEED 170 ARMOR 140". Only the first
				// details label stays active.
				var details = Label(shop, "Details " + (i + 1), "CAR " + (i + 1) + ": SPEED " + (150 + 10 * i) + " ARMOR " + (100 + 20 * i)).gameObject;
				details.SetActive(i == 0);
				return details;
			});

			var main = Obj("Default Panel", shop, new Vector3(0f, -100f, 0f));
			store.DefaultPanel = main;
			CarStatus(store, main);
			Button(main, "Button Previous", "<", shop, "Previous");
			Button(main, "Button Next", ">", shop, "Next");
			Button(main, "Button Select", "SELECT", shop, "Select");
			Button(main, "Button Colour", "COLOUR", shop, "NextColour");
			Button(main, "Button Coins", "BUY COINS", shop, "OpenBuy");
			Button(main, "Button Back", "BACK", shop, "Back");
			store.Loading = Hidden(Label(shop, "Loading", "LOADING...").gameObject);

			var buy = Obj("Buy Panel", shop, new Vector3(0f, -310f, 0f));
			store.BuyPanel = buy;
			// These buttons message this scene's StoreController directly, unlike the main menu's
			// coin buttons, which reach the kept store through keepers.
			Button(buy, "Button 200 Coins", "200 COINS", shop, "Purchase1");
			Button(buy, "Button 500 Coins", "500 COINS", shop, "Purchase2");
			Button(buy, "Button 1200 Coins", "1200 COINS", shop, "Purchase3");
			Button(buy, "Button Remove Ads", "REMOVE ADS", shop, "Purchase_RemoveAds");
			Button(buy, "Button Restore", "RESTORE", shop, "Restore");
			Button(buy, "Button Close", "CLOSE", shop, "CloseBuy");

			var upgrades = Obj("Upgrades", shop);
			var bars = upgrades.AddComponent<MenuBarsController>();
			// The three bars start at 0 with no receiver, so a change reports nowhere.
			bars.accelerationSlider = Slider(upgrades, "Bar Acceleration", 0f, null, null);
			bars.speedSlider = Slider(upgrades, "Bar Speed", 0f, null, null);
			bars.handlingSlider = Slider(upgrades, "Bar Handling", 0f, null, null);
			bars.currentCarPrefab = StoreCarPrefab();
			// Each upgrade's enum value picks its bar. Turbo adds 60 to acceleration, Engine 40 to
			// speed and Tyres 15 to handling.
			Upgrade(upgrades, bars, "Turbo", UpgradeEffects.Acceleration, 60);
			Upgrade(upgrades, bars, "Engine", UpgradeEffects.Speed, 40);
			Upgrade(upgrades, bars, "Tyres", UpgradeEffects.Handling, 15);
		}

		/// <summary>What the store shows of the car on display: owned or on sale, and its price.</summary>
		static void CarStatus(StoreController store, GameObject parent)
		{
			// Used both for the kept store's hidden showroom and for this scene's default panel.
			// Status reads SELECT, while Lock, Price Tag and Price start hidden.
			store.status = Label(parent, "Status", "SELECT");
			store.Lock = Hidden(Sprite(parent, "Lock").gameObject);
			store.PriceTag = Hidden(Sprite(parent, "Price Tag").gameObject);
			store.Price = Label(parent, "Price", "0");
			store.Price.gameObject.SetActive(false);
		}

		/// <summary>
		/// Builds one display car under the turntable, tagged Car, with three paint textures named
		/// after it (for Car2, "Car2 Paint 1" to "Car2 Paint 3"). Its body holds a hood and doors,
		/// and each of its four wheels carries CustomWheels. The car ends active only when shown is
		/// true.
		/// </summary>
		static GameObject ShowroomCar(GameObject turntable, string name, int price, bool shown)
		{
			var car = Obj(name, turntable);
			car.tag = "Car";
			var custom = car.AddComponent<CustomCars>();
			custom.MyPrice = price;
			custom.MyColours = Many(3, i => Texture(name + " Paint " + (i + 1)));
			var body = Obj("Body", car);
			Visual(body);
			Visual(Obj("Hood", body));
			Visual(Obj("Doors", body));
			foreach (var wheel in new[] { "Wheel FL", "Wheel FR", "Wheel BL", "Wheel BR" })
			{
				var w = Obj(wheel, car);
				Visual(w);
				w.AddComponent<CustomWheels>();
			}
			car.SetActive(shown);
			return car;
		}

		/// <summary>The player car prefab's driving values that the bars start from.</summary>
		static GameObject StoreCarPrefab()
		{
			var car = Obj("PlayerCarBasic");
			PlayerCarValues(car.AddComponent<SimpleVehicle>());
			return Prefab(car);
		}

		static void Upgrade(GameObject parent, MenuBarsController bars, string name, UpgradeEffects effect, int value)
		{
			var item = Obj("Upgrade " + name, parent);
			// For example, Turbo with 60 gives the label "TURBO +60", while itemName keeps the
			// name as given.
			item.AddComponent<UILabel>().text = name.ToUpperInvariant() + " +" + value;
			var shopItem = item.AddComponent<ShopItemParams>();
			shopItem.effectName = effect;
			shopItem.effectValue = value;
			shopItem.itemName = name;
			shopItem.barsController = bars;
			shopItem.check = Sprite(item, "Check").gameObject;
		}
	}
}
