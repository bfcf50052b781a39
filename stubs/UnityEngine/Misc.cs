// Stand-in for the Unity engine (Debug, Application, SystemInfo, PlayerPrefs and the script
// attributes). Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine;

// No output.
public static class Debug
{
    public static void Log(object message) { }
    public static void LogWarning(object message) { }
    public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
}

public static class Application
{
    /// <summary>
    /// Always true in this stub; Unity reports false in the editor outside Play mode.
    /// </summary>
    public static bool isPlaying => true;
}

// The device; tests set it. Engine.Reset puts the defaults back.
public static class SystemInfo
{
    /// <summary>
    /// These three properties can be set in this stub; Unity's SystemInfo properties are read-only
    /// and report the real device.
    /// </summary>
    public static string graphicsDeviceVersion { get; set; }
    public static int systemMemorySize { get; set; }   // MB
    public static string deviceModel { get; set; }

    static SystemInfo() => Reset();

    internal static void Reset()
    {
        graphicsDeviceVersion = "OpenGL ES 3.0";
        systemMemorySize = 3000;
        deviceModel = "Generic Device";
    }
}

// In memory for the whole process; only DeleteAll clears it.
public static class PlayerPrefs
{
    static readonly Dictionary<string, object> values = new();

    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    public static void SetInt(string key, int value) => values[key] = value;
    public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
    public static void SetFloat(string key, float value) => values[key] = value;
    public static void DeleteAll() => values.Clear();
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class TooltipAttribute : Attribute
{
    public readonly string tooltip;
    public TooltipAttribute(string tooltip) => this.tooltip = tooltip;
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0, m_Type1, m_Type2;
    public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) => m_Type1 = requiredComponent2;
    public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) => m_Type2 = requiredComponent3;
}
