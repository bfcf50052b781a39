/*
 * Drives a car's lens flares. Start turns every flare and brake flare off and sets their fade
 * speed to 7. It turns the main flares on only for "Night" scenery on devices faster than Medium,
 * where it also grabs the car camera and enables animation. While animating, the flare brightness
 * follows camera distance.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Cameras;

public class CarLightFlare : MonoBehaviour 
{

	public List<LensFlare> flares = new List<LensFlare>();



		public List<LensFlare> brakeFlares = new List<LensFlare>();

        /// <summary>
        /// Write-only switch that sets every brake flare on or off at once; CarLightsController
        /// flips these flares for traffic cars.
        /// </summary>
        public bool EnableBrakeFlares
    {
        set 
        {
            foreach (LensFlare l in brakeFlares)
            {
                l.enabled = value;
            }
        }
    }

    public float brightnessMultiplier = 1;

    CarCameras cam;

    float bright;
    bool anim;

    int rate;

    // Use this for initialization
    void Start()
    {

        anim = false;
        foreach (LensFlare l in flares)
        {
            l.enabled = false;
        }

        EnableBrakeFlares = false;

        foreach (LensFlare l in brakeFlares)
        {
            l.fadeSpeed = 7;
        }

        foreach (LensFlare l in flares)
        {
            l.fadeSpeed = 7;
        }
        if (Settings.GameSettings.Instance.loadedLevelSettings.SceneryName.Contains("Night"))
        {
            if (Performance.DevicePerformance.Instance.ClassSlowerEqual(Performance.DevicePerformanceClass.Medium))
            {
                anim = false;
                foreach (LensFlare l in flares)
                {
                    l.enabled = false;
                }

                foreach (LensFlare l in brakeFlares)
                {
                    l.enabled = false;
                }

            }
            else
            {
                cam = CameraSettingsManager.Instance.CarCamera;
                anim = true;
                foreach (LensFlare l in flares)
                {
                    l.enabled = true;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (anim)
        {
            // Counts frames so that brightness is recomputed only once rate exceeds 10, i.e. every
            // eleventh frame.
            rate++;
            if (rate > 10 && cam != null && gameObject.activeSelf)
            {
                rate = 0;
                // Brightness falls off with distance; for example, distance 10 and multiplier 1
                // give 5 / 10 = 0.5.
                bright = (5f / cam.distance) * brightnessMultiplier;
                foreach (LensFlare l in flares)
                {
                    l.brightness = bright;
                }
            }
        }
    }
}
