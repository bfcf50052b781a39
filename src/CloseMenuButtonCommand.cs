using UnityEngine;

/// <summary>
/// Closes the menu the button sits in.
/// </summary>
public class CloseMenuButtonCommand : ButtonCommand
{
	protected override void HandlePressed(Button button)
	{
		base.HandlePressed(button);
		MenuManager.Instance.CloseMenu(GetComponentInParent<MenuWindow>().name);
	}
}
