using System.Collections.Generic;
using UnityEngine;

namespace Performance
{
	/// <summary>
	/// Base of the components that adapt a functionality to the device: once the device is
	/// classed, and again on each class change, it hands SetParameters the entry of this device's
	/// identifier, else the entry of its class.
	/// </summary>
	public abstract class ChangeParametersOnTargetPerformanceBaseClass : MonoBehaviour
	{
		public PerformanceFunctionality functionality;

		protected DisabledFunctionalityParams localParameters;

		protected virtual void Awake()
		{
			InitFunctionalityParams(functionality);
			if (DevicePerformance.Instance.IsInitialized)
			{
				ApplyParameters();
			}
			else
			{
				DevicePerformance.Instance.PerformanceInitialized += ApplyParameters;
			}
			DevicePerformance.Instance.PerformanceClassChanged += HandlePerformanceClassChanged;
		}

		protected abstract bool SetParameters(Dictionary<string, string> parameters);

		protected abstract void InitFunctionalityParams(PerformanceFunctionality func);

		private void HandlePerformanceClassChanged()
		{
			// Derived components own OnDestroy, so a destroyed one leaves the device's events here.
			if (this == null)
			{
				DevicePerformance.Instance.PerformanceClassChanged -= HandlePerformanceClassChanged;
				return;
			}
			ApplyParameters();
		}

		private void ApplyParameters()
		{
			DevicePerformance.Instance.PerformanceInitialized -= ApplyParameters;
			Dictionary<string, string> parameters = null;
			if (localParameters.deviceParams != null)
			{
				foreach (DisabledDeviceParam deviceParam in localParameters.deviceParams)
				{
					if (deviceParam.deviceIdentifier == SystemInfo.deviceModel)
					{
						parameters = deviceParam.parameters;
					}
				}
			}
			if (parameters == null && localParameters.classParams != null)
			{
				foreach (DisabledClassParam classParam in localParameters.classParams)
				{
					if (classParam.performanceClass == DevicePerformance.Instance.PerformanceClass)
					{
						parameters = classParam.parameters;
					}
				}
			}
			SetParameters(parameters ?? new Dictionary<string, string>());
		}
	}
}
