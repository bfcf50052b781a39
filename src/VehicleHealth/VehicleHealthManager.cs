using UnityEngine;

namespace VehicleHealth
{
	/// <summary>
	/// The level's health bar: the normal and the silver (health booster) bar, their animations
	/// and the bar's width limits.
	/// </summary>
	public class VehicleHealthManager : MonoBehaviour
	{
		private static VehicleHealthManager instance;
		public static VehicleHealthManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<VehicleHealthManager>();
				}
				return instance;
			}
		}

		public float lifeBar_max;
		public float lifeBar_min;

		public exSpriteBorder lifeBar_normal;
		public exSpriteBorder lifeBar_silver;

		public Animations.ExBorderAnimation bar_normal;
		public Animations.ExBorderAnimation bar_silver;

		public void DamageDisabled()
		{
			lifeBar_normal.gameObject.SetActive(false);
			lifeBar_silver.gameObject.SetActive(false);
		}
	}
}
