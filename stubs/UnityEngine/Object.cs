// Stand-in for the Unity engine (UnityEngine): objects, components, behaviours and transforms.
// Plain C# replacements for the engine members that the game, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        public virtual string name { get { return objectName; } set { objectName = value ?? string.Empty; } }
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Copy(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.Components.Prepend<object>(g)).OfType<T>().Distinct().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        /// <summary>Layer 2 is "Ignore Raycast".</summary>
        public int layer;
        public bool activeSelf = true;
        internal readonly List<Component> Components = new List<Component>();
        internal bool asset;
        public readonly Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.Objects.Add(this);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            Components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component, new()
        {
            T c = Attach(new T());
            // Awake is sent at once and nothing else; Unity also sends OnEnable, and holds Awake
            // back while the object is inactive.
            if (c is MonoBehaviour b) Engine.Send(b, "Awake");
            return c;
        }
        public T GetComponent<T>() { return Components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return Components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        /// <summary>
        /// Inactive objects are searched too, where Unity's default skips them.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            return own != null ? own : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }
        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
        public bool activeInHierarchy { get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Both overloads start a coroutine even on an inactive object, which Unity refuses with an
        /// error, and return nothing to stop it with.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            var method = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null));
        }

        public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }
    }

    /// <summary>Position and rotation relative to the parent (no scale), read and written in world space.</summary>
    public class Transform : Component
    {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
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
                Vector3 p = position; Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p; rotation = r;
            }
        }
        /// <summary>
        /// Only a setter: eulerAngles can't be read here, as it can in Unity.
        /// </summary>
        public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 eulers) { rotation = rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
    }
}
