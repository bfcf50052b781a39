using UnityEngine;

/// <summary>
/// A touch button; the touch input calls Press.
/// </summary>
public class Button : MonoBehaviour
{
	public event System.Action<Button> Pressed;

	public void Press()
	{
		if (Pressed != null)
		{
			Pressed(this);
		}
	}
}

/// <summary>
/// Base of the commands run by the button on the same object.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonCommand : MonoBehaviour
{
	private Button button;

	protected virtual void Awake()
	{
		button = GetComponent<Button>();
		button.Pressed += HandlePressed;
	}

	protected virtual void OnDestroy()
	{
		if (button != null)
		{
			button.Pressed -= HandlePressed;
		}
	}

	protected virtual void HandlePressed(Button button)
	{
	}
}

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
