// Stand-in for the Unity engine (UnityEngine.SceneManagement: the active scene's name only; the
// caller builds scene content) and the UnityEngine.UI / UnityEngine.EventSystems namespaces, which
// the game only names in `using` lines. Not Unity's code.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "";

        // Records the scene and restarts Time.timeSinceLevelLoad; no objects are destroyed.
        public static void LoadScene(string sceneName)
        {
            active = sceneName;
            Time.timeSinceLevelLoad = 0f;
        }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        internal static void Reset() => active = "";
    }
}

// A namespace exists for `using` in another assembly only if it holds a type.
namespace UnityEngine.UI
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.EventSystems
{
    internal static class NamespacePlaceholder { }
}
