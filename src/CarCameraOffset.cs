/*
 * Holds this object's world height at 5 each frame, from the game-start event until the end-game
 * animation begins; x and z stay free.
 */
using UnityEngine;
using UnityEngine.EventSystems;


using ParkingGame.Gameplay.Controllers;
using ParkingGame.Gameplay.Controllers.ScoreControllers;
using ParkingGame.Gameplay.Controllers.MoneyControllers;

using ParkingGame.Gameplay;

public class CarCameraOffset : MonoBehaviour
{	
	private bool changeOffset;

	private void Start()
	{
		changeOffset = false;
		// GameManager.Instance must exist by the time Start runs.
		GameManager.Instance.GameStarted += AddOffset;
		GameManager.Instance.EndGameAnimationStarted += RemoveOffset;
	}

	private void AddOffset()
	{
		changeOffset = true;
	}

	private void RemoveOffset()
	{
		changeOffset = false;
	}

	private void Update()
	{
		if (changeOffset)
		{
			Vector3 position = transform.position;
			position.y = 5;
			transform.position = position;
		}
	}
}
