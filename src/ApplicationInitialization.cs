using UnityEngine;
using AndroidTools;
using Performance;

/// <summary>
/// The start of the app: initializes the quality manager, the plug-in SDK and the device
/// performance, and reports when the quality manager is ready.
/// </summary>
public class ApplicationInitialization : MonoBehaviour
{
	public static bool IsInitialized { get; private set; }

	public static event System.Action InitializedEvent;

	void Start()
	{
		AndroidQualityChangeManager.Instance.IsInitializedEvent += HandleQualityInitialized;
		AndroidQualityChangeManager.Instance.Init();
		PluginManager.Init();
		// After the SDK, so the remote RAM thresholds are used to class the device.
		DevicePerformance.Instance.Init();
	}

	void OnDestroy()
	{
		AndroidQualityChangeManager.Instance.IsInitializedEvent -= HandleQualityInitialized;
	}

	void HandleQualityInitialized()
	{
		AndroidQualityChangeManager.Instance.IsInitializedEvent -= HandleQualityInitialized;
		IsInitialized = true;
		if (InitializedEvent != null)
		{
			InitializedEvent();
		}
	}
}

/// <summary>
/// Loads scenes through the engine and reports each one loaded.
/// </summary>
public static class UnitySceneManager
{
	public static event System.Action<string> LoadSceneFinished;

	public static void LoadScene(string name)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(name);
		if (LoadSceneFinished != null)
		{
			LoadSceneFinished(name);
		}
	}
}
