// Stand-in for the Unity engine (Transform, RectTransform): a real parent/child tree, written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Vector3 localPositionValue;
        private Quaternion localRotationValue = new Quaternion(0, 0, 0, 1);
        private Vector3 localScaleValue = new Vector3(1, 1, 1);
        private Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScaleValue;
                return parentValue == null ? s : Vector3.Scale(parentValue.lossyScale, s);
            }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 right
        {
            get { return rotation * new Vector3(1, 0, 0); }
        }

        internal Vector3 up
        {
            get { return rotation * new Vector3(0, 1, 0); }
        }

        internal Vector3 forward
        {
            get { return rotation * new Vector3(0, 0, 1); }
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsLastSibling()
        {
            // Root objects keep their order here; Unity would move a root to the end of the
            // scene's root list.
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Add(this);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentValue) return;
            for (Transform t = parent; t != null; t = t.parentValue)
            {
                if (t == this) return;
            }
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            AttachTo(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? new Vector3(1, 1, 1) : parent.lossyScale;
                localScaleValue = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Activate(gameObject);
            else if (was && !now) Engine.Deactivate(gameObject);
        }

        internal void AttachTo(Transform parent)
        {
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = parent;
            if (parent != null) parent.children.Add(this);
        }

        internal void CopyLocal(Transform other)
        {
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
            if (this is RectTransform r && other is RectTransform o)
            {
                r.sizeDelta = o.sizeDelta;
                r.offsetMin = o.offsetMin;
            }
        }

        internal Vector3 TransformPoint(Vector3 local)
        {
            return position + rotation * Vector3.Scale(lossyScale, local);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (world - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        private static float Div(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Just the local x and y, ignoring anchors and pivot, which Unity's anchoredPosition
            // is measured against.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>
        /// A plain stored value; in Unity, setting offsetMin moves anchoredPosition and sizeDelta.
        /// </summary>
        public Vector2 offsetMin { get; set; }

        public Rect rect
        {
            // Only the height is filled, from sizeDelta; width, x and y stay 0, where Unity
            // derives the whole rect from anchors, pivot and sizeDelta.
            get { return new Rect { height = sizeDelta.y }; }
        }
    }
}
