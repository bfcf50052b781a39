using UnityEngine;

namespace VehicleHealth
{
	/// <summary>
	/// The button that opens the repair offers.
	/// </summary>
	public class RepairButton : ButtonCommand
	{
		public bool EnableButton
		{
			set
			{
				gameObject.SetActive(value);
			}
		}

		protected override void HandlePressed(Button button)
		{
			base.HandlePressed(button);
			MenuManager.Instance.OpenMenu("RepairVehicleMenu", true);
		}
	}
}
