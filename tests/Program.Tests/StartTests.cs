/*
 * Covers start-up: application initialization readies the app once and classes the device by
 * memory. Also checks that a level raises its load and start events in order and counts time only
 * while playing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ParkingGame.Gameplay;
using Performance;

public class StartTests : SceneTest
{
	[Fact]
	public void ApplicationInitializationReadiesTheAppOnceAndClassesTheDeviceByMemory()
	{
		SystemInfo.systemMemorySize = 1000;
		int raised = 0;
		ApplicationInitialization.InitializedEvent += () => raised++;
		Add<ApplicationInitialization>();

		// Half a second of frames is enough for initialization to finish.
		Engine.Run(0.5f);

		Assert.True(ApplicationInitialization.IsInitialized);
		Assert.Equal(1, raised);
		Assert.Equal(DevicePerformanceClass.Slow, DevicePerformance.Instance.PerformanceClass);
	}

	[Fact]
	public void LevelLoadsThenStartsAndItsTimeRunsOnlyWhilePlaying()
	{
		GameManager game = Level();
		List<string> order = new List<string>();
		game.LevelLoaded += () => order.Add("LevelLoaded");
		game.VehicleLoaded += () => order.Add("VehicleLoaded");
		game.GameStarted += () => order.Add("GameStarted");

		Engine.Run(1f);
		Assert.Equal(new[] { "LevelLoaded", "VehicleLoaded", "GameStarted" }, order);
		Assert.NotNull(game.Vehicle);
		Assert.Equal(GameState.Playing, game.GameState);
		// The range allows for frame-step rounding over one second of play.
		Assert.InRange(game.ElapsedTime, 0.9f, 1.01f);

		game.PauseLevel(true);
		float paused = game.ElapsedTime;
		Engine.Run(1f);
		// Paused time stays frozen exactly.
		Assert.Equal(paused, game.ElapsedTime);

		game.PauseLevel(false);
		Engine.Run(1f);
		Assert.InRange(game.ElapsedTime, paused + 0.9f, paused + 1.01f);
	}
}
