/*
 * Tints the arrow renderer's shared material and sets its layer once at start, based on whether
 * the loaded level's scenery name contains "Night". Callers can also slide the arrow along its
 * local Z axis.
 */
using UnityEngine;

public class ArrowLookAt : MonoBehaviour {

    [SerializeField]
    private Transform arrow;

    [SerializeField]
    private Color night;

    [SerializeField]
    private Color day;

    [SerializeField]
    private Renderer arrowMat;

    void Start() {
        if (Settings.GameSettings.Instance.loadedLevelSettings.SceneryName.Contains("Night")) {
            arrowMat.sharedMaterial.color = night;
            arrowMat.gameObject.layer = 4;
        } else {
            arrowMat.sharedMaterial.color = day;
            arrowMat.gameObject.layer = 0;
        }
    }

    public void SetArrowOffset(float off) {
        arrow.localPosition = new Vector3(0, 0, off);
    }
}
