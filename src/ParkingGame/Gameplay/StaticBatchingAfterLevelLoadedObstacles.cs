/*
 * Delays static batching of this object's children through two coroutines. The first polls at each
 * end of frame until a GameManager exists. The second then polls until the level reports loaded,
 * and only then combines.
 */
using UnityEngine;
using System.Collections;

namespace ParkingGame.Gameplay
{
	public class StaticBatchingAfterLevelLoadedObstacles : MonoBehaviour 
	{
		
		// Use this for initialization
		void Awake () 
		{
			StartCoroutine("WaitForGameManager");
		}

		IEnumerator WaitForGameManager()
		{
			while(GameManager.Instance == null)
			{
				yield return new WaitForEndOfFrame();
			}
			Debug.LogWarning("do wait");
			HandleLevelLoaded();
		}

		void OnDestroy()
		{
		}
		
		private void HandleLevelLoaded()
		{
			Debug.LogWarning("is combining");

			if (GameManager.Instance != null) {
				StartCoroutine("WaitForload");
			}
		}

		IEnumerator WaitForload()
		{
			while(!GameManager.Instance.IsLevelLoaded)
			{
				yield return new WaitForEndOfFrame();
			}
			
			StaticBatchingUtility.Combine(gameObject);
		}
	}
}
