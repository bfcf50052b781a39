/*
 * Exercises custom checkpoints in a scripted level. Scene builds the level and counts end-game
 * animations. Cp creates a checkpoint with its animation and a child camera view. A and V record
 * every animation callback as a string log that the assertions compare. Each test advances time
 * with Engine.Step or Engine.Run, then checks the waypoint index, checkpoint progress, camera
 * angles, vehicle velocity and UI alpha at fixed moments. Rewinds go through GameStateRecorder,
 * and private members are filled by name with SceneData.Set before a checkpoint object is
 * activated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using CustomAddons;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;

public class CheckpointTests : SceneTest
{
	/// <summary>
	/// Logs "S" plus the checkpoint time, "F" plus the reset flag and "U" for updates, so a start
	/// with a 20 s time reads "S20" and a finish after normal completion reads "FFalse".
	/// </summary>
	class A : CustomCheckpointAnimation
	{
		public List<string> log = new List<string>();
		public override void StartAnimation(float t) => log.Add("S" + t);
		public override void FinishAnimation(bool r) => log.Add("F" + r);
		public override void UpdateValues() => log.Add("U");
	}

	/// <summary>
	/// Uses the same log format as A for the vehicle-side animation, which has no UpdateValues call
	/// to record.
	/// </summary>
	class V : CustomCheckpointVehicleAnimation
	{
		public List<string> log = new List<string>();
		public override void StartAnimation(float t) => log.Add("S" + t);
		public override void FinishAnimation(bool r) => log.Add("F" + r);
	}

	GameManager game;
	Vehicle car;
	exSprite button;
	GameObject arrow;
	/// <summary>
	/// Counts EndGameAnimationStarted events so tests can check the end-game animation fired
	/// exactly once.
	/// </summary>
	int ended;

	// A level with cameras, waypoints, the arrow and a steering button.
	void Scene(bool monitor = true)
	{
		game = Level();
		// Hooked before any checkpoint exists, so an end triggered by the last checkpoint is
		// counted.
		game.EndGameAnimationStarted += () => ended++;
		car = UnityEngine.Object.FindObjectOfType<Vehicle>();
		// Points the car camera rig at the vehicle; the yaw, pitch and distance asserted later
		// belong to this rig.
		CarRig().target = car.transform;
		Add<WaypointManager>();
		Add<WaypointArrow>().arrow = arrow = new GameObject("Arrow");
		button = Add<exSprite>();
		// The steering button is the sprite whose alpha the tests read: 0.3 during a cutscene and
		// 1 afterwards.
		Add<MakeSpriteTransparentWithGameRecorderState>().sprites = new[] { button };
		if (monitor) Add<GameFinishMonitor>();
	}

	/// <summary>
	/// Builds checkpoint index at z with animation T and a child camera view, and lets setup adjust
	/// both before the object is activated.
	/// </summary>
	static T Cp<T>(int index, float z, Action<CustomCheckpoint, T> setup = null) where T : CustomCheckpointAnimation
	{
		GameObject go = new GameObject("Checkpoint" + index);
		// Components added to an inactive object get Awake and OnEnable only at SetActive(true),
		// so the members set below and in setup are in place when the checkpoint starts.
		go.SetActive(false);
		go.transform.position = new Vector3(0f, 0f, z);
		CustomCheckpoint cp = go.AddComponent<CustomCheckpoint>();
		cp.Index = index;
		T anim = go.AddComponent<T>();
		SceneData.Set(cp, "customCheckpointAnimation", anim);
		Transform view = new GameObject("View").transform;
		view.SetParent(go.transform);
		// From these angles the cutscene camera is expected to end at yaw 30 and pitch 35; from
		// the offset below it ends at distance sqrt(4² + 8² + 10²) = sqrt(180).
		view.localEulerAngles = new Vector3(35f, 30f, 0f);
		view.localPosition = new Vector3(4f, 8f, -10f);
		SceneData.Set(cp, "cameraTrans", view);
		setup?.Invoke(cp, anim);
		go.SetActive(true);
		return anim;
	}

	/// <summary>
	/// Returns two transforms whose x position, yaw and uniform scale all equal v, so values copied
	/// from Parts(2) stand out on targets built with Parts(3).
	/// </summary>
	static Transform[] Parts(float v)
	{
		Transform[] parts = { new GameObject("P").transform, new GameObject("Q").transform };
		foreach (Transform t in parts)
		{
			t.localPosition = new Vector3(v, 0f, 0f);
			t.localEulerAngles = new Vector3(0f, v, 0f);
			t.localScale = Vector3.one * v;
		}
		return parts;
	}

	[Fact]
	public void ParkedCarPlaysTheCutsceneOnceAndIsReleasedWhenCompleted()
	{
		Scene();
		A a = Cp<A>(0, 0f, (cp, x) => SceneData.Set(cp, "camAnimSpeed", 2f));
		V v = car.gameObject.AddComponent<V>();
		CustomCheckpoint cp = a.GetComponent<CustomCheckpoint>();
		Engine.Step();
		CarCameras cam = CameraSettingsManager.Instance.CarCamera;
		// With camAnimSpeed 2 the camera, starting at yaw -60, is expected to pass -20..-8 after
		// 0.35 s and reach the view's yaw 30 after 0.65 s.
		cam.yawAngle = -60f;
		Engine.Run(0.1f);
		Assert.Equal(new[] { "S20" }, a.log);
		Assert.Equal(new[] { "S20" }, v.log);
		Assert.Equal(0.3f, button.color.a);
		Engine.Run(0.25f);
		Assert.InRange(cam.yawAngle, -20f, -8f);
		Engine.Run(0.3f);
		Assert.Equal(30f, cam.yawAngle, 3);
		Assert.Equal(35f, cam.pitchAngle, 3);
		Assert.Equal(Mathf.Sqrt(180f), cam.distance, 3);

		// After about 10 s of the default 20 s checkpoint time, progress should be near half, and
		// the checkpoint's value and the animation's copy must match.
		Engine.Run(9.4f);
		Assert.InRange(cp._progress, 0.49f, 0.51f);
		Assert.Equal(cp._progress, a.progress);
		// While the checkpoint runs, velocity given to the parked car is cancelled; once progress
		// reaches 1 the same push is no longer cancelled.
		car.Rigidbody.velocity = new Vector3(0.05f, 0f, 0f);
		Engine.Run(0.1f);
		Assert.Equal(Vector3.zero, car.Rigidbody.velocity);
		Engine.Run(9.1f);
		Assert.Equal(1f, a.progress);
		car.Rigidbody.velocity = new Vector3(0.05f, 0f, 0f);
		Engine.Run(0.1f);
		Assert.NotEqual(Vector3.zero, car.Rigidbody.velocity);
		car.Rigidbody.velocity = Vector3.zero;

		// After completion the next waypoint is active, both animations receive
		// FinishAnimation(false), the button returns to full alpha and the camera goes back to the
		// rear view at distance 12.
		Engine.Run(1f);
		Assert.Equal(1, WaypointManager.Instance.ActiveWaypointIndex);
		Assert.Equal(new[] { "S20", "FFalse" }, a.log);
		Assert.Equal(new[] { "S20", "FFalse" }, v.log);
		Assert.Equal(1f, button.color.a);
		Assert.Equal(RelativeCameraPosition.Back, CameraSettingsManager.Instance.CurrentCameraPosition);
		Assert.Equal(12f, cam.distance);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void NoCutsceneWhileRewindingOrParkedImprecisely(bool rewinding)
	{
		// Either an active rewind or a car turned 90° away must keep the animation from receiving
		// any callback.
		Scene();
		A a = Cp<A>(0, 0f);
		Engine.Step();
		if (rewinding) GameStateRecorder.Instance.StartRewind();
		else car.transform.eulerAngles = new Vector3(0f, 90f, 0f);
		Engine.Run(1f);
		Assert.Empty(a.log);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LastCheckpointEndsTheGameOnceWithOrWithoutMonitor(bool monitor)
	{
		// Both checkpoints sit at z 0 with a 1 s time, so the parked car completes them back to
		// back within 3 s. This leaves index 2, one end-game animation and one EndGameMenu
		// opening, with or without GameFinishMonitor.
		Scene(monitor);
		int opened = 0;
		Add<MenuManager>().MenuOpen += m => opened += m.name == "EndGameMenu" ? 1 : 0;
		Add<MenuWindow>("EndGameMenu");
		Cp<A>(0, 0f, (cp, x) => cp.checkpointTime = 1f);
		Cp<A>(1, 0f, (cp, x) => cp.checkpointTime = 1f);
		Engine.Run(3f);
		Assert.Equal(2, WaypointManager.Instance.ActiveWaypointIndex);
		Assert.Equal(1, ended);
		Assert.Equal(1, opened);
		// After Restart, a direct PlayEndGameAnimation call still raises the event, which takes
		// the count to 2.
		game.Restart();
		game.PlayEndGameAnimation();
		Assert.Equal(2, ended);
	}

	[Fact]
	public void AfterRewindPassedCheckpointsStayFinishedAndTheActiveOneResets()
	{
		Scene();
		// Checkpoint 0 completes after 1 s; the car is then moved onto checkpoint 1 at z 10 and
		// held there for about half of its 20 s time.
		A a0 = Cp<A>(0, 0f, (cp, x) => cp.checkpointTime = 1f);
		A a1 = Cp<A>(1, 10f);
		Engine.Run(1.5f);
		Assert.Equal(1, WaypointManager.Instance.ActiveWaypointIndex);
		car.transform.position = new Vector3(0f, 0f, 10f);
		Engine.Run(10f);
		Assert.InRange(a1.progress, 0.4f, 0.6f);

		// Rewinding one second and leaving bullet time with throttle keeps the completed
		// checkpoint at progress 1 with a final UpdateValues. The active checkpoint instead gets
		// FinishAnimation(true), progress 0 and a full 20 s again.
		GameStateRecorder.Instance.StartRewind();
		GameStateRecorder.Instance.SetTime(game.ElapsedTime - 1f);
		GameStateRecorder.Instance.StopRewind(GameStateRecorder.StopRewindMethod.BulletTime);
		PlayerInput.Instance.Throttle = 1f;
		Engine.Step();
		Assert.Equal("U", a0.log[a0.log.Count - 1]);
		Assert.Equal(1f, a0.progress);
		Assert.Equal("FTrue", a1.log[a1.log.Count - 1]);
		Assert.Equal(0f, a1.progress);
		Assert.Equal(20f, a1.customCheckpoint.checkpointTimeLeft);
		Engine.Run(0.2f);
		// The reset checkpoint starts its animation a second time, so "S20" appears twice.
		Assert.Equal(2, a1.log.FindAll(s => s == "S20").Count);
	}

	[Fact]
	public void IgnoredCheckpointTimeRunsLongUntilFinishedAndResetsTo20()
	{
		Scene();
		// With ignoreCheckpointTime the time becomes 120 and the checkpoint is still active after
		// 25 s. After a rewind with the car moved away, the time drops back to 20.
		A a = Cp<A>(0, 0f, (cp, x) => cp.ignoreCheckpointTime = true);
		CustomCheckpoint cp = a.GetComponent<CustomCheckpoint>();
		Engine.Run(25f);
		Assert.Equal(0, WaypointManager.Instance.ActiveWaypointIndex);
		Assert.Equal(120f, cp.checkpointTime);
		Assert.Equal("S120", a.log[0]);

		GameStateRecorder.Instance.StartRewind();
		GameStateRecorder.Instance.StopRewind(GameStateRecorder.StopRewindMethod.BulletTime);
		car.transform.position = new Vector3(0f, 0f, 30f);
		PlayerInput.Instance.Throttle = 1f;
		Engine.Step();
		Assert.Equal(20f, cp.checkpointTime);

		// Forcing completion advances the waypoint whatever time remains.
		cp.FinishCheckpoint();
		Engine.Step();
		Assert.Equal(1, WaypointManager.Instance.ActiveWaypointIndex);
	}

	[Fact]
	public void SavedTransformsAndCameraFlagLoadBackAndAMissingEntryKeepsTheScene()
	{
		Scene();
		CustomCheckpoint saved = null;
		Transform[] from = Parts(2f), to = Parts(3f);
		// The first checkpoint's saved parameters hold its transforms and invertCameraRotation;
		// they are handed to the second checkpoint as elementParameters before activation.
		Cp<A>(0, 0f, (cp, x) => { saved = cp; SceneData.Set(cp, "transformsToSave", from); SceneData.Set(cp, "invertCameraRotation", true); });
		var data = saved.SaveElementParameters();
		// Without the transformToSave1 entry, to[1] keeps its own position (3, 0, 0), while to[0]
		// takes the saved position, yaw and scale of 2.
		data.Remove("transformToSave1");
		A b = Cp<A>(1, 10f, (cp, x) => { cp.elementParameters = data; SceneData.Set(cp, "transformsToSave", to); });
		Engine.Step();
		Assert.Equal(new Vector3(2f, 0f, 0f), to[0].localPosition);
		Assert.Equal(2f, to[0].localEulerAngles.y, 3);
		Assert.Equal(Vector3.one * 2f, to[0].localScale);
		Assert.Equal(new Vector3(3f, 0f, 0f), to[1].localPosition);
		Assert.Equal(true, b.customCheckpoint.SaveElementParameters()["invertCameraRotation"]);
	}

	/// <summary>
	/// Matches the current state of animator layer 0 by name.
	/// </summary>
	static bool Is(Animator a, string state) => a.GetCurrentAnimatorStateInfo(0).IsName(state);

	[Fact]
	public void PizzaWalkerWalksThrowsTheBoxAndCompletesItsCheckpoint()
	{
		Scene();
		// The walker starts at x 3 with the target 6 along z. The test expects Wait, then Walk at
		// speed 1.36 with the arrow hidden, reaching z 3 facing +z after about 2.1 s, then Throw,
		// with the box appearing 0.4 s later.
		Animator walker = new GameObject("Walker").AddComponent<Animator>();
		walker.transform.position = new Vector3(3f, 0f, 0f);
		GameObject box = new GameObject("Box");
		Transform target = new GameObject("Target").transform;
		target.position = new Vector3(3f, 0f, 6f);
		var p = Cp<CustomCheckpointAnimation_Pizza>(0, 0f, (cp, x) =>
		{
			cp.ignoreCheckpointTime = true;
			SceneData.Set(x, "pizzaAnim", walker);
			SceneData.Set(x, "pizzaBox", box);
			SceneData.Set(x, "target", target);
		});
		Engine.Run(0.05f);
		Assert.True(Is(walker, "Wait") && !box.activeSelf && arrow.activeSelf);
		Engine.Run(0.05f);
		Assert.True(Is(walker, "Walk") && !arrow.activeSelf);
		Assert.Equal(1.36f, walker.speed, 3);
		Engine.Run(2f);
		Assert.Equal(3f, walker.transform.position.z, 1);
		Assert.InRange(Vector3.Angle(walker.transform.forward, Vector3.forward), 0f, 5f);
		Engine.Run(2.1f);
		Assert.True(Is(walker, "Throw") && !box.activeSelf);
		Engine.Run(0.4f);
		Assert.True(box.activeSelf);
		Engine.Run(1.4f);
		// The checkpoint advances between 6.0 s and 6.2 s; afterwards the walker faces the origin
		// and idles with the pizza, and the arrow shows again.
		Assert.Equal(0, WaypointManager.Instance.ActiveWaypointIndex);
		Engine.Run(0.2f);
		Assert.Equal(1, WaypointManager.Instance.ActiveWaypointIndex);
		Assert.Equal(1f, p.customCheckpoint._progress);
		Assert.Equal(1f, p.progress);
		Assert.InRange(Vector3.Angle(walker.transform.forward, -walker.transform.position), 0f, 5f);
		Assert.True(Is(walker, "idleWithPizza") && box.activeSelf && arrow.activeSelf);

		// Resetting returns the walker to its start in Wait with the box hidden, and the
		// checkpoint time then reads 20 despite ignoreCheckpointTime.
		p.customCheckpoint.ResetObjectState();
		Assert.Equal(new Vector3(3f, 0f, 0f), walker.transform.position);
		Assert.True(Is(walker, "Wait") && !box.activeSelf);
		Engine.Run(2f);
		Assert.Equal(20f, p.customCheckpoint.checkpointTime);
	}

	[Fact]
	public void DeliveryVehicleAnimationShowsPlaysThereAndBackThenHides()
	{
		Scene();
		// With a 1 s checkpoint the box stays hidden at 0.5 s, shows at 1.1 s and hides again by
		// 2.1 s. The two AnimationFinished positions show a run to end (up × 2) followed by a run
		// back to start (up).
		var v = car.gameObject.AddComponent<CustomCheckpointVehicleAnimation_Pizza>();
		v.visable = new GameObject("Box");
		v.anim = v.visable.AddComponent<GameObjectAnimation>();
		v.anim.start = Vector3.up;
		v.anim.end = Vector3.up * 2f;
		v.anim.duration = 0.5f;
		var ends = new List<Vector3>();
		v.anim.AnimationFinished += g => ends.Add(g.transform.localPosition);
		Cp<A>(0, 0f, (cp, x) => cp.checkpointTime = 1f);
		Engine.Run(0.5f);
		Assert.False(v.visable.activeSelf);
		Engine.Run(0.6f);
		Assert.True(v.visable.activeSelf);
		Engine.Run(1f);
		Assert.False(v.visable.activeSelf);
		Assert.Equal(new[] { Vector3.up * 2f, Vector3.up }, ends);
	}

	[Fact]
	public void ExcavatorDigsThroughTheCheckpointAndIdlesWhenDone()
	{
		Scene();
		var ex = car.gameObject.AddComponent<CheckpointVehicleAnimation_Excavator>();
		ex.excavatorAnimator = car.gameObject.AddComponent<Animator>();
		ex.digSpeed = 2f;
		// The animator is expected in Dig at speed 3 while the 1.5 s checkpoint runs, and in Idle
		// once the checkpoint is done.
		Cp<A>(0, 0f, (cp, x) => cp.checkpointTime = 1.5f);
		Engine.Run(0.2f);
		Assert.True(Is(ex.excavatorAnimator, "Dig"));
		Assert.Equal(3f, ex.excavatorAnimator.speed);
		Engine.Run(1.5f);
		Assert.True(Is(ex.excavatorAnimator, "Idle"));
		// StopPlayback does nothing on the stand-in: this only runs the GameRestart handler.
		game.Restart();
	}
}
