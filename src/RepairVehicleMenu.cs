/*
 * Decides which repair and upgrade offers a repair popup shows each time it opens, and plays smoke
 * effects while it is visible. Start subscribes to the menu manager's open and close events and
 * runs Init either at once or when the plugin manager reports ready. Init reads remote display
 * frequencies and resets the saved show counts when a frequency changes. Each open picks one
 * button from each competing pair (video vs coins, double health vs indestructible) through
 * getRandomOption, whose balancing counts persist in PlayerPrefs. The Enable* setters toggle the
 * buttons and record what was shown for later picks.
 */
using UnityEngine;
using UnityEngine.UI;
using VehicleHealth;
using IAP;

public class RepairVehicleMenu : MonoBehaviour {

	[SerializeField]
	VehicleHealth.RepairKitButtonCommand 		repairKitButton;
	[SerializeField]
	VehicleHealth.RepairForCoinsButtonCommand 	repairForCoinsButton;

	[SerializeField]
	GameObject 									repairForVideoButton;

	[SerializeField]
	GameObject repairKit_buy;
	[SerializeField]
	GameObject repairKit_use;

	[SerializeField]
	GameObject doubleHealthButton;
	[SerializeField]
	GameObject indestructibleButton;

	[SerializeField]
	Transform imagesParent;

	/// <summary>
	/// Replaced in Start by the GameObject's own name, so open and close events are matched by
	/// comparing the MenuWindow's name against this object's name.
	/// </summary>
	[SerializeField]
	private string menuName = string.Empty;

	[SerializeField]
	private ParticleSystem[] particleSmoke;

	/// <summary>
	/// Chance between 0 and 1 that the first option of a pair wins. Both stay 0 until Init runs,
	/// and at 0 getRandomOption always picks the second option.
	/// </summary>
	private float showVideoButtonFreq;
	private float showDoubleHealthButtonFreq;

	private bool _enableParticleSmoke;

	private bool _enableVideoButton;
	private bool _enableCoinsButton;

	private bool _enableDoubleHealthButton;
	private bool _enableIndestructibleButton;


	/// <summary>
	/// Unsubscribes from the events Start may have joined. The null check covers a menu manager
	/// that is already gone during teardown.
	/// </summary>
	void OnDestroy(){
		if (MenuManager.Instance != null) {
			MenuManager.Instance.MenuOpen -= Instance_MenuOpen;
			MenuManager.Instance.MenuClose -= Instance_MenuClose;
		}
		PluginManager.PluginManagerIsReadyEvent -= PluginManager_PluginManagerIsReadyEvent;
	}

	void Start () {
		menuName = gameObject.name;

		MenuManager.Instance.MenuOpen += Instance_MenuOpen;
		MenuManager.Instance.MenuClose += Instance_MenuClose;

		// Init needs remote parameters, so it waits for the plugin manager's ready event if the
		// plugin manager is not ready yet.
		if (PluginManager.IsPluginManagerReady) {
			Init ();
		} else {
			PluginManager.PluginManagerIsReadyEvent += PluginManager_PluginManagerIsReadyEvent;
		}
	}

	void PluginManager_PluginManagerIsReadyEvent() {
		Init ();
	}

	void Init(){
		// Falls back to 0.5 when no remote value is available, which makes getRandomOption
		// alternate between the two options.
		showVideoButtonFreq = PluginManagerUtil.GetRemoteParameterFloat (RemoteParamName.REPAIR_POPUP_VIDEO_BUTTON_FREQUENCY, 0.5f);
		showDoubleHealthButtonFreq = PluginManagerUtil.GetRemoteParameterFloat (RemoteParamName.REPAIR_POPUP_HEALTH_BOOSTER_BUTTON_FREQUENCY, 0.5f);

		// Compares at two decimals, so 0.5 and 0.504 count as equal. A real change clears both
		// counts so that the balancing starts over under the new ratio.
		if (Mathf.RoundToInt (showVideoButtonFreq * 100f) != Mathf.RoundToInt (freqSaved_video * 100f)) {
			freqSaved_video = showVideoButtonFreq;
			numOfShowedVideoButton = 0;
			numOfShowedCoinsButton = 0;
		}

		if (Mathf.RoundToInt (showDoubleHealthButtonFreq * 100f) != Mathf.RoundToInt (freqSaved_double * 100f)) {
			freqSaved_double = showDoubleHealthButtonFreq;
			numOfShowedDoubleHealthButton = 0;
			numOfShowedIndestructibleButton = 0;
		}
	}

	void Instance_MenuClose (MenuWindow menu) {
		if (menu.name == menuName) {
			EnableParticleSmoke = false;
		}
	}

