// Stand-in for Unity's UnityEngine.Transform: the hierarchy (parent, children, Find by path) and positions, rotations and scales as plain values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        // On a scene-made object a child the code reaches by index exists (made, scene-made too, like Find's), as the scene held it.
        public Transform GetChild(int index)
        {
            while (index >= m_Children.Count && gameObject.m_SceneMade) LazyScene.Child(this, m_Children.Count.ToString());
            // An index that is still out of range throws IndexOutOfRangeException here, while
            // Unity throws a UnityException with this message.
            return index >= 0 && index < m_Children.Count ? m_Children[index] : throw new IndexOutOfRangeException("Transform child out of bounds");
        }
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
        public void SetAsFirstSibling() { if (m_Parent == null) return; m_Parent.m_Children.Remove(this); m_Parent.m_Children.Insert(0, this); }
        public void SetAsLastSibling() { if (m_Parent == null) return; m_Parent.m_Children.Remove(this); m_Parent.m_Children.Add(this); }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (var t = p; t != null; t = t.m_Parent) if (t == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (m_Parent != null) { m_Parent.m_Children.Remove(this); gameObject.m_Scene = m_Parent.root.gameObject.m_Scene; }
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                if (p.gameObject.m_Asset) foreach (var t in Engine.Tree(gameObject)) t.m_Asset = true;
            }
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // "a/b/c": on a scene-made object the missing children of the path are made (scene-made too).
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.m_Children) if (c.name == part && !c.m_Destroyed) { next = c; break; }
                if (next == null && t.gameObject.m_SceneMade) { next = LazyScene.Child(t, part); LazyScene.AddFoundChildren(t.gameObject, next.gameObject); }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p) { for (var t = this; t != null; t = t.m_Parent) p = t.localRotation * Vector3.Scale(t.localScale, p) + t.localPosition; return p; }
        public Vector3 TransformVector(Vector3 v) { for (var t = this; t != null; t = t.m_Parent) v = t.localRotation * Vector3.Scale(t.localScale, v); return v; }
        public Vector3 InverseTransformPoint(Vector3 p) => Inverse(p, true);
        public Vector3 InverseTransformVector(Vector3 v) => Inverse(v, false);

        Vector3 Inverse(Vector3 p, bool point)
        {
            if (m_Parent != null) p = m_Parent.Inverse(p, point);
            if (point) p -= localPosition;
            p = Quaternion.Inverse(localRotation) * p;
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.Self ? rotation * translation : translation;
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
        }
    }
}
