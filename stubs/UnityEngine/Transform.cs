// Stand-in for Unity's Transform (Unity is not here): a parent/child hierarchy with local
// position, rotation and scale; setting the parent keeps the world position and rotation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;
        Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Private here, while Unity exposes lossyScale publicly; it multiplies local scales up the
        /// parent chain component by component.
        /// </summary>
        Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        /// <summary>
        /// Read-only here, while Unity's Transform.right can also be set.
        /// </summary>
        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                Vector3 worldPos = position;
                Quaternion worldRot = rotation;
                if (m_Parent != null)
                {
                    m_Parent.m_Children.Remove(this);
                }
                m_Parent = value;
                if (m_Parent != null)
                {
                    m_Parent.m_Children.Add(this);
                }
                position = worldPos;
                rotation = worldRot;
                if (gameObject.activeInHierarchy)
                {
                    Engine.AwakeTree(gameObject);
                }
            }
        }

        internal void SetParentRaw(Transform value)
        {
            m_Parent = value;
            if (value != null)
            {
                value.m_Children.Add(this);
            }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        /// <summary>
        /// Matches only direct children by exact name, while Unity's Find also accepts
        /// slash-separated paths to deeper descendants.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach (Transform child in m_Children)
            {
                if (child.name == childName)
                {
                    return child;
                }
            }
            return null;
        }

        public void SetAsLastSibling()
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Add(this);
            }
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }
    }
}