	void Instance_MenuOpen (MenuWindow menu) {
		// Events for every menu arrive here, and only this popup's own window is handled.
		if (menu.name == menuName) {
			repairKitButton.gameObject.SetActive (VehicleHealthDataManager.Instance.ShouldShowRepairButton_repairKit());

			bool shouldShowRepairButton_coins = VehicleHealthDataManager.Instance.ShouldShowRepairButton_coins ();
			bool isVideoAdAvailable = VideoAdRequest.IsVideoAdAvailable (VideoAdRequest.VideoAdVariant.VIDEO);

			// When both options are possible, exactly one of them is shown. Otherwise each is
			// shown only if it is itself available, so at most one is shown in either case.
			if (shouldShowRepairButton_coins && isVideoAdAvailable) {
				EnableVideoButton = getRandomOption(showVideoButtonFreq, numOfShowedVideoButton, numOfShowedCoinsButton, lastButton_coinsVideo);
				EnableCoinsButton = !EnableVideoButton;
			} else {
				EnableVideoButton = isVideoAdAvailable;
				EnableCoinsButton = shouldShowRepairButton_coins;
			}


			// The buy button appears only when there is no kit to use and the store has
			// initialised. The use button appears only when there is a kit to use.
			repairKit_buy.SetActive (!VehicleHealthDataManager.Instance.ShouldShowRepairButton_repairKit () && StoreManager.Instance.IsInitialized);
			repairKit_use.SetActive (VehicleHealthDataManager.Instance.ShouldShowRepairButton_repairKit ());

			bool doubleHealthAvailable = !StoreManager.Instance.ItemOrDependenciesPurchaseCheck (IAPItemID.iap_HealthBooster);
			bool indestructibleAvailable = !StoreManager.Instance.ItemOrDependenciesPurchaseCheck (IAPItemID.iap_IndestructibleMode);

			if (doubleHealthAvailable && indestructibleAvailable) {
				EnableDoubleHealthButton = getRandomOption(showDoubleHealthButtonFreq, numOfShowedDoubleHealthButton, numOfShowedIndestructibleButton, lastButton_doubleIndestructible);
				EnableIndestructibleButton = !EnableDoubleHealthButton;
			} else {
				EnableDoubleHealthButton = StoreManager.Instance.IsInitialized && doubleHealthAvailable;
				EnableIndestructibleButton = StoreManager.Instance.IsInitialized && indestructibleAvailable;
			}

			// Activates only the child whose name equals the current vehicle type's enum name and
			// hides every other child.
			foreach (Transform image in imagesParent) {
				if (image.name == VehicleHealthDataManager.Instance.currentVehicleType.ToString()) {
					image.gameObject.SetActive (true);
				} else {
					image.gameObject.SetActive (false);
				}
			}

			EnableParticleSmoke = true;
		}
	}

	/// <summary>
	/// Returns true to show the first option. A frequency of 1.0 always gives true, 0 always gives
	/// false, and 0.5 alternates using lastButton. Any other value draws a roll and then corrects
	/// it with the running counts. For freq 0.7, a roll of 0–699 shows the first option while its
	/// lead over the second is below 7. A higher roll shows the second option unless the second
	/// already leads by 3 or more.
	/// </summary>
	bool getRandomOption(float freq, int numOfShowedMain, int numOfShowedSec, int lastButton){

		bool res = true;

		if (Mathf.RoundToInt (freq * 10f) == 10) {
			res = true;
		} else if (Mathf.RoundToInt (freq * 10f) == 0) {
			res = false;
		} else if (Mathf.RoundToInt (freq * 10f) == 5) {
			// lastButton is 2 after the second option was shown, so the first option follows.
			// After 1, or 0 before anything was shown, the second option follows.
			res = lastButton >= 2;
		} else {
			// The integer overload yields 0–999 before conversion to float.
			float randVal = UnityEngine.Random.Range (0, 1000);
			if (randVal < (freq * 1000f)) {
				res = numOfShowedMain - numOfShowedSec < (freq * 10f);
			} else {
				res = !(numOfShowedSec - numOfShowedMain < (10f - (freq * 10f)));
			}
		}

		return res;
	}

