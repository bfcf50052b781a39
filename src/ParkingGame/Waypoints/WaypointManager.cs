using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Waypoints
{
	/// <summary>
	/// Keeps the route: which waypoint is active, and which have been visited.
	/// </summary>
	public class WaypointManager : MonoBehaviour
	{
		private static WaypointManager instance;
		public static WaypointManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<WaypointManager>();
				}
				return instance;
			}
		}

		/// <summary>
		/// Raised with the visited waypoint and whether every waypoint is now visited.
		/// </summary>
		public event System.Action<Waypoint, bool> WaypointVisited;

		public int ActiveWaypointIndex { get; private set; }

		private List<Waypoint> waypoints = new List<Waypoint>();

		public bool VisitedAll
		{
			get
			{
				return ActiveWaypointIndex >= waypoints.Count;
			}
		}

		void Start()
		{
			waypoints = new List<Waypoint>(FindObjectsOfType<Waypoint>());
			waypoints.Sort((a, b) => a.Index.CompareTo(b.Index));
		}

		/// <summary>
		/// Called by a checkpoint when it is completed: the next waypoint becomes active.
		/// </summary>
		public void WaypointCompleted(Waypoint waypoint)
		{
			ActiveWaypointIndex = waypoint.Index + 1;
			if (!VisitedAll)
			{
				Checkpoint next = waypoints[ActiveWaypointIndex] as Checkpoint;
				if (next != null)
				{
					next.SetActive(1);
				}
			}

			if (WaypointVisited != null)
			{
				WaypointVisited(waypoint, VisitedAll);
			}
		}
	}
}
