/*
 * Keeps the registered car camera and writes a view's yaw, pitch and distance into it from the
 * preset list. Cabin mode forces the Bonnet preset, and SetOutsideCameraPosition returns to
 * Standard before placing. Free has no preset, so choosing it records the position and leaves the
 * angles the player dragged.
 */
using UnityEngine;

namespace ParkingGame.Cameras
{
	public enum RelativeCameraPosition
	{
		Back,
		Front,
		Left,
		Right,
		Bonnet,
		Free,
	}

	public enum CameraType
	{
		Standard,
		Cabin,
	}

	/// <summary>
	/// Places the car camera at the chosen view: each position has a preset of yaw, pitch and
	/// distance; the cabin camera uses the bonnet preset, and a free view keeps what the player set.
	/// </summary>
	public class CameraSettingsManager : MonoBehaviour
	{
		[System.Serializable]
		public class PositionPreset
		{
			public RelativeCameraPosition position;
			public float yaw;
			public float pitch;
			public float distance;

			public PositionPreset(RelativeCameraPosition position, float yaw, float pitch, float distance)
			{
				this.position = position;
				this.yaw = yaw;
				this.pitch = pitch;
				this.distance = distance;
			}
		}

		private static CameraSettingsManager instance;
		public static CameraSettingsManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<CameraSettingsManager>();
				}
				return instance;
			}
		}

		/// <summary>
		/// These are the presets: Back yaw 0 and Front yaw 180 at distance 12, the sides ±90 at 10,
		/// and Bonnet low at pitch 10 and distance 5.
		/// </summary>
		public PositionPreset[] presets =
		{
			new PositionPreset(RelativeCameraPosition.Back, 0f, 25f, 12f),
			new PositionPreset(RelativeCameraPosition.Front, 180f, 25f, 12f),
			new PositionPreset(RelativeCameraPosition.Left, 90f, 25f, 10f),
			new PositionPreset(RelativeCameraPosition.Right, -90f, 25f, 10f),
			new PositionPreset(RelativeCameraPosition.Bonnet, 0f, 10f, 5f),
		};

		public CarCameras CarCamera { get; private set; }
		public RelativeCameraPosition CurrentCameraPosition { get; private set; }
		public CameraType CurrentCamType { get; private set; }

		/// <summary>
		/// This must run before any SetCameraPosition that matches a preset, since that call writes
		/// into CarCamera.
		/// </summary>
		public void RegisterCarCam(CarCameras carCamera)
		{
			CarCamera = carCamera;
		}

		public void SetCameraPosition(RelativeCameraPosition position)
		{
			CurrentCameraPosition = position;
			// Every matching preset is applied in order, so with duplicate entries the last one
			// wins; no match leaves the camera unchanged.
			foreach (PositionPreset preset in presets)
			{
				if (preset.position == position)
				{
					CarCamera.yawAngle = preset.yaw;
					CarCamera.pitchAngle = preset.pitch;
					CarCamera.distance = preset.distance;
				}
			}
		}

		public void SetOutsideCameraPosition(RelativeCameraPosition position)
		{
			// Setting the type first makes the requested position the last one written.
			ChangeCameraType(CameraType.Standard);
			SetCameraPosition(position);
		}

		public void ChangeCameraType(CameraType type)
		{
			// Choosing Standard only records the type, and the camera stays where it was.
			CurrentCamType = type;
			if (type == CameraType.Cabin)
			{
				SetCameraPosition(RelativeCameraPosition.Bonnet);
			}
		}
	}
}
