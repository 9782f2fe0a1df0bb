// Stand-in of UnityEngine.GameObject (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal SceneData sceneData;
        /// <summary>A prefab (asset) is never in a scene: it gets no messages and counts as inactive.</summary>
        [NonSerialized] internal bool isAsset;
        private bool activeSelfFlag = true;
        private string tagName = "Untagged";

        /// <summary>
        /// Only the name constructor exists here; Unity also offers a parameterless constructor and
        /// one that takes component types to add.
        /// </summary>
        public GameObject(string name)
        {
            base.name = name;
            sceneData = SceneRegistry.SceneForNewObject;
            // Every object starts with a RectTransform here, where Unity gives a plain Transform,
            // so a RectTransform lookup or cast succeeds on any object.
            AttachComponent(new RectTransform());
            Loop.Register(this);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag || isDestroyed)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return ReferenceEquals(parent, null) ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Any string is stored and compared, and null becomes Untagged; Unity rejects a tag that
        /// is not defined in the project when it is set or searched for.
        /// </summary>
        public string tag
        {
            get => tagName;
            set => tagName = value ?? "Untagged";
        }

        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        public bool CompareTag(string tag) => tagName == tag;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                Loop.OnHierarchyActiveChanged(this, isActive);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return transform;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (required != null && !required.IsAbstract && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Loop.OnComponentAdded(component);
            return component;
        }

        internal void AttachComponent(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component) && !component.isDestroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component component in components)
            {
                if (!component.isDestroyed && (component.GetType().Name == type || component.GetType().FullName == type))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            CollectComponents(found, false);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            CollectInChildren(this, found, includeInactive, true);
            return found.ToArray();
        }

        /// <summary>The object searched from is searched even when inactive (or a prefab); its children only when active.</summary>
        private static void CollectInChildren<T>(GameObject go, List<T> found, bool includeInactive, bool root = false)
        {
            if (!includeInactive && !root && !go.activeInHierarchy)
            {
                return;
            }
            go.CollectComponents(found, false);
            foreach (Transform child in go.transform.children)
            {
                CollectInChildren(child.gameObject, found, includeInactive);
            }
        }

        private void CollectComponents<T>(List<T> found, bool firstOnly)
        {
            foreach (Component component in components)
            {
                if (component is T match && !component.isDestroyed)
                {
                    found.Add(match);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                var found = new List<T>();
                t.gameObject.CollectComponents(found, true);
                if (found.Count > 0)
                {
                    return found[0];
                }
            }
            return default;
        }

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Loop.LiveGameObjects())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                bool matches = true;
                for (int i = path.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parent;
                    matches = !ReferenceEquals(t, null) && t.name == path[i];
                }
                if (matches && (!name.StartsWith("/") || ReferenceEquals(t.parent, null)))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Loop.LiveGameObjects())
            {
                if (go.activeInHierarchy && go.tagName == tag)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (GameObject go in Loop.LiveGameObjects())
            {
                if (go.activeInHierarchy && go.tagName == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }
}
