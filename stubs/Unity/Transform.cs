// Stand-in for Unity's Transform and RectTransform: the hierarchy and plain TRS maths (world = parent world * local).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected Transform()
        {
        }

        public Transform parent => m_Parent;

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_Parent is not null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 TransformPoint(Vector3 position)
        {
            var p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent is null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = m_Parent is null ? position : m_Parent.InverseTransformPoint(position);
            return DivideScale(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
        }

        // Every caller passes worldPositionStays false: the local position, rotation and scale are kept.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // worldPositionStays is ignored, so the local values always stay. Unity, when it is
            // true, rewrites them so the world pose is kept.
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            for (var t = parent; t is not null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: '" + name + "' cannot become a child of its own descendant");
                    return;
                }
            }
            Detach();
            Attach(parent);
            Engine.Refresh(m_GameObject);
        }

        internal void Detach()
        {
            if (m_Parent is not null)
            {
                Engine.RemoveRef(m_Parent.m_Children, this);
                m_Parent = null;
            }
            else
            {
                Engine.RemoveRoot(m_GameObject);
            }
        }

        internal void Attach(Transform parent)
        {
            m_Parent = parent;
            if (parent is not null)
            {
                parent.m_Children.Add(this);
            }
            else
            {
                Engine.AddRoot(m_GameObject);
            }
        }

        private static Vector3 DivideScale(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x != 0f ? v.x / scale.x : 0f, scale.y != 0f ? v.y / scale.y : 0f, scale.z != 0f ? v.z / scale.z : 0f);
        }

        public int GetSiblingIndex() => m_Parent is not null ? Engine.IndexOfRef(m_Parent.m_Children, this) : Engine.RootIndex(m_GameObject);

        public IEnumerator GetEnumerator()
        {
            for (var i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }
    }

    // The pivot is always the centre.
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        /// <summary>
        /// Sized from sizeDelta alone, as if both anchors met. In Unity the rect also spans the
        /// distance between the anchors in the parent.
        /// </summary>
        public Rect rect => new Rect(-0.5f * m_SizeDelta.x, -0.5f * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (var i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }
}
