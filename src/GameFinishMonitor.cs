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

/// <summary>
/// Fades its sprites (the steering buttons) while the recorder is in stateTransparent.
/// </summary>
public class MakeSpriteTransparentWithGameRecorderState : MonoBehaviour
{
	public GameStateRecorder.RecorderState stateTransparent = GameStateRecorder.RecorderState.Rewinding;

	public exSprite[] sprites = new exSprite[0];

	private const float transparentAlpha = 0.3f;

	void Start()
	{
		GameStateRecorder.Instance.StateChanged += SetState;
	}

	void OnDestroy()
	{
		if (GameStateRecorder.Instance != null)
		{
			GameStateRecorder.Instance.StateChanged -= SetState;
		}
	}

	public void SetState(GameStateRecorder.RecorderState state)
	{
		foreach (exSprite sprite in sprites)
		{
			Color color = sprite.color;
			color.a = state == stateTransparent ? transparentAlpha : 1f;
			sprite.color = color;
		}
	}
}

/// <summary>
/// Moves its object's local position from start to end (Play) or back (PlayReverse) over
/// duration seconds, then raises AnimationFinished.
/// </summary>
public class GameObjectAnimation : MonoBehaviour
{
	public Vector3 start;
	public Vector3 end;
	public float duration = 1f;

	public event System.Action<GameObjectAnimation> AnimationFinished;

	public void Play()
	{
		StartCoroutine(Animate(start, end));
	}

	public void PlayReverse()
	{
		StartCoroutine(Animate(end, start));
	}

	System.Collections.IEnumerator Animate(Vector3 from, Vector3 to)
	{
		float progress = 0f;
		while (progress < 1f)
		{
			yield return null;
			progress += Time.deltaTime / duration;
			transform.localPosition = Vector3.Lerp(from, to, progress);
		}

		if (AnimationFinished != null)
		{
			AnimationFinished(this);
		}
	}
}
