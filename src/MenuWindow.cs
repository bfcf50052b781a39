using UnityEngine;

/// <summary>
/// A menu of the game; its object's name is the menu's name.
/// </summary>
public class MenuWindow : MonoBehaviour
{
}
