/*
 * Keeps each vehicle's current and maximum health, the repair-kit count, the repair cost in coins
 * and two purchased upgrades, and tells listeners when any of these change. One object is kept
 * across scene loads and reached through Instance. Awake reads the upgrade flags, applies remote
 * default-health overrides and loads the saved health values before it raises InstanceInit. Remote
 * overrides wait for PluginManagerIsReadyEvent if the plugin manager is not yet ready. Store
 * purchase and restore events feed CheckIAPs, which stores the upgrade flags and refills health.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VehicleHealth {
	public class VehicleHealthDataManager : MonoBehaviour {
		
		private bool isInitialized;
		/// <summary>
		/// Reading this goes through Instance, so the first read while playing can create the
		/// manager, whose Awake sets the flag before the getter returns.
		/// </summary>
		public static bool IsInitialized { 
			get {
				return Instance.isInitialized;
			}
		}
		
		#region instance
		
		/// <summary>
		/// Set the first time an object is created, so the getter never creates a second one and
		/// returns null if no instance can be found after that.
		/// </summary>
		private static bool init;
		private static VehicleHealthDataManager instance;
		public static VehicleHealthDataManager Instance {
			get {
				if (instance == null) {
					instance = FindObjectOfType(typeof(VehicleHealthDataManager)) as VehicleHealthDataManager;
				}
				if (instance == null && Application.isPlaying  && !init) {
					init = true;
					GameObject gameObject = new GameObject ();
					gameObject.name = "VehicleHealthDataManager";
					// Unity runs Awake inside AddComponent here, so the new component has already
					// assigned instance and loaded its data before the next line reads it back.
					gameObject.AddComponent<VehicleHealthDataManager> ();
					instance = gameObject.GetComponent<VehicleHealthDataManager> ();
				}
				return instance;
			}
		}
		
		public static event System.Action InstanceInit;
		
		private static void OnInstanceInit()
		{
			if(InstanceInit != null)
			{
				InstanceInit();
			}
		}
		
		public event System.Action RepairKitCountChanged;
		
		private void OnRepairKitCountChanged()
		{
			if(RepairKitCountChanged != null)
			{
				RepairKitCountChanged();
			}
		}
		
		public event System.Action<VehicleType,int> VehicleHealthUpdated;
		
		private void OnVehicleHealthUpdated(VehicleType vehicleType, int hvalue)
		{
			if(VehicleHealthUpdated != null)
			{
				VehicleHealthUpdated(vehicleType, hvalue);
			}
		}
		
		[SerializeField] private VehicleType _currentVehicleType;
		public VehicleType currentVehicleType
		{
			get{
				// While both game singletons exist, the getter replaces the stored value with the
				// loaded level's vehicle, so the setter only lasts while either one is missing.
				if(ParkingGame.Gameplay.GameManager.Instance != null && Settings.GameSettings.Instance != null)
					_currentVehicleType = Settings.GameSettings.Instance.loadedLevelSettings.VehicleType;
				return _currentVehicleType;
			}
			set{_currentVehicleType = value;}
		}
		
		#endregion

		void OnDestroy(){

			// Removes the pending remote-init handler in case the plugin manager never became
			// ready while this object existed.
			PluginManager.PluginManagerIsReadyEvent -= this.InitVehicleHealthValuesRemote;

			if(IAP.StoreManager.Instance != null)
			{
				IAP.StoreManager.Instance.InAppPurchuaseSuccess -= Instance_InAppPurchuaseSuccess;
				IAP.StoreManager.Instance.RestoreSuccess -= CheckIAPs;
			}
		}

		#region init

		public bool isHealthBoosterAvalible;
		public bool isDemageDisabled;
		/// <summary>
		/// The level numbers read from DISABLE_REPAIR_KIT_IN_LEVELS; their level names are kept in
		/// disableRepairKitInLevels.
		/// </summary>
		public int[] disabledLvls;

		private void Awake()
		{
			if(instance == null)instance = this;
			DontDestroyOnLoad(this);
			// The upgrade flags are read first, so saved health is clamped to the boosted default
			// and InstanceInit listeners see them.
			isHealthBoosterAvalible = PluginAgents.RemotePrefsAgent.GetInt(prefs_isHealthBoosterAvalible, prefUnsavedId) == prefSavedId;
			isDemageDisabled = PluginAgents.RemotePrefsAgent.GetInt(prefs_isDemageDisabled, prefUnsavedId) == prefSavedId;
			
			// If the plugin manager is already ready this runs the remote override right away,
			// before the saved health below is loaded.
			InitVehicleHealthValuesOverride();

			// A missing key reads back as prefUnsavedId, so only the first run takes this branch
			// and stores every vehicle at its full default.
			if(PluginAgents.RemotePrefsAgent.GetInt("wereHealthsInit", prefUnsavedId) == prefUnsavedId)
			{
				PluginAgents.RemotePrefsAgent.SetInt("wereHealthsInit", prefSavedId);
				ResetAllVehiclesHealth();
			}
			else
			{
				foreach(VehicleType vtype in System.Enum.GetValues(typeof(VehicleType)))
				{
					vehiclesCurrentHealth[vtype] = Mathf.Clamp(GetVehicleCurrentHealthRemote(vtype), 0, GetVehicleDefaultHealth(vtype));
				}
			}

			isInitialized = true;
			OnInstanceInit();
		}
		
		/// <summary>
		/// Vehicles already at their default are skipped by SetVehicleCurrentHealth, so those get
		/// no prefs write and no VehicleHealthUpdated event.
		/// </summary>
		void ResetAllVehiclesHealth ()
		{
			foreach(VehicleType vtype in System.Enum.GetValues(typeof(VehicleType)))
			{
				SetVehicleCurrentHealth(vtype, GetVehicleDefaultHealth(vtype));
			}
		}
		
		void InitVehicleHealthValuesRemote()
		{
			// Unsubscribes itself so a later ready event does not add the store handlers a second
			// time.
			PluginManager.PluginManagerIsReadyEvent -= this.InitVehicleHealthValuesRemote;

			int remoteHealth;

			IAP.StoreManager.Instance.InAppPurchuaseSuccess += Instance_InAppPurchuaseSuccess;
			IAP.StoreManager.Instance.RestoreSuccess += CheckIAPs;
			
			if(IAP.StoreManager.Instance.IsInitialized)
			{
				CheckIAPs();
			}
			
			foreach(VehicleType vtype in System.Enum.GetValues(typeof(VehicleType)))
			{
				// The key is the enum name in capitals, for example HEALTH_HONDA_CRV for
				// Honda_CRV.
				string paramName = "HEALTH_"+vtype.ToString().ToUpper ();
				
				remoteHealth = PluginManagerUtil.GetRemoteParameterInt(paramName, -1);
				// A missing parameter returns -1, and zero or less also keeps the built-in
				// default.
				if(remoteHealth>0)
				{
					vehiclesDefaultHealth[vtype] = remoteHealth;
					Debug.Log(">>>>>>>>>> TVP >>>>>>>>  overwrite vehicle Default Health : " + paramName +  "    >>>> Health: " + remoteHealth);
				}
				else
				{
					Debug.Log(">>>>>>>>>> TVP >>>>>>>>  ERROR during overwrite vehicle Default Health : " + paramName);
				}

				// Clamped to the default that holds after this vehicle's remote HEALTH_ override.
				vehiclesCurrentHealth[vtype] = Mathf.Clamp(GetVehicleCurrentHealthRemote(vtype), 0, GetVehicleDefaultHealth(vtype));
			}

			if(PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.DISABLE_REPAIR_KIT_IN_LEVELS) != null)
			{
				disabledLvls = PluginManagerUtil.GetRemoteParamIntArray(RemoteParamName.DISABLE_REPAIR_KIT_IN_LEVELS);
				
				Debug.Log(">>>>>>>>>> TVP >>>>>>>>  DISABLE_REPAIR_KIT_IN_LEVELS  >>> disabledLvls: " + disabledLvls.Length);
				
				foreach(int l in disabledLvls)
				{
					// Numbers below ten get a leading zero, so 5 becomes "level05" and 12 becomes
					// "level12", to match LevelName in ShouldShowRepairKitInThisLevel.
					string lvl = l.ToString();
					if(l<10)
					{
						lvl = "0" + lvl;
					}
					lvl = "level"+lvl;
					disableRepairKitInLevels.Add(lvl);
					Debug.Log(">>>>>>>>>> TVP >>>>>>>> disable repair kit ins level: " + lvl );
				}
			}
		}
		
		void Instance_InAppPurchuaseSuccess (string obj)
		{
			Debug.Log("<<<< PP >>>>> VehicleHealthDataManager Instance_InAppPurchuaseSuccess");
			CheckIAPs();

			// obj is the purchased item id and is compared with the enum names, so only these two
			// items are logged as stats.
			if(obj == IAP.IAPItemID.iap_HealthBooster.ToString())
			{
				LogEvent(repair_buy_healthBosster);
			}
			else if(obj == IAP.IAPItemID.iap_IndestructibleMode.ToString())
			{
				LogEvent(repair_buy_Indestructible);
			}
		}

		public List<string> disableRepairKitInLevels = new List<string>();

		public bool ShouldShowRepairKitInThisLevel
		{
			get
			{
				// With no game settings there is no level to check, so the repair kit is not
				// shown.
				if(Settings.GameSettings.Instance == null)return false;
				string currentLevelName = Settings.GameSettings.Instance.loadedLevelSettings.LevelName;
				foreach(string ls in disableRepairKitInLevels)
				{
					if(ls == currentLevelName)
					{
						return false;
					}
				}
				
				return true;
			}
		}


		void CheckIAPs ()
		{
			// Each flag is queried from the store only while it is still false, and once found
			// true it is saved as prefSavedId so Awake restores it on the next run.
			if(!isHealthBoosterAvalible)
			{
				isHealthBoosterAvalible = IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAP.IAPItemID.iap_HealthBooster);

				if(isHealthBoosterAvalible)
				{
					PluginAgents.RemotePrefsAgent.SetInt(prefs_isHealthBoosterAvalible, prefSavedId);

					// The flag is already set here, so GetVehicleDefaultHealth returns the boosted
					// maximum and each vehicle is refilled to it.
					foreach(VehicleType vtype in System.Enum.GetValues(typeof(VehicleType)))
					{
						SetVehicleCurrentHealth(vtype, GetVehicleDefaultHealth(vtype));
					}
					
					VehicleHealth vHealth = FindObjectOfType<VehicleHealth>();
					if(vHealth != null)
					{
						vHealth.health = GetVehicleCurrentHealth(vHealth.vehicleType);
						vHealth.LoadHealthBar();
					}
					
					VehicleHealthEndGameScreen vHMenu = FindObjectOfType<VehicleHealthEndGameScreen>();
					if(vHMenu != null)
					{
						vHMenu.SetupVehicleHealthBar();
						vHMenu.repairButton.EnableButton = false;
					}
				}
			}

			if(!isDemageDisabled)
			{
				isDemageDisabled = IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAP.IAPItemID.iap_IndestructibleMode);		

				if(isDemageDisabled)
				{
					PluginAgents.RemotePrefsAgent.SetInt(prefs_isDemageDisabled, prefSavedId);

					foreach(VehicleType vtype in System.Enum.GetValues(typeof(VehicleType)))
					{
						// Written to the dictionary directly, so nothing is stored in prefs and no
						// VehicleHealthUpdated event is raised for this refill.
						vehiclesCurrentHealth[vtype] = GetVehicleDefaultHealth(vtype);
					}

					if(VehicleHealthManager.Instance != null)
					{
						VehicleHealthManager.Instance.DamageDisabled();
					}
					
					VehicleHealthEndGameScreen vHMenu = FindObjectOfType<VehicleHealthEndGameScreen>();
					if(vHMenu != null)
					{
						vHMenu.DisableHealthBars();
					}
				}
			}

			// Runs on every call while damage is disabled, so any vehicle whose health has dropped
			// is set back to its default and saved.
			if(isDemageDisabled)
			{
				ResetAllVehiclesHealth();
			}
		}

		void InitVehicleHealthValuesOverride()
		{
			if(PluginManager.IsPluginManagerReady)
			{
				InitVehicleHealthValuesRemote();
			}
			else
			{
				PluginManager.PluginManagerIsReadyEvent += this.InitVehicleHealthValuesRemote;
			}
		}

		#endregion
		
		#region vehicle Health
		
		/// <summary>
		/// Upgrade flags are stored as ints: prefSavedId means set, and prefUnsavedId is the
		/// default returned when a key is missing.
		/// </summary>
		private readonly int prefSavedId = 777;
		private readonly int prefUnsavedId = 666;
		
		private readonly string perfsHealth_name = "Health";
		private readonly string perfsRepairKit_name = "RepairKitCounter";

		private readonly string prefs_isHealthBoosterAvalible = "isHealthBoosterAvalible";
		private readonly string prefs_isDemageDisabled = "isDemageDisabled";


		/// <summary>
		/// Base maximum health per vehicle, which remote HEALTH_ parameters may replace and which
		/// the health booster multiplies when read.
		/// </summary>
		public Dictionary<VehicleType, int> vehiclesDefaultHealth = new Dictionary<VehicleType, int>{
			{VehicleType.Ariel_Nomad, 35},
			{VehicleType.Chrysler_Prowler, 30},
			{VehicleType.Honda_CRV, 65},
			{VehicleType.LA_Ferrari, 35},
			{VehicleType.Leisure_Libero, 22},
			{VehicleType.Limo_Cadillac_Presidential, 35},
			{VehicleType.Mustang_fastback, 45},
			{VehicleType.Smart_ForTwo, 25},
			{VehicleType.Sports_monster, 30},
			{VehicleType.Toyota_Camry, 45},
		};

		/// <summary>
		/// Starts at zero for every vehicle and is filled from prefs in Awake and again when the
		/// remote overrides are applied.
		/// </summary>
		public Dictionary<VehicleType, int> vehiclesCurrentHealth = new Dictionary<VehicleType, int>{
			{VehicleType.Ariel_Nomad, 0},
			{VehicleType.Chrysler_Prowler, 0},
			{VehicleType.Honda_CRV, 0},
			{VehicleType.LA_Ferrari, 0},
			{VehicleType.Leisure_Libero, 0},
			{VehicleType.Limo_Cadillac_Presidential, 0},
			{VehicleType.Mustang_fastback, 0},
			{VehicleType.Smart_ForTwo, 0},
			{VehicleType.Sports_monster, 0},
			{VehicleType.Toyota_Camry, 0},
		};

	    /// <summary>
	    /// Vehicle prices, used only as the base for the coin cost of a repair.
	    /// </summary>
	    public static readonly Dictionary<VehicleType, int> vehiclesToPriceMap = new Dictionary<VehicleType, int>
	    {
	        { VehicleType.Honda_CRV, 200 },
	        { VehicleType.Toyota_Camry, 500 },
	        { VehicleType.Smart_ForTwo, 800 },
	        { VehicleType.Limo_Cadillac_Presidential, 2800 },
	        { VehicleType.Mustang_fastback, 4000 },
	        { VehicleType.Leisure_Libero, 5200 },
	        { VehicleType.LA_Ferrari, 8700 },
	        { VehicleType.Ariel_Nomad, 15000 },
	        { VehicleType.Chrysler_Prowler, 25000 },
	        { VehicleType.Sports_monster, 30000 }                
	    };

		public int GetVehicleDefaultHealth()
		{
			return GetVehicleDefaultHealth(currentVehicleType);
		}
		
		public int GetVehicleDefaultHealth(VehicleType vtype)
		{
			int defaultVal;
			
			if(vehiclesDefaultHealth.TryGetValue(vtype, out defaultVal))
			{

				// With the booster the base is multiplied by HEALTH_BOOSTER_MULTIPLIER, 2 by
				// default, so Honda_CRV goes from 65 to 130.
				if(isHealthBoosterAvalible)
				{
					Debug.Log(">>>>>>>>>> TVP >>>>>>>> HEALTH_BOOSTER_MULTIPLIER: " + PluginManagerUtil.GetRemoteParameterFloat(RemoteParamName.HEALTH_BOOSTER_MULTIPLIER, 2f));

					return Mathf.RoundToInt(defaultVal * PluginManagerUtil.GetRemoteParameterFloat(RemoteParamName.HEALTH_BOOSTER_MULTIPLIER, 2f));
				}
				else
				{
					return defaultVal;
				}
			}
			else
			{
				// A vehicle missing from the table gets a maximum of 50.
				return 50;
			}
		}
		
		int GetVehicleCurrentHealthRemote(VehicleType vtype)
		{
			// The prefs key is "Health" plus the enum name, and a vehicle with no saved value
			// starts at full default health.
			return PluginAgents.RemotePrefsAgent.GetInt(perfsHealth_name + vtype.ToString(), GetVehicleDefaultHealth(vtype));
		}

		#endregion

		#region repair kit logic
		
		
		public int RepairKitCount
		{
			get{
				// Kept in Unity PlayerPrefs rather than the remote prefs used for health and
				// upgrade flags.
				return PlayerPrefs.GetInt(perfsRepairKit_name, 0);
			}
			set{
				// No bounds are applied, so callers must not drive the count below zero.
				PlayerPrefs.SetInt(perfsRepairKit_name, value);
				Debug.Log(">>>>>>>>>>>>>>>  RepairKitCount: " + RepairKitCount);
				OnRepairKitCountChanged();
			}
		}
		

		public bool ShouldShowRepairButton_general()
		{
			return ShouldShowRepairButton_general(currentVehicleType);
		}

		public bool ShouldShowRepairButton_general(VehicleType vType)
		{
			// The threshold is 90% of maximum, so with a maximum of 45 (40.5) a health of 40 shows
			// the button and 41 does not.
			if(GetVehicleCurrentHealth(vType) < GetVehicleDefaultHealth(vType) * 0.9f && !isDemageDisabled)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool ShouldShowRepairButton_repairKit()
		{
			if(RepairKitCount > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public bool ShouldShowRepairButton_coins()
		{
			return ShouldShowRepairButton_coins(currentVehicleType);
		}
		
		public bool ShouldShowRepairButton_coins(VehicleType vType)
		{
			// Affordable means the store's currency count covers the full cost from
			// GetRepairForCoinsCost.
			if(IAP.StoreManager.Instance.CurrencyCount >= GetRepairForCoinsCost(vType))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public int GetRepairForCoinsCost()
		{
			return GetRepairForCoinsCost(currentVehicleType);
		}
		
		public int GetRepairForCoinsCost(VehicleType vType)
		{
			int VehiclePrice;
			
			if(vehiclesToPriceMap.TryGetValue(vType, out VehiclePrice))
			{
				Debug.Log(">>>>>>>>>> TVP >>>>>>>> REPAIR_WITH_COINS_COST: " + PluginManagerUtil.GetRemoteParameterFloat(RemoteParamName.REPAIR_WITH_COINS_COST, 0.2f) +  "   >>>>>>>"+ VehiclePrice);
				// The cost is the vehicle price times REPAIR_WITH_COINS_COST, 0.2 by default, so
				// Toyota_Camry costs 500 * 0.2 = 100 coins.
				return Mathf.RoundToInt(VehiclePrice * PluginManagerUtil.GetRemoteParameterFloat(RemoteParamName.REPAIR_WITH_COINS_COST, 0.2f));
			}
			else
			{
				// A vehicle without a price costs 999 coins.
				return 999;
			}
		}
		
		
		#endregion

		#region get repair methods

		public int GetVehicleCurrentHealth()
		{
			return GetVehicleCurrentHealth(currentVehicleType);
		}

		public int GetVehicleCurrentHealth(VehicleType vtype)
		{
			int val;
			if(vehiclesCurrentHealth.TryGetValue(vtype, out val))
			{
				return val;
			}
			
			// -1 marks a vehicle with no entry, which callers such as SetVehicleCurrentHealth
			// treat as a value to be replaced.
			return -1;
		}
		
		public void RepairVehice(RemoteParamName remoteParamName)
		{
			RepairVehice(currentVehicleType, remoteParamName);
		}

		public void RepairVehice(VehicleType vtype, RemoteParamName remoteParamName)
		{
			Debug.Log(">>>>>>>>>>>>    RepairVehice >>>>>>>>>>> " + vtype.ToString());

			//log stat
			switch(remoteParamName)
			{
			case RemoteParamName.REPAIR_AMOUNT_COINS:
				LogEvent(repair_withCoins);
				break;
			case RemoteParamName.REPAIR_AMOUNT_REPAIR_KIT:
				LogEvent(repair_withRepairKit);
				break;
			case RemoteParamName.REPAIR_AMOUNT_VIDEO:
				LogEvent(repair_withVIDEO);
				break;
			}
			
			int currentHealth = GetVehicleCurrentHealth(vtype);
			
			int repairValue = GetRepairValue(vtype, remoteParamName);
			
			// The sum may pass the maximum, which SetVehicleCurrentHealth clamps: current 20 plus
			// a full repair of 45 is stored as 45.
			SetVehicleCurrentHealth(vtype,currentHealth + repairValue);
		}
		
		int GetRepairValue(VehicleType vtype, RemoteParamName remoteParamName)
		{
			// In percentage mode the amount is a share of the default health: 1 repairs to full
			// health (1 * 45 = 45) and 0.5 repairs half of it.
			float amount = PluginManagerUtil.GetRemoteParameterFloat(remoteParamName, 1);
			
			Debug.Log(">>>>>>>>>> TVP >>>>>>>> REPAIR_AMOUNT TYPE: " + remoteParamName.ToString());
			Debug.Log(">>>>>>>>>> TVP >>>>>>>> REPAIR_AMOUNT: " + amount);
			Debug.Log(">>>>>>>>>> TVP >>>>>>>> REPAIR_AMOUNT_IS_PERCENTAGE: " + PluginManagerUtil.GetRemoteParamBool(RemoteParamName.REPAIR_AMOUNT_IS_PERCENTAGE, true));

			if(PluginManagerUtil.GetRemoteParamBool(RemoteParamName.REPAIR_AMOUNT_IS_PERCENTAGE, true))
			{
				float defaultHealth = GetVehicleDefaultHealth(vtype);
				return Mathf.RoundToInt(amount * defaultHealth);
			}
			else
			{
				// Otherwise the parameter is a fixed number of health points, rounded to an int.
				return Mathf.RoundToInt(amount);
			}
		}
		
		public void SetVehicleCurrentHealth(VehicleType vtype, int val)
		{
			// The check uses the unclamped value, so a call with an equal value writes nothing and
			// raises no event.
			if(GetVehicleCurrentHealth(vtype) != val)
			{
			// Health is kept between 0 and the current, possibly boosted, maximum.
			vehiclesCurrentHealth[vtype] = Mathf.Clamp(val, 0, GetVehicleDefaultHealth(vtype));
			
			// The raw value is saved, not the clamped one, and later loads in Awake and
			// InitVehicleHealthValuesRemote clamp it again.
			PluginAgents.RemotePrefsAgent.SetInt(perfsHealth_name + vtype.ToString(),val);
			
			OnVehicleHealthUpdated(vtype, vehiclesCurrentHealth[vtype]);
			}
		}

		#endregion

		#region stats

		public static string eventBaseName = "Repair_Kit_menu";

		public static string repair_withCoins 	= "__REPAIR_WITH_COINS__";
		public static string repair_withVIDEO 	= "__REPAIR_WITH_VIDEO__";
		public static string repair_withRepairKit 	= "__REPAIR_WITH_REPAIR_KIT__";
		public static string repair_buy_Indestructible 	= "__BUY_Indestructible_UPGRADE__";
		public static string repair_buy_healthBosster 	= "__BUY_Health_Booster__";
		private void LogEvent(string info)
		{
			// Each stat is sent as one name, the base followed by the suffix, for example
			// Repair_Kit_menu__REPAIR_WITH_COINS__.
			PluginManager.LogEvent(eventBaseName + info);
	    }

	    #endregion

	}
}
