// Stand-in for the game engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): a hierarchy of objects holding components, written here from what the
// game's scripts call. It renders and loads nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>False for null and for a destroyed object, as the engine's objects test.</summary>
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        /// <summary>Destroys a game object with its components and children.</summary>
        public static void Destroy(Object o)
        {
            // The cast accepts only game objects and throws for a component, and destruction
            // happens at once with no OnDestroy; Unity's Destroy also takes components and defers
            // destruction to the end of the frame.
            GameObject go = (GameObject)o;
            go.transform.Attach(null);
            go.MarkDestroyed();
        }

        /// <summary>There is one scene and it is never unloaded, so this changes nothing.</summary>
        public static void DontDestroyOnLoad(Object o) { }

        /// <summary>Clones the whole hierarchy with its components' public fields; references into
        /// the original hierarchy point at their copies. An active clone wakes at once.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            // Only public fields are copied: arrays are rebuilt with remapped elements, and other
            // values such as lists are shared by reference. The clone keeps the original's name.
            // Unity also copies serialized private fields, deep-copies serialized lists and adds
            // "(Clone)" to the root's name.
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, null, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
                    }
                }
            }
            clone.active = original.active;
            Engine.Wake(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            // The clone's root stays inactive until every field is copied.
            GameObject clone = new GameObject(original.name) { layer = original.layer, active = parent != null && original.active };
            copies[original] = clone;
            copies[original.transform] = clone.transform;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            clone.transform.Attach(parent);
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    copies[component] = clone.Add((Component)Activator.CreateInstance(component.GetType()));
                }
            }
            foreach (Transform child in original.transform)
            {
                CloneTree(child.gameObject, clone.transform, copies);
            }
            return clone;
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            Object o = value as Object;
            if (o != null && copies.ContainsKey(o))
            {
                return copies[o];
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), copies), i);
                }
                return copy;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        public int layer;
        internal bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Add(new Transform());
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Components added to an object active in the hierarchy wake at once.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T)Add(new T());
            if (activeInHierarchy)
            {
                Engine.Wake(component);
            }
            return component;
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.Register(component);
            return component;
        }

        /// <summary>Objects that become active in the hierarchy for the first time wake.</summary>
        public void SetActive(bool value)
        {
            // Activation sends only Awake; no OnEnable or OnDisable is sent here or anywhere in
            // this stub, unlike Unity.
            if (active != value)
            {
                active = value;
                Engine.Wake(this);
            }
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                T found = component as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class
        {
            List<T> found = GetComponentsInChildren<T>(includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            return GetComponentsInChildren<T>(includeInactive, false).ToArray();
        }

        private List<T> GetComponentsInChildren<T>(bool includeInactive, bool firstOnly) where T : class
        {
            List<T> found = new List<T>();
            if (!includeInactive && !activeInHierarchy)
            {
                return found;
            }
            foreach (Component component in components)
            {
                if (component is T)
                {
                    found.Add(component as T);
                    if (firstOnly)
                    {
                        return found;
                    }
                }
            }
            foreach (Transform child in transform)
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive, firstOnly));
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in transform)
            {
                child.gameObject.MarkDestroyed();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it sends no OnEnable or OnDisable as Unity's property
        /// does; it only gates Start and the update messages.
        /// </summary>
        public bool enabled = true;
    }

    /// <summary>A script: the engine calls its Awake, Start, FixedUpdate, Update, LateUpdate and
    /// its collision and trigger messages by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;
    }

    /// <summary>Position, rotation and scale relative to the parent; enumerates its children.</summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        private Transform parentTransform;
        private List<Transform> children = new List<Transform>();

        public Transform parent { get { return parentTransform; } }

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            Attach(newParent);
            position = worldPosition;
            rotation = worldRotation;
            Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            Engine.Wake(gameObject);
        }

        internal void Attach(Transform newParent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 p = Quaternion.Inverse(parent.rotation) * (value - parent.position), s = parent.lossyScale;
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
    }

    /// <summary>The engine's loop: wakes scripts, runs each frame's messages and the physics step.</summary>
    public static class Engine
    {
        private static List<Component> components = new List<Component>();
        private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static void Register(Component component) { components.Add(component); }

        /// <summary>Live components of a type, in the order they were created.</summary>
        internal static List<T> All<T>() where T : Component
        {
            components.RemoveAll(c => c.destroyed);
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T && component.gameObject.activeInHierarchy)
                {
                    found.Add((T)component);
                }
            }
            return found;
        }

        internal static void Wake(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject.components.ToArray())
            {
                Wake(component);
            }
            foreach (Transform child in gameObject.transform)
            {
                Wake(child.gameObject);
            }
        }

        internal static void Wake(Component component)
        {
            MonoBehaviour script = component as MonoBehaviour;
            if (script && !script.awake && script.gameObject.activeInHierarchy)
            {
                script.awake = true;
                Send(script, "Awake");
            }
        }

        /// <summary>Runs one frame of the given length: Start for scripts that have not started,
        /// then FixedUpdate, the physics step, Update and LateUpdate.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            foreach (MonoBehaviour script in All<MonoBehaviour>())
            {
                if (!script.started && Runs(script))
                {
                    script.started = true;
                    Send(script, "Start");
                }
            }
            // Each frame runs exactly one FixedUpdate and one physics step, using the frame's own
            // length; Unity runs them on a fixed timestep, zero or more times per frame.
            Each("FixedUpdate");
            Physics.Step(deltaTime);
            Each("Update");
            Each("LateUpdate");
            Input.EndFrame();
        }

        private static bool Runs(MonoBehaviour script)
        {
            return script && script.enabled && script.gameObject.activeInHierarchy;
        }

        private static void Each(string message)
        {
            foreach (MonoBehaviour script in All<MonoBehaviour>())
            {
                if (script.started && Runs(script))
                {
                    Send(script, message);
                }
            }
        }

        /// <summary>Calls the named method, public or private, on every script of the object.</summary>
        internal static void SendToObject(GameObject gameObject, string message, object argument)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                MonoBehaviour script = component as MonoBehaviour;
                if (script && gameObject.activeInHierarchy)
                {
                    Send(script, message, argument);
                }
            }
        }

        private static void Send(MonoBehaviour script, string message, params object[] arguments)
        {
            string key = script.GetType().FullName + "." + message;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[key] = method;
            }
            if (method != null)
            {
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : arguments, null);
            }
        }
    }
}
