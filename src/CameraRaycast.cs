/*
 * Every few frames, casts a ray forward from each configured transform and sets every material
 * slot of the renderer it hits to mainMat. When that ray moves to another object or hits nothing,
 * the previous renderer gets its original materials back. Each RaycastHitObject tracks its own
 * renderer, that renderer's saved materials and the hit object's instance ID. An object already
 * held by any entry is left untouched, so no entry saves mainMat as an object's originals.
 */
using UnityEngine;

[System.Serializable]
public class RaycastHitObject {
    public Material[] lastMaterials;
    public Material[] currMaterials;

    public Renderer lastRenderer;
    public int lastId;

    public Transform trans;
}

public class CameraRaycast : MonoBehaviour {

    public RaycastHitObject[] raycastHitObjects;

	public int checkRate = 10, raycastDistance = 7;
	public LayerMask checkLayers;

    public Material mainMat;

	public Transform[] transforms;
	private int rate;

	private RaycastHit hit;
	private Ray ray;
	private bool wasCheck;

	void Update () {
		rate++;

		// rate must pass checkRate, so checkRate 10 runs Check on every 11th frame.
		if (rate > checkRate) {
			rate = 0;
			Check();	
		}
	}

	void Check() {
        wasCheck = false;
        foreach (RaycastHitObject obj in raycastHitObjects) {
            RayCheck(obj);
        }
	}

	void RayCheck(RaycastHitObject rayObj) {
		ray = new Ray(rayObj.trans.position, rayObj.trans.forward);

		if (Physics.Raycast(ray, out hit, raycastDistance, checkLayers)) {
			Debug.DrawLine(ray.origin, hit.point, Color.blue);

			Renderer r = hit.collider.gameObject.GetComponent<Renderer>();

			// When the hit object has no Renderer, the entry keeps its previous object as it was.
			if (r != null) {
                // The check covers this entry too, so hitting the same object again leaves it
                // alone instead of recording mainMat as its original materials.
                if(!wasIdUsed(hit.collider.gameObject.GetInstanceID())) {
                    if (rayObj.lastRenderer != null) {
                        // Restore the previous object before capturing the new one.
                        rayObj.lastRenderer.sharedMaterials = rayObj.lastMaterials;
                    }

                    rayObj.lastRenderer = r;
                    rayObj.lastMaterials = r.sharedMaterials;
                    rayObj.currMaterials = new Material[rayObj.lastMaterials.Length];
                    rayObj.lastId = hit.collider.gameObject.GetInstanceID();

                    for (int i = 0; i < rayObj.currMaterials.Length; i ++) {
                        rayObj.currMaterials[i] = mainMat;
                    }

                    r.sharedMaterials = rayObj.currMaterials;
                }
			}
		} else {
            if (rayObj.lastRenderer != null) {
                rayObj.lastRenderer.sharedMaterials = rayObj.lastMaterials;
            }
            rayObj.lastRenderer = null;
            // Clearing the ID lets any ray claim that object again.
            rayObj.lastId = 0;
		}
	}

    bool wasIdUsed(int id) {
        foreach (RaycastHitObject obj in raycastHitObjects) {
            if (obj.lastId == id) {
                return true;
            }
        }
        return false;
    }

}
