/*
 * Read-only pairing of a camera type with a relative camera position, both fixed in the
 * constructor. It also carries a nested KeyC enum with six values.
 */
using UnityEngine;
using ParkingGame.Cameras;

public class CameraTypes {
	
	private RelativeCameraPosition currentPosition;
	private CameraType currentType;
	public CameraTypes(RelativeCameraPosition position, CameraType type)
	{
		currentPosition = position;
		currentType = type;
	}
	public CameraType Type
	{
		get
		{
			return currentType;
		}
	}
	public RelativeCameraPosition Position
	{
		get
		{
			return currentPosition;
		}
	}
	public enum KeyC
	{
		Back,
		Outside,
		Center,
		Front,
		Right,
		Left
	}
}
