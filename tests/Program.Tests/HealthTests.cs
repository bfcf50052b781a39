/*
 * Tests stored vehicle health, damage, crash detection, crash recovery with rewind, repair offers
 * and the end-game health display. Scene builds the in-game bars, the car's health with three
 * smoke levels, crash handling with its rewind slider, the repair menu and the end screen. Helpers
 * fill private members by name and fake a previous run in PlayerPrefs. Remote parameters and store
 * state are set before Scene or PluginManager.Init so the data manager sees them at start-up. The
 * expected numbers follow from the Camry default of 45: bar width is 300 × health / 45 but no less
 * than 30, and the end-screen percentage is health / 45.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Animations;
using ParkingGame.Gameplay;
using VehicleHealth;
using Rec = ParkingGame.Gameplay.GameStateRecorder.RecorderState;

public class HealthTests : SceneTest
{
	const VehicleType Camry = VehicleType.Toyota_Camry;
	GameManager game;
	VehicleHealth.VehicleHealth car;
	CarController cc;
	Rigidbody body;
	CrashHandlingPuzzleParking crash;
	DragSlider slider;
	exSpriteBorder bar, silver, endBar, endSilver;
	exSpriteFont pct;
	ParticleSystem[] smoke = new ParticleSystem[3];
	ParticleSystem fog;
	Button kit, coins, watch, close;
	GameObject video, use, buy, dbl, ind, icon, bkg, img;
	RepairButton repair;

	/// <summary>
	/// These getters are evaluated on every access, so each one returns whatever instance is
	/// current at that moment.
	/// </summary>
	static VehicleHealthDataManager D => VehicleHealthDataManager.Instance;
	static MenuManager M => MenuManager.Instance;
	static Rec State => GameStateRecorder.Instance.State;
	static IAP.StoreManager Store => IAP.StoreManager.Instance;

	/// <summary>
	/// Reads kv as name and value pairs, so even indexes must be strings and the count must be
	/// even, because kv[i + 1] is read for each name.
	/// </summary>
	static void Set(object o, params object[] kv)
	{
		for (int i = 0; i < kv.Length; i += 2) SceneData.Set(o, (string)kv[i], kv[i + 1]);
	}

	static GameObject Go(string name, Component parent)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform);
		return g;
	}

	/// <summary>
	/// Every bar gets an ExBorderAnimation, and an alpha below 1 on the bar is what Pulsing treats
	/// as pulsing.
	/// </summary>
	static exSpriteBorder Border()
	{
		exSpriteBorder b = Add<exSpriteBorder>();
		b.gameObject.AddComponent<ExBorderAnimation>();
		return b;
	}

	static bool Pulsing(exSpriteBorder b) => b.color.a < 1f;

	/// <summary>
	/// Makes the next start look like a later run by setting wereHealthsInit, with stored as the
	/// saved Camry health.
	/// </summary>
	static void Later(int stored)
	{
		PlayerPrefs.SetInt("wereHealthsInit", 777);
		PlayerPrefs.SetInt("HealthToyota_Camry", stored);
	}

	// A level with health bars, the car's health, crash handling, repair menu and end-game screen.
	void Scene(GameDifficulty level = GameDifficulty.Normal)
	{
		game = Level(difficulty: level);
		Add<MenuManager>();
		Add<MenuWindow>("EndGameMenu");
		VehicleHealthManager h = Add<VehicleHealthManager>();
		// At health 4, 300 × 4 / 45 ≈ 27 is expected to be raised to this 30 minimum.
		h.lifeBar_max = 300;
		h.lifeBar_min = 30;
		h.bar_normal = (h.lifeBar_normal = bar = Border()).GetComponent<ExBorderAnimation>();
		h.bar_silver = (h.lifeBar_silver = silver = Border()).GetComponent<ExBorderAnimation>();
		GameObject v = Object.FindObjectOfType<Vehicle>().gameObject;
		body = v.GetComponent<Rigidbody>();
		cc = v.AddComponent<CarController>();
		car = v.AddComponent<VehicleHealth.VehicleHealth>();
		// Fills smoke_lvl_1 to smoke_lvl_3 in order, so smoke[0] is the first level lit as health
		// falls.
		for (int i = 0; i < 3; i++) Set(car, "smoke_lvl_" + (i + 1), smoke[i] = Add<ParticleSystem>());
		crash = Add<CrashHandlingPuzzleParking>();
		crash.dragSlider = slider = Add<DragSlider>();

		MenuWindow w = Add<MenuWindow>("RepairVehicleMenu");
		RepairKitButtonCommand k = Go("Kit", w).AddComponent<RepairKitButtonCommand>();
		RepairForCoinsButtonCommand c = Go("Coins", w).AddComponent<RepairForCoinsButtonCommand>();
		kit = k.GetComponent<Button>();
		coins = c.GetComponent<Button>();
		watch = Go("Video", w).AddComponent<RepairForVideoButtonCommand>().GetComponent<Button>();
		close = Go("Close", w).AddComponent<CloseMenuButtonCommand>().GetComponent<Button>();
		GameObject images = Go("Images", w);
		img = Go("Toyota_Camry", images.transform);
		Go("Honda_CRV", images.transform);
		// The repair menu's buttons and images are set by name; only the image named after the
		// current vehicle should end up active.
		Set(w.gameObject.AddComponent<RepairVehicleMenu>(), "repairKitButton", k, "repairForCoinsButton", c,
			"repairForVideoButton", video = watch.gameObject, "repairKit_buy", buy = Go("Buy", w), "repairKit_use", use = Go("Use", w),
			"doubleHealthButton", dbl = Go("Double", w), "indestructibleButton", ind = Go("Ind", w),
			"imagesParent", images.transform, "particleSmoke", new[] { fog = Add<ParticleSystem>() });

		VehicleHealthEndGameScreen end = Add<VehicleHealthEndGameScreen>();
		end.repairButton = repair = Add<RepairButton>();
		// The end-screen bar uses a wider scale (40% is 280 and 100% is 700) and does not go below
		// 100.
		Set(end, "healthVal", pct = Add<exSpriteFont>(), "bar_normal", endBar = Border(), "bar_silver", endSilver = Border(),
			"indestructibleIcon", icon = new GameObject("Icon"), "barsBkg", bkg = new GameObject("Bkg"));
		Add<ApplicationInitialization>();
	}

	/// <summary>
	/// A later stored 99 clamps to 45 and -5 to 0. Remote 80 raises the default and keeps 60,
	/// remote 30 lowers it and clamps 40 to 30, and remote 0 is ignored so the default stays 45.
	/// </summary>
	[Theory]
	[InlineData(false, 20, null, 45, 45)]
	[InlineData(true, 99, null, 45, 45)]
	[InlineData(true, -5, null, 45, 0)]
	[InlineData(true, 60, "80", 80, 60)]
	[InlineData(true, 40, "30", 30, 30)]
	[InlineData(true, 40, "0", 45, 40)]
	public void FirstRunDefaultsLaterRunsClampedToRemoteDefault(bool later, int stored, string remote, int def, int now)
	{
		// A first run ignores the stored value and writes the default 45 back; a later run leaves
		// PlayerPrefs untouched even when the value is clamped.
		if (later) Later(stored); else PlayerPrefs.SetInt("HealthToyota_Camry", stored);
		if (remote != null) PluginManager.RemoteParameters["HEALTH_TOYOTA_CAMRY"] = remote;
		Assert.NotNull(D);
		PluginManager.Init();
		Assert.Equal(def, D.GetVehicleDefaultHealth(Camry));
		Assert.Equal(now, D.GetVehicleCurrentHealth(Camry));
		Assert.Equal(later ? stored : 45, PlayerPrefs.GetInt("HealthToyota_Camry", 0));
	}

	[Fact]
	public void BoostedHealthAndFlagsLoadOnALaterRun()
	{
		// A later run may carry a boosted health of 80 above the default 45, and the booster flag
		// is already set when InstanceInit fires.
		Later(80);
		PlayerPrefs.SetInt("isHealthBoosterAvalible", 777);
		PluginManager.Init();
		bool seen = false;
		VehicleHealthDataManager.InstanceInit += () => seen = D.isHealthBoosterAvalible;
		Assert.Equal(80, D.GetVehicleCurrentHealth(Camry));
		Assert.True(seen);
	}

	[Fact]
	public void RemoteCostKitLevelsAndRepairRules()
	{
		// A coins cost factor of 0.5 is expected to give a cost of 250, and the disabled-levels
		// list is expected to hide the kit in the level Level() loads.
		PluginManager.RemoteParameters["REPAIR_WITH_COINS_COST"] = "0.5";
		PluginManager.RemoteParameters["DISABLE_REPAIR_KIT_IN_LEVELS"] = "1,12";
		Level();
		PluginManager.Init();
		Assert.Equal(250, D.GetRepairForCoinsCost());
		Assert.False(D.ShouldShowRepairKitInThisLevel);
		// The repair button appears from health 40 downwards but not at 41. The kit option needs
		// at least one kit and the coins option at least 250 currency.
		D.SetVehicleCurrentHealth(Camry, 41);
		Assert.False(D.ShouldShowRepairButton_general());
		D.SetVehicleCurrentHealth(Camry, 40);
		Assert.True(D.ShouldShowRepairButton_general());
		Assert.False(D.ShouldShowRepairButton_repairKit());
		D.RepairKitCount = 1;
		Assert.True(D.ShouldShowRepairButton_repairKit());
		Store.CurrencyCount = 249;
		Assert.False(D.ShouldShowRepairButton_coins());
		Store.CurrencyCount = 250;
		Assert.True(D.ShouldShowRepairButton_coins());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BoosterDoublesIndestructibleHidesBars(bool indestructible)
	{
		Scene();
		Engine.Run(1f);
		// Damage 36 leaves 9. The booster then reports 90, twice the default, while indestructible
		// mode reports 45 and leaves car.health at 9 despite further damage.
		car.ApplyDamage(36);
		Store.MarkBoughtForTest(indestructible ? IAP.IAPItemID.iap_IndestructibleMode : IAP.IAPItemID.iap_HealthBooster);
		Assert.Equal(indestructible ? 45 : 90, D.GetVehicleCurrentHealth());
		Assert.Contains(indestructible ? "Repair_Kit_menu__BUY_Indestructible_UPGRADE__" : "Repair_Kit_menu__BUY_Health_Booster__", PluginManager.LoggedEvents);
		// On the end screen the normal bar is hidden in both modes. The silver bar and repair
		// button show only with the booster, and the icon only in indestructible mode.
		M.OpenMenu("EndGameMenu", false);
		Assert.False(bar.gameObject.activeSelf);
		Assert.Equal(!indestructible, silver.gameObject.activeSelf);
		Assert.Equal(!indestructible, endSilver.gameObject.activeSelf);
		Assert.Equal(indestructible, icon.activeSelf);
		Assert.Equal(!indestructible, repair.gameObject.activeSelf);
		if (indestructible)
		{
			car.ApplyDamage(10);
			Assert.False(endBar.gameObject.activeSelf);
			Assert.Equal(9, car.health);
			Assert.Equal(45, D.GetVehicleCurrentHealth());
		}
		else
		{
			Assert.Equal(90, car.health);
			Assert.Equal(90, PlayerPrefs.GetInt("HealthToyota_Camry", 0));
			Assert.Equal(300f, silver.width);
		}
	}

	[Fact]
	public void CarStartsAtATenthAndFollowsRepair()
	{
		// A stored 0 starts the car at 4, a tenth of 45 rounded down. This lights all three
		// smokes, puts the bar at its 30 minimum and caps forward throttle at 0.38.
		Later(0);
		Scene();
		Engine.Step();
		Assert.Equal(4, car.health);
		Assert.Equal(4, PlayerPrefs.GetInt("HealthToyota_Camry", 0));
		Assert.Equal(30f, bar.width);
		Assert.All(smoke, s => Assert.True(s.isPlaying));
		Assert.Equal(0.38f, cc.maxThrottleInForward);
		D.RepairVehice(RemoteParamName.REPAIR_AMOUNT_VIDEO);
		Assert.Contains("Repair_Kit_menu__REPAIR_WITH_VIDEO__", PluginManager.LoggedEvents);
		Assert.Equal(45, car.health);
		Assert.Equal(1f, cc.maxThrottleInForward);
		// After the video repair the bar grows towards 300 over time rather than jumping, and the
		// smokes stop.
		Engine.Run(4f);
		Assert.InRange(bar.width, 290f, 300f);
		Assert.All(smoke, s => Assert.False(s.isPlaying));
	}

	/// <summary>
	/// Normal applies force 10 in full (45 to 35), Kids still removes 2 for force 3 (45 to 43), and
	/// Baby takes no damage.
	/// </summary>
	[Theory]
	[InlineData(GameDifficulty.Normal, 10, 35)]
	[InlineData(GameDifficulty.Kids, 3, 43)]
	[InlineData(GameDifficulty.Baby, 10, 45)]
	public void DamageIsHalvedOnKidsAndNoneOnBaby(GameDifficulty level, int force, int left)
	{
		Scene(level);
		Engine.Step();
		car.ApplyDamage(force);
		Assert.Equal(left, car.health);
		Assert.Equal(left, PlayerPrefs.GetInt("HealthToyota_Camry", 0));
	}

	/// <summary>
	/// Health 25, 20, 13 and 5 give widths of 167, 133, 87 and 33 from 300 × h / 45, with 0 to 3
	/// smokes. From two smokes on, the bar pulses and throttle is capped at 0.38 forward and 0.5 in
	/// reverse.
	/// </summary>
	[Theory]
	[InlineData(20, 0, 167)]
	[InlineData(25, 1, 133)]
	[InlineData(32, 2, 87)]
	[InlineData(40, 3, 33)]
	public void SmokePulseAndThrottleCapFollowHealth(int damage, int smokes, int width)
	{
		Scene();
		Engine.Step();
		car.ApplyDamage(damage);
		Engine.Step();
		Assert.Equal(width, bar.width);
		for (int i = 0; i < 3; i++) Assert.Equal(i < smokes, smoke[i].isPlaying);
		Assert.Equal(smokes >= 2, Pulsing(bar));
		Assert.Equal(smokes >= 2 ? 0.38f : 1f, cc.maxThrottleInForward);
		Assert.Equal(smokes >= 2 ? 0.5f : 1f, cc.maxThrottleInReverse);
	}

	/// <summary>
	/// A held throttle at zero speed, or a 90° roll without throttle, must last past 3 s to count
	/// as a crash, which sets health to 0. Moving at 5 with throttle never crashes.
	/// </summary>
	[Theory]
	[InlineData(1f, 0f, 0f, true)]
	[InlineData(0f, 0f, 90f, true)]
	[InlineData(1f, 5f, 0f, false)]
	public void StuckThrottleOrCarOnItsSideFor3sCrashes(float throttle, float speed, float tilt, bool crashes)
	{
		Scene();
		Engine.Step();
		PlayerInput.Instance.Throttle = throttle;
		body.velocity = new Vector3(0f, 0f, speed);
		car.transform.localEulerAngles = new Vector3(0f, 0f, tilt);
		Engine.Run(2.9f);
		Assert.Equal(GameState.Playing, game.GameState);
		Engine.Run(1.5f);
		Assert.Equal(crashes, game.GameState == GameState.CheckingContinue);
		Assert.Equal(crashes ? 0 : 45, car.health);
	}

	[Fact]
	public void ABriefStopAfterDrivingWithThrottleHeldIsNoCrash()
	{
		Scene();
		Engine.Step();
		PlayerInput.Instance.Throttle = 1f;
		body.velocity = new Vector3(0f, 0f, 5f);
		Engine.Run(4f);
		// The stop lasts only 1 s, so the 3 s stuck timer must count from the stop, not from when
		// the throttle was first held.
		body.velocity = Vector3.zero;
		Engine.Run(1f);
		Assert.Equal(GameState.Playing, game.GameState);
	}

	[Fact]
	public void CrashOpensRepairThenRewindsToBulletTime()
	{
		Scene();
		body.velocity = new Vector3(0f, 0f, 5f);
		Engine.Run(2f);
		// Crashing pauses time, opens the repair menu, zeroes health and plays the fog. The
		// recorder keeps recording while the menu is open and starts rewinding only when it
		// closes.
		crash.CrashWithRewind(2f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(GameState.CheckingContinue, game.GameState);
		Assert.True(crash.IsHandlingCrash);
		Assert.Equal(0, D.GetVehicleCurrentHealth());
		Assert.True(fog.isPlaying);
		Engine.Run(1f);
		Assert.Equal(Rec.Recording, State);
		M.CloseMenu("RepairVehicleMenu");
		Assert.Equal(Rec.Rewinding, State);
		// During the rewind the slider and elapsed time move back. About 2.2 s later, bullet time
		// holds the car near z 0 until throttle restores recording, play and a time scale of 1.
		Engine.Run(0.6f);
		Assert.InRange(slider.Value, 0.3f, 0.99f);
		Assert.InRange(game.ElapsedTime, 0.5f, 1.95f);
		Engine.Run(1.6f);
		Assert.Equal(Rec.BulletTime, State);
		Assert.InRange(car.transform.position.z, 0f, 0.2f);
		Engine.Run(1f);
		Assert.Equal(Rec.BulletTime, State);
		PlayerInput.Instance.Throttle = 1f;
		Engine.Step();
		Assert.Equal(Rec.Recording, State);
		Assert.Equal(GameState.Playing, game.GameState);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(crash.IsHandlingCrash);
	}

	/// <summary>
	/// In indestructible mode there is no menu and no damage: the rewind starts at once and lasts
	/// 1.5 s for a 0.5 s crash time and 4 s for 10 s.
	/// </summary>
	[Theory]
	[InlineData(0.5f, 1.5f)]
	[InlineData(10f, 4f)]
	public void DamageOffRewindsAtOnceFor1_5To4s(float time, float lasts)
	{
		Scene();
		Engine.Run(2f);
		Store.MarkBoughtForTest(IAP.IAPItemID.iap_IndestructibleMode);
		crash.CrashWithRewind(time);
		Assert.Equal(Rec.Rewinding, State);
		Assert.Equal(45, D.GetVehicleCurrentHealth());
		Engine.Run(lasts - 0.1f);
		Assert.Equal(Rec.Rewinding, State);
		Engine.Run(0.2f);
		Assert.Equal(Rec.BulletTime, State);
	}

	[Fact]
	public void ASecondCrashWhileCheckingContinueIsIgnored()
	{
		Scene();
		Engine.Run(2f);
		// The second call is ignored, so the first call's short rewind is kept and reaches bullet
		// time within 1.7 s.
		crash.CrashWithRewind(1f);
		crash.CrashWithRewind(10f);
		M.CloseMenu("RepairVehicleMenu");
		Engine.Run(1.7f);
		Assert.Equal(Rec.BulletTime, State);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void NoQueuedRewindResumesAtOnceLevelLoadDropsIt(bool crashBeforeLoad)
	{
		Scene();
		// A rewind requested before the first frame is expected to be dropped, so in both cases
		// closing the menu resumes play straight away.
		if (crashBeforeLoad) crash.CrashWithRewind(2f);
		Engine.Run(1f);
		game.CallCrashHandling(CrashContext.RegularCrash);
		Assert.Equal(0f, Time.timeScale);
		M.CloseMenu("RepairVehicleMenu");
		Assert.Equal(Rec.Recording, State);
		Assert.Equal(GameState.Playing, game.GameState);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void RepairMenuShowsOffersAndSmoke()
	{
		Scene();
		Engine.Run(1f);
		// With one kit, 100 coins and health 9, the menu shows kit use, coins at cost 100 and
		// indestructible, and hides buy, video and double.
		D.RepairKitCount = 1;
		Store.CurrencyCount = 100;
		car.ApplyDamage(36);
		crash.CrashWithRewind(2f);
		Assert.True(kit.gameObject.activeSelf);
		Assert.True(use.activeSelf);
		Assert.False(buy.activeSelf);
		Assert.True(coins.gameObject.activeSelf);
		Assert.Equal(100, coins.GetComponent<RepairForCoinsButtonCommand>().cost);
		Assert.False(video.activeSelf);
		Assert.True(ind.activeSelf);
		Assert.False(dbl.activeSelf);
		// The Images children are checked in order: the Camry image shown and Honda_CRV hidden.
		Assert.Equal(new[] { true, false }, img.transform.parent.Cast<Transform>().Select(t => t.gameObject.activeSelf));
		Assert.Equal(5f, fog.emission.rateOverTime.constant);
		// The fog's time advances with the engine even though the time scale is 0, and closing the
		// menu stops it.
		Engine.Run(0.5f);
		Assert.InRange(fog.time, 0.45f, 0.55f);
		M.CloseMenu("RepairVehicleMenu");
		Assert.False(fog.isPlaying);
	}

	/// <summary>
	/// The kit adds 0.5 of 45 to 9, giving 31.5, kept as 31. With percentage off, coins add a flat
	/// 10 for 19 and spend 100 of 150.
	/// </summary>
	[Theory]
	[InlineData(true, "0.5", null, 31)]
	[InlineData(false, "10", "false", 19)]
	public void KitOrCoinsButtonSpendsRepairsAndCloses(bool useKit, string amount, string percentage, int health)
	{
		string name = useKit ? "REPAIR_KIT" : "COINS";
		PluginManager.RemoteParameters["REPAIR_AMOUNT_" + name] = amount;
		if (percentage != null) PluginManager.RemoteParameters["REPAIR_AMOUNT_IS_PERCENTAGE"] = percentage;
		Scene();
		Engine.Run(1f);
		D.RepairKitCount = 1;
		Store.CurrencyCount = 150;
		int changed = 0;
		D.RepairKitCountChanged += () => changed++;
		car.ApplyDamage(36);
		M.OpenMenu("RepairVehicleMenu", true);
		(useKit ? kit : coins).Press();
		Assert.Equal(health, D.GetVehicleCurrentHealth());
		// Only the kit path spends a kit, stored in RepairKitCounter, and raises
		// RepairKitCountChanged once.
		Assert.Equal(useKit ? 0 : 1, PlayerPrefs.GetInt("RepairKitCounter", -1));
		Assert.Equal(useKit ? 1 : 0, changed);
		Assert.Equal(useKit ? 150 : 50, Store.CurrencyCount);
		Assert.Contains("Repair_Kit_menu__REPAIR_WITH_" + name + "__", PluginManager.LoggedEvents);
		Assert.False(fog.isPlaying);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void VideoButtonRepairsAndRewindsOnlyWithAnAd(bool ad)
	{
		// Half of 45 added to 0 gives 22 when an ad is available. Without one, health stays 0,
		// nothing is logged and the recorder keeps recording.
		PluginManager.RemoteParameters["REPAIR_AMOUNT_VIDEO"] = "0.5";
		VideoAdRequest.AvailableForTest = ad;
		Scene();
		Engine.Run(2f);
		crash.CrashWithRewind(2f);
		watch.Press();
		Assert.Equal(ad ? 22 : 0, D.GetVehicleCurrentHealth());
		Assert.Equal(ad, PluginManager.LoggedEvents.Contains("Repair_Kit_menu__REPAIR_WITH_VIDEO__"));
		Assert.Equal(ad ? Rec.Rewinding : Rec.Recording, State);
	}

	[Fact]
	public void CloseButtonResumesTheGameWithHealthUnchanged()
	{
		Scene();
		Engine.Run(2f);
		crash.CrashWithRewind(2f);
		// Closing without repairing keeps health at 0 but still starts the rewind and stops the
		// fog.
		close.Press();
		Assert.Equal(0, D.GetVehicleCurrentHealth());
		Assert.Equal(Rec.Rewinding, State);
		Assert.False(fog.isPlaying);
	}

	/// <summary>
	/// Each opening shows either video or coins, and either double or indestructible. Double and
	/// indestructible alternate, starting with indestructible. Frequency 1 always offers video, 0
	/// never does, and 0.5 offers it on the second opening.
	/// </summary>
	[Theory]
	[InlineData("0.5", "CIVDCI")]
	[InlineData("1", "VIVDVI")]
	[InlineData("0", "CICDCI")]
	public void OffersFollowTheFrequency(string freq, string shown)
	{
		PluginManager.RemoteParameters["REPAIR_POPUP_VIDEO_BUTTON_FREQUENCY"] = freq;
		VideoAdRequest.AvailableForTest = true;
		Store.CurrencyCount = 1000;
		Scene();
		Engine.Step();
		string s = "";
		for (int i = 0; i < 3; i++)
		{
			M.OpenMenu("RepairVehicleMenu", true);
			Assert.NotEqual(video.activeSelf, coins.gameObject.activeSelf);
			Assert.NotEqual(dbl.activeSelf, ind.activeSelf);
			s += (video.activeSelf ? "V" : "C") + (dbl.activeSelf ? "D" : "I");
		}
		Assert.Equal(shown, s);
	}

	[Fact]
	public void EndGameScreenShowsBarAndPercentage()
	{
		// Health 18 is 40% of 45 and shows a 280 bar after 0.6 s. At 9 it shows 20% and 140 with
		// the bar pulsing, at 1 the bar stays at 100, and at 45 it reads 100% with a 700 bar.
		Later(18);
		Scene();
		Engine.Step();
		Assert.Equal("40%", pct.text);
		Assert.True(repair.gameObject.activeSelf);
		Engine.Run(0.6f);
		Assert.True(endBar.gameObject.activeSelf);
		Assert.Equal(280f, endBar.width);
		car.ApplyDamage(9);
		Engine.Step();
		Assert.Equal(140f, endBar.width);
		Assert.Equal("20%", pct.text);
		Assert.True(Pulsing(endBar));
		car.ApplyDamage(8);
		Assert.Equal(100f, endBar.width);
		D.vehiclesCurrentHealth[Camry] = 45;
		M.OpenMenu("EndGameMenu", false);
		Assert.Equal("100%", pct.text);
		Assert.Equal(700f, endBar.width);
		Assert.False(icon.activeSelf);
		Assert.True(bkg.activeSelf);
	}

	[Fact]
	public void EndScreenRepairButtonOpensTheOffersAndTheCoinsRepair()
	{
		// Health 13 shows 29%. The end-screen repair button opens the offers, and the coins repair
		// adds half of 45 to reach 35, spends 100 of 150 and updates the text to 78%.
		PluginManager.RemoteParameters["REPAIR_AMOUNT_COINS"] = "0.5";
		Later(13);
		Scene();
		Store.CurrencyCount = 150;
		Engine.Run(0.6f);
		game.PlayEndGameAnimation();
		Assert.Equal("29%", pct.text);
		repair.GetComponent<Button>().Press();
		coins.Press();
		Assert.Equal(35, D.GetVehicleCurrentHealth());
		Assert.Equal(50, Store.CurrencyCount);
		Assert.Equal("78%", pct.text);
	}
}
