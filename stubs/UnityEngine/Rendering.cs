// Stand-in for the Unity engine (Renderer, Material, Shader, StaticBatchingUtility, Camera, Light,
// LensFlare, LayerMask) holding state only; nothing is drawn. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine;

public class Renderer : Component
{
    Material[] materials = new Material[0];

    public Material sharedMaterial
    {
        get => materials.Length > 0 ? materials[0] : null;
        set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
    }

    // Copies in both directions, as in Unity.
    public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = value == null ? new Material[0] : (Material[])value.Clone(); }

    // Settable: the test or scene decides what the camera sees.
    public bool isVisible { get; set; }
    public int lightmapIndex { get; set; } = -1;
    public bool isPartOfStaticBatch { get; internal set; }
}

public class Material : Object
{
    Shader current;
    readonly Dictionary<string, float> floats = new();

    public Material(Shader shader) => this.shader = shader;

    // Setting the shader resets the render queue to the shader's.
    public Shader shader
    {
        get => current;
        set { current = value; if (!(value is null)) renderQueue = value.renderQueue; }
    }

    public Color color { get; set; } = Color.white;
    public int renderQueue { get; set; }

    public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    public void SetFloat(string name, float value) => floats[name] = value;
    // True once the property has been set.
    public bool HasProperty(string name) => floats.ContainsKey(name);
}

public sealed class Shader : Object
{
    static readonly Dictionary<string, Shader> cache = new();

    Shader() { }

    // Any name is found; the same name gives the same Shader.
    public static Shader Find(string name)
    {
        if (!cache.TryGetValue(name, out var shader))
            cache[name] = shader = new Shader { name = name };
        return shader;
    }

    public int renderQueue { get; set; } = 2000;
}

public static class StaticBatchingUtility
{
    // Marks every Renderer under root, root included.
    public static void Combine(GameObject staticBatchRoot)
    {
        foreach (var c in staticBatchRoot.components)
            if (c is Renderer r) r.isPartOfStaticBatch = true;
        foreach (var child in staticBatchRoot.transform.children) Combine(child.gameObject);
    }
}

public class Camera : Behaviour
{
    public float fieldOfView { get; set; } = 60f;
}

public class Light : Behaviour
{
    public float range { get; set; }
    public float spotAngle { get; set; }
    public float intensity { get; set; }
    public int cullingMask { get; set; }
}

public class LensFlare : Behaviour
{
    public float brightness { get; set; }
    public float fadeSpeed { get; set; }
}

public struct LayerMask
{
    public int value { get; set; }
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
}
