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
}
