/*
 * Checks how the device's performance class is chosen from memory, saved prefs and remote
 * parameters, and how scene objects react to that class, the scenery and level loading. The
 * affected objects include shaders, car lights and flares, the arrow, the blob shadow, static
 * batching and lightmaps. Each test starts from the empty engine and fresh singletons that the
 * SceneTest constructor sets up. Inputs go into SystemInfo, PlayerPrefs or remote parameters,
 * objects are built with Add or Level, and frames are advanced with Engine.Step before asserting.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;
using AndroidTools;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using Performance;
using C = Performance.DevicePerformanceClass;
using Row = ChangeShadersOnTargetPerformance;

public class PerformanceTests : SceneTest
{
	/// <summary>
	/// Read on every access rather than cached, so they always reach the singletons of the current
	/// test after the base constructor clears the instance fields.
	/// </summary>
	static AndroidQualityChangeManager Q => AndroidQualityChangeManager.Instance;
	static DevicePerformance D => DevicePerformance.Instance;

	/// <summary>
	/// One frame lets the startup component run its start-up code before the caller asserts.
	/// </summary>
	static void App() { Add<ApplicationInitialization>(); Engine.Step(); }

	/// <summary>
	/// Unity's Vector3 equality tolerates tiny float differences, so rotated directions compare
	/// without exact bit equality, and the message shows both vectors.
	/// </summary>
	static void Near(Vector3 a, Vector3 b) => Assert.True(a == b, a + " != " + b);

	static void Steps(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

	/// <summary>
	/// Calls a non-public instance method of the current quality manager by reflection. A misspelt
	/// name makes GetMethod return null and the call fails. Void methods return null, which is why
	/// callers pass object for T.
	/// </summary>
	static T Internal<T>(string name, params object[] args) =>
		(T)typeof(AndroidQualityChangeManager).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Q, args);

	/// <summary>
	/// Puts the material on a renderer of its own, so the shader swapper finds it in the scene;
	/// mode 1 is the value the Cutout row in Swapper matches.
	/// </summary>
	static Material Mat(string shader, float mode = 0)
	{
		Material m = new Material(Shader.Find(shader));
		m.SetFloat("_Mode", mode);
		Add<Renderer>().sharedMaterial = m;
		return m;
	}

	/// <summary>
	/// One row for Standard in Cutout mode, with class targets for Fast and Slow and a device
	/// target for iPhone6. The menu test shows that a matching device row wins over the class row.
	/// </summary>
	static void Swapper() => Add<Row>().shaderQualityChange = new[] { new Row.ShaderQualityCahnge {
		baseShader = Shader.Find("Standard"), mode = Row.StandardShaderMode.Cutout,
		shaderQualityPair = new[] {
			new Row.ShaderQualityPair { devicePerformance = C.Fast, changeToShader = Shader.Find("Standard (Specular setup)") },
			new Row.ShaderQualityPair { devicePerformance = C.Slow, changeToShader = Shader.Find("Mobile/Diffuse") } },
		shaderDeviceTypePair = new[] { new Row.ShaderDeviceTypePair { deviceType = iOSDeviceType.iPhone6, changeToShader = Shader.Find("iOS/Diffuse") } } } };

	/// <summary>
	/// The new object is parented, so moving or rotating the parent carries it along.
	/// </summary>
	static T Child<T>(Component parent) where T : Component
	{
		T c = Add<T>();
		c.transform.SetParent(parent.transform);
		return c;
	}

	[Theory]
	[InlineData(1000, 0, C.Slow)]
	[InlineData(2000, 4, C.Fast)]
	public void FirstRunSavesQualityByClass(int ram, int quality, C cls)
	{
		SystemInfo.systemMemorySize = ram;
		int ready = 0;
		// Subscribed before App so the single raise during startup is counted.
		Q.IsInitializedEvent += () => ready++;
		App();
		Assert.Equal(1, ready);
		// The default of -1 makes a missing key fail rather than pass as quality 0.
		Assert.Equal(quality, PlayerPrefs.GetInt("QualitySelected", -1));
		Assert.Equal(cls, D.PerformanceClass);
	}

	/// <summary>
	/// Readiness needs both device performance and the plugin manager to have initialized, in
	/// either order, and the event fires once, on the second.
	/// </summary>
	[Theory, InlineData(true), InlineData(false)]
	public void QualityReadyOnlyWhenBothReported(bool deviceFirst)
	{
		int ready = 0;
		Q.IsInitializedEvent += () => ready++;
		Q.Init();
		Action dev = D.Init, sdk = PluginManager.Init;
		(deviceFirst ? dev : sdk)();
		Assert.False(Q.isInitialized);
		Assert.Equal(0, ready);
		(deviceFirst ? sdk : dev)();
		Assert.True(Q.isInitialized);
		Assert.Equal(1, ready);
	}

	[Fact]
	public void SavedQualityOverridesDetectedAndLaterChangeIsSaved()
	{
		// Saved quality 1 gives Medium_Slow, and setting Medium writes 2, so the saved index and
		// the class map to each other in both directions.
		PlayerPrefs.SetInt("QualitySelected", 1);
		App();
		Assert.Equal(C.Medium_Slow, D.PerformanceClass);
		D.SetPerformanceClass(C.Medium);
		Assert.Equal(2, PlayerPrefs.GetInt("QualitySelected"));
	}

	[Theory, InlineData(true), InlineData(false)]
	public void RemoteParametersOrDefaults(bool remote)
	{
		if (remote)
		{
			PluginManager.RemoteParameters["MIN_FPS_TO_CHANGE_QUALITY"] = "20";
			PluginManager.RemoteParameters["RAM_MEMORY_TO_SLOW_PERFORMANCE"] = "3000";
			PluginManager.RemoteParameters["RAM_MEMORY_TO_MEDIUM_PERFORMANCE"] = "5000";
			PluginManager.RemoteParameters["FORCE_FPS_MEASURE"] = "True";
		}
		// With the first-run check already marked, an FPS measurement runs only when
		// FORCE_FPS_MEASURE asks for it.
		PlayerPrefs.SetInt("FirstRunFPSCheck", (int)FirstRunState.Checked);
		App();
		Assert.Equal(remote ? 20f : 35f, Q.minFPSToChangeQuality);
		Assert.Equal(remote ? 3000 : 1400, Q.RAM_MemoryToSlowPerformance);
		Assert.Equal(remote ? 5000 : 2200, Q.RAM_MemoryToMediumPerformance);
		// The remote slow threshold of 3000 puts the same device in quality 0, where the defaults
		// give 4.
		Assert.Equal(remote ? 0 : 4, PlayerPrefs.GetInt("QualitySelected"));
		Assert.Equal(remote, Internal<bool>("RunFPSMesurement"));
	}

	[Fact]
	public void RemoteDecimalReadsInvariantlyAndAnUnreadableValueKeepsTheDefault()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formatting uses a decimal comma, so reading 20.5 here proves the parse ignores
		// the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		PluginManager.RemoteParameters["MIN_FPS_TO_CHANGE_QUALITY"] = "20.5";
		PluginManager.RemoteParameters["RAM_MEMORY_TO_SLOW_PERFORMANCE"] = "lots";
		try
		{
			App();
		}
		finally
		{
			// Restored in finally so a failing startup cannot leak the culture into later tests.
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(20.5f, Q.minFPSToChangeQuality);
		// The unparsable "lots" keeps the 1400 default rather than failing startup.
		Assert.Equal(1400, Q.RAM_MemoryToSlowPerformance);
	}

	[Fact]
	public void RunStatesRoundTripThroughPrefs()
	{
		// On fresh prefs the measurement runs and the button state reads -1, a value outside the
		// named states.
		Assert.True(Internal<bool>("RunFPSMesurement"));
		Internal<object>("ChangeFirstRunState", FirstRunState.Checked);
		Assert.Equal(FirstRunState.Checked, Internal<FirstRunState>("GetFirstRunState"));
		Assert.False(Internal<bool>("RunFPSMesurement"));
		Assert.Equal(-1, (int)Internal<ButtonQualityState>("GetLowQualityButtonState"));
		Internal<object>("ChangeLowQualityButtonState", ButtonQualityState.Visible);
		Assert.Equal(ButtonQualityState.Visible, Internal<ButtonQualityState>("GetLowQualityButtonState"));
	}

	/// <summary>
	/// Thresholds are inclusive: 1400 is Slow, 2200 is Medium and 2201 is Fast.
	/// </summary>
	[Theory]
	[InlineData(1400, C.Slow)]
	[InlineData(2200, C.Medium)]
	[InlineData(2201, C.Fast)]
	public void DeviceClassByMemory(int ram, C cls)
	{
		SystemInfo.systemMemorySize = ram;
		Q.Init();
		D.Init();
		Assert.Equal(cls, D.PerformanceClass);
		Assert.True(D.ClassSlowerEqual(cls));
		// cls - 1 is the next slower enum value, so a class is slower-or-equal to itself but not
		// to anything slower.
		Assert.False(D.ClassSlowerEqual(cls - 1));
		int changed = 0;
		D.PerformanceClassChanged += () => changed++;
		D.SetPerformanceClass(C.Medium_Fast);
		// The change event fires once per SetPerformanceClass call that changes the class.
		Assert.Equal((1, C.Medium_Fast), (changed, D.PerformanceClass));
	}

	[Fact]
	public void ShadersSwapOnLevelLoadedAndClassChange()
	{
		Add<ApplicationInitialization>();
		Material cut = Mat("Standard", 1), other = Mat("Legacy/Diffuse");
		Swapper();
		GameManager game = Level();
		game.enabled = false;
		// While the GameManager is disabled the level has not loaded, so no swap happens yet.
		Engine.Step();
		Assert.Equal("Standard", cut.shader.name);
		game.enabled = true;
		Engine.Step();
		Assert.Equal("Standard (Specular setup)", cut.shader.name);
		// 2450 is the AlphaTest queue, so a Cutout material keeps its alpha-tested queue after the
		// swap.
		Assert.Equal(2450, cut.renderQueue);
		Assert.Equal("Legacy/Diffuse", other.shader.name);
		// After the level is loaded, a class change swaps immediately, with no frame step.
		D.SetPerformanceClass(C.Slow);
		Assert.Equal("Mobile/Diffuse", cut.shader.name);
	}

	[Theory]
	[InlineData("Pixel", "Standard (Specular setup)")]
	[InlineData("iPhone6", "iOS/Diffuse")]
	public void ShadersSwapInMenuDeviceRowFirst(string model, string shader)
	{
		SystemInfo.deviceModel = model;
		Material cut = Mat("Standard", 1);
		Swapper();
		App();
		Assert.Equal("Standard", cut.shader.name);
		// Outside a level, the swap happens when the menu scene loads.
		UnitySceneManager.LoadScene("menu");
		Assert.Equal(shader, cut.shader.name);
	}

	[Theory]
	[InlineData("CityNight", C.Medium_Fast, 256)]
	[InlineData("CityNight", C.Fast, 512)]
	[InlineData("CityNight", C.Medium, 0)]
	[InlineData("CityDay", C.Fast, 0)]
	public void PlayerCarLights(string scenery, C cls, int mask)
	{
		GameManager game = Level(scenery);
		game.vehicleLights_LOW = 256;
		game.vehicleLights_HIGH = 512;
		D.SetPerformanceClass(cls);
		CarLightsController car = Add<CarLightsController>();
		Light light = Child<Light>(car);
		car.lights.Add(light);
		Engine.Step();
		// Range, spot angle and intensity are set whatever the class or scenery.
		Assert.Equal((25f, 50f, 3f), (light.range, light.spotAngle, light.intensity));
		// Night with Medium_Fast uses the LOW mask, 256; night with Fast uses the HIGH mask, 512.
		// Medium, or any day scenery, leaves the light disabled.
		Assert.Equal((mask != 0, mask), (light.enabled, light.cullingMask));
	}

	[Fact]
	public void TrafficCarLightsFollowVisibility()
	{
		Level("CityNight");
		CarRig();
		D.SetPerformanceClass(C.Fast);
		CarLightsController car = Add<CarLightsController>();
		car.isTrafficCar = true;
		Light light = Child<Light>(car);
		car.lights.Add(light);
		car.carRenderer1 = Child<Renderer>(car);
		car.carRenderer2 = Child<Renderer>(car);
		car.carLightFlare = Child<CarLightFlare>(car);
		LensFlare flare = Child<LensFlare>(car), brake = Child<LensFlare>(car);
		car.carLightFlare.flares.Add(flare);
		car.carLightFlare.brakeFlares.Add(brake);
		// After these frames, with no renderer visible, the traffic light stays off.
		Steps(11);
		Assert.False(light.enabled);
		car.carRenderer2.isVisible = true;
		Engine.Step();
		// Visibility of carRenderer2 switches the light and both flares together, applied on the
		// next frame.
		Assert.Equal((true, true, true), (light.enabled, flare.enabled, brake.enabled));
		car.carRenderer2.isVisible = false;
		Engine.Step();
		Assert.Equal((false, false, false), (light.enabled, flare.enabled, brake.enabled));
	}

	[Theory]
	[InlineData("CityNight", C.Fast, true)]
	[InlineData("CityNight", C.Medium, false)]
	[InlineData("CityDay", C.Fast, false)]
	public void HeadlightFlares(string scenery, C cls, bool on)
	{
		Level(scenery);
		CarRig().distance = 10f;
		D.SetPerformanceClass(cls);
		CarLightFlare car = Add<CarLightFlare>();
		car.brightnessMultiplier = 2f;
		LensFlare flare = Child<LensFlare>(car), brake = Child<LensFlare>(car);
		car.flares.Add(flare);
		car.brakeFlares.Add(brake);
		brake.enabled = true;
		Steps(10);
		// Both flare lists get a fade speed of 7.
		Assert.Equal((7f, 7f), (flare.fadeSpeed, brake.fadeSpeed));
		// Only a Fast class at night enables the headlight flare, and the brake flare is switched
		// off even though it was enabled.
		Assert.Equal((on, false, 0f), (flare.enabled, brake.enabled, flare.brightness));
		Engine.Step();
		// Brightness starts at 0 and reaches its value one frame later.
		Assert.Equal(on ? 1f : 0f, flare.brightness);
		car.EnableBrakeFlares = true;
		// Setting EnableBrakeFlares enables the brake flare at once, with no frame step.
		Assert.True(brake.enabled);
	}

	[Theory, InlineData("CityNight", 4), InlineData("CityDay", 0)]
	public void ArrowColourLayerAndOffset(string scenery, int layer)
	{
		Level(scenery);
		ArrowLookAt arrow = Add<ArrowLookAt>();
		Renderer r = Child<Renderer>(arrow);
		r.sharedMaterial = new Material(Shader.Find("Unlit/Color"));
		r.gameObject.layer = 7;
		// SceneData fills the arrow's fields directly, without an editor.
		SceneData.Set(arrow, "arrow", r.transform);
		SceneData.Set(arrow, "arrowMat", r);
		SceneData.Set(arrow, "night", Color.blue);
		SceneData.Set(arrow, "day", Color.green);
		Engine.Step();
		Assert.Equal(layer == 4 ? Color.blue : Color.green, r.sharedMaterial.color);
		// Night puts the arrow on layer 4 and day on layer 0, overwriting the layer 7 set above.
		Assert.Equal(layer, r.gameObject.layer);
		r.transform.localPosition = new Vector3(1f, 2f, 3f);
		arrow.SetArrowOffset(5f);
		// SetArrowOffset replaces the whole local position, dropping the earlier x and y.
		Assert.Equal(new Vector3(0f, 0f, 5f), r.transform.localPosition);
	}

	[Fact]
	public void BlobShadowStaysAboveParentFacingDown()
	{
		Transform car = new GameObject("Car").transform;
		Transform blob = Child<BlobShadowController>(car).transform;
		car.position = new Vector3(3f, 1f, 2f);
		car.eulerAngles = new Vector3(0f, 90f, 0f);
		Engine.Step();
		// The shadow sits 10 units above the car and faces straight down, whatever the car's yaw.
		Near(new Vector3(3f, 11f, 2f), blob.position);
		Near(Vector3.down, blob.forward);
		// With a yaw of 90 the car faces +x, so the shadow's up is -x; at yaw 0 it becomes
		// Vector3.back.
		Near(-car.forward, blob.up);
		car.position = new Vector3(-5f, 0f, 0f);
		car.eulerAngles = Vector3.zero;
		Engine.Step();
		Near(new Vector3(-5f, 10f, 0f), blob.position);
		Near(Vector3.back, blob.up);
	}

	[Fact]
	public void BatchingWaitsForLevelThenCombinesAtOnce()
	{
		GameManager game = Level();
		game.enabled = false;
		Renderer r = Child<Renderer>(Add<StaticBatchingAfterLevelLoaded>());
		Engine.Step();
		// Batching waits while the level is not loaded.
		Assert.False(r.isPartOfStaticBatch);
		game.enabled = true;
		Engine.Step();
		Assert.True(r.isPartOfStaticBatch);
		r = Child<Renderer>(Add<StaticBatchingAfterLevelLoaded>());
		Engine.Step();
		// Once the level has loaded, a newly added batcher combines on its first frame.
		Assert.True(r.isPartOfStaticBatch);
	}

	[Fact]
	public void BatchingWithoutGameManager()
	{
		Renderer now = Child<Renderer>(Add<StaticBatchingAfterLevelLoaded>());
		Renderer later = Child<Renderer>(Add<StaticBatchingAfterLevelLoadedObstacles>());
		Steps(3);
		Assert.True(now.isPartOfStaticBatch);
		// Without a GameManager the plain batcher combines within three frames, while the
		// obstacles variant keeps waiting.
		Assert.False(later.isPartOfStaticBatch);
		GameManager game = Level();
		game.enabled = false;
		Steps(3);
		Assert.False(later.isPartOfStaticBatch);
		game.enabled = true;
		Engine.Step();
		// The obstacles variant combines only after a GameManager exists and has loaded the level.
		Assert.True(later.isPartOfStaticBatch);
	}

	[Theory, InlineData("OpenGL ES 2.0", -1), InlineData("OpenGL ES 3.0", 3)]
	public void LightmapsRemovedOnGles2(string version, int index)
	{
		SystemInfo.graphicsDeviceVersion = version;
		Renderer r = Add<Renderer>();
		r.lightmapIndex = 3;
		Level();
		Add<RemoveLightMapsOnOpenGLES2>();
		Engine.Step();
		// GLES 2.0 sets the index to -1, meaning no lightmap, while 3.0 keeps index 3.
		Assert.Equal(index, r.lightmapIndex);
	}
}
