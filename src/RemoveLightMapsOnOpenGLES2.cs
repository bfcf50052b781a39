/*
 * Logs the graphics device version at Start and subscribes to level loading if a GameManager
 * exists. When the level loads on a device whose version string contains "2.0", for example
 * "OpenGL ES 2.0", each renderer's lightmapIndex is set to -1, which removes its baked lightmap.
 */
using UnityEngine;
using ParkingGame.Gameplay;

public class RemoveLightMapsOnOpenGLES2 : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		Debug.Log("------------------------- RemoveLightMapsOnOpenGLES2 -> graphicsDeviceVersion: "+SystemInfo.graphicsDeviceVersion+"|");
		// Without a GameManager at Start, no subscription is made and lightmaps are never touched.
		if(GameManager.Instance!=null)
		{
			GameManager.Instance.LevelLoaded+=GameManager_Instance_LevelLoaded;
		}
	}

	void GameManager_Instance_LevelLoaded ()
	{
		RemoveLightMapsOnOGL2();
	}

	void RemoveLightMapsOnOGL2()
	{
		if(SystemInfo.graphicsDeviceVersion.IndexOf("2.0")!=-1)
		{
			Debug.Log("------------------------- DEACTIVATE");
			Renderer[] objects = FindObjectsOfType<Renderer>();
			foreach(Renderer obj in objects)
			{
				obj.lightmapIndex = -1;
			}
        }
	}

	void OnDestroy()
	{
		if(GameManager.Instance!=null)
		{
			GameManager.Instance.LevelLoaded-=GameManager_Instance_LevelLoaded;
		}
	}

}
