using UnityEngine;
using ParkingGame.Levels;

namespace Settings
{
	/// <summary>
	/// Holds the settings of the level being played.
	/// </summary>
	public class GameSettings : MonoBehaviour
	{
		private static GameSettings instance;
		public static GameSettings Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<GameSettings>();
				}
				return instance;
			}
		}

		public LevelSettings loadedLevelSettings;
	}
}
