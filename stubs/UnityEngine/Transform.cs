// Stand-in for Unity's Transform and RectTransform: a parent/child tree with local position, rotation and
// scale, and world values computed through it. Every object carries a RectTransform, so UI code finds one.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (gameObject.inScene && wasActive != gameObject.activeInHierarchy)
                Host.HierarchyActiveChanged(gameObject, !wasActive);
        }

        private static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Vector3 lossyScale
        {
            get
            {
                var ps = _parent == null ? Vector3.one : _parent.lossyScale;
                return Vector3.Scale(ps, localScale);
            }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }


        public Vector3 position
        {
            get { return TransformPoint(Vector3.zero, false); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        private Vector3 TransformPoint(Vector3 p, bool self)
        {
            Vector3 local = self ? localRotation * Vector3.Scale(localScale, p) + localPosition : localPosition;
            return _parent == null ? local : _parent.TransformPoint(local, true);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = _parent == null ? p : _parent.InverseTransformPoint(p);
            local = Quaternion.Inverse(localRotation) * (local - localPosition);
            return new Vector3(Div(local.x, localScale.x), Div(local.y, localScale.y), Div(local.z, localScale.z));
        }


        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        /// <summary>
        /// Only direct children whose name matches exactly are found here; Unity's Transform.Find
        /// also takes a path with '/' and walks down the hierarchy.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (var c in children) if (c.name == n) return c;
            return null;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This stub has no anchors or pivot, so anchoredPosition is just the local x and y; in
        /// Unity it is measured from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta = new Vector2(100, 100);
    }
}
