// Stand-in for the Unity engine (not here): objects, components and the hierarchy.
// Positions are world positions; a parent does not move its children.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Copies a GameObject, or the GameObject of a component, with its components and their
        /// serialized field values; an active copy is woken at once.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = new GameObject(source.name + "(Clone)", source.activeSelf, false);
            copy.tag = source.tag;
            copy.transform.position = source.transform.position;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.parent = parent;
            foreach (Component component in source.components.Skip(1))
            {
                Component clone = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Copies field values as they are, so the copy shares lists and arrays
                        // with the original and keeps references to the original's own objects.
                        // Unity gives the copy its own lists and points references within the
                        // copied object at the copy.
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            field.SetValue(clone, field.GetValue(component));
                        }
                    }
                }
            }
            if (copy.activeSelf)
            {
                foreach (Component component in copy.components.ToArray()) Engine.Wake(component);
            }
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isPrefab;

        public GameObject(string name) : this(name, true, false) { }

        internal GameObject(string name, bool active, bool prefab)
        {
            this.name = name;
            activeSelf = active;
            isPrefab = prefab;
            Attach(new Transform());
            if (!prefab) Engine.scene.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; }
        public Transform transform => (Transform)components[0];

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Changes only this object: children's scripts are neither woken nor disabled, unlike
        /// Unity, where deactivating a parent deactivates its children.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (isPrefab) return;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (value) Engine.Wake(behaviour);
                else Engine.Send(behaviour, "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T)Attach(new T());
            if (activeSelf && !isPrefab) Engine.Wake(component);
            return component;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public int childCount => children.Count;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Runs no Awake or OnEnable, unlike Unity's CreateInstance, which calls both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
