// Stand-in for the Unity engine (Physics.Raycast against box colliders, Ray, RaycastHit, Collider,
// BoxCollider, Rigidbody). Not Unity's code.
namespace UnityEngine;

public static class Physics
{
    // Nearest hit among active BoxColliders on a layer in layerMask. Boxes are axis-aligned
    // (rotation ignored); a ray starting inside a box does not hit it, as in Unity.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~(1 << 2))
    {
        hitInfo = default(RaycastHit);
        bool hit = false;
        // Only BoxColliders are tested here; other collider shapes never give a hit, unlike Unity,
        // which casts against all of them.
        foreach (var c in Engine.components)
        {
            if (!(c is BoxCollider box) || !box.gameObject.activeInHierarchy) continue;
            if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
            Vector3 centre = box.transform.TransformPoint(box.center);
            Vector3 half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            if (!Slab(ray.origin.x, ray.direction.x, centre.x, half.x, ref enter, ref exit)) continue;
            if (!Slab(ray.origin.y, ray.direction.y, centre.y, half.y, ref enter, ref exit)) continue;
            if (!Slab(ray.origin.z, ray.direction.z, centre.z, half.z, ref enter, ref exit)) continue;
            if (enter > exit || enter < 0f || enter > maxDistance || (hit && enter >= hitInfo.distance)) continue;
            hit = true;
            hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, distance = enter, collider = box };
        }
        return hit;
    }

    static bool Slab(float origin, float direction, float centre, float half, ref float enter, ref float exit)
    {
        half = System.Math.Abs(half);
        float lo = centre - half, hi = centre + half;
        if (System.Math.Abs(direction) < 1e-12f) return origin >= lo && origin <= hi;
        float t1 = (lo - origin) / direction, t2 = (hi - origin) / direction;
        if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
        if (t1 > enter) enter = t1;
        if (t2 < exit) exit = t2;
        return true;
    }
}

public struct Ray
{
    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }

    public Vector3 origin { get; set; }
    public Vector3 direction { get; set; }
}

public struct RaycastHit
{
    public Vector3 point { get; internal set; }
    public float distance { get; internal set; }
    public Collider collider { get; internal set; }
}

public class Collider : Component { }

public class BoxCollider : Collider
{
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = Vector3.one;
}

public class Rigidbody : Component
{
    Vector3 force, torque;

    public Vector3 velocity { get; set; }
    public Vector3 angularVelocity { get; set; }
    public float mass { get; set; } = 1f;
    public Vector3 inertiaTensor { get; set; } = Vector3.one;

    // The torque the off-centre point would add is ignored.
    public void AddForceAtPosition(Vector3 force, Vector3 position) => this.force += force;
    public void AddTorque(Vector3 torque) => this.torque += torque;

    // dt is already scaled by Time.timeScale. Rotation is not integrated.
    internal void Integrate(float dt)
    {
        // No gravity, drag or collision is applied in this stub, unlike Unity's Rigidbody with
        // gravity on.
        velocity += force / mass * dt;
        angularVelocity += Vector3.Divide(torque, inertiaTensor) * dt;
        if (dt > 0f) transform.position += velocity * dt;
        force = torque = Vector3.zero;
    }
}
