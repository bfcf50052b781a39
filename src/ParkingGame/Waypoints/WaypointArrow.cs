using UnityEngine;

namespace ParkingGame.Waypoints
{
	/// <summary>
	/// The arrow that points the player to the active waypoint.
	/// </summary>
	public class WaypointArrow : MonoBehaviour
	{
		private static WaypointArrow instance;
		public static WaypointArrow Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<WaypointArrow>();
				}
				return instance;
			}
		}

		public GameObject arrow;

		public bool EnableArrow
		{
			set
			{
				arrow.SetActive(value);
			}
		}
	}
}
