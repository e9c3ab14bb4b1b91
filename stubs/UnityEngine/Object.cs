// Stand-in for the Unity engine (UnityEngine), not the engine itself: objects, game objects, components,
// behaviours, transforms and coroutines, with the messages Unity sends them (run by Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Models objects and their lifetime: each game object owns a component list whose first entry
    /// is always its Transform, activation changes walk down the Transform children sending Awake,
    /// OnEnable and OnDisable, and destruction tears down the children first, then the components,
    /// before unlinking the object from its parent and from the engine's object list.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Unity's attribute also has constructors taking two or three types (m_Type1, m_Type2);
        /// this one holds a single type.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Object
    {
        static int s_NextId;
        internal readonly int m_Id = Interlocked.Increment(ref s_NextId);
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public HideFlags hideFlags { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && m_Destroyed; }
        public override int GetHashCode() { return m_Id; }
        public override string ToString() { return name; }

        /// <summary>
        /// Unity delays Destroy until after the current Update loop; here the object is destroyed
        /// at once, so it already compares equal to null on the next line and its OnDisable and
        /// OnDestroy run inside this call.
        /// </summary>
        public static void Destroy(Object obj) { DestroyImmediate(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored here; Unity refuses to destroy assets unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!Dead(obj)) obj.DestroyObject();
        }
        internal virtual void DestroyObject() { m_Destroyed = true; }

        public static T FindObjectOfType<T>() where T : Object { return Engine.Live<T>().FirstOrDefault(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        bool m_Active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_Components.Add(new Transform { m_GameObject = this });
            Engine.s_Objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { return m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == m_Active) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (was != activeInHierarchy) Activate(!was);
        }

        // activeInHierarchy turned to on: Awake/OnEnable or OnDisable down the hierarchy.
        internal void Activate(bool on)
        {
            foreach (var c in m_Components.ToArray()) c.Activated(on);
            foreach (var child in transform.m_Children.ToArray())
                if (child.gameObject.m_Active) child.gameObject.Activate(on);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy) c.Activated(true);
            return c;
        }

        public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }

        public static GameObject Find(string name)
        {
            // Unity also accepts a path with '/' separators to reach a child; here the name is
            // compared whole, so such a path finds nothing unless an object is named exactly that.
            return Engine.s_Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // Calls the method of that name (private ones too) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var b in m_Components.OfType<MonoBehaviour>().ToArray())
                received |= Engine.Call(b, methodName, value);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override void DestroyObject()
        {
            foreach (var child in transform.m_Children.ToArray()) DestroyImmediate(child.gameObject);
            bool active = activeInHierarchy;
            foreach (var c in m_Components.ToArray()) c.Teardown(active);
            if (transform.m_Parent != null) transform.m_Parent.m_Children.Remove(transform);
            Engine.s_Objects.Remove(this);
            base.DestroyObject();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject?.name; } set { m_GameObject.name = value; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public void SendMessage(string methodName, object value = null) { m_GameObject.SendMessage(methodName, value); }

        internal virtual void Activated(bool on) { }
        internal virtual void Teardown(bool active) { m_Destroyed = true; }
        internal override void DestroyObject()
        {
            // Unity logs an error when asked to destroy a Transform; here the call is silently
            // ignored.
            if (this is Transform) return;
            m_GameObject.m_Components.Remove(this);
            Teardown(m_GameObject.activeInHierarchy);
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.activeInHierarchy) EnabledChanged(value);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; } }
        internal virtual void EnabledChanged(bool on) { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awake, m_EnableSent, m_Started;

        internal override void Activated(bool on)
        {
            if (on)
            {
                if (!m_Awake) { m_Awake = true; Engine.Call(this, "Awake"); }
                if (enabled && !m_Destroyed && !m_EnableSent) { m_EnableSent = true; Engine.Call(this, "OnEnable"); }
            }
            else
            {
                if (m_EnableSent) { m_EnableSent = false; Engine.Call(this, "OnDisable"); }
                StopAllCoroutines();
            }
        }
        internal override void EnabledChanged(bool on)
        {
            if (on && m_Awake && !m_EnableSent) { m_EnableSent = true; Engine.Call(this, "OnEnable"); }
            if (!on && m_EnableSent) { m_EnableSent = false; Engine.Call(this, "OnDisable"); }
        }
        internal override void Teardown(bool active)
        {
            if (active) Activated(false);
            if (m_Awake) Engine.Call(this, "OnDestroy");
            StopAllCoroutines();
            base.Teardown(active);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.Find(GetType(), methodName, 0);
            if (m == null) throw new MissingMethodException(GetType().Name, methodName);
            return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopRoutines(c => c.m_Owner == this && c.m_Name == methodName); }
        public void StopAllCoroutines() { Engine.StopRoutines(c => c.m_Owner == this); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;
        internal bool m_Done;
        internal object m_Wait;
        internal int m_Frame;
        internal double m_Until;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (was != gameObject.activeInHierarchy) gameObject.Activate(!was);
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 l = localPosition + localRotation * Vector3.Scale(localScale, p);
            return m_Parent == null ? l : m_Parent.TransformPoint(l);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            Vector3 l = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(l.x / localScale.x, l.y / localScale.y, l.z / localScale.z);
        }

        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }
    }
}
