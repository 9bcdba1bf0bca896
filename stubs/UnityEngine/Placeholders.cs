// Stand-in for the Unity editor's scene data: engine-typed serialized fields that a scene builder
// leaves null get a blank placeholder (a child object with that component, or a blank asset), as
// if the scene had wired an unused object there; like the engine's loader, serialized lists and
// serializable classes left null start empty. Written for this project.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();

        // Fields a scene leaves empty on purpose (component, field name).
        internal static readonly HashSet<(Component, string)> keepNull = new HashSet<(Component, string)>();

        internal static void Fill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                foreach (FieldInfo f in EngineFields(c.GetType()))
                {
                    if (f.GetValue(c) == null && !keepNull.Contains((c, f.Name))) f.SetValue(c, Blank(f.FieldType, go, f.Name));
                }
            }
        }

        private static List<FieldInfo> EngineFields(Type type)
        {
            if (fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity's serializer still serializes HideInInspector fields and skips
                    // NonSerialized ones, but this does the reverse: a HideInInspector list stays
                    // null, and a NonSerialized public engine field gets a placeholder.
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)) && !f.IsInitOnly;
                    Type ft = f.FieldType;
                    bool engineType = typeof(Object).IsAssignableFrom(ft) && ft.Assembly == typeof(Object).Assembly;
                    bool container = ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        || (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string) && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(System.Collections.IDictionary).IsAssignableFrom(ft));
                    if (serialized && (engineType || container))
                    {
                        list.Add(f);
                    }
                }
            }
            fields[type] = list;
            return list;
        }

        private static object Blank(Type type, GameObject owner, string name)
        {
            if (type == typeof(Object)) return null;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (!typeof(Object).IsAssignableFrom(type)) return Activator.CreateInstance(type, true);
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            var child = new GameObject(name);
            child.transform.AttachTo(owner.transform);
            if (type == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
            if (type == typeof(Collider)) type = typeof(BoxCollider);
            if (type == typeof(Renderer)) type = typeof(SpriteRenderer);
            if (type == typeof(UI.Graphic)) type = typeof(UI.Image);
            if (type.IsAbstract) return null;
            Component c = child.AddComponentSilently(type);
            if (c is UI.Selectable) child.AddComponentSilently(typeof(UI.Image));
            return c;
        }
    }
}
