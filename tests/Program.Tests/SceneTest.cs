using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Settings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each starts from an empty engine, empty prefs and fresh singletons and
/// static events; Level builds the objects a level scene holds.
/// </summary>
public abstract class SceneTest
{
	static readonly (Type type, string[] names)[] statics =
	{
		(typeof(PluginManager), new[] { "IsPluginManagerReady", "PluginManagerIsReadyEvent" }),
		(typeof(IAP.StoreManager), new[] { "instance" }),
		(typeof(VideoAdRequest), new[] { "AvailableForTest" }),
		(typeof(CarDynamics), new[] { "CarFinishedSetup" }),
		(typeof(ApplicationInitialization), new[] { "IsInitialized", "InitializedEvent" }),
		(typeof(UnitySceneManager), new[] { "LoadSceneFinished" }),
		(typeof(AndroidTools.AndroidQualityChangeManager), new[] { "instance" }),
		(typeof(Performance.DevicePerformance), new[] { "instance" }),
		(typeof(VehicleHealth.VehicleHealthDataManager), new[] { "init", "instance", "InstanceInit" }),
	};

	protected SceneTest()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		PluginManager.RemoteParameters.Clear();
		PluginManager.LoggedEvents.Clear();
		const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (var (type, names) in statics)
		{
			foreach (string name in names)
			{
				FieldInfo field = type.GetField(name, flags);
				if (field != null)
				{
					field.SetValue(null, null);
				}
				else
				{
					PropertyInfo property = type.GetProperty(name, flags);
					property.SetValue(null, Activator.CreateInstance(property.PropertyType));
				}
			}
		}
	}

	protected static T Add<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}

	/// <summary>
	/// The camera manager and a CarCameras rig with its child camera.
	/// </summary>
	protected static CarCameras CarRig()
	{
		Add<ParkingGame.Cameras.CameraSettingsManager>();
		GameObject rig = new GameObject("CarCameras");
		new GameObject("Camera").AddComponent<Camera>().transform.SetParent(rig.transform);
		return rig.AddComponent<CarCameras>();
	}

	/// <summary>
	/// The level's settings, GameManager, recorder, pedals and the player's car at the origin.
	/// </summary>
	protected static GameManager Level(string scenery = "CityDay", GameDifficulty difficulty = GameDifficulty.Normal)
	{
		Add<GameSettings>().loadedLevelSettings = new LevelSettings
		{
			SceneryName = scenery,
			VehicleType = VehicleType.Toyota_Camry,
			GameDifficulty = difficulty,
			LevelName = "level01",
		};
		Add<GameStateRecorder>();
		Add<PlayerInput>();
		Add<Vehicle>("Car");
		return Add<GameManager>();
	}
}
