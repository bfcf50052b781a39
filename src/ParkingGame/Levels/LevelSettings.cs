using UnityEngine;
using ParkingGame.Gameplay;

namespace ParkingGame.Levels
{
	[System.Serializable]
	public class LevelSettings
	{
		public string SceneryName;
		public VehicleType VehicleType;
		public GameDifficulty GameDifficulty;
		public string LevelName;
		public bool EnableIntroCameraAnim;
	}

	/// <summary>
	/// A transform's local values as saved in the level data.
	/// </summary>
	[System.Serializable]
	public class TransformValue
	{
		public Vector3 Position;
		public Vector3 Rotation;
		public Vector3 Scale;
	}
}
