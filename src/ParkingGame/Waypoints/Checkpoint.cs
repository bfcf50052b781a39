using System.Collections;
using UnityEngine;
using ParkingGame.Gameplay;

namespace ParkingGame.Waypoints
{
	/// <summary>
	/// A parking place: the vehicle has to stand still inside its finish zone, parked precisely
	/// enough, for checkpointTime seconds while the checkpoint is active; then it is completed.
	/// The zone is centred on this object and lies along its forward axis.
	/// </summary>
	public class Checkpoint : Waypoint
	{
		/// <summary>
		/// Width (x) and length (z) of the finish zone.
		/// </summary>
		public Vector2 finishZoneSize = new Vector2(3f, 6f);

		public float requiredPrecision = 0.7f;

		public float checkpointTime = 20f;

		/// <summary>
		/// The placement frame on the ground, coloured by frameColors[state]: 0 waiting, 1 active.
		/// </summary>
		public exSprite vehiclePlacementFrame;
		public Color[] frameColors = { Color.white, Color.green };

		/// <summary>
		/// The level data of this element: given before Start, written by SaveElementParameters.
		/// A missing key reads null.
		/// </summary>
		public IDictionary elementParameters;

		private bool isActive;
		private float parkedTime;

		public float checkpointTimeLeft
		{
			get
			{
				return checkpointTime - parkedTime;
			}
		}

		/// <summary>
		/// The vehicle is inside the zone; only the active checkpoint has a zone.
		/// </summary>
		public bool IsInFinishZone
		{
			get
			{
				Vehicle vehicle = GameManager.Instance.Vehicle;
				if (vehicle == null || !isActive)
				{
					return false;
				}
				Vector3 local = Quaternion.Inverse(transform.rotation) * (vehicle.transform.position - transform.position);
				return Mathf.Abs(local.x) <= finishZoneSize.x / 2f && Mathf.Abs(local.z) <= finishZoneSize.y / 2f;
			}
		}

		public bool IsInFinishZoneStopped
		{
			get
			{
				return IsInFinishZone && GameManager.Instance.Vehicle.Velocity < 0.1f;
			}
		}

		/// <summary>
		/// 1 with the vehicle on the zone's centre facing along it, falling with the distance from
		/// the centre (0 at the zone's corner) and with the heading (0 facing the other way).
		/// </summary>
		public float ParkingPrecision
		{
			get
			{
				Vehicle vehicle = GameManager.Instance.Vehicle;
				if (vehicle == null)
				{
					return 0f;
				}
				Vector3 offset = vehicle.transform.position - transform.position;
				offset.y = 0f;
				float distanceFactor = Mathf.Clamp01(1f - offset.magnitude / (finishZoneSize.magnitude / 2f));
				float headingFactor = 1f - Vector3.Angle(vehicle.transform.forward, transform.forward) / 180f;
				return distanceFactor * headingFactor;
			}
		}

		protected virtual void Start()
		{
			if (elementParameters != null)
			{
				ElementParametersLoaded();
			}
		}

		protected virtual void OnDestroy()
		{
		}

		void Update()
		{
			if (!isActive)
			{
				return;
			}

			if (IsInFinishZoneStopped && ParkingPrecision >= requiredPrecision)
			{
				parkedTime += Time.deltaTime;
			}

			if (checkpointTimeLeft <= 0f)
			{
				SetActive(0);
				WaypointManager.Instance.WaypointCompleted(this);
			}
		}

		public void SetActive(int state)
		{
			isActive = state == 1;
			SetVehiclePlacementFrameColor(state);
		}

		public void SetVehiclePlacementFrameColor(int state)
		{
			if (vehiclePlacementFrame != null)
			{
				vehiclePlacementFrame.color = frameColors[state];
			}
		}

		public virtual void ResetObjectState()
		{
			parkedTime = 0f;
		}

		public IDictionary SaveElementParameters()
		{
			ElementParametersSaving();
			return elementParameters;
		}

		protected virtual void ElementParametersLoaded()
		{
		}

		protected virtual void ElementParametersSaving()
		{
		}
	}
}
