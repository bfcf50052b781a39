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
