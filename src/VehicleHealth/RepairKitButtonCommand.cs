using UnityEngine;

namespace VehicleHealth
{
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
}
