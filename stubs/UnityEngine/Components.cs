// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour with its messages, coroutines
// and Invoke; yield instructions). Not Unity's code.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject owner;

    public GameObject gameObject => owner;
    public Transform transform => owner.transform;
    public T GetComponent<T>() => owner.GetComponent<T>();
    public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
    public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

    internal void DestroyComponent()
    {
        if (this is MonoBehaviour mb && mb.awoken) mb.Message("OnDestroy");
        destroyed = true;
        owner.components.Remove(this);
        Engine.Forget(this);
    }
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    static readonly Dictionary<(System.Type, string), MethodInfo> methods = new();

    // A parameterless instance method, public or not, searched from the most derived type up.
    static MethodInfo Find(System.Type type, string name)
    {
        if (methods.TryGetValue((type, name), out var found)) return found;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            found = t.GetMethod(name, flags, null, System.Type.EmptyTypes, null);
        methods[(type, name)] = found;
        return found;
    }

    // Exceptions thrown by the message reach the caller unwrapped.
    internal object Call(MethodInfo m) => m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

    internal object Message(string name)
    {
        var m = Find(GetType(), name);
        return m == null ? null : Call(m);
    }

    internal void Awaken() { awoken = true; Message("Awake"); }

    internal void Begin()
    {
        started = true;
        if (Message("Start") is IEnumerator routine) StartCoroutine(routine);
    }

    public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);

    // Unity logs an error and starts nothing when the method is missing.
    public Coroutine StartCoroutine(string methodName)
    {
        var m = Find(GetType(), methodName);
        if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
        return Run((IEnumerator)Call(m), methodName);
    }

    // The first segment runs at once, as in Unity.
    Coroutine Run(IEnumerator routine, string methodName)
    {
        var co = new Coroutine(this, routine, methodName);
        Engine.coroutines.Add(co);
        co.Advance();
        return co;
    }

    public void StopCoroutine(string methodName)
    {
        foreach (var co in Engine.coroutines.ToArray())
            if (ReferenceEquals(co.owner, this) && co.method == methodName) co.Finish();
    }

    public void StopAllCoroutines()
    {
        foreach (var co in Engine.coroutines.ToArray())
            if (ReferenceEquals(co.owner, this)) co.Finish();
    }

    // Each call queues its own call after `time` scaled seconds; a missing method queues nothing.
    public void Invoke(string methodName, float time)
    {
        var m = Find(GetType(), methodName);
        if (m != null) Engine.invokes.Add(new Engine.Invocation { owner = this, method = m, due = Time.scaled + time });
    }
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    internal readonly string method;
    readonly IEnumerator routine;
    internal bool done;
    object wait;
    int waitFrame;
    double due;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
    {
        this.owner = owner;
        this.routine = routine;
        this.method = method;
    }

    internal void Advance()
    {
        if (!routine.MoveNext() || done) { Finish(); return; }
        wait = routine.Current;
        waitFrame = Time.frame;
        if (wait is WaitForSeconds s) due = Time.scaled + s.seconds;
        if (wait is WaitForSecondsRealtime r) due = Time.realtime + r.seconds;
    }

    // Never resumes in the frame it yielded; null, WaitForEndOfFrame and anything else wait one frame.
    internal bool Ready()
    {
        if (Time.frame <= waitFrame) return false;
        if (wait is WaitForSeconds) return Time.scaled + Engine.Epsilon >= due;
        if (wait is WaitForSecondsRealtime) return Time.realtime + Engine.Epsilon >= due;
        if (wait is Coroutine other) return other.done;
        return true;
    }

    internal void Finish() { done = true; Engine.coroutines.Remove(this); }
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

// Unity derives this one from CustomYieldInstruction; the stand-in keeps it plain.
public sealed class WaitForSecondsRealtime : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSecondsRealtime(float time) => seconds = time;
}

public sealed class WaitForEndOfFrame : YieldInstruction { }
