/*
 * Statically batches the child meshes under this object once the level has loaded. At Start it
 * combines at once if the level is already loaded, and otherwise waits for the LevelLoaded event.
 * The subscription is removed on destroy.
 */
using UnityEngine;

namespace ParkingGame.Gameplay
{
    public class StaticBatchingAfterLevelLoaded : MonoBehaviour 
    {
    
        // Use this for initialization
        void Start () 
        {
		        if (GameManager.Instance != null)
		        {
		            if (GameManager.Instance.IsLevelLoaded)
		            {
		                HandleLevelLoaded();
		            }
		            else
		            {
		                GameManager.Instance.LevelLoaded += HandleLevelLoaded;

		            }
		        }
		        else
		        {
		            // Without a GameManager there is no load to wait for, so batching happens
		            // immediately at Start.
		            HandleLevelLoaded();
		        }
        }

        private void HandleLevelLoaded()
        {
				StaticBatchingUtility.Combine(gameObject);
        }

        void OnDestroy()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            }
        }
        
    }
}
