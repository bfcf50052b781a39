/*
 * Lazily created singleton that decides and stores the device quality class. Init loads default
 * thresholds and then waits on two sources: DevicePerformance being initialized, and PluginManager
 * being ready to give remote parameters. Each source may already be ready, in which case its
 * handler runs at once; otherwise the handler is subscribed to that source's event. Each handler
 * sets its own flag and calls PartInitialized, so whichever finishes second runs InitializeDone.
 * InitializeDone applies the saved quality, tracks later class changes and raises
 * IsInitializedEvent. The quality choice, first-run state and low-quality button state are kept in
 * PlayerPrefs.
 */
using UnityEngine;
using Performance;

namespace AndroidTools
{
	public class AndroidQualityChangeManager {

		private static AndroidQualityChangeManager instance;

		/// <summary>
		/// Created on first access and reused afterwards; there is no locking.
		/// </summary>
		public static AndroidQualityChangeManager Instance
		{
			get{
				if(instance == null)
				{
					instance = new AndroidQualityChangeManager();
				}
				return instance;
			}
		}


		public float minFPSToMediumQuality { get; private set;} 
		public float minFPSToChangeQuality { get; private set;} 
		public float minFPSInMenuToSlowQuality { get; private set;} 
		public float minFPSInMenuToMediumQuality { get; private set;} 
		public int mediumQualityName { get; private set;}
		public int slowQualityName { get; private set;}
		public int maxPerformanceLevel { get; private set;}
		public bool doFPSMesurement { get; private set;}
		public int RAM_MemoryToSlowPerformance { get; private set;}
		public int RAM_MemoryToMediumPerformance { get; private set;}
		public bool isInitialized{ get; private set;}
		/// <summary>
		/// Set from the remote FORCE_FPS_MEASURE parameter and read by RunFPSMesurement.
		/// </summary>
		bool forceFPSMeasure;
		/// <summary>
		/// Both readiness flags must be true before InitializeDone runs.
		/// </summary>
		bool initializationPluginManager;
		bool initializationDevicePerformance;

		/// <summary>
		/// Holds a DevicePerformanceClass value as an int, loaded from PlayerPrefs under
		/// QualitySelected.
		/// </summary>
		int currentQuality;

		private string stringFirstRunFPSCheck = "FirstRunFPSCheck";
		private string lowQualityButtonState = "LowQualityButtonState";
		private string QualitySelected = "QualitySelected";

		public void Init()
		{
			isInitialized = false;
			// Defaults are set first so that UpdateParameters overrides them rather than being
			// overwritten.
			SetupStandardValues();

			if(DevicePerformance.Instance.IsInitialized)
			{
				DevicePerformanceInitialized();
			}
			else
			{
				DevicePerformance.Instance.PerformanceInitialized += DevicePerformanceInitialized;
			}

			if(PluginManager.IsPluginManagerReady)
			{
				UpdateParameters();
			}
			else
			{
				PluginManager.PluginManagerIsReadyEvent += UpdateParameters;
			}
		}

		private void SetupStandardValues()
		{
			this.minFPSToChangeQuality = 35.0f;
			this.mediumQualityName = 3;
			this.slowQualityName = 0;
			this.doFPSMesurement = false;

			this.minFPSInMenuToSlowQuality = 30.0f;
			this.minFPSInMenuToMediumQuality = 45.0f;

			this.RAM_MemoryToSlowPerformance = 1400; // in MBytes
			this.RAM_MemoryToMediumPerformance = 2200; // in MBytes
		}

		internal void UpdateParameters()
		{
			// Each read keeps the current default when the remote parameter is empty.
			minFPSToChangeQuality = ReadFloatParameter("MIN_FPS_TO_CHANGE_QUALITY", minFPSToChangeQuality);
			RAM_MemoryToSlowPerformance = ReadIntParameter("RAM_MEMORY_TO_SLOW_PERFORMANCE", RAM_MemoryToSlowPerformance);
			RAM_MemoryToMediumPerformance = ReadIntParameter("RAM_MEMORY_TO_MEDIUM_PERFORMANCE", RAM_MemoryToMediumPerformance);


			// The flag is true only when the remote string, upper-cased, equals "TRUE"; an empty
			// value gives false.
			ReadBoolParameter("FORCE_FPS_MEASURE", out forceFPSMeasure);

			initializationPluginManager = true;
			PartInitialized();
		}

