// Stand-in for the Unity engine: the host's frame loop (Engine, the stand-in's own class) and Time.
// Not Unity's code.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Engine
{
    internal const double Epsilon = 1e-5;
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Component> components = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<Invocation> invokes = new();

    internal sealed class Invocation
    {
        public MonoBehaviour owner;
        public MethodInfo method;
        public double due;
    }

    static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

    // One frame: Start, physics, Update, coroutines and Invoke timers, LateUpdate.
    public static void Step(float dt = 1f / 60f)
    {
        Time.unscaledDeltaTime = dt;
        Time.deltaTime = dt * Time.timeScale;
        Time.realtime += dt;
        Time.scaled += Time.deltaTime;
        Time.timeSinceLevelLoad += Time.deltaTime;
        Time.frame++;

        foreach (var c in components.ToArray())
            if (c is MonoBehaviour mb && !mb.started && Runs(mb)) mb.Begin();

        foreach (var c in components.ToArray())
            if (c is Rigidbody body && !body.destroyed && body.gameObject.activeInHierarchy) body.Integrate(Time.deltaTime);

        foreach (var c in components.ToArray())
            if (c is MonoBehaviour mb && mb.started && Runs(mb)) mb.Message("Update");

        foreach (var co in coroutines.ToArray())
            if (!co.done && co.Ready()) co.Advance();

        foreach (var call in invokes.ToArray())
        {
            if (!invokes.Contains(call) || Time.scaled + Epsilon < call.due) continue;
            invokes.Remove(call);
            call.owner.Call(call.method);
        }

        foreach (var c in components.ToArray())
            if (c is MonoBehaviour mb && mb.started && Runs(mb)) mb.Message("LateUpdate");
    }

    // Steps until `seconds` of unscaled time have passed.
    public static void Run(float seconds, float dt = 1f / 60f)
    {
        int frames = (int)System.Math.Ceiling(seconds / dt - 1e-4);
        for (int i = 0; i < frames; i++) Step(dt);
    }

    // Destroys every object (OnDestroy runs) and resets Time, SystemInfo and the active scene.
    // PlayerPrefs are kept. Objects created by OnDestroy handlers are destroyed in a later pass.
    public static void Reset()
    {
        for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
            foreach (var g in objects.ToArray())
                if (g.transform.parentT is null) Object.Destroy(g);
        coroutines.Clear();
        invokes.Clear();
        Time.Reset();
        SystemInfo.Reset();
        SceneManager.Reset();
    }

    internal static void Forget(Component c)
    {
        components.Remove(c);
        foreach (var co in coroutines.ToArray()) if (ReferenceEquals(co.owner, c)) co.Finish();
        invokes.RemoveAll(call => ReferenceEquals(call.owner, c));
    }
}

public static class Time
{
    internal static double realtime, scaled;
    internal static int frame;

    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float timeScale { get; set; } = 1f;
    public static float realtimeSinceStartup => (float)realtime;
    public static float timeSinceLevelLoad { get; internal set; }

    internal static void Reset()
    {
        realtime = scaled = 0;
        frame = 0;
        deltaTime = unscaledDeltaTime = timeSinceLevelLoad = 0;
        timeScale = 1f;
    }
}
