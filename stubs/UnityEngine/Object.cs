// Stand-in for the Unity engine (UnityEngine.Object: names, instance ids, scene lookup, destruction,
// the "destroyed equals null" comparison). Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    static int lastId;
    readonly int id = ++lastId;
    string ownName = "";
    internal bool destroyed;

    // A component's name is its GameObject's name.
    public string name
    {
        get => this is Component c ? c.gameObject.name : ownName;
        set { if (this is Component c) c.gameObject.name = value; else ownName = value; }
    }

    public int GetInstanceID() => id;

    // Only components on objects active in the hierarchy are found, in creation order.
    public static Object FindObjectOfType(System.Type type)
    {
        foreach (var c in Engine.components)
            if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) return c;
        return null;
    }

    public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

    // The returned array's runtime type is type[], so `as Renderer[]` works.
    public static Object[] FindObjectsOfType(System.Type type)
    {
        var found = new List<Object>();
        foreach (var c in Engine.components)
            if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) found.Add(c);
        var array = System.Array.CreateInstance(type, found.Count);
        for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
        return (Object[])array;
    }

    public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

    // Immediate: OnDestroy runs now (Unity defers the removal to the end of the frame).
    public static void Destroy(Object obj)
    {
        if (obj is null || obj.destroyed) return;
        if (obj is GameObject g) g.DestroyTree();
        else if (obj is Component c) c.DestroyComponent();
        else obj.destroyed = true;
    }

    public static void DontDestroyOnLoad(Object target) { }

    static bool IsNull(Object o) => o is null || o.destroyed;

    public static bool operator ==(Object a, Object b)
    {
        bool aNull = IsNull(a), bNull = IsNull(b);
        if (aNull || bNull) return aNull && bNull;
        return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object o) => !IsNull(o);

    public override bool Equals(object other) => ReferenceEquals(this, other);

    public override int GetHashCode() => id;
}
