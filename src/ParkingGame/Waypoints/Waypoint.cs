using UnityEngine;

namespace ParkingGame.Waypoints
{
	/// <summary>
	/// A point of the level's route; the route visits the waypoints by Index.
	/// </summary>
	public class Waypoint : MonoBehaviour
	{
		public int Index;
	}
}
