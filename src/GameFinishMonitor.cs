using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;

/// <summary>
/// Plays the end-game animation once every waypoint has been visited.
/// </summary>
public class GameFinishMonitor : MonoBehaviour
{
	private bool finished;

	void Start()
	{
		WaypointManager.Instance.WaypointVisited += HandleWaypointVisited;
	}

	void OnDestroy()
	{
		if (WaypointManager.Instance != null)
		{
			WaypointManager.Instance.WaypointVisited -= HandleWaypointVisited;
		}
	}

	void HandleWaypointVisited(Waypoint waypoint, bool visitedAll)
	{
		if (visitedAll && !finished)
		{
			finished = true;
			GameManager.Instance.PlayEndGameAnimation();
		}
	}
}
