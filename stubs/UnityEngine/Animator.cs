// Stand-in for the Unity engine (Animator: the current state name, Play and triggers). A trigger
// moves straight to the state of the same name; no animation is evaluated. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine;

public class Animator : Behaviour
{
    static readonly Dictionary<int, string> names = new();
    string state = "";

    public float speed { get; set; } = 1f;

    public void Play(string stateName) => state = stateName;

    // Leaves the recorder's playback mode in Unity; the stand-in has no recorder.
    public void StopPlayback() { }

    public void SetTrigger(int id)
    {
        if (names.TryGetValue(id, out var name)) state = name;
    }

    // FNV-1a; the name is remembered so a trigger can find its state.
    public static int StringToHash(string name)
    {
        uint hash = 2166136261;
        foreach (char ch in name) hash = (hash ^ ch) * 16777619;
        names[(int)hash] = name;
        return (int)hash;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
}

public struct AnimatorStateInfo
{
    readonly string state;
    internal AnimatorStateInfo(string state) => this.state = state;
    public bool IsName(string name) => state == name;
}
