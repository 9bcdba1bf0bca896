// Stand-in for the Unity engine (UnityEngine.Object): the object model, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        private string objectName;
        internal bool destroyed;
        internal readonly int instanceId = ++lastId;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            // Unity returns the instance ID as the hash code; this one falls back to the default
            // reference hash.
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the short type name, as in "Cube (GameObject)", where Unity includes the
            // namespace, as in "Cube (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child object is handled here by marking its topmost root, while Unity only warns
            // and does nothing for objects that are not roots.
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T clone = Clone(original, parent);
            Engine.Activate(TransformOf(clone).gameObject);
            return clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Clone(original, parent);
            Transform dst = TransformOf(clone);
            dst.position = position;
            dst.rotation = rotation;
            Engine.Activate(dst.gameObject);
            return clone;
        }

        private static Transform TransformOf(Object o)
        {
            return o is GameObject g ? g.transform : ((Component)o).transform;
        }

        // Copies the whole GameObject tree of the original, then its serialized fields, remapping
        // references that point inside the copied tree to the copy.
        private static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject dstRoot = CloneTree(srcRoot, parent, map);
            dstRoot.name = srcRoot.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.activeSelfValue = src.activeSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.CopyLocal(src.transform);
            if (parent != null) dst.transform.AttachTo(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                map[c] = dst.AddComponentSilently(c.GetType());
            }
            for (int i = 0; i < src.transform.childCount; i++)
            {
                CloneTree(src.transform.GetChild(i).gameObject, dst.transform, map);
            }
            return dst;
        }

        private static readonly Dictionary<Type, List<FieldInfo>> copiedFields = new Dictionary<Type, List<FieldInfo>>();

        private static List<FieldInfo> CopiedFields(Type type)
        {
            if (copiedFields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (t.Assembly == typeof(Object).Assembly || (serialized && IsSerializableType(f.FieldType)))
                    {
                        list.Add(f);
                    }
                }
            }
            copiedFields[type] = list;
            return list;
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType) return true;
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledValue = sb.enabledValue;
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null in the copy here, while Unity's serializer gives a field of a
            // serializable class type a new instance instead of null.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
            if (depth > 8) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsValueType || !t.IsSerializable || value is IDictionary) return value;
            object clone = Activator.CreateInstance(t, true);
            for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
            {
                foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
                }
            }
            return clone;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here; Unity's HeaderAttribute keeps it in a public header
        /// field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }
}
