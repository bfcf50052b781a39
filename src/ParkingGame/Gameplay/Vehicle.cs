using UnityEngine;

namespace ParkingGame.Gameplay
{
	/// <summary>
	/// The player's car as the game sees it: its body, its speed and the way it is driving.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class Vehicle : MonoBehaviour
	{
		public Rigidbody Rigidbody
		{
			get
			{
				return GetComponent<Rigidbody>();
			}
		}

		/// <summary>
		/// Speed in units per second, never negative.
		/// </summary>
		public float Velocity
		{
			get
			{
				return Rigidbody.velocity.magnitude;
			}
		}

		/// <summary>
		/// Above zero while the car moves against its facing (reversing), by that speed.
		/// </summary>
		public float DrivingDirection
		{
			get
			{
				return -Vector3.Dot(Rigidbody.velocity, transform.forward);
			}
		}
	}
}
