using UnityEngine;

/// <summary>
/// A slider the player drags; the game can move it without raising its change.
/// </summary>
public class DragSlider : MonoBehaviour
{
	public float Value { get; private set; }

	public void SetValueWithoutEvent(float value)
	{
		Value = value;
	}
}
