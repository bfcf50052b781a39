// Stand-in for the plug-in SDK (remote config, analytics, cloud prefs), not its code.
// RemoteParameters stands for the server's answer: what is in it is what the game receives.
// Logged analytics events are kept in LoggedEvents; cloud prefs are kept in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

public static class PluginManager
{
    public static bool IsPluginManagerReady { get; private set; }

    public static event System.Action PluginManagerIsReadyEvent;

    public static readonly Dictionary<string, string> RemoteParameters = new Dictionary<string, string>();

    public static readonly List<string> LoggedEvents = new List<string>();

    public static void Init()
    {
        IsPluginManagerReady = true;
        if (PluginManagerIsReadyEvent != null)
        {
            PluginManagerIsReadyEvent();
        }
    }

    public static string GetRemoteParameter(string name)
    {
        string value;
        return RemoteParameters.TryGetValue(name, out value) ? value : string.Empty;
    }

    public static void LogEvent(string name)
    {
        LoggedEvents.Add(name);
    }
}

namespace PluginAgents
{
    public static class RemotePrefsAgent
    {
        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }
    }
}
