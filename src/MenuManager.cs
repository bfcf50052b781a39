/*
 * Looks a menu up by its object's name among the MenuWindow objects and raises MenuOpen or
 * MenuClose with it. An unknown name raises nothing.
 */
using UnityEngine;

/// <summary>
/// Opens and closes the scene's menus by name and reports it.
/// </summary>
public class MenuManager : MonoBehaviour
{
	private static MenuManager instance;
	public static MenuManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<MenuManager>();
			}
			return instance;
		}
	}

	public event System.Action<MenuWindow> MenuOpen;
	public event System.Action<MenuWindow> MenuClose;

	public void OpenMenu(string name, bool popup)
	{
		MenuWindow menu = FindMenu(name);
		if (menu != null && MenuOpen != null)
		{
			MenuOpen(menu);
		}
	}

	public void CloseMenu(string name)
	{
		MenuWindow menu = FindMenu(name);
		if (menu != null && MenuClose != null)
		{
			MenuClose(menu);
		}
	}

	private MenuWindow FindMenu(string name)
	{
		// FindObjectsOfType returns active objects only, and when two menus share a name the first
		// one found is used.
		foreach (MenuWindow menu in FindObjectsOfType<MenuWindow>())
		{
			if (menu.name == name)
			{
				return menu;
			}
		}
		return null;
	}
}
