/*
 * xUnit tests that drive the simulated engine frame by frame and check the camera code:
 * follow-camera placement, limits, look-ahead and animations, the height offset, view toggling
 * through a button, see-through materials from camera rays, and changes made to a car body and its
 * wheels. Each test builds its scene with SceneTest helpers, sets fields or inputs, advances with
 * Engine.Step or Engine.Run, then asserts positions, angles or fields. Vectors are compared by
 * Near with a 0.01 tolerance, and scalars by xUnit precision digits.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.IntroCameraAnimation;
using P = ParkingGame.Cameras.RelativeCameraPosition;
using T = ParkingGame.Cameras.CameraType;

public class CameraTests : SceneTest
{
	const T S = T.Standard, C = T.Cabin;

	/// <summary>
	/// The failure message prints both vectors through the stub's two-decimal ToString, so two
	/// values may look equal in the message and still differ.
	/// </summary>
	static void Near(Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) < 0.01f, $"{e} != {a}");

	/// <summary>
	/// Runs n single frames; an n of zero or less runs none.
	/// </summary>
	static void Frames(int n) { while (n-- > 0) Engine.Step(); }

	/// <summary>
	/// Aims the car camera at the first active Vehicle in creation order, and hands out the
	/// GameManager for tests that pause the level or add trailers.
	/// </summary>
	static CarCameras Rig(out GameManager g)
	{
		g = Level();
		var c = CarRig();
		c.target = Object.FindObjectOfType<Vehicle>().transform;
		return c;
	}

	/// <summary>
	/// The car is turned to Euler(20, 90, 0). Row one expects yaw 100, the car's 90 plus yawAngle
	/// 10, with pitch 30 alone. Row two expects pitch 50, pitchAngle 30 plus the car's 20, with the
	/// car's yaw of 90.
	/// </summary>
	[Theory]
	[InlineData(CarCameras.CameraMode.WorldRelative, 10f, 30f, 100f)]
	[InlineData(CarCameras.CameraMode.TargetRelative, 0f, 50f, 90f)]
	public void FollowCamSettlesBehindTarget(CarCameras.CameraMode mode, float yaw, float ex, float ey)
	{
		var c = Rig(out _);
		Transform car = c.target;
		car.position = new Vector3(3, 0, 4);
		car.rotation = Quaternion.Euler(20, 90, 0);
		c.cameraMode = mode; c.yawAngle = yaw; c.pitchAngle = 30;
		bool? grow = null;
		c.DistanceChanged += a => grow = a;
		Engine.Run(5);
		Assert.Same(c, CameraSettingsManager.Instance.CarCamera);
		Vector3 f = Quaternion.Euler(ex, ey, 0) * Vector3.forward;
		Near(f, c.transform.forward);
		// The camera is expected to sit 10 units back along its own forward from the car at (3, 0,
		// 4).
		Near(car.position - f * 10, c.transform.position);
		Assert.Equal(45, c.camera.fieldOfView, 2);
		// Assert.True on a bool? fails on null, so this also checks that the handler ran.
		c.OnDistanceChanged(true);
		Assert.True(grow);
	}

	/// <summary>
	/// Row one expects pitch 95 cut to 90, distance 200 cut to 100 and a 60° view at speed 20. Row
	/// two, on the bonnet view, expects pitch -10 raised to -2, distance 1 raised to 5 and 55°. Row
	/// three expects pitch 370 wrapped to 10, distance 50 kept and 51° at speed 5.
	/// </summary>
	[Theory]
	[InlineData(95f, 200f, 20f, false, 90f, 100f, 60f)]
	[InlineData(-10f, 1f, 0f, true, -2f, 5f, 55f)]
	[InlineData(370f, 50f, 5f, false, 10f, 50f, 51f)]
	public void PitchDistanceAndFovKeptInLimits(float pitch, float dist, float v, bool bonnet, float ep, float ed, float ef)
	{
		var c = Rig(out _);
		if (bonnet) CameraSettingsManager.Instance.SetCameraPosition(P.Bonnet);
		c.pitchAngle = pitch; c.distance = dist;
		c.target.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, v);
		Engine.Run(5);
		Assert.Equal(ep, c.pitchAngle, 3);
		Assert.Equal(ed, c.distance, 3);
		Assert.Equal(ef, c.camera.fieldOfView, 2);
	}

	/// <summary>
	/// The car faces +x. At pitch 85, velocity 4 along x gives an offset of 8 and -10 gives -12.
	/// Reversing at -4 with a trailer whose first link faces 180° gives (0, 0, -8), along that
	/// link. At pitch 80 no offset is expected.
	/// </summary>
	[Theory]
	[InlineData(85f, 4f, false, 8f, 0f)]
	[InlineData(85f, -10f, false, -12f, 0f)]
	[InlineData(85f, -4f, true, 0f, -8f)]
	[InlineData(80f, 4f, false, 0f, 0f)]
	public void LookAheadAlongFacingAbovePitch80(float pitch, float v, bool trailer, float ex, float ez)
	{
		var c = Rig(out GameManager g);
		c.target.rotation = Quaternion.Euler(0, 90, 0);
		c.target.GetComponent<Rigidbody>().velocity = new Vector3(v, 0, 0);
		if (trailer)
		{
			var first = new GameObject().transform;
			first.rotation = Quaternion.Euler(0, 180, 0);
			// Only the first trailer is rotated; the second keeps the identity rotation.
			g.Trailers = new[] { first, new GameObject().transform };
		}
		c.pitchAngle = pitch;
		Engine.Step();
		Near(new Vector3(ex, 0, ez), c.targetOffset);
	}

	/// <summary>
	/// Without Level or a Vehicle, a bare target at the origin still gets the camera 10 units
	/// behind along -z, with the resting 45° view.
	/// </summary>
	[Fact]
	public void FollowsATargetWithNoVehicle()
	{
		Add<GameManager>();
		var c = CarRig();
		c.target = new GameObject("Target").transform;
		Engine.Run(5);
		Near(Vector3.back * 10, c.transform.position);
		Assert.Equal(45, c.camera.fieldOfView, 2);
	}

	[Fact]
	public void InPlaceAtOnceDistanceJumpsAndPausedMovesOnRealTime()
	{
		var c = Rig(out GameManager g);
		Engine.Step();
		c.pitchAngle = 40; c.distance = 20;
		// Placement is expected within this call, with no frame run: 20 units back along the
		// pitch-40 forward from the car at the origin.
		c.SetInPlaceImmediately();
		Vector3 f = Quaternion.Euler(40, 0, 0) * Vector3.forward;
		Near(f, c.transform.forward);
		Near(-f * 20, c.transform.position);
		// Unlike setting the field, SetDistance must take effect in a single frame.
		c.SetDistance(8);
		Engine.Step();
		Near(-f * 8, c.transform.position);
		// While the level is paused, the yaw change to 90 must still be followed within three
		// frames.
		g.PauseLevel(true);
		c.yawAngle = 90;
		Engine.Run(3);
		Near(Quaternion.Euler(40, 90, 0) * Vector3.back * 8, c.transform.position);
	}

	[Fact]
	public void LookAtThenLookFromAfterCutShortLookFrom()
	{
		var c = Rig(out _);
		Engine.Run(3);
		int done = 0;
		c.LookAtAnimationFinished += () => done++;
		Transform cam = c.camera.transform;
		c.StartLookFromAnimation();
		Engine.Step();
		Vector3 p = c.transform.position + new Vector3(10, 0, 0);
		// The look-from has run one frame when the look-at cuts in. The finished event must fire
		// once, with the child camera within 2° of a point 10 units to the side.
		c.StartLookAtAnimation(p, 2f);
		Engine.Run(3);
		Assert.Equal(1, done);
		Assert.True(Vector3.Angle(p - c.transform.position, cam.forward) < 2);
		// Finishing look-from also raises LookAtAnimationFinished, which takes done to 2, and the
		// child camera must realign with the rig.
		c.StartLookFromAnimation();
		Engine.Run(1);
		Assert.Equal(2, done);
		Near(c.transform.forward, cam.forward);
	}

	[Fact]
	public void OffsetHoldsHeightFromStartUntilEndAnimation()
	{
		GameManager g = Level();
		// While the GameManager is disabled, the set height of 2 must stay untouched.
		g.enabled = false;
		Transform t = Add<CarCameraOffset>().transform;
		t.position = new Vector3(1, 2, 3);
		Engine.Step();
		Assert.Equal(2, t.position.y);
		g.enabled = true;
		Engine.Step();
		// The position is reset after the enabling frame, so the next frame's change is measured
		// from height 2. The expected result is 2 plus 3, which gives 5.
		t.position = new Vector3(1, 2, 3);
		Engine.Step();
		Near(new Vector3(1, 5, 3), t.position);
		// After PlayEndGameAnimation the offset is no longer added.
		g.PlayEndGameAnimation();
		t.position = new Vector3(1, 2, 3);
		Engine.Step();
		Assert.Equal(2, t.position.y);
	}

	/// <summary>
	/// With no arguments, the view list is empty.
	/// </summary>
	static ToggleView Toggle(params (T, P)[] v)
	{
		Rig(out _);
		Add<CameraFreeMove>();
		var t = Add<ToggleView>();
		t.views = v.Select(x => new ToggleView.ViewType(x.Item1, x.Item2)).ToList();
		return t;
	}

	static CameraSettingsManager M => CameraSettingsManager.Instance;

	/// <summary>
	/// The first frame applies Left with yaw 90 and raises no OnToggled. The three presses then log
	/// Front, Bonnet and Left again, each as type and current position.
	/// </summary>
	[Fact]
	public void PressesCycleViewsAndWrap()
	{
		var t = Toggle((S, P.Left), (S, P.Front), (C, P.Bonnet));
		var got = new List<string>();
		t.OnToggled += x => got.Add(x + " " + M.CurrentCameraPosition);
		Engine.Step();
		Assert.Equal(P.Left, M.CurrentCameraPosition);
		Assert.Equal(90, M.CarCamera.yawAngle);
		for (int i = 0; i < 3; i++) t.GetComponent<Button>().Press();
		Assert.Equal(new[] { "Standard Front", "Cabin Bonnet", "Standard Left" }, got);
	}

	/// <summary>
	/// Without an intro component, the first view, Left, is applied on the first frame. The
	/// position is expected to be Back only when ShouldShowIntro and EnableIntroCameraAnim are both
	/// true.
	/// </summary>
	[Theory]
	[InlineData(false, false, false, P.Left)]
	[InlineData(true, true, true, P.Back)]
	[InlineData(true, true, false, P.Left)]
	[InlineData(true, false, true, P.Left)]
	public void FirstViewPositionedOnlyWithoutIntro(bool intro, bool show, bool enable, P expected)
	{
		Toggle((S, P.Left), (S, P.Front));
		if (intro) Add<IntroCameraAnimations>().ShouldShowIntro = show;
		Settings.GameSettings.Instance.loadedLevelSettings.EnableIntroCameraAnim = enable;
		Engine.Step();
		Assert.Equal(expected, M.CurrentCameraPosition);
	}

	/// <summary>
	/// The drag switches the position to Free. For a Standard first view, the next press is
	/// expected to keep Bonnet at yaw 0. For a Cabin first view, it moves on to Front at yaw 180.
	/// The following press advances once more.
	/// </summary>
	[Theory]
	[InlineData(S, P.Bonnet)]
	[InlineData(C, P.Front)]
	public void FirstPressAfterFreeMoveStaysUnlessCabin(T first, P expected)
	{
		var t = Toggle((first, P.Bonnet), (S, P.Front));
		Engine.Step();
		CameraFreeMove.Instance.Drag(new Vector2(30, 5));
		Assert.Equal(P.Free, M.CurrentCameraPosition);
		t.GetComponent<Button>().Press();
		Assert.Equal(expected, M.CurrentCameraPosition);
		Assert.Equal(expected == P.Front ? 180 : 0, M.CarCamera.yawAngle);
		t.GetComponent<Button>().Press();
		Assert.Equal(expected == P.Front ? P.Bonnet : P.Front, M.CurrentCameraPosition);
	}

	/// <summary>
	/// Left appears twice. ChangeCamera must select the later entry, at index 2, because the next
	/// press wraps to Back at index 0. The count of 2 is one for ChangeCamera and one for the
	/// press.
	/// </summary>
	[Fact]
	public void ChangeCameraPicksLastViewWithPosition()
	{
		var t = Toggle((S, P.Back), (S, P.Left), (S, P.Left));
		int raised = 0;
		t.OnToggled += x => raised++;
		Engine.Step();
		t.ChangeCamera(S, P.Left);
		Assert.Equal(P.Left, M.CurrentCameraPosition);
		t.GetComponent<Button>().Press();
		Assert.Equal(P.Back, M.CurrentCameraPosition);
		Assert.Equal(2, raised);
	}

	[Fact]
	public void PressWithNoViewsDoesNothing()
	{
		var t = Toggle();
		int raised = 0;
		t.OnToggled += x => raised++;
		t.GetComponent<Button>().Press();
		Assert.Equal(0, raised);
	}

	/// <summary>
	/// A unit box at (0, 0, z), on layer 8 unless told otherwise, with two distinct materials so
	/// each slot can be checked.
	/// </summary>
	static Renderer Box(float z, int layer = 8)
	{
		var go = new GameObject { layer = layer };
		go.transform.position = new Vector3(0, 0, z);
		go.AddComponent<BoxCollider>();
		var r = go.AddComponent<Renderer>();
		r.sharedMaterials = new[] { Mat(), Mat() };
		return r;
	}

	static Material Mat() => new Material(Shader.Find("Standard"));

	/// <summary>
	/// Only layer 8 is cast against. Each eye transform gets one RaycastHitObject.
	/// </summary>
	static CameraRaycast Rays(params Transform[] t)
	{
		var c = Add<CameraRaycast>();
		c.checkRate = 2; c.checkLayers = 1 << 8; c.mainMat = Mat();
		c.raycastHitObjects = t.Select(x => new RaycastHitObject { trans = x }).ToArray();
		return c;
	}

	[Fact]
	public void RayMakesFirstHitSeeThroughAndGivesItBack()
	{
		var eye = new GameObject().transform;
		var c = Rays(eye);
		Renderer a = Box(5), b = Box(-5);
		Box(3, 9); // nearer, but not on checkLayers
		// sharedMaterials returns copies, so ownA and ownB are snapshots, and Assert.Equal
		// compares the arrays element by element.
		Material[] ownA = a.sharedMaterials, ownB = b.sharedMaterials, see = { c.mainMat, c.mainMat };
		// The eye is at the origin facing +z. The layer-9 box at 3 is masked out, so the box at 5
		// is the hit. Its swap is expected on the third frame, not the first two.
		Frames(2);
		Assert.Equal(ownA, a.sharedMaterials);
		Engine.Step();
		Assert.Equal(see, a.sharedMaterials);
		eye.rotation = Quaternion.Euler(0, 180, 0);
		Frames(3);
		Assert.Equal(ownA, a.sharedMaterials);
		Assert.Equal(see, b.sharedMaterials);
		// B's near face is now 9.5 away, since its half size is 0.5. B is expected to get its own
		// materials back, so that distance counts as out of reach.
		b.transform.position = new Vector3(0, 0, -10);
		Frames(3);
		Assert.Equal(ownB, b.sharedMaterials);
	}

	[Fact]
	public void TwoRaysNeverTakeTheSameObject()
	{
		Transform e1 = new GameObject().transform, e2 = new GameObject().transform;
		// The 0.2 offset stays inside the unit width of box A, so both rays hit A before turning
		// away.
		e2.position = new Vector3(0.2f, 0, 0);
		Rays(e1, e2);
		Renderer a = Box(5);
		Material[] own = a.sharedMaterials;
		Frames(3);
		e1.rotation = e2.rotation = Quaternion.Euler(0, 180, 0);
		Frames(3);
		Assert.Equal(own, a.sharedMaterials);
	}

	/// <summary>
	/// A 1000 kg body with tensor (2, 3, 4) moving at (5, 0, 5), with all four wheels down. Axles
	/// and CarController are fetched without being added, so adding CarDriftHelper must bring them.
	/// </summary>
	static Rigidbody Drift(out Axles ax, bool drift = false)
	{
		var go = new GameObject("Car");
		var body = go.AddComponent<Rigidbody>();
		body.mass = 1000; body.inertiaTensor = new Vector3(2, 3, 4); body.velocity = new Vector3(5, 0, 5);
		go.AddComponent<CarDriftHelper>();
		var w = new Wheel[4];
		for (int i = 0; i < 4; i++) (w[i] = new GameObject().AddComponent<Wheel>()).onGround = true;
		ax = go.GetComponent<Axles>();
		ax.frontAxle.wheels = new[] { w[0], w[1] };
		ax.rearAxle.wheels = new[] { w[2], w[3] };
		go.GetComponent<CarController>().isInDrift = drift;
		return body;
	}

	/// <summary>
	/// The car faces +z, so velocity (5, 0, 5) is 45° off and s = 45/70 ≈ 0.643. The tensor is
	/// expected 7 times larger. Rear forward grip is expected at 1 - 0.1·0.357² ≈ 0.987, plus 0.1
	/// when not drifting, with the front unchanged. After the next frame, x velocity is expected at
	/// 5 - 10·0.413/60 ≈ 4.931.
	/// </summary>
	[Theory]
	[InlineData(true, 0f)]
	[InlineData(false, 0.1f)]
	public void SlideIsPushedBackAndRearGripLowered(bool drift, float add)
	{
		var body = Drift(out Axles ax, drift);
		Engine.Step();
		Near(new Vector3(14, 21, 28), body.inertiaTensor);
		float s = 45 / 70f;
		Assert.Equal(1 - 0.1f * (1 - s) * (1 - s) + add, ax.rearAxle.wheels[1].forwardGripFactor, 4);
		Assert.Equal(1 + add, ax.rearAxle.wheels[1].sidewaysGripFactor, 4);
		Assert.Equal(1, ax.frontAxle.wheels[0].forwardGripFactor);
		Engine.Step();
		Assert.Equal(5 - 10 * s * s / 60, body.velocity.x, 3);
		Assert.True(body.angularVelocity.y > 0);
	}

	/// <summary>
	/// After the first frame scales the tensor, three wheels down (row one) or reversing at z = -5
	/// (row two) must restore (2, 3, 4).
	/// </summary>
	[Theory]
	[InlineData(false, 5f)]
	[InlineData(true, -5f)]
	public void BaseTensorBackWithThreeWheelsOrReversing(bool fourDown, float vz)
	{
		var body = Drift(out Axles ax);
		Engine.Step();
		body.velocity = new Vector3(5, 0, vz);
		ax.rearAxle.wheels[1].onGround = fourDown;
		Engine.Step();
		Near(new Vector3(2, 3, 4), body.inertiaTensor);
	}
}
