using System.Collections.Generic;
using UnityEngine;
using AndroidTools;

namespace Performance
{
	/// <summary>
	/// Performance classes from the slowest; quality levels 0..4 are these classes' indices.
	/// </summary>
	public enum DevicePerformanceClass
	{
		Slow,
		Medium_Slow,
		Medium,
		Medium_Fast,
		Fast,
	}

	/// <summary>
	/// iOS devices by their model identifier (SystemInfo.deviceModel).
	/// </summary>
	public enum iOSDeviceType
	{
		iPhone6,
		iPhone7,
		iPadAir2,
	}

	public enum PerformanceFunctionality
	{
		NONE,
		QUALITY_SETTINGS,
	}

	/// <summary>
	/// A functionality's parameters for each performance class and for single devices.
	/// </summary>
	public class DisabledFunctionalityParams
	{
		public PerformanceFunctionality functionalityType;
		public DisabledClassParam[] classParams;
		public DisabledDeviceParam[] deviceParams;
	}

	public class DisabledClassParam
	{
		public DevicePerformanceClass performanceClass;
		public Dictionary<string, string> parameters;
	}

	public class DisabledDeviceParam
	{
		public string deviceIdentifier;
		public Dictionary<string, string> parameters;
	}

	/// <summary>
	/// Classes the device by its memory against the quality manager's thresholds; the class can be
	/// changed later (the chosen quality).
	/// </summary>
	public class DevicePerformance
	{
		private static DevicePerformance instance;

		public static DevicePerformance Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DevicePerformance();
				}
				return instance;
			}
		}

		public bool IsInitialized { get; private set; }

		public DevicePerformanceClass PerformanceClass { get; private set; }

		public event System.Action PerformanceInitialized;

		public event System.Action PerformanceClassChanged;

		public void Init()
		{
			int memory = SystemInfo.systemMemorySize;
			if (memory <= AndroidQualityChangeManager.Instance.RAM_MemoryToSlowPerformance)
			{
				PerformanceClass = DevicePerformanceClass.Slow;
			}
			else if (memory <= AndroidQualityChangeManager.Instance.RAM_MemoryToMediumPerformance)
			{
				PerformanceClass = DevicePerformanceClass.Medium;
			}
			else
			{
				PerformanceClass = DevicePerformanceClass.Fast;
			}

			IsInitialized = true;
			if (PerformanceInitialized != null)
			{
				PerformanceInitialized();
			}
		}

		public void SetPerformanceClass(DevicePerformanceClass performanceClass)
		{
			PerformanceClass = performanceClass;
			if (PerformanceClassChanged != null)
			{
				PerformanceClassChanged();
			}
		}

		public bool ClassSlowerEqual(DevicePerformanceClass performanceClass)
		{
			return PerformanceClass <= performanceClass;
		}
	}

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
