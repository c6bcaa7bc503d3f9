// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (hierarchy, local/world position, rotation, scale). Plain, no rendering.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        protected Transform() { }

        // ---- local values ----
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        // ---- world values ----
        public Vector3 position
        {
            get => parentField is not null ? parentField.TransformPoint(localPos) : localPos;
            set => localPos = parentField is not null ? parentField.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => parentField is not null ? parentField.rotation * localRot : localRot;
            set => localRot = parentField is not null ? Quaternion.Inverse(parentField.rotation) * value : value;
        }
        /// <summary>
        /// A plain product of the local scales up the chain, so it ignores how a rotated parent
        /// with uneven scale skews its children, which Unity's lossyScale reflects.
        /// </summary>
        public Vector3 lossyScale => parentField is not null ? Vector3.Scale(parentField.lossyScale, localScl) : localScl;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = localPos + localRot * Vector3.Scale(localScl, p);
            return parentField is not null ? parentField.TransformPoint(r) : r;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField is not null) p = parentField.InverseTransformPoint(p);
            Vector3 q = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Div(q.x, localScl.x), Div(q.y, localScl.y), Div(q.z, localScl.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // ---- hierarchy ----
        public Transform parent { get => parentField; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentField is not null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            for (Transform t = p; t is not null; t = t.parentField)
                if (t == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor."); return; }
            Vector3 pos = position, scl = lossyScale; Quaternion rot = rotation;
            bool was = go.IsLive;
            AttachTo(p);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
            bool now = go.IsLive;
            if (was && !now) EngineLoop.Deactivate(go);
            else if (!was && now) EngineLoop.Activate(go);
        }
        // Re-links the hierarchy only (no messages, no world-value fix-up).
        internal void AttachTo(Transform p)
        {
            if (parentField is not null) EngineLoop.RemoveRef(parentField.children, this);
            parentField = p;
            if (p != null) p.children.Add(this);
            else { EngineLoop.RemoveRef(EngineLoop.objects, go); EngineLoop.objects.Add(go); }
        }
        // Puts a RectTransform in place of this Transform (same parent, children and local values).
        internal void ReplaceWith(Transform n)
        {
            n.parentField = parentField; n.localPos = localPos; n.localRot = localRot; n.localScl = localScl;
            if (parentField is not null) parentField.children[EngineLoop.IndexOfRef(parentField.children, this)] = n;
            n.children.AddRange(children);
            foreach (var c in children) c.parentField = n;
            children.Clear(); parentField = null;
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.children) if (!c.destroyed && c.gameObject.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        List<Transform> Siblings() => parentField is not null ? parentField.children : null;
        public int GetSiblingIndex()
        {
            var s = Siblings();
            if (s != null) return EngineLoop.IndexOfRef(s, this);
            int i = 0;
            foreach (var g in EngineLoop.objects) { if (g == go) return i; if (g.transform.parentField == null && !g.destroyed) i++; }
            return -1;
        }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings();
            if (s == null)
            {
                var roots = EngineLoop.objects.FindAll(g => !g.destroyed && g.transform.parentField == null && g != go);
                EngineLoop.RemoveRef(EngineLoop.objects, go);
                if (index < 0) index = 0;
                if (index >= roots.Count) EngineLoop.objects.Add(go);
                else EngineLoop.objects.Insert(EngineLoop.IndexOfRef(EngineLoop.objects, roots[index]), go);
                return;
            }
            EngineLoop.RemoveRef(s, this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        Vector2 size = new Vector2(100, 100);
        /// <summary>
        /// Only the local x and y in this stub; in Unity it is the pivot's offset from the anchor
        /// reference point, so it differs from localPosition once the anchors move.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        /// <summary>
        /// Taken here as the whole size, which rect is built from; in Unity sizeDelta is the size
        /// beyond the span between the anchors.
        /// </summary>
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
    }
}
