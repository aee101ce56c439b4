// Stands in for UnityEngine.Transform and RectTransform: the hierarchy (parent, children, Find, siblings) and plain positions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTr;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return parentTr; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform root { get { return parentTr == null ? this : parentTr.root; } }
        public Vector3 position
        {
            // World position is the sum of the parents' local positions; unlike Unity, this stub
            // ignores the parents' rotation and scale.
            get { return parentTr == null ? localPosition : parentTr.position + localPosition; }
            set { localPosition = parentTr == null ? value : value - parentTr.position; }
        }
        public Quaternion rotation
        {
            // Composes rotations by adding the e fields, where Unity multiplies parent and local
            // quaternions.
            get { return parentTr == null ? localRotation : new Quaternion { e = parentTr.rotation.e + localRotation.e }; }
            set { localRotation = parentTr == null ? value : new Quaternion { e = value.e - parentTr.rotation.e }; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation.e += new Vector3(xAngle, yAngle, zAngle); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr) return;
            for (var t = p; t != null; t = t.parentTr) if (t == this) return;
            var pos = position;
            Runtime.ChangeActivity(gameObject, () =>
            {
                int scene = root.gameObject.scene;
                parentTr?.children.Remove(this);
                parentTr = p;
                if (p != null) p.children.Add(this); else gameObject.scene = scene;
            });
            if (worldPositionStays) position = pos;
        }
        public Transform GetChild(int index) { return children[index]; }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/')) { t = t.children.Find(c => c.name == part); if (t == null) return null; }
            return t;
        }
        /// <summary>
        /// A root always reports 0 here, unlike Unity, where a root's index is its place among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return parentTr == null ? 0 : parentTr.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // Does nothing for a root, where Unity reorders the scene's root objects.
            if (parentTr == null) return;
            var l = parentTr.children; l.Remove(this); l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// Size is always sizeDelta here; Unity adds the parent's size scaled by anchorMax minus
        /// anchorMin, so stretched anchors give other values.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { var max = offsetMax; sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(sizeDelta, pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { var min = offsetMin; sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(sizeDelta, pivot); }
        }
    }
}
