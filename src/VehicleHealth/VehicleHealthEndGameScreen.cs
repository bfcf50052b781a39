/*
 * Draws the current vehicle's health bar and percentage on the end-of-game screen and turns its
 * repair button on or off. It waits for VehicleHealthDataManager to raise InstanceInit, then shows
 * the bar half a second later. After that it redraws on level load, when the EndGameMenu window
 * opens and on every health change. The silver bar is used with the health booster and the normal
 * one without it. With damage disabled both bars are hidden and the indestructible icon is shown
 * instead.
 */
using UnityEngine;
using Animations;

namespace VehicleHealth {
	public class VehicleHealthEndGameScreen : MonoBehaviour {

		[SerializeField] private exSpriteFont healthVal;
		
		[SerializeField] private exSpriteBorder 		bar_normal;
		[SerializeField] private exSpriteBorder 		bar_silver;
		[SerializeField] private GameObject				indestructibleIcon;
		[SerializeField] private GameObject				barsBkg;
		
		private exSpriteBorder bar_current;
		private ExBorderAnimation bar_current_anim;
		
		private float rate;
		
		[SerializeField] private float baseLenght = 700f;

		public RepairButton repairButton;
		
		void OnDestroy(){
			VehicleHealthDataManager.InstanceInit -= VehicleHealthDataManager_InstanceInit;
			
			if(VehicleHealthDataManager.Instance != null)
			{
				VehicleHealthDataManager.Instance.VehicleHealthUpdated -= Instance_VehicleHealthUpdated;
			}
			
			if(ParkingGame.Gameplay.GameManager.Instance != null)
			{
				ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= Instance_LevelLoaded;
			}

			if(MenuManager.Instance != null)
			{
				MenuManager.Instance.MenuOpen -= MenuManager_Instance_MenuOpen;
			}
		}

		void Start () 
		{
			// Both bars start hidden and are only shown by SetupVehicleHealthBar once the data
			// manager is ready.
			DisableHealthBars();
			if(healthVal != null)healthVal.gameObject.SetActive(false);

			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += Instance_LevelLoaded;

			// If the manager is already initialized the handler runs now, because InstanceInit
			// would not be raised again.
			if(!VehicleHealthDataManager.IsInitialized)
			{
				VehicleHealthDataManager.InstanceInit += VehicleHealthDataManager_InstanceInit;
			}
			else
			{
				VehicleHealthDataManager_InstanceInit();
			}
			
			MenuManager.Instance.MenuOpen += MenuManager_Instance_MenuOpen;
		}

		void Instance_LevelLoaded ()
		{
			UpdateVehicleInfo();
		}

		void MenuManager_Instance_MenuOpen (MenuWindow menu)
		{
			// Windows are matched by name, so only the end-game menu causes a redraw.
			if(menu.name=="EndGameMenu")
			{
				UpdateVehicleInfo();
			}
		}
		
		public void DisableHealthBars()
		{
			bar_silver.gameObject.SetActive(false); 
			bar_normal.gameObject.SetActive(false); 
			
			bar_silver.gameObject.GetComponent<ExBorderAnimation>().Rewind();
			bar_normal.gameObject.GetComponent<ExBorderAnimation>().Rewind();
			
			if(indestructibleIcon != null)indestructibleIcon.SetActive(VehicleHealthDataManager.Instance.isDemageDisabled);
			if(barsBkg != null)barsBkg.SetActive(!VehicleHealthDataManager.Instance.isDemageDisabled);
			
			if(VehicleHealthDataManager.Instance.isDemageDisabled){
				repairButton.EnableButton = false;
			}
		}
		
		public void SetupVehicleHealthBar()
		{
			// With damage disabled no bar is chosen, which leaves bar_current null and skips the
			// bar update in UpdateBarWidth.
			if(VehicleHealthDataManager.Instance.isDemageDisabled){
				repairButton.EnableButton = false;
				return;
			}
			
			if(VehicleHealthDataManager.Instance.isHealthBoosterAvalible)
			{
				bar_current = bar_silver;
				bar_silver.gameObject.SetActive(true);
			}
			else
			{
				bar_current = bar_normal;
				bar_normal.gameObject.SetActive(true);
			}
			bar_current_anim = bar_current.gameObject.GetComponent<ExBorderAnimation>();
			
			UpdateBarWidth(VehicleHealthDataManager.Instance.currentVehicleType);
		}

		void VehicleHealthDataManager_InstanceInit ()
		{
			VehicleHealthDataManager.InstanceInit -= VehicleHealthDataManager_InstanceInit;
			if(healthVal != null)healthVal.gameObject.SetActive(true);
			// The half-second delay is what shows the bar after the screen starts.
			this.Invoke("EnableHealthBarInMenu",0.5f);
			VehicleHealthDataManager.Instance.VehicleHealthUpdated += Instance_VehicleHealthUpdated;
		}
		
		void Instance_VehicleHealthUpdated (VehicleType updatedType, int updatedHealth)
		{
			UpdateVehicleInfo();
		}

		void EnableHealthBarInMenu()
		{					
			if(healthVal != null)healthVal.gameObject.SetActive(true);
			
			SetupVehicleHealthBar();
			
			UpdateVehicleInfo();
		}

		void UpdateVehicleInfo()
		{
			VehicleType currentVehicleType = Settings.GameSettings.Instance.loadedLevelSettings.VehicleType;
			// Pushes the loaded level's vehicle into the manager so its overloads without a
			// vehicle type use the same vehicle.
			VehicleHealthDataManager.Instance.currentVehicleType = currentVehicleType;

			UpdateBarWidth(currentVehicleType);
			// Shown on every refresh unless damage is disabled, which keeps it hidden as set up.
			repairButton.EnableButton = !VehicleHealthDataManager.Instance.isDemageDisabled;
		}

		
		void UpdateBarWidth(VehicleType vehicleType)
		{
			float currentHealth = VehicleHealthDataManager.Instance.GetVehicleCurrentHealth(vehicleType);
			float maxHealth = VehicleHealthDataManager.Instance.GetVehicleDefaultHealth(vehicleType);
			
			if(bar_current != null && bar_current.gameObject.activeInHierarchy)
			{
				// With health 20 of 45 the rate is 0.444, so the width is 700 * 0.444 = 311,
				// always clamped to between 100 and baseLenght.
				rate = currentHealth/maxHealth;
				bar_current.width = Mathf.Round(Mathf.Clamp(baseLenght * rate, 100, baseLenght));

				// Below 30% health the bar animation plays; otherwise it is rewound.
				if(rate< 0.3f){
					bar_current_anim.Play();
				}else{
				bar_current_anim.Rewind();}
			}
			
			if(healthVal != null)
			{
				// The text is set even while the bar is hidden: 20 of 45 shows "44%".
				healthVal.text = ""+Mathf.RoundToInt(currentHealth/maxHealth * 100)+"%"; 
			}
		}
	}
}
