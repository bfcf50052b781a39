/*
 * Assists drifting by reading the car's slip angle each LateUpdate and acting on the rigidbody and
 * rear wheels. Baseline inertia tensor and wheel grip values are captured in Init, which runs when
 * the CarDynamics.CarFinishedSetup event fires. LateUpdate scales its effects from those
 * baselines. With more than three wheels on the ground and forward motion, it pushes the body
 * sideways at a local offset point, enlarges the inertia tensor and may add yaw torque. In the
 * same conditions, with grip enabled, it rewrites the rear wheels' grip factors. Otherwise it
 * restores the baseline tensor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CarDynamics))]
[RequireComponent(typeof(Axles))]
[RequireComponent(typeof(CarController))]
public class CarDriftHelper : MonoBehaviour
{
	[Tooltip("Optimal angle for calculations")]
	public float optimalAngle = 70f;
	[Tooltip("Intensity of helper")]
	public float intensity = 20f;
	[Tooltip("Position for apply force")]
	public Vector3 forcePosition = new Vector3(0f, -0.5f, -3f);

	[Tooltip("Rigidbody inertia tensor limits")]
	public Vector2 inertiaLimits = new Vector2(0.5f, 6f);
	/// <summary>
	/// Multiplier applied to the squared angle term before the result is clamped to inertiaLimits.
	/// </summary>
	private float temp_inertia = 3f;
	private Vector3 temp_bodyInertiaVec = Vector3.one;
	private float body_inertiaFactor = 2f;
	private Vector3 body_inertiaVec = Vector3.one;

	public bool useInertia = true;
	public bool useGrip = true;
	public bool useStabiliser = true;

	[Tooltip("How's increase grip with speed")]
	public float forwardGripSpeedDefactor = 0.06f;
	public float sidewaysGripSpeedDefactor = 0.01f;
	public float rearGripStickCloseThrottleThreshold = 0.1f;

	private Rigidbody body;
	private CarDynamics carDynamics;
	private Axles axles;
	private CarController carController;

	private float angle, angleGlobal;
	private float x, z;
	private float smooth;
	private float force;

	private float clampedAngleNormalized;
	private float angleFactorOptimal;

	private float temp_FrontForwardGripFactor, temp_RearForwardGripFactor, temp_FrontSidewaysGripFactor, temp_RearSidewaysGripFactor;

	private void Awake()
	{
		body = GetComponent<Rigidbody>();
		carDynamics = GetComponent<CarDynamics>();
		axles = GetComponent<Axles>();
		carController = GetComponent<CarController>();

		// Init waits for the setup event so that the baseline tensor and grip values it reads are
		// final; the handler is removed in OnDestroy.
		CarDynamics.CarFinishedSetup += Init;
	}

	private void OnDestroy()
	{
		CarDynamics.CarFinishedSetup -= Init;
	}

	Coroutine driftCompensationCoroutine;
	int accumSide = 0;
	IEnumerator DriftAccumAligning()
	{
		int lastAngleGlobal = 0;
		while (true)
		{
			if (smooth > 0.8f && z > 0)
			{
				if (lastAngleGlobal != Mathf.Sign(angleGlobal))
				{
					while (angle > 5f)
					{
						carController.throttle = 0.2f;
						yield return new WaitForEndOfFrame();
					}
				}
				
				lastAngleGlobal = (int)Mathf.Sign(angleGlobal);
			}

			yield return new WaitForSeconds(0.25f);
		}
	}

	private void Init()
	{
		temp_bodyInertiaVec = body.inertiaTensor;

		// Each loop overwrites the same field, so the value kept is the last wheel's on that axle.
		foreach (var wheel in axles.frontAxle.wheels)
		{
			temp_FrontForwardGripFactor = wheel.forwardGripFactor;
			temp_FrontSidewaysGripFactor = wheel.sidewaysGripFactor;
		}
		foreach (var wheel in axles.rearAxle.wheels)
		{
			temp_RearForwardGripFactor = wheel.forwardGripFactor;
			temp_RearSidewaysGripFactor = wheel.sidewaysGripFactor;
		}

		Debug.Log("# DriftHelper script initialized");
	}

	private void LateUpdate()
	{
		float maxSpeedKmh = 10f;

		z = Vector3.Dot(transform.forward, body.velocity);
		// Blend factor from forward speed: z = 5 gives 0.5, and any speed of 10 or more gives 1.
		smooth = Mathf.Clamp01(Mathf.Abs(z) / maxSpeedKmh);

		x = Vector3.Dot(transform.right, body.velocity);
		angle = Vector3.Angle(body.velocity, transform.forward);
		// Signed slip angle: positive when the velocity has a rightward component, negative when
		// leftward.
		angleGlobal = Mathf.Sign(x) * angle;

		// Example: angle 35 with optimalAngle 70 and rear sideways grip 1 gives 0.5. The value
		// stays at or below the grip factor.
		clampedAngleNormalized = (Mathf.Clamp01(angle / optimalAngle)) * (temp_RearSidewaysGripFactor);

		float mass = body.mass * 0.01f;
		float throttle = carController.throttle * (1f - Mathf.Clamp01(Mathf.Abs(z) / maxSpeedKmh));

		// With the example's 0.5, smooth 1 and intensity 20: 1000 * 0.25 * 20 = 5000, signed by
		// the slide direction.
		force = 1000f * Mathf.Sign(x) * Mathf.Pow(clampedAngleNormalized, 2f) * intensity * smooth;

		if (axles.NumberOfWheelsOnGround() > 3)
		{
			if (z > 0)
			{
				body.AddForceAtPosition((force) * -transform.right, transform.TransformPoint(forcePosition));

				if (useInertia)
				{
					float velocityFactor = Mathf.Clamp01(body.velocity.magnitude / maxSpeedKmh);

					// The clamp keeps the factor between 1 + 0.5 and 1 + 6 by default, so the
					// tensor is 1.5 to 7 times its baseline.
					body_inertiaFactor = 1f + Mathf.Clamp(Mathf.Pow(clampedAngleNormalized, 2f) * temp_inertia * mass * smooth, inertiaLimits.x, inertiaLimits.y);
					body_inertiaVec = temp_bodyInertiaVec * body_inertiaFactor;
					body.inertiaTensor = body_inertiaVec;
				}

				if (useStabiliser && carController.throttle < 0.1f && carController.handbrakeInput < 0.2f)
				{
					// Only off throttle and with little handbrake; the torque grows with slip
					// angle and its sign follows the slide direction.
					body.AddTorque(transform.up * angle * smooth * Mathf.Sign(x) * 500);
				}
			}
			else
			{
				body_inertiaFactor = 1f;
				body.inertiaTensor = temp_bodyInertiaVec;
			}

			if (useGrip)
			{
				// Below 1 the factor is 1 - clampedAngleNormalized, so small angles cut grip most;
				// at 0.5 it is 0.5.
				angleFactorOptimal = (clampedAngleNormalized < 1f) ? (1f - clampedAngleNormalized) : clampedAngleNormalized;

				float normalizedTemp = angleFactorOptimal / (temp_RearSidewaysGripFactor);

				float tempForwardGrip = temp_RearForwardGripFactor - Mathf.Clamp(Mathf.Abs(z) * forwardGripSpeedDefactor * temp_RearForwardGripFactor, 0f, 0.1f) * angleFactorOptimal * normalizedTemp;
				// The forward grip reduction is capped at 0.1 times the terms after it, and the
				// sideways one at 0.2; the sideways reduction also scales with throttle.
				float tempSidewaysGrip = temp_RearSidewaysGripFactor - Mathf.Clamp(Mathf.Abs(z) * sidewaysGripSpeedDefactor, 0f, 0.2f) * angleFactorOptimal * normalizedTemp * carController.throttle;

				foreach (var wheel in axles.rearAxle.wheels)
				{
					if (!carController.isInDrift)
					{
						// Outside a drift, the threshold value is added to both rear grips.
						wheel.forwardGripFactor = tempForwardGrip + rearGripStickCloseThrottleThreshold;
						wheel.sidewaysGripFactor = tempSidewaysGrip + rearGripStickCloseThrottleThreshold;
                    }
					else {
						wheel.forwardGripFactor = tempForwardGrip;
						wheel.sidewaysGripFactor = tempSidewaysGrip;
                    }
				}
			}
		}
		else
		{
			body_inertiaFactor = 1f;
			body.inertiaTensor = temp_bodyInertiaVec;
		}

	}
}
