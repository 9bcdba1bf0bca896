// Stand-in for the Unity engine (UnityEngine.GameObject): the object model, written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        private readonly Transform ownTransform;

        // Every object gets a RectTransform, so UI objects and world objects are built alike.
        internal GameObject(string name)
        {
            // The constructor is internal here, while Unity's GameObject(string) is public, so
            // code outside this assembly cannot create objects with new.
            this.name = name;
            ownTransform = new RectTransform();
            ownTransform.owner = this;
            components.Add(ownTransform);
            Engine.Created(this);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag is set that is not defined
        /// in the project's tag list.
        /// </summary>
        internal string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue) return false;
                }
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        internal T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component c = AddComponentSilently(type);
            if (activeInHierarchy && !Engine.building) Engine.Activate(c);
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            Engine.Register(c);
            return c;
        }
    }
}
