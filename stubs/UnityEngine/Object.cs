// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component,
// MonoBehaviour, Transform and the script attributes, with just the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null and converts to false, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Host.s_destroyQueue.Add(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                obj.OnDestroyed();
            }
        }

        /// <summary>
        /// The root of the target's hierarchy is kept here, unlike Unity, which keeps only root
        /// objects and warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.m_kept = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be cloned here: any other original fails this cast, unlike
            // Unity, which also clones a component's object and returns the cloned component.
            GameObject clone = ((GameObject)original).Clone(null);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.Wake();
            return clone;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Host.Live<T>().ToArray();

        public static Object FindObjectOfType(Type type) => Host.Live<Component>().FirstOrDefault(type.IsInstanceOfType);

        internal virtual void OnDestroyed() => m_destroyed = true;

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true, m_kept;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.s_objects.Add(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == m_active)
            {
                return;
            }
            if (!value)
            {
                Sleep();
            }
            m_active = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds the required components first, creates the null [Serializable] class fields that
        /// Unity would serialize, then sends Awake and OnEnable when the object is active.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_type) == null)
                {
                    AddComponent(required.m_type);
                }
            }
            Component component = (Component)Activator.CreateInstance(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null
                    && field.FieldType.IsDefined(typeof(SerializableAttribute), false) && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            Attach(component);
            if (activeInHierarchy)
            {
                component.Enable();
            }
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(Type type) => m_components.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>
        /// Inactive objects are searched too, unlike Unity's overload without includeInactive,
        /// which returns components on active objects only.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.m_children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// A name that no component defines is skipped silently here, unlike Unity, whose
        /// SendMessage logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName) => Send(methodName, null);

        internal void Send(string methodName, object value)
        {
            foreach (Component component in m_components.ToArray())
            {
                component.Call(methodName, value);
            }
        }

        void Attach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
        }

        // Sends Awake (the first time) and OnEnable to this object and its children once active.
        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in m_components.ToArray())
            {
                component.Enable();
            }
            foreach (Transform child in transform.m_children.ToArray())
            {
                child.gameObject.Wake();
            }
        }

        void Sleep()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            Send("OnDisable", null);
            foreach (Transform child in transform.m_children.ToArray())
            {
                child.gameObject.Sleep();
            }
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(name) { tag = tag, layer = layer, m_active = m_active };
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component component in m_components.Where(c => !(c is Transform)))
            {
                // A shallow member copy: references to objects, lists or other components are
                // shared with the original, unlike Unity's Instantiate, which deep-copies
                // serialized data and points references inside the hierarchy at the clones.
                Component copy = (Component)component.Copy();
                copy.m_awake = copy.m_started = false;
                clone.Attach(copy);
            }
            foreach (Transform child in transform.m_children)
            {
                child.gameObject.Clone(clone.transform);
            }
            return clone;
        }

        internal override void OnDestroyed()
        {
            foreach (Transform child in transform.m_children.ToArray())
            {
                DestroyImmediate(child.gameObject);
            }
            foreach (Component component in m_components.ToArray())
            {
                component.OnDestroyed();
            }
            base.OnDestroyed();
            transform.parent?.m_children.Remove(transform);
            Host.s_objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awake, m_started;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();

        public T GetComponent<T>() where T : Component => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() where T : Component => m_gameObject.GetComponentInChildren<T>();
        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);

        internal void Enable()
        {
            if (!m_awake)
            {
                m_awake = true;
                Call("Awake", null);
            }
            Call("OnEnable", null);
        }

        // Calls one of the engine's messages, found by name, private ones too.
        internal void Call(string method, object value)
        {
            MethodInfo info = Host.Method(GetType(), method);
            if (this && info != null)
            {
                // An exception from the message goes straight to the caller and ends the frame,
                // unlike Unity, which logs it and carries on with the next callback.
                info.Invoke(this, BindingFlags.DoNotWrapExceptions, null, info.GetParameters().Length == 0 ? null : new[] { value }, null);
            }
        }

        internal override void OnDestroyed()
        {
            if (m_awake && m_gameObject.activeInHierarchy)
            {
                Call("OnDisable", null);
            }
            base.OnDestroyed();
            m_gameObject.m_components.Remove(this);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        // Setting the parent keeps the world position and rotation.
        public Transform parent
        {
            get => m_parent;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                m_parent?.m_children.Remove(this);
                m_parent = value;
                value?.m_children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Transform GetChild(int index) => m_children[index];

        public Transform FindChild(string name) => m_children.FirstOrDefault(child => child.name == name);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return m_parent == null ? inParent : m_parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(localRotation) * ((m_parent == null ? point : m_parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        public void Translate(Vector3 translation) => position += TransformDirection(translation);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        public RequireComponent(Type type)
        {
            m_type = type;
        }
    }

    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