	bool EnableParticleSmoke {
		get {
			return _enableParticleSmoke;
		}
		set {
			// Acts only on a change, so setting true again does not restart the smoke or recompute
			// its rate.
			if (_enableParticleSmoke != value) {
				_enableParticleSmoke = value;
				if (value) {
					// Smoke is denser the more damaged the vehicle is. For example, default 100
					// and current 20 give 5. The current value is floored at 1 to avoid division
					// by zero, and the result is kept between 2 and 6.
					float emissionRate = Mathf.Clamp(VehicleHealthDataManager.Instance.GetVehicleDefaultHealth()/Mathf.Clamp(VehicleHealthDataManager.Instance.GetVehicleCurrentHealth(),1, 99999), 2, 6);

					foreach (ParticleSystem ps in particleSmoke) {
						ps.Play ();
						ParticleSystem.EmissionModule em = ps.emission;
						em.rateOverTime = emissionRate;
					}
				} else {
					foreach (ParticleSystem ps in particleSmoke) {
						ps.Stop ();
					}
				}
			}
		}
	}

	void Update() {
		if (_enableParticleSmoke) {
			// While the game is paused through timeScale, the particles are stepped with unscaled
			// time so the smoke keeps moving behind the popup.
			if (Time.timeScale < 0.01f) {
				foreach (ParticleSystem ps in particleSmoke) {
					ps.Simulate (Time.unscaledDeltaTime, true, false);
				}
			}
		}
	}


	/// <summary>
	/// Show counts and markers live in PlayerPrefs, so the balancing carries across sessions. Each
	/// read and write goes straight to PlayerPrefs.
	/// </summary>
	int numOfShowedVideoButton {
		get{ return PlayerPrefs.GetInt ("numOfShowedVideoButton", 0);}
		set{ PlayerPrefs.SetInt ("numOfShowedVideoButton", value);}
	}
	int numOfShowedCoinsButton {
		get{ return PlayerPrefs.GetInt ("numOfShowedCoinsButton", 0);}
		set{ PlayerPrefs.SetInt ("numOfShowedCoinsButton", value);}
	}

	int numOfShowedDoubleHealthButton {
		get{ return PlayerPrefs.GetInt ("numOfShowedDoubleHealthButton", 0);}
		set{ PlayerPrefs.SetInt ("numOfShowedDoubleHealthButton", value);}
	}
	int numOfShowedIndestructibleButton {
		get{ return PlayerPrefs.GetInt ("numOfShowedIndestructibleButton", 0);}
		set{ PlayerPrefs.SetInt ("numOfShowedIndestructibleButton", value);}
	}

	float freqSaved_video {
		get{ return PlayerPrefs.GetFloat ("freqSaved_video", 0);}
		set{ PlayerPrefs.SetFloat ("freqSaved_video", value);}
	}
	float freqSaved_double {
		get{ return PlayerPrefs.GetFloat ("freqSaved_", 0);}
		set{ PlayerPrefs.SetFloat ("freqSaved_", value);}
	}

	/// <summary>
	/// 1 means the first option of the pair was shown last, 2 means the second, and 0 means neither
	/// has been shown yet.
	/// </summary>
	int lastButton_coinsVideo {
		get{ return PlayerPrefs.GetInt ("lastButton_coinsVideo", 0);}
		set{ PlayerPrefs.SetInt ("lastButton_coinsVideo", value);}
	}
	int lastButton_doubleIndestructible {
		get{ return PlayerPrefs.GetInt ("lastButton_doubleIndestructible", 0);}
		set{ PlayerPrefs.SetInt ("lastButton_doubleIndestructible", value);}
	}

	/// <summary>
	/// Every assignment of true counts as one more showing and updates the marker, even if the
	/// button was already visible.
	/// </summary>
	bool EnableVideoButton {
		get {
			return _enableVideoButton;
		} set {
			_enableVideoButton = value;
			if (value) {
				numOfShowedVideoButton++;
				lastButton_coinsVideo = 1;
			}
			repairForVideoButton.SetActive (value);
		}
	}

	bool EnableCoinsButton {
		get {
			return _enableCoinsButton;
		}
		set {
			_enableCoinsButton = value;
			repairForCoinsButton.gameObject.SetActive (value);
			if (value) {
				lastButton_coinsVideo = 2;
				numOfShowedCoinsButton++;
				// The price is refreshed at each showing rather than cached.
				repairForCoinsButton.cost = VehicleHealthDataManager.Instance.GetRepairForCoinsCost ();
			}
		}
	}


	bool EnableDoubleHealthButton {
		get {
			return _enableDoubleHealthButton;
		} set {
			_enableDoubleHealthButton = value;
			if (value) {
				numOfShowedDoubleHealthButton++;
				lastButton_doubleIndestructible = 1;
			}
			doubleHealthButton.SetActive (value);
		}
	}

	bool EnableIndestructibleButton {
		get {
			return _enableIndestructibleButton;
		} set {
			_enableIndestructibleButton = value;
			if (value) {
				lastButton_doubleIndestructible = 2;
				numOfShowedIndestructibleButton++;
			}
			indestructibleButton.gameObject.SetActive (value);
		}
	}
}
