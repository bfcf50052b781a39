using UnityEngine;

namespace ParkingGame.Cameras
{
	/// <summary>
	/// Turns the car camera by the player's drag and leaves it in a free view.
	/// </summary>
	public class CameraFreeMove : MonoBehaviour
	{
		private static CameraFreeMove instance;
		public static CameraFreeMove Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<CameraFreeMove>();
				}
				return instance;
			}
		}

		public event System.Action CameraMoved;

		/// <summary>
		/// Called by the drag input with the turn in degrees: x turns the yaw, y the pitch.
		/// </summary>
		public void Drag(Vector2 degrees)
		{
			CarCameras carCamera = CameraSettingsManager.Instance.CarCamera;
			carCamera.yawAngle += degrees.x;
			carCamera.pitchAngle += degrees.y;
			CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Free);
			if (CameraMoved != null)
			{
				CameraMoved();
			}
		}
	}
}
