/*
 * Sets the alpha of every listed sprite to 0.3 while the recorder reports stateTransparent, and
 * back to 1 for any other state, each time the recorder's StateChanged fires.
 */
using UnityEngine;
using ParkingGame.Gameplay;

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
			// Only the alpha changes; the sprite keeps its own colour.
			color.a = state == stateTransparent ? transparentAlpha : 1f;
			sprite.color = color;
		}
	}
}
