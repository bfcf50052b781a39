// Stand-in for the Unity engine (GameObject: components, activation, Awake timing). Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    bool active = true;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name)
    {
        this.name = name;
        Engine.objects.Add(this);
        transform = new Transform();
        Attach(transform);
    }

    public Transform transform { get; }
    public GameObject gameObject => this;
    public int layer { get; set; }
    public bool activeSelf => active;

    public bool activeInHierarchy
    {
        get
        {
            var parent = transform.parentT;
            return active && (parent is null || parent.gameObject.activeInHierarchy);
        }
    }

    public void SetActive(bool value) { active = value; HierarchyChanged(); }

    // Awakes scripts that become active; stops coroutines of scripts that become inactive.
    internal void HierarchyChanged()
    {
        bool on = activeInHierarchy;
        foreach (var c in components.ToArray())
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
            if (on && !mb.awoken) mb.Awaken();
            if (!on) mb.StopAllCoroutines();
        }
        foreach (var child in transform.children.ToArray()) child.gameObject.HierarchyChanged();
    }

    void Attach(Component c)
    {
        c.owner = this;
        components.Add(c);
        Engine.components.Add(c);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // [RequireComponent] types are added first when missing; Awake runs now if the object is active.
    public Component AddComponent(System.Type type)
    {
        foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                if (t != null && GetComponent(t) is null) AddComponent(t);
        var c = (Component)System.Activator.CreateInstance(type, true);
        Attach(c);
        if (c is MonoBehaviour mb && activeInHierarchy) mb.Awaken();
        return c;
    }

    public Component GetComponent(System.Type type)
    {
        foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
        return null;
    }

    public T GetComponent<T>()
    {
        foreach (var c in components) if (c is T t) return t;
        return default;
    }

    // Itself first, then children depth-first; inactive objects are skipped, as in Unity.
    public T GetComponentInChildren<T>()
    {
        if (!activeInHierarchy) return default;
        T found = GetComponent<T>();
        if (found != null) return found;
        foreach (var child in transform.children)
        {
            found = child.gameObject.GetComponentInChildren<T>();
            if (found != null) return found;
        }
        return default;
    }

    public T GetComponentInParent<T>()
    {
        for (var t = transform; !(t is null); t = t.parentT)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            T found = t.gameObject.GetComponent<T>();
            if (found != null) return found;
        }
        return default;
    }

    // Its components' OnDestroy, then its children, then it is gone.
    internal void DestroyTree()
    {
        foreach (var c in components.ToArray())
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) mb.Message("OnDestroy");
        foreach (var child in transform.children.ToArray()) child.gameObject.DestroyTree();
        foreach (var c in components.ToArray()) { c.destroyed = true; Engine.Forget(c); }
        transform.parentT?.children.Remove(transform);
        destroyed = true;
        Engine.objects.Remove(this);
    }
}
