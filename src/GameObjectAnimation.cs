using UnityEngine;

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
