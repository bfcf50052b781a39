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

	/// <summary>
	/// The button that opens the repair offers.
	/// </summary>
	public class RepairButton : MonoBehaviour
	{
		public bool EnableButton
		{
			set
			{
				gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Repairs the vehicle with one repair kit and closes its menu.
	/// </summary>
	public class RepairKitButtonCommand : ButtonCommand
	{
		protected override void HandlePressed(Button button)
		{
			base.HandlePressed(button);
			VehicleHealthDataManager.Instance.RepairKitCount--;
			VehicleHealthDataManager.Instance.RepairVehice(RemoteParamName.REPAIR_AMOUNT_REPAIR_KIT);
			MenuManager.Instance.CloseMenu(GetComponentInParent<MenuWindow>().name);
		}
	}

	/// <summary>
	/// Repairs the vehicle for cost coins and closes its menu.
	/// </summary>
	public class RepairForCoinsButtonCommand : ButtonCommand
	{
		public int cost;

		protected override void HandlePressed(Button button)
		{
			base.HandlePressed(button);
			IAP.StoreManager.Instance.CurrencyCount -= cost;
			VehicleHealthDataManager.Instance.RepairVehice(RemoteParamName.REPAIR_AMOUNT_COINS);
			MenuManager.Instance.CloseMenu(GetComponentInParent<MenuWindow>().name);
		}
	}
}