		private void PartInitialized()
		{
			// This stays false until both the plugin part and the device part have reported.
			isInitialized = initializationPluginManager && initializationDevicePerformance;
			if(isInitialized)
			{
				InitializeDone();
			}
		}

		private void InitializeDone()
		{
			// Pushes the stored quality to DevicePerformance only when it differs from the current
			// class.
			if(currentQuality != (int)DevicePerformance.Instance.PerformanceClass)
			{
				DevicePerformance.Instance.SetPerformanceClass((DevicePerformanceClass)currentQuality);
			}

			// After this subscription, each later class change is written back to PlayerPrefs.
			DevicePerformance.Instance.PerformanceClassChanged += PerformanceClassChangedHandler;
			OnInit();
		}

		public event System.Action IsInitializedEvent;
		public virtual void OnInit()
		{
			if(IsInitializedEvent != null)
			{
				IsInitializedEvent();
			}
		}
		
		void DevicePerformanceInitialized()
		{
			// Unsubscribes so this handler runs only once per subscription.
			DevicePerformance.Instance.PerformanceInitialized -= DevicePerformanceInitialized;
			// -1 means no quality has been saved yet.
			currentQuality = PlayerPrefs.GetInt(QualitySelected, -1);
			if(currentQuality == -1)
			{
				// For a first choice, a device at Slow or below gets slowQualityName (0); any
				// other device gets 4, and the result is saved.
				if(DevicePerformance.Instance.ClassSlowerEqual(DevicePerformanceClass.Slow))
				{
					currentQuality = slowQualityName;
				}
				else 
				{
					currentQuality = 4;
				}
				PlayerPrefs.SetInt(QualitySelected, currentQuality);
			}
			
			initializationDevicePerformance = true;
			PartInitialized();
		}

		void PerformanceClassChangedHandler ()
		{
			currentQuality = (int)DevicePerformance.Instance.PerformanceClass;
			PlayerPrefs.SetInt(QualitySelected, currentQuality);
		}

		private float ReadFloatParameter(string parameterName, float startValue)
		{
			float temp = startValue;

			if(PluginManager.GetRemoteParameter(parameterName) != string.Empty)
			{
				// Read invariantly; a value that fails to parse keeps the default.
				temp = PluginManagerUtil.GetRemoteParameterFloat(parameterName, startValue);
			}

			return temp;
		}

		private int ReadIntParameter(string parameterName, int startValue)
		{
			int temp = startValue;

			if (PluginManager.GetRemoteParameter(parameterName) != string.Empty)
			{
				temp = PluginManagerUtil.GetRemoteParameterInt(parameterName, startValue);
			}
			
			return temp;
		}

		private void ReadBoolParameter(string parameterName, out bool valueToChange)
		{
			valueToChange = PluginManager.GetRemoteParameter(parameterName).ToUpper() == "TRUE";
		}


		/// <summary>
		/// True if any of the three holds; doFPSMesurement defaults to false, so normally only the
		/// remote flag or a FirstRun state turns it on.
		/// </summary>
		internal bool RunFPSMesurement ()
		{
			return doFPSMesurement || forceFPSMeasure || GetFirstRunState() == FirstRunState.FirstRun;
		}

		internal FirstRunState GetFirstRunState ()
		{
			// Defaults to 0 when nothing has been stored, cast to FirstRunState.
			return (FirstRunState) PlayerPrefs.GetInt(stringFirstRunFPSCheck, 0);
		}

		internal void ChangeFirstRunState (FirstRunState state)
		{
			PlayerPrefs.SetInt(stringFirstRunFPSCheck, (int) state);
		}

		internal void ChangeLowQualityButtonState (ButtonQualityState state)
		{
			PlayerPrefs.SetInt(lowQualityButtonState, (int)state);
		}

		internal ButtonQualityState GetLowQualityButtonState ()
		{
			// Returns -1 cast to ButtonQualityState when nothing has been stored.
			return (ButtonQualityState)PlayerPrefs.GetInt(lowQualityButtonState, -1);
		}
	}
}
