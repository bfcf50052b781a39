using UnityEngine;

namespace ParkingGame.IntroCameraAnimation
{
	/// <summary>
	/// The level's intro camera flight; ShouldShowIntro tells whether it will play.
	/// </summary>
	public class IntroCameraAnimations : MonoBehaviour
	{
		private static IntroCameraAnimations instance;
		public static IntroCameraAnimations Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<IntroCameraAnimations>();
				}
				return instance;
			}
		}

		public bool ShouldShowIntro;
	}
}
