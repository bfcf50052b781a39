/*
 * Orbit-style follow camera: LateUpdate eases a tracked point, the field of view, the rotation and
 * the distance, then places this rig currentDistance back from that point along the eased
 * rotation. Update sets targetOffset from the vehicle's speed while the pitch is steep. Timing
 * falls back to real time while Time.timeScale is 0. Two coroutines turn the child camera toward a
 * crash point and back, and each one raises LookAtAnimationFinished when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using ParkingGame.Gameplay.Controllers;
using ParkingGame.Gameplay.Controllers.ScoreControllers;
using ParkingGame.Gameplay.Controllers.MoneyControllers;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;

public class CarCameras : MonoBehaviour
{
	/// <summary>
	/// WorldRelative takes only the target's yaw and roll; TargetRelative turns about the target's
	/// own up and right axes.
	/// </summary>
	public enum CameraMode
	{
		WorldRelative = 0,
		TargetRelative = 1,
	}

	public CameraMode cameraMode;
	public Transform target;
	public float yawAngle;				
	public float pitchAngle;			

	public Vector3 targetOffset;
	/// <summary>
	/// Lifts the tracked point off the target's pivot along the target's right (x) and forward (z)
	/// axes and world up (y); zero tracks the pivot itself.
	/// </summary>
	public Vector3 targetOffset_2;

	[HideInInspector]
	public Camera camera;

	public float distance = 10.0f;
	public float rotationDampening = 4.0f;
	public float targetPositionDampening = 5.0f;
	public float distanceDamping = 5.0f;


	public float pitchAngleMin = -2.0f;
	public float pitchAngleMax = 90.0f;
	public float distanceMin = 5.0f;
	public float distanceMax = 100.0f;
	private float offsetEnabledPitch = 80;

	private float offsetDistance = 12f;

	[SerializeField]
	private float distanceChangeMulti = 1.2f;

	[SerializeField]
	private float distanceChangeDefault = 45;	

	[SerializeField]
	private float distanceChangeSpeed = 3f;

	private Vector3 targetPosition;
	private float currentDistance;
	private float deltaTime;
	/// <summary>
	/// Real-time stamp taken at the end of each LateUpdate, so a paused frame can measure how much
	/// real time has passed.
	/// </summary>
	private float previosTime;

	private Vector3 lastTargetPosition;

	#region Hidden vars
	[HideInInspector]
	public Transform myTransform;
	[HideInInspector]
	public Transform mtarget;
	#endregion

	void Awake()
	{
		camera = GetComponentInChildren<Camera>();
		// Registering in Awake lets the manager hold this camera before any Start runs.
		CameraSettingsManager.Instance.RegisterCarCam(this);
	}

	public virtual void Start()
	{
		myTransform = this.transform;
		mtarget = target;
	}



	public virtual void Update()
	{
		// Only past pitch 80 is targetOffset set, to 2 × velocity capped at ±12 units (velocity 3
		// gives 6). The sign is flipped between the two driving-direction branches.
		if (GameManager.Instance.Vehicle != null && pitchAngle > offsetEnabledPitch)
		{
			if (GameManager.Instance.Vehicle.DrivingDirection > 0)
			{
				if (GameManager.Instance.Trailers == null)
				{
					vectorForward = GameManager.Instance.Vehicle.transform.forward;
				}
				else
				{
					// With trailers, the last array element's forward direction is used.
					vectorForward = GameManager.Instance.Trailers[GameManager.Instance.Trailers.Length - 1].transform.forward;
				}

				targetOffset = vectorForward *
					Mathf.Clamp(-2 * GameManager.Instance.Vehicle.Velocity, -offsetDistance, offsetDistance);
			}
			else
			{
				targetOffset = GameManager.Instance.Vehicle.transform.forward *
					Mathf.Clamp(2 * GameManager.Instance.Vehicle.Velocity, -offsetDistance, offsetDistance);
			}
		}
		else
		{
			if (targetOffset != Vector3.zero) targetOffset = Vector3.zero;
		}
	}

	public virtual void LateUpdate()
	{
		if (target)
		{

			// While paused, deltaTime is the real time since the last LateUpdate, so rotation and
			// distance keep easing. The point snaps to the target only when targetOffset_2 is
			// zero; otherwise it holds.
			if (Time.timeScale == 0f)
			{

				deltaTime = Time.realtimeSinceStartup - previosTime;
				if (targetOffset_2 == Vector3.zero)
				{
					targetPosition = target.position;
				}
			}
			else
			{

				deltaTime = Time.deltaTime;
				if (targetOffset_2 != Vector3.zero)
				{
					targetPosition = SmoothApproach(targetPosition, lastTargetPosition, target.position + target.forward * targetOffset_2.z + target.right * targetOffset_2.x + Vector3.up * targetOffset_2.y, targetPositionDampening);
				}
				else
				{
					targetPosition = SmoothApproach(targetPosition, lastTargetPosition, target.position, targetPositionDampening);
				}
			}
			if (CameraSettingsManager.Instance.CurrentCameraPosition != RelativeCameraPosition.Bonnet)
			{
				// Field of view is 45 + velocity × 1.2, clamped to 40..60, so velocity 10 gives
				// 57; with no vehicle the velocity counts as 0. Time.deltaTime makes it hold still
				// while paused.
				camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, Mathf.Clamp(distanceChangeDefault + (GameManager.Instance.Vehicle != null ? GameManager.Instance.Vehicle.Velocity : 0f) * distanceChangeMulti, 40, 60), Time.deltaTime * distanceChangeSpeed);
			}
			else
			{
				// The Bonnet view eases toward a fixed 55 instead.
				camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 55, Time.deltaTime * distanceChangeSpeed);
			}


			distance = Mathf.Clamp(distance, distanceMin, distanceMax);
			pitchAngle = ClampAngle(pitchAngle, pitchAngleMin, pitchAngleMax);
			// A factor of 1 − e^(−k·dt) does not depend on frame rate: with k = 4 and dt = 0.25 it
			// closes 1 − e^−1 ≈ 63% of the gap.
			Quaternion rotation = Quaternion.Lerp(myTransform.rotation, GetTargetRotation(), 1f - Mathf.Exp(-rotationDampening * deltaTime));
			currentDistance = Mathf.Lerp(currentDistance, distance, 1f - Mathf.Exp(-distanceDamping * deltaTime));
			Vector3 cameraOffsetDir = new Vector3(0f, 0f, -currentDistance);
			Vector3 newCameraPosition = rotation * cameraOffsetDir + targetPosition;
			myTransform.rotation = rotation;
			myTransform.position = newCameraPosition;
			// Stores the raw target position, not the offset point, as the past target for the
			// next SmoothApproach.
			lastTargetPosition = target.position;
		}
		// Updated even without a target, so the paused delta stays one frame long.
		previosTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Follows a moving target with an exponential lag: t = dt·speed and v is the target's
	/// displacement divided by t. When the target is still, v is 0, so the gap shrinks by e^−t;
	/// with dt 0.02 and speed 5, t is 0.1 and the gap is scaled by about 0.905. When deltaTime is
	/// zero the old position is returned.
	/// </summary>
	Vector3 SmoothApproach(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed)
	{
		if (Time.deltaTime > 0f)
		{
			float t = Time.deltaTime * speed;
			Vector3 v = (targetPosition - pastTargetPosition) / t;
			Vector3 f = pastPosition - pastTargetPosition + v;
			return targetPosition - v + f * Mathf.Exp(-t);
		}
		return pastPosition;
	}

	/// <summary>
	/// Setting both values skips the distance easing; LateUpdate still clamps to
	/// distanceMin..distanceMax.
	/// </summary>
	public void SetDistance(float distance)
	{
		this.distance = distance;
		this.currentDistance = distance;
	}
	private Quaternion rotation;
	private Vector3 vectorForward;

	/// <summary>
	/// WorldRelative uses an absolute pitch, a yaw added to the target's heading and the target's
	/// roll. TargetRelative yaws about target.up and pitches about the yawed right axis. Any other
	/// mode value gives identity.
	/// </summary>
	Quaternion GetTargetRotation()
	{
		switch (cameraMode)
		{
			case CameraMode.WorldRelative:
				return Quaternion.Euler(pitchAngle,
					yawAngle + target.rotation.eulerAngles.y, target.rotation.eulerAngles.z);
			case CameraMode.TargetRelative:
				Quaternion yaw = Quaternion.AngleAxis(yawAngle, target.up);
				Quaternion pitch = Quaternion.AngleAxis(pitchAngle, yaw * target.right) * yaw * target.rotation;
				return pitch;
		}
		return Quaternion.identity;
	}

	/// <summary>
	/// Wraps only once by 360 before clamping, so 370 becomes 10, and −370 becomes −10, which is
	/// then clamped to the minimum.
	/// </summary>
	private static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;

		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>
	/// Snaps the distance, tracked point and rotation, then runs LateUpdate so the rig is placed in
	/// this same frame.
	/// </summary>
	public void SetInPlaceImmediately()
	{
		currentDistance = distance;
		Vector3 position = myTransform.position;

		myTransform.position = position;
		if (targetOffset_2 != Vector3.zero)
		{
			targetPosition = target.position + target.forward * targetOffset_2.z + target.right * targetOffset_2.x + Vector3.up * targetOffset_2.y;
		}
		else
		{
			targetPosition = target.position;
		}

		lastTargetPosition = targetPosition;
		if (target)
		{
			myTransform.rotation = GetTargetRotation();
		}

		LateUpdate();
	}

	public event System.Action LookAtAnimationFinished;

	public void OnCrashAnimationFinished()
	{
		if (LookAtAnimationFinished != null)
			LookAtAnimationFinished();
	}

	/// <summary>
	/// A running look-from is cancelled first, and StopAllCoroutines ends every coroutine on this
	/// component. A call made while a look-at is already running is ignored.
	/// </summary>
	public void StartLookAtAnimation(Vector3 crashPosition, float animationDuration)
	{
		if (isAnimatingLookFrom)
		{
			StopAllCoroutines();
			isAnimatingLookFrom = false;
		} 

		if (!isAnimatingLookAt)
		{
			isAnimatingLookAt = true;		
			StartCoroutine(AnimateLookAt(crashPosition, animationDuration));
		}
	}

	public void StartLookFromAnimation()
	{
		if (isAnimatingLookAt)
		{
			StopAllCoroutines();
			isAnimatingLookAt = false;
		}

		if (!isAnimatingLookFrom)
		{
			isAnimatingLookFrom = true;
			StartCoroutine(AnimateLookFrom());
		}
	}

	private bool isAnimatingLookAt = false;
	private bool isAnimatingLookFrom = false;

	private IEnumerator AnimateLookAt(Vector3 lookAtPosition, float animationDuration)
	{
		var camTransform = camera.transform;

		var startTime = Time.realtimeSinceStartup;
		float elapsed = 0;
		// Aims from the rig's position, not the child camera's.
		Quaternion targetRotation = Quaternion.LookRotation(lookAtPosition - transform.position);
		
		// Ends once the Euler-angle difference has a square magnitude within 0.1 or the real-time
		// duration runs out. The lerp factor grows with elapsed time, so the first frame barely
		// turns.
		while ((targetRotation.eulerAngles - camTransform.rotation.eulerAngles).sqrMagnitude > 0.1f && elapsed < animationDuration)
		{
			camTransform.rotation = Quaternion.Lerp(camTransform.rotation, targetRotation, elapsed * 0.3f);
			yield return null;
			elapsed = Time.realtimeSinceStartup - startTime;
			targetRotation = Quaternion.LookRotation(lookAtPosition - transform.position);	// In case car was moving when crash happened recalculate LookAtPosition
		}
		isAnimatingLookAt = false;
		OnCrashAnimationFinished();
	}

	private IEnumerator AnimateLookFrom()
	{
		var camTransform = camera.transform;

		var startTime = Time.realtimeSinceStartup;
		float elapsed = 0;
		float animationTime = 0.5f;
		Quaternion targetRotation = Quaternion.identity;
		// Turns the child camera's local rotation back to identity over 0.5 s of real time, then
		// sets it exactly.
		Quaternion startRotation = camTransform.localRotation;
		while (elapsed < animationTime)
		{
			camTransform.localRotation = Quaternion.Lerp(startRotation, targetRotation, elapsed / animationTime); 
			yield return null;
			elapsed = Time.realtimeSinceStartup - startTime;
		}
		camTransform.localRotation = Quaternion.identity;

		isAnimatingLookFrom = false;
		OnCrashAnimationFinished();
	}

	/// <summary>
	/// Raised only through OnDistanceChanged, which passes on the caller's flag.
	/// </summary>
	public event Action<bool> DistanceChanged;

	public void OnDistanceChanged(bool allowIncrease)
	{
		if (DistanceChanged != null)
		{
			DistanceChanged.Invoke(allowIncrease);
		}
	}
}
