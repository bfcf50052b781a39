using UnityEngine;

namespace VehicleHealth
{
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
}
