// Stand-in for the Unity engine's physics (UnityEngine): axis-aligned box colliders, a character
// controller that stops at solid colliders and reports triggers, raycasts and named layers.
// Written from what the game's scripts call; it is not the engine's physics.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An axis-aligned box around the object's position; rotation and scale are ignored.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal Vector3 Min => transform.position + center - size * 0.5f;
        internal Vector3 Max => transform.position + center + size * 0.5f;

        internal bool InScene => enabled && !destroyed && gameObject.activeInHierarchy;

        internal static IEnumerable<Collider> All()
        {
            return PlayerLoop.objects.ToList().SelectMany(o => o.components.OfType<Collider>()).Where(c => c.InScene);
        }

        /// <summary>Where the ray origin + t·direction enters and leaves the box; false if it misses.</summary>
        internal static bool Slab(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, out float enter, out float exit)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(direction[i]) < 1e-9f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i];
                float t2 = (max[i] - origin[i]) / direction[i];
                enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                exit = System.Math.Min(exit, System.Math.Max(t1, t2));
                if (enter > exit) return false;
            }
            return true;
        }

        internal static bool Overlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class CharacterController : Collider
    {
        HashSet<Collider> inside = new HashSet<Collider>();

        /// <summary>
        /// Moves the box until it meets a solid collider, where it stops and sends
        /// OnControllerColliderHit to the role's scripts. Triggers it enters get OnTriggerEnter with
        /// this collider. Does nothing while disabled.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (!InScene) return;
            Vector3 half = size * 0.5f;
            Vector3 start = transform.position + center;
            Vector3 startMin = Min;
            Vector3 startMax = Max;
            float t = 1;
            Collider hit = null;
            List<Collider> others = All().Where(c => c != this).ToList();
            foreach (Collider other in others.Where(c => !c.isTrigger))
            {
                if (Slab(start, motion, other.Min - half, other.Max + half, out float enter, out float exit) && enter >= 0 && enter < t)
                {
                    t = enter;
                    hit = other;
                }
            }
            transform.position += motion * t;
            Vector3 endMin = Min;
            Vector3 endMax = Max;
            foreach (Collider trigger in others.Where(c => c.isTrigger && c.InScene))
            {
                if (!inside.Contains(trigger) && Overlap(Vector3.Min(startMin, endMin), Vector3.Max(startMax, endMax), trigger.Min, trigger.Max))
                {
                    inside.Add(trigger);
                    PlayerLoop.SendAll(trigger.gameObject, "OnTriggerEnter", this);
                }
                if (!Overlap(endMin, endMax, trigger.Min, trigger.Max)) inside.Remove(trigger);
            }
            if (hit != null) PlayerLoop.SendAll(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = hit, controller = this });
        }

        internal override void Cloned()
        {
            inside = new HashSet<Collider>();
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public CharacterController controller { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest collider on a layer in layerMask that the ray enters within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider c in Collider.All().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                if (Collider.Slab(origin, dir, c.Min, c.Max, out float enter, out float exit) && enter >= 0 && enter <= maxDistance && enter < best)
                {
                    best = enter;
                    hitInfo = new RaycastHit { collider = c, point = origin + dir * enter, distance = enter };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        /// <summary>Layer names by number; the scene names its own, as the project settings would.</summary>
        public static readonly string[] layerNames = new string[32];

        static LayerMask()
        {
            layerNames[0] = "Default";
        }

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(layerNames, layerName);
        }
    }
}
