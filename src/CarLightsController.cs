/*
 * Configures a car's lights. Start sets each light to range 25, spot angle 50 and intensity 3,
 * then turns them off. On "Night" scenery on devices faster than Medium, traffic cars let Update
 * switch lights by visibility. Other cars instead get a culling mask chosen by device class and
 * have their lights switched on for good.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Gameplay;

public class CarLightsController : MonoBehaviour 
{

	public bool isTrafficCar;
	public Renderer carRenderer1;
	public Renderer carRenderer2;
	public CarLightFlare carLightFlare;
	int rate;
		bool allowCarsLights;
	/// <summary>
	/// Starting as true lets the LightsCon(false) call in Start actually switch the lights off,
	/// because LightsCon acts only when the state changes.
	/// </summary>
	bool state = true;
	public List<Light> lights = new List<Light>();	
		// Use this for initialization
		void Start () 
		{
		foreach (Light l in lights) {
						l.range = 25;
						l.spotAngle = 50;
			l.intensity = 3;
				}
		LightsCon(false);
				if (Settings.GameSettings.Instance.loadedLevelSettings.SceneryName.Contains ("Night") &&
			!Performance.DevicePerformance.Instance.ClassSlowerEqual (Performance.DevicePerformanceClass.Medium)) {
						if (isTrafficCar) {
								allowCarsLights = true;
						} else {
				// Devices at Medium_Fast or slower use the LOW light mask; faster ones use the
				// HIGH mask.
				if(Performance.DevicePerformance.Instance.ClassSlowerEqual (Performance.DevicePerformanceClass.Medium_Fast))
				{
					if (!isTrafficCar) {
						SetLightsMask = GameManager.Instance.vehicleLights_LOW;
					} else {
						SetLightsMask = GameManager.Instance.trafficCarLights_LOW;
					}

				}
				else
				{
					if (!isTrafficCar) { 

						SetLightsMask = GameManager.Instance.vehicleLights_HIGH;
					} else {
						SetLightsMask = GameManager.Instance.trafficCarLights_High;
					}
								
				}
							
				LightsCon(true);	
						}
				}



		}
	void LightsCon(bool enable)
	{
		// Acts only on a real change, so repeated calls with the same value cost nothing.
		if (state != enable) {
			state = enable;
			foreach (Light l in lights) {
					l.enabled = enable;
			}
			// Traffic cars also switch their flare and brake flares together with the lights.
			if (isTrafficCar && carLightFlare != null) {
					foreach (LensFlare lf in carLightFlare.brakeFlares) {
					lf.enabled = enable;
				}
				foreach (LensFlare lf in carLightFlare.flares) {
					lf.enabled = enable;
				}
			}
		}
	}

	LayerMask SetLightsMask {
		set {
			foreach (Light l in lights) {
				l.cullingMask = value;
		}
		}
	}

		// Update is called once per frame
		void Update () {
				if (allowCarsLights) {
			if (isTrafficCar) {
				rate ++;
				// rate is not reset, so after the first ten frames the check runs on every Update;
				// lights are on when either renderer is visible.
				if (rate > 10) {
					if (carRenderer1.isVisible || carRenderer2.isVisible) {
						LightsCon (true);												
					} else {
						LightsCon (false);
					}
				}
			}
		}
		}
}
