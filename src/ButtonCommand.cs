using UnityEngine;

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
