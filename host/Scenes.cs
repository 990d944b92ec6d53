// The scene builders, one per scene in build order. Each makes only the objects the scripts use,
// named as the scripts look them up, with the fields a Unity scene and its prefabs would set.
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Layers are defined before any scene is registered. Each name here is the one a scene
		/// load must use, so the race builds under Asphalt2 and the city demo under SciFiCityDemo.
		/// </summary>
		public static void Register()
		{
			DefineLayers();
			Engine.RegisterScene("Loading", Loading);
			Engine.RegisterScene("MainMenu", MainMenu);
			Engine.RegisterScene("Asphalt2", Race);
			Engine.RegisterScene("Store", Store);
			Engine.RegisterScene("SciFiCityDemo", CityDemo);
		}

		/// <summary>The objects every game scene holds so that any of them can start the game: the
		/// first copy is kept across loads and a later one removes itself. Returns the
		/// CommonObjects the scene reports to: the kept one when there is one.</summary>
		static GameObject Common()
		{
			var common = Obj("CommonObjects");
			common.AddComponent<EternalCommonObjects>();
			var music = Obj("MusicSource", common);
			music.AddComponent<EternalMusicSource>();
			Audio(music, Clip("MenuMusic", 120f), true);
			var sound = common.AddComponent<SoundOptions>();
			// Relies on Audio having put an AudioSource on MusicSource just above; otherwise this
			// field is null.
			sound.musicAudioSource = music.GetComponent<AudioSource>();

			var store = Obj("Store", common);
			// The notification and its label share one object, which starts hidden under the
			// store.
			var notification = Hidden(Obj("Notification", store));
			var notify = notification.AddComponent<Notification>();
			notify.MyLabel = notification.AddComponent<UILabel>();
			var controller = store.AddComponent<StoreController>();
			controller.Notify = notify;
			controller.TotalCoins = Label(store, "Coins", "");
			controller.BE = store.AddComponent<BillingExample>();
			// what its Start reads outside the main menu, in a showroom of its own that stays hidden
			var showroom = Hidden(Obj("Showroom", store));
			// Gives that Start a single display car, Car1, so that it has something to show
			// outside the main menu.
			controller.CarsToDisplay = new[] { Obj("Car1", showroom) };
			CarStatus(controller, showroom);

			// A second root, not a child of CommonObjects, so it carries its own
			// EternalCommonUIObjects and is kept or removed on its own.
			var ui = Obj("CommonUI");
			ui.AddComponent<EternalCommonUIObjects>();
			ui.AddComponent<LoadingScreen>();
			var fade = Sprite(ui, "Fade");
			// The fade starts fully transparent, and its tween goes from 0 to 1 alpha when played,
			// so playing it forward darkens towards opaque.
			fade.alpha = 0f;
			var fadeTween = fade.gameObject.AddComponent<TweenAlpha>();
			fadeTween.from = 0f;
			fadeTween.to = 1f;
			Label(ui, "ObjectsToHide", "LOADING...");
			return GameObject.Find("CommonObjects");
		}

		/// <summary>
		/// Gives the Store child of whichever CommonObjects Common returned, or null when that
		/// object has no child of that name.
		/// </summary>
		static Transform KeptStore(GameObject common) { return common.transform.Find("Store"); }

		static void Loading()
		{
			Obj("Loading").AddComponent<global::Loading>();
			Cam("Main Camera", null, true);
		}

		static void MainMenu()
		{
			var common = Common();
			var performance = Obj("PerformanceSettings");
			performance.AddComponent<EternalObject>();
			performance.AddComponent<PerformanceSettings>().regularGCCollect = true;
			Cam("Main Camera", null, true);
			Obj("StartApp").AddComponent<StartAppBackPlugin>();
			var board = Obj("LeaderBoard");
			board.AddComponent<MyLeaderBoard>();

			var screens = Obj("Screens");
			var gameScreens = screens.AddComponent<GameScreensController>();
			var menu = screens.AddComponent<MainMenuController>();
			menu.elements = new TweenPosition[0];

			var items = Obj("MainMenu", screens);
			gameScreens.mainMenuGO = items;
			menu.MenuItems = items;
			var play = Button(items, "Button Play", "PLAY", screens, "MMPlayButtonPressed");
			var options = Button(items, "Button Options", "OPTIONS", screens, "ShowOtionsPressed");
			var store = Button(items, "Button Store", "STORE", screens, "OpenStore");
			var help = Button(items, "Button Help", "HELP", screens, "ShowTutorial");
			// A second click message on Help, aimed at the Play button, added alongside the
			// ShowTutorial one that Button set up.
			Message(help, play, "RemoveBtn", UIButtonMessage.Trigger.OnClick);
			Button(items, "Button Rate", "RATE", screens, "Rate");
			Button(items, "Button LeaderBoard", "LEADERBOARD", board, "Show_LeaderBoard");
			Button(items, "Button Achievements", "ACHIEVEMENTS", board, "Show_Achievements");
			var buttons = new[] { play, options, store };
			// Worked through the loop, Come is 100 for Play, 40 for Options and -20 for Store. All
			// three start placed at their Go of -400.
			for (int i = 0; i < buttons.Length; i++)
			{
				var tween = buttons[i].AddComponent<MybuttonTween>();
				tween.Come = 100 - 60 * i;
				tween.Go = -400;
				tween.Others = new GameObject[0];
				buttons[i].transform.localPosition = new Vector3(0f, tween.Go, 0f);
			}
			// Only Play lists other buttons. Options and Store keep the empty arrays set in the
			// loop.
			play.GetComponent<MybuttonTween>().Others = new[] { options, store };
			gameScreens.PlayBtn = play;

			var coins = Obj("Coins Window", screens);
			gameScreens.coinsWindowGO = coins;
			// The 500-coin and Remove Ads buttons take the NGUIButtonTargetKeeper path. The 200,
			// 1200 and Restore buttons take StoreObjectKeeper.
			CoinPackButton(coins, "Button 200 Coins", "200 COINS", "Purchase1", false);
			CoinPackButton(coins, "Button 500 Coins", "500 COINS", "Purchase2", true);
			CoinPackButton(coins, "Button 1200 Coins", "1200 COINS", "Purchase3", false);
			CoinPackButton(coins, "Button Remove Ads", "REMOVE ADS", "Purchase_RemoveAds", true);
			CoinPackButton(coins, "Button Restore", "RESTORE", "Restore", false);

			// The settings sliders report to common, where SoundOptions sits, and its Close button
			// reports to Screens.
			gameScreens.settingGO = Settings(screens, common, screens);

			var tutorial = Hidden(Obj("Tutorial", screens));
			gameScreens.tutorGO = tutorial;
			var tutorialScreen = tutorial.AddComponent<TutorialScreen>();
			tutorialScreen.eventsReceiver = screens;
			// Three pages labelled Page 1 to 3, each with its text from TutorialPages.
			tutorialScreen.screens = Many(3, i => Label(tutorial, "Page " + (i + 1), TutorialPages[i]).gameObject);
			// Only the first page is left active at start.
			tutorialScreen.screens[1].SetActive(false);
			tutorialScreen.screens[2].SetActive(false);
			// Previous and Quit start hidden, and only Next is shown on the first page.
			tutorialScreen.prevButton = Hidden(Button(tutorial, "Button Previous", "PREVIOUS", tutorial, "PreviousButtonPressed"));
			tutorialScreen.nextButton = Button(tutorial, "Button Next", "NEXT", tutorial, "NextButtonPressed");
			tutorialScreen.quitButton = Hidden(Button(tutorial, "Button Quit", "QUIT", tutorial, "QuitButtonPressed"));

			var naming = Hidden(Obj("Naming", screens));
			gameScreens.namingGO = naming;
			var playersName = naming.AddComponent<PlayersName>();
			playersName.screensController = gameScreens;
			Label(naming, "Title", "ENTER YOUR NAME");
			playersName.input = Obj("Input", naming).AddComponent<UIInput>();
			// With this receiver, submitting the input sends its text to Naming, the object
			// holding PlayersName.
			playersName.input.eventReceiver = naming;
			playersName.label = Label(naming, "Name", "PLAYER");
			Button(naming, "Button OK", "OK", naming, "OnOKButton");
			menu.playersName = playersName;

			menu.Loading = Hidden(Label(screens, "Loading", "LOADING...").gameObject);

			var promo = Obj("Cross Promotion", screens);
			var cross = promo.AddComponent<CrossPromotion>();
			cross.Pic = Sprite(promo, "Pic").gameObject;
			Button(promo, "Button Promo 1", "PROMO 1", promo, "Cross_MainMenu");
			Button(promo, "Button Promo 2", "PROMO 2", promo, "Cross_Store1");
			Button(promo, "Button Promo 3", "PROMO 3", promo, "Cross_Store2");
			Button(promo, "Button Cancel", "CANCEL", promo, "CancelPromo");
		}

		static readonly string[] TutorialPages =
		{
			"TILT TO STEER", "HOLD THE SCREEN TO BRAKE", "PICK UP BONUSES, BOOST AND SHOOT"
		};

		/// <summary>A coin-window button of a scene that reaches the kept store by name at Start.</summary>
		static void CoinPackButton(GameObject parent, string name, string text, string function, bool byTargetName)
		{
			// Button gets no target or function here. The click is handled by the separate message
			// below, whose null target makes it send to the button itself until something
			// retargets it.
			var button = Button(parent, name, text, null, null);
			var message = Message(button, null, function, UIButtonMessage.Trigger.OnClick);
			// Only the by-name keeper is handed the message. StoreObjectKeeper is added with no
			// field set.
			if (byTargetName) button.AddComponent<NGUIButtonTargetKeeper>().buttonMessage = message;
			else button.AddComponent<StoreObjectKeeper>();
		}

		/// <summary>The options panel: its sliders report to the kept SoundOptions.</summary>
		static GameObject Settings(GameObject parent, GameObject common, GameObject screens)
		{
			var settings = Obj("UIPanel - Settings", parent);
			// Both sliders start at 1 and send their new value to common under the given function
			// names.
			Slider(settings, "Slider - Music", 1f, common, "OnMusicVolumeChange");
			Slider(settings, "Slider - SFX", 1f, common, "OnSfxVolumeChange");
			Button(settings, "Button Close", "CLOSE", screens, "CloseOptionsScreenPressed");
			var nameField = Obj("Player Name", settings);
			var input = nameField.AddComponent<UIInput>();
			// The input reports to its own object, where OptionPlayerNameInput sits beside it.
			input.eventReceiver = nameField;
			var optionName = nameField.AddComponent<OptionPlayerNameInput>();
			optionName.input = input;
			optionName.label = Label(nameField, "Label", "");
			return settings;
		}
	}
}
