/*
 * Swaps material shaders according to the device performance class or the iOS device type.
 * InitFunctionalityParams turns the inspector table into one parameter set per listed class and
 * per listed device. SetParameters takes one such set and fills shadersPair, which maps a
 * base-shader key to its replacement shader. UpdateGameObjectList records each scene material with
 * the key of its original shader, and changeShaders applies the replacements. On scene or level
 * load, the list is refreshed and shaders are swapped again. Both sides build keys the same way,
 * so a row's base shader and mode match materials using that shader and mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using Performance;

public class ChangeShadersOnTargetPerformance: ChangeParametersOnTargetPerformanceBaseClass
{
	/// <summary>
	/// One replacement shader for one performance class.
	/// </summary>
	[System.Serializable]
	public class ShaderQualityPair
	{
		public DevicePerformanceClass devicePerformance;
		public Shader changeToShader;
	}

	[System.Serializable]
	public class ShaderDeviceTypePair
	{
		public iOSDeviceType deviceType;
		public Shader changeToShader;
	}

	public enum StandardShaderMode
	{
		Opaque,
		Cutout,
		Fade,
		Transparent
	};

	/// <summary>
	/// One inspector row: the base shader plus mode pick which materials it affects, and the two
	/// arrays give replacements by class and by device type.
	/// </summary>
	[System.Serializable]
	public class ShaderQualityCahnge
	{
		public Shader baseShader;
		public StandardShaderMode mode;
		public ShaderQualityPair[] shaderQualityPair;
		public ShaderDeviceTypePair[] shaderDeviceTypePair;
	}

	public ShaderQualityCahnge[] shaderQualityChange;

	/// <summary>
	/// Parameter keys that InitFunctionalityParams writes and SetParameters reads; the two must
	/// match.
	/// </summary>
	private readonly string qualityChagned = "qualityChanged";
	private readonly string deviceTypeChanged = "deviceTypeChanged";

	/// <summary>
	/// Maps each scene material to the key of its original shader, so the lookup still works after
	/// the material's shader has been replaced.
	/// </summary>
	public Dictionary<Material,string> gameObjectsBaseShaderList = new Dictionary<Material, string> ();
	protected Dictionary<string, Shader> shadersPair = new Dictionary<string, Shader> ();

    /// <summary>
    /// base.Awake is not called here but from InitQuality, so base setup waits for application
    /// initialization.
    /// </summary>
    protected override void Awake()
    {
        shadersPair = new Dictionary<string, Shader>();
        if (ApplicationInitialization.IsInitialized)
        {
            InitQuality();
        }
        else
        {
            ApplicationInitialization.InitializedEvent += InitQuality;
        }
    }

    private void InitQuality()
    {
        ApplicationInitialization.InitializedEvent -= InitQuality;
        functionality = PerformanceFunctionality.NONE;
        

        // With no GameManager yet, work waits for the next scene load; otherwise an empty scene
        // name routes to subscribing to LevelLoaded.
        if (GameManager.Instance == null)
        {
            UnitySceneManager.LoadSceneFinished += HandleLoadSceneFinished;
        }
        else
        {
            HandleLoadSceneFinished (string.Empty);
        }

        base.Awake();
    }

    private void HandleLoadSceneFinished(string sceneName)
    {
        // The "menu" scene is processed at once; other scenes wait for GameManager.LevelLoaded,
        // and nothing happens if GameManager is missing.
        if (sceneName == "menu")
        {
            LevelLoaded();
        }
        else
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.LevelLoaded += HandleLevelLoaded;

            }
        }
        
    }

    private void OnDestroy()
    {
        UnitySceneManager.LoadSceneFinished -= HandleLoadSceneFinished;
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }
    }

    private void HandleLevelLoaded()
    {
        LevelLoaded();
    }

    private void LevelLoaded()
    {
        // The material list must be refreshed before shaders are swapped, or new materials would
        // be skipped.
        UpdateGameObjectList();
        changeShaders(); 
    }

    protected override bool SetParameters(Dictionary<string,string> parameters)
	{
		// Rebuilt from scratch, and a qualityChanged key takes precedence over deviceTypeChanged.
		// Matching compares enum names; for example, the value "Slow" picks every row's Slow
		// entry. Two rows yielding the same key and a matching entry make Dictionary.Add throw.
		shadersPair = new Dictionary<string, Shader> ();

			string value = string.Empty;

		if (parameters.Keys.Contains (qualityChagned)) {
			value = parameters [qualityChagned];
					for (int i = 0; i < shaderQualityChange.Length; i++) {
						for (int j = 0; j < shaderQualityChange [i].shaderQualityPair.Length; j++) {
							
							if (shaderQualityChange [i].shaderQualityPair [j].devicePerformance.ToString () == value) {
                            shadersPair.Add(ShaderAndModeName(shaderQualityChange[i].baseShader, shaderQualityChange[i].mode),
                                shaderQualityChange[i].shaderQualityPair[j].changeToShader);
							}
						}
					}
				} else if (parameters.Keys.Contains (deviceTypeChanged)) {
			value = parameters [deviceTypeChanged];
					for (int i = 0; i < shaderQualityChange.Length; i++) {
						for (int j = 0; j < shaderQualityChange [i].shaderDeviceTypePair.Length; j++) {
							if (shaderQualityChange [i].shaderDeviceTypePair [j].deviceType.ToString () == value) {
                            shadersPair.Add(ShaderAndModeName(shaderQualityChange[i].baseShader, shaderQualityChange[i].mode),
                                shaderQualityChange[i].shaderDeviceTypePair[j].changeToShader);
							}
						}
					}
		}

        return (changeShaders());
	}

	/// <summary>
	/// Returns true when any tracked material's key has a replacement, even if that material
	/// already uses it. The shader is set, and the render queue is reset, only when it differs. An
	/// empty shadersPair returns false.
	/// </summary>
	private bool changeShaders()
	{
			bool changed = false;
			if (shadersPair.Count > 0) {
				foreach (KeyValuePair<Material,string> pair in gameObjectsBaseShaderList) {

					if (gameObjectsBaseShaderList.Keys.Contains (pair.Key) && shadersPair.Keys.Contains (pair.Value)) {
						changed = true;
						if (pair.Key.shader != shadersPair [pair.Value] ) {
							pair.Key.shader = shadersPair [pair.Value];
						ParkingGame.Util.setBackStandardShaderRenderQueue(pair.Key);
						}
					}

				}
			} 
        return (changed);
	}

	/// <summary>
	/// Collects each distinct shared material from every Renderer in the scene. A known material
	/// keeps its stored original key, while a new one gets a key from its current shader. The
	/// result replaces the list, which drops materials that are no longer present.
	/// </summary>
	protected void UpdateGameObjectList()
	{
		Renderer[] objects = FindObjectsOfType (typeof(Renderer)) as Renderer[];
		Dictionary<Material,string> gameObjectsTempShaderList = new Dictionary<Material, string> ();
		
		if (objects != null) {
			foreach (Renderer obj in objects) {
				foreach (Material mat in obj.sharedMaterials) {

					if (mat != null && !gameObjectsTempShaderList.Keys.Contains (mat)) {
                    if (gameObjectsBaseShaderList.Keys.Contains(mat))
                    {
                        gameObjectsTempShaderList.Add(mat, gameObjectsBaseShaderList[mat]);
                    }
                    else
                    {
                        gameObjectsTempShaderList.Add(mat, ExShaderName(mat));
                    }				
					}

				}
			}
		
		
			gameObjectsBaseShaderList.Where (p => !gameObjectsTempShaderList.Any (p2 => p2.Key == p.Key)).Where (p => {
            var tempShader = shadersPair[p.Value];
			p.Key.shader = tempShader;
            
            return tempShader != null;
            });


			gameObjectsBaseShaderList = gameObjectsTempShaderList;

	} else {
			gameObjectsBaseShaderList = new Dictionary<Material, string> ();
		}
	}

	/// <summary>
	/// Builds one class entry per distinct performance class and one device entry per distinct
	/// device type across all rows; each entry carries a single key set to the enum name. With an
	/// empty table, the arrays are left unassigned.
	/// </summary>
	protected override void InitFunctionalityParams(PerformanceFunctionality func)
	{
		localParameters = new DisabledFunctionalityParams ();
		localParameters.functionalityType = PerformanceFunctionality.QUALITY_SETTINGS;

		List<DisabledClassParam> classParams = new List<DisabledClassParam> ();
		List<DisabledDeviceParam> deviceParams = new List<DisabledDeviceParam> ();

		if (shaderQualityChange.Length > 0) {
			for(int i = 0; i < shaderQualityChange.Length; i++){
				for (int j = 0; j < shaderQualityChange [i].shaderQualityPair.Length; j++) {
					if (!classParams.Exists (l => l.performanceClass == shaderQualityChange [i].shaderQualityPair [j].devicePerformance)) {
						DisabledClassParam classParam = new DisabledClassParam ();
						classParam.performanceClass = shaderQualityChange [i].shaderQualityPair [j].devicePerformance;
						classParam.parameters = new Dictionary<string, string> ();
						classParam.parameters [qualityChagned] = shaderQualityChange [i].shaderQualityPair [j].devicePerformance.ToString ();
						classParams.Add (classParam);
					}
				}

				for (int j = 0; j < shaderQualityChange [i].shaderDeviceTypePair.Length; j++) {
					
					if (!deviceParams.Exists (l => l.deviceIdentifier == shaderQualityChange [i].shaderDeviceTypePair [j].deviceType.ToString ())) {
						DisabledDeviceParam deviceParam = new DisabledDeviceParam ();
						deviceParam.deviceIdentifier = shaderQualityChange [i].shaderDeviceTypePair [j].deviceType.ToString ();
						deviceParam.parameters = new Dictionary<string, string> ();
						deviceParam.parameters [deviceTypeChanged] = shaderQualityChange [i].shaderDeviceTypePair [j].deviceType.ToString ();
						deviceParams.Add (deviceParam);
					}
				}
			}
			
			localParameters.classParams = classParams.ToArray ();
			localParameters.deviceParams = deviceParams.ToArray ();

		}

	}

    // Zwraca nazwe z dodanym trybem dla shaderow ze standard shadera
    private string ExShaderName(Material mat)
    {
        return mat.shader.name
                                + (mat.shader.name == "Standard" || mat.shader.name == "Standard (Specular setup)"
                                    ? "_" + (StandardShaderMode)mat.GetFloat("_Mode")
                                    : string.Empty);
    }

    // Zwraca nazwe z dodanym trybem dla shaderow ze standard shadera
    private string ShaderAndModeName(Shader shader, StandardShaderMode mode)
    {
        return shader.name
                                + (shader.name == "Standard" || shader.name == "Standard (Specular setup)"
                                    ?  "_" + (mode)
                                    : string.Empty);
    }
}
