using UnityEngine;

namespace VehicleHealth
{
	/// <summary>
	/// Repairs the vehicle for a watched video ad and closes its menu; without an ad it does nothing.
	/// </summary>
	public class RepairForVideoButtonCommand : ButtonCommand
	{
		protected override void HandlePressed(Button button)
		{
			base.HandlePressed(button);
			if (VideoAdRequest.IsVideoAdAvailable(VideoAdRequest.VideoAdVariant.VIDEO))
			{
				VehicleHealthDataManager.Instance.RepairVehice(RemoteParamName.REPAIR_AMOUNT_VIDEO);
				MenuManager.Instance.CloseMenu(GetComponentInParent<MenuWindow>().name);
			}
		}
	}
}
