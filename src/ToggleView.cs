/*
 * Camera button that cycles through the configured views. Each press normally advances counter,
 * wrapping to 0 past the end, then applies the view's camera type, sets the position only for
 * Standard cameras, and raises OnToggled. A vehicle load resets to the first view. A free-camera
 * move sets init, so a press while in the Free position re-applies the current view rather than
 * advancing.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Cameras;

public class ToggleView : ButtonCommand
{
    [System.Serializable]
    public struct ViewType
    { 
        public CameraType cameraType;
        public RelativeCameraPosition cameraPosition;        
        
        public ViewType(CameraType cameraType, RelativeCameraPosition cameraPosition)
        {
            this.cameraType = cameraType;
            this.cameraPosition = cameraPosition;
        }
    }

    public event System.Action<CameraType> OnToggled;

    public CameraType defaultCamera;

    bool init = false;

    public List<ViewType> views;

    /// <summary>
    /// Index into views of the active view.
    /// </summary>
    int counter = 0;

    protected override void Awake()
    {
        base.Awake();
        // Subscribes directly through GameManager.Instance and CameraFreeMove.Instance, so both
        // must exist when Awake runs.
        ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded += OnVehicleLoaded;
        CameraFreeMove.Instance.CameraMoved += HandleCameraMoved;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (ParkingGame.Gameplay.GameManager.Instance != null)
        {
            ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded -= OnVehicleLoaded;
        }

        if (CameraFreeMove.Instance != null)
        {
            CameraFreeMove.Instance.CameraMoved -= HandleCameraMoved;
        }
    }

    void OnVehicleLoaded()
    {
		init = false;
			counter = 0;
		if (views.Count == 0)
			return;
		CameraSettingsManager.Instance.ChangeCameraType (views [counter].cameraType);
		// Sets the position only for a Standard view when no intro animation will play: there is
		// no intro instance, the intro should not show, or the level disables it.
		if (views [counter].cameraType == CameraType.Standard &&
			(
				ParkingGame.IntroCameraAnimation.IntroCameraAnimations.Instance == null ||
				(ParkingGame.IntroCameraAnimation.IntroCameraAnimations.Instance != null &&
				 (!ParkingGame.IntroCameraAnimation.IntroCameraAnimations.Instance.ShouldShowIntro ||
				  (ParkingGame.Gameplay.GameManager.Instance.CurrentLevelSettings != null && 
				   !ParkingGame.Gameplay.GameManager.Instance.CurrentLevelSettings.EnableIntroCameraAnim)
				  )))) { 
			CameraSettingsManager.Instance.SetCameraPosition (views [counter].cameraPosition);
				}
    }

    void HandleCameraMoved()
    {
        init = true;
    }

    public void ChangeCamera(CameraType cameraType, RelativeCameraPosition cameraPosition)
    {
        // Picks the last view whose position matches; if none matches, the current view is applied
        // again.
        for (int i = 0; i < views.Count; i++)
        {
            if (views[i].cameraPosition == cameraPosition)
            {
                counter = i;
            }
        }

        init = false;
        CameraSettingsManager.Instance.ChangeCameraType(views[counter].cameraType);
        if (views[counter].cameraType == CameraType.Standard)
        {
            CameraSettingsManager.Instance.SetCameraPosition(views[counter].cameraPosition);
        }

        if (OnToggled != null)
            OnToggled(views[counter].cameraType);
    }

    protected override void HandlePressed(Button button)
    {
        base.HandlePressed(button);

        if (views.Count == 0)
            return;

		// The index stays put only when init is true, the camera is Free and it is not a Cabin
		// camera. After a vehicle load init is false, so the first press moves to view 1.
		if (!init || CameraSettingsManager.Instance.CurrentCameraPosition != RelativeCameraPosition.Free || CameraSettingsManager.Instance.CurrentCamType == CameraType.Cabin) {
			counter ++;
		}
        init = true;
        // Wraps around; for example, with 3 views, counter 2 becomes 3 and then 0.
        if (counter >= views.Count)
            counter = 0;

        CameraSettingsManager.Instance.ChangeCameraType(views[counter].cameraType);
        if (views[counter].cameraType == CameraType.Standard)
        {
            CameraSettingsManager.Instance.SetCameraPosition(views[counter].cameraPosition);
        }

        if (OnToggled != null)
            OnToggled(views[counter].cameraType);
    }
}
