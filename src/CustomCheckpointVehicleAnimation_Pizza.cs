/*
 * On finish, shows an object, plays its GameObjectAnimation forward, then in reverse, and hides
 * the object again. StartAnimation does nothing and reset is ignored. Each AnimationFinished
 * handler removes itself before the next stage is attached, so each stage runs once per finish.
 */
using UnityEngine;

public class CustomCheckpointVehicleAnimation_Pizza : CustomCheckpointVehicleAnimation {

    public GameObjectAnimation anim;

    public GameObject visable;

    /// <summary>
    /// Both handlers are removed, since destruction may come at either stage.
    /// </summary>
    private void OnDestroy() {
        anim.AnimationFinished -= Anim_AnimationFinished_1;
        anim.AnimationFinished -= Anim_AnimationFinished_2;
    }

    void Start () {
        visable.SetActive(false);
	}

    public override void StartAnimation(float _checkpointTime) {
    }

    public override void FinishAnimation(bool reset) {
        anim.AnimationFinished += Anim_AnimationFinished_1;
        visable.SetActive(true);
        anim.Play();
    }

    void Anim_AnimationFinished_1(GameObjectAnimation obj) {
        anim.AnimationFinished -= Anim_AnimationFinished_1;
        anim.AnimationFinished += Anim_AnimationFinished_2;
        anim.PlayReverse();
    }

    void Anim_AnimationFinished_2(GameObjectAnimation obj) {
        anim.AnimationFinished -= Anim_AnimationFinished_2;
        visable.SetActive(false);
    }
}
