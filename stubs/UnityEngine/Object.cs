// Stand-in for the Unity engine: objects, components and the shortcuts the scripts use.
// It renders nothing; it keeps what the scripts set so that the start and the tests can read it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives only the name; Unity's ToString adds the type in brackets after it.
            return name;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            // The cast throws for anything but a GameObject; Unity also accepts a component,
            // copies its object and returns the copied component.
            GameObject copy = GameObject.Copy((GameObject)original, map);
            foreach (Object o in map.Values)
            {
                if (o is NetworkView view)
                    view.viewID = Network.AllocateViewID();
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Anything but a GameObject is left alone here; Unity would also remove a component passed
        /// to it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
                Scene.Destroy(go);
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RPC : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public NetworkView networkView => gameObject.networkView;
        public Renderer renderer => gameObject.renderer;
        public Camera camera => GetComponent<Camera>();

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.children)
            {
                found = child.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        /// <summary>
        /// The options are not used, so a missing receiver passes silently even with
        /// RequireReceiver, which Unity reports as an error.
        /// </summary>
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component c in gameObject.components.ToArray())
            {
                if (c is MonoBehaviour b)
                    Scene.Call(b, methodName, value == null ? new object[0] : new[] { value });
            }
            foreach (Transform child in transform.children.ToArray())
                child.BroadcastMessage(methodName, value, options);
        }

        // Called once the component is on its object, before any copy of public fields.
        internal virtual void Added()
        {
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            Scene.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public NetworkView networkView => GetComponent<NetworkView>();
        public Renderer renderer => GetComponent<Renderer>();

        public GameObject(string name) : this(name, true)
        {
        }

        private GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (inScene)
                Scene.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            c.Added();
            return c;
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            // The name is copied only once, so renaming the object later leaves its components
            // with the old name, as with the (Clone) name that Copy sets. In Unity a component's
            // name is always its object's name.
            c.name = name;
            components.Add(c);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T t)
                    return t;
            }
            return null;
        }

        // Copies a hierarchy: new objects, components of the same types with their public fields;
        // a field that points inside the copied hierarchy points at the copy.
        internal static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = CopyObjects(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component from) || from is Transform)
                    continue;
                Component to = (Component)pair.Value;
                // Only public fields are copied here, and other values are shared, not cloned.
                // Unity's Instantiate also copies private fields marked for serialization and
                // gives the copy its own arrays and lists.
                foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                        value = mapped;
                    field.SetValue(to, value);
                }
                to.Added();
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, true);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                if (c is Transform)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.children)
                CopyObjects(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // Parent scale is left out here; Unity's world position takes it into account.
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 keepPosition = position;
                Quaternion keepRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = keepPosition;
                rotation = keepRotation;
            }
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }

        public void Rotate(Vector3 eulerAngles)
        {
            Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z);
        }
    }
}
