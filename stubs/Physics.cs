// Stand-in for the Unity engine's physics, written from the game's callers: axis-aligned box colliders,
// raycasts against them, and rigidbodies of mass 1 with no built-in gravity that move each step and
// are pushed out of the boxes they run into.
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider : Component { }

    // Host-facing: center and size of the box, at its transform's position.
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Collider collider;
    }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
    }

    public static class Physics
    {
        static BoxCollider[] Boxes() => Object.FindObjectsOfType<BoxCollider>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = -1) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        // The nearest box on the mask's layers that the ray enters; a box holding the origin is skipped.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            hitInfo = default;
            var dir = direction.normalized;
            float best = maxDistance;
            foreach (var box in Boxes().Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                Vector3 min = box.min, max = box.max, normal = default;
                float enter = 0, exit = float.MaxValue;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (Mathf.Abs(dir[i]) < 1e-6f) { if (origin[i] < min[i] || origin[i] > max[i]) enter = float.MaxValue; continue; }
                    float a = (min[i] - origin[i]) / dir[i], b = (max[i] - origin[i]) / dir[i];
                    if (a > b) (a, b) = (b, a);
                    if (a > enter) { enter = a; normal = default; normal[i] = dir[i] > 0 ? -1 : 1; }
                    if (b < exit) exit = b;
                }
                if (enter <= 0 || enter > exit || enter > best) continue;
                best = enter;
                hitInfo = new RaycastHit { point = origin + dir * enter, normal = normal, collider = box };
            }
            return hitInfo.collider != null;
        }

        // Moves each body axis by axis; a body's own box that runs into another box is put back against
        // it, and the velocity along that axis is zeroed.
        internal static void Step(float dt)
        {
            var boxes = Boxes();
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                rb.velocity = rb.velocity * Mathf.Clamp01(1 - rb.drag * dt);
                var own = rb.GetComponentsInChildren<BoxCollider>();
                for (int i = 0; i < 3; i++)
                {
                    var pos = rb.transform.position;
                    pos[i] += rb.velocity[i] * dt;
                    rb.transform.position = pos;
                    foreach (var a in own)
                        foreach (var b in boxes.Except(own))
                            if (Enumerable.Range(0, 3).All(k => a.min[k] < b.max[k] && a.max[k] > b.min[k]) && rb.velocity[i] != 0)
                            {
                                pos[i] += rb.velocity[i] > 0 ? b.min[i] - a.max[i] : b.max[i] - a.min[i];
                                rb.transform.position = pos;
                                var v = rb.velocity;
                                v[i] = 0;
                                rb.velocity = v;
                            }
                }
            }
        }
    }
}
