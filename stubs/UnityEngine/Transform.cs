// Stand-in for the Unity engine (Transform: a parent/child hierarchy with local pose and world
// pose derived from it). Not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// lossyScale is internal in this stub, while Unity's is public. There is no childCount or
/// GetChild, so children are reached only by enumeration.
/// </summary>
public class Transform : Component, IEnumerable
{
    internal Transform parentT;
    internal readonly List<Transform> children = new();

    internal Transform() { }

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Vector3 position
    {
        get => parentT is null ? localPosition : parentT.TransformPoint(localPosition);
        set => localPosition = parentT is null ? value : parentT.ToLocal(value);
    }

    public Quaternion rotation
    {
        get => parentT is null ? localRotation : parentT.rotation * localRotation;
        set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    // Scale product up the chain; rotation between levels is ignored.
    internal Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

    public Transform parent { get => parentT; set => SetParent(value, true); }

    public void SetParent(Transform parent) => SetParent(parent, true);

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        parentT?.children.Remove(this);
        parentT = parent;
        parent?.children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            localScale = parent is null ? scale : Vector3.Divide(scale, parent.lossyScale);
        }
        gameObject.HierarchyChanged();
    }

    public void LookAt(Transform target) => LookAt(target.position);

    public void LookAt(Vector3 worldPosition)
    {
        Vector3 direction = worldPosition - position;
        if (direction.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(direction);
    }

    public Vector3 TransformPoint(Vector3 point)
    {
        Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
        return parentT is null ? p : parentT.TransformPoint(p);
    }

    // The inverse of TransformPoint.
    internal Vector3 ToLocal(Vector3 world)
    {
        Vector3 p = parentT is null ? world : parentT.ToLocal(world);
        return Vector3.Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
    }

    // Direct children, over a copy so the loop body may reparent them.
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
}
