// Stand-in for the game engine's physics (Rigidbody, Collider, BoxCollider, SphereCollider,
// Collision, Physics, LayerMask): moving spheres against boxes and spheres, enough for the game's
// balls, written here from what the game's scripts call. No gravity; boxes are axis-aligned.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration,
        VelocityChange,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Acceleration is added to the velocity at once, scaled by the frame's deltaTime;
            // Unity applies forces during its physics step over the fixed timestep.
            velocity = velocity + (mode == ForceMode.Acceleration ? force * Time.deltaTime : force);
        }

        /// <summary>The torque is in the body's own axes.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity = angularVelocity + transform.rotation * (mode == ForceMode.Acceleration ? torque * Time.deltaTime : torque);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>The collider's box in world space.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public struct LayerMask
    {
        private static readonly string[] names = { "Default", null, null, null, null, null, null, null, "Tile", "Ball", "Pickup" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                mask |= 1 << NameToLayer(layerName);
            }
            return mask;
        }
    }

    public static class Physics
    {
        private static HashSet<int> ignoredLayers = new HashSet<int>();
        private static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
        private const float Skin = 1e-4f;

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers.Add(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
        }

        /// <summary>Moves the bodies, then tests each moving sphere against every other collider:
        /// triggers get OnTriggerEnter once per overlap, solid contacts OnCollisionEnter on first
        /// touch and OnCollisionStay after, with the sphere pushed out and its velocity reflected.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in Engine.All<Rigidbody>())
            {
                if (!body.isKinematic)
                {
                    body.transform.position = body.transform.position + body.velocity * deltaTime;
                    float speed = body.angularVelocity.magnitude;
                    if (speed > 0)
                    {
                        body.transform.rotation = Quaternion.AngleAxis(speed * deltaTime * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
                    }
                }
            }

            List<Collider> colliders = Engine.All<Collider>().FindAll(c => c.enabled);
            List<SphereCollider> moving = new List<SphereCollider>();
            foreach (Collider collider in colliders)
            {
                Rigidbody body = collider.GetComponent<Rigidbody>();
                if (collider is SphereCollider && body != null && !body.isKinematic)
                {
                    moving.Add((SphereCollider)collider);
                }
            }

            HashSet<Tuple<Collider, Collider>> nowTouching = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < moving.Count; i++)
            {
                SphereCollider sphere = moving[i];
                foreach (Collider other in colliders)
                {
                    int index = other is SphereCollider ? moving.IndexOf((SphereCollider)other) : -1;
                    if (other == sphere || (index >= 0 && index < i) || !Live(sphere) || !Live(other) || Ignored(sphere, other))
                    {
                        continue;
                    }
                    Vector3 normal;
                    float depth;
                    if (!Touch(sphere, other, out normal, out depth))
                    {
                        continue;
                    }
                    Tuple<Collider, Collider> pair = Tuple.Create((Collider)sphere, other);
                    nowTouching.Add(pair);
                    bool first = !touching.Contains(pair);
                    if (sphere.isTrigger || other.isTrigger)
                    {
                        if (first)
                        {
                            Engine.SendToObject(sphere.gameObject, "OnTriggerEnter", other);
                            Engine.SendToObject(other.gameObject, "OnTriggerEnter", sphere);
                        }
                        continue;
                    }
                    Rigidbody body = sphere.GetComponent<Rigidbody>();
                    sphere.transform.position = sphere.transform.position + normal * Math.Max(depth, 0);
                    float into = Vector3.Dot(body.velocity, normal);
                    if (into < 0)
                    {
                        // The bounce keeps the full speed along the normal, as a bounciness of 1
                        // with no friction would; Unity's default physic material has a bounciness
                        // of 0.
                        body.velocity = body.velocity - normal * (2 * into);
                    }
                    string message = first ? "OnCollisionEnter" : "OnCollisionStay";
                    ContactPoint[] contacts = { new ContactPoint { normal = normal } };
                    Engine.SendToObject(sphere.gameObject, message, new Collision { gameObject = other.gameObject, contacts = contacts });
                    Engine.SendToObject(other.gameObject, message, new Collision { gameObject = sphere.gameObject, contacts = contacts });
                }
            }
            // Pairs that stop touching are dropped silently: no OnCollisionExit, OnTriggerExit or
            // OnTriggerStay is ever sent, though Unity sends all three.
            touching = nowTouching;
        }

        private static bool Live(Collider collider)
        {
            return collider && collider.enabled && collider.gameObject.activeInHierarchy;
        }

        private static bool Ignored(Collider a, Collider b)
        {
            int l1 = a.gameObject.layer, l2 = b.gameObject.layer;
            return ignoredLayers.Contains(Math.Min(l1, l2) * 32 + Math.Max(l1, l2));
        }

        /// <summary>Whether the sphere touches the other collider; the normal points from the other
        /// toward the sphere, and depth is how far the sphere must move out along it.</summary>
        private static bool Touch(SphereCollider sphere, Collider other, out Vector3 normal, out float depth)
        {
            Vector3 centre = sphere.transform.position;
            float radius = sphere.worldRadius;
            if (other is SphereCollider)
            {
                Vector3 otherCentre = other.transform.position;
                Vector3 offset = centre - otherCentre;
                radius += ((SphereCollider)other).worldRadius;
                normal = offset.magnitude > 0 ? offset.normalized : Vector3.up;
                depth = radius - offset.magnitude;
                return depth >= -Skin;
            }
            Bounds box = ((BoxCollider)other).bounds;
            Vector3 lo = box.min, hi = box.max;
            Vector3 closest = new Vector3(Mathf.Clamp(centre.x, lo.x, hi.x), Mathf.Clamp(centre.y, lo.y, hi.y), Mathf.Clamp(centre.z, lo.z, hi.z));
            Vector3 away = centre - closest;
            if (away.magnitude > 1e-6f)
            {
                normal = away.normalized;
                depth = radius - away.magnitude;
                return depth >= -Skin;
            }
            // The centre is inside the box: out through the nearest face.
            float[] gaps = { centre.x - lo.x, hi.x - centre.x, centre.y - lo.y, hi.y - centre.y, centre.z - lo.z, hi.z - centre.z };
            Vector3[] faces = { Vector3.left, Vector3.right, -Vector3.up, Vector3.up, Vector3.back, Vector3.forward };
            int nearest = 0;
            for (int i = 1; i < gaps.Length; i++)
            {
                if (gaps[i] < gaps[nearest])
                {
                    nearest = i;
                }
            }
            normal = faces[nearest];
            depth = gaps[nearest] + radius;
            return true;
        }
    }
}
