using UnityEngine;

namespace VehicleHealth
{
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
