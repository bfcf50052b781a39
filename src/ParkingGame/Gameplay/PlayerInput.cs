/*
 * Holds the pedal throttle, reached through a lazily cached scene lookup; the recorder leaves
 * bullet time once Throttle is above zero.
 */
using UnityEngine;

namespace ParkingGame.Gameplay
{
	/// <summary>
	/// The player's pedals.
	/// </summary>
	public class PlayerInput : MonoBehaviour
	{
		private static PlayerInput instance;
		public static PlayerInput Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<PlayerInput>();
				}
				return instance;
			}
		}

		public float Throttle { get; set; }
	}
}
