// Stand-in for the Unity engine (not rebuilt here): the transform hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position), scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            SetParentRaw(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 parentScale = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive && !isActive) Runtime.Deactivated(gameObject);
            else if (!wasActive && isActive) Runtime.Activated(gameObject);
        }

        internal void SetParentRaw(Transform newParent)
        {
            if (m_Parent != null) m_Parent.children.Remove(this);
            else Runtime.RemoveRoot(gameObject);
            m_Parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.isAsset = newParent.gameObject.isAsset;
            }
            else if (!gameObject.destroyed && !gameObject.isAsset) Runtime.AddRoot(gameObject);
        }

        /// <summary>
        /// On a root transform this does nothing, whereas Unity moves the object to the end of the
        /// scene's root order.
        /// </summary>
        public void SetAsLastSibling()
        {
            var list = m_Parent != null ? m_Parent.children : null;
            if (list == null) return;
            list.Remove(this);
            list.Add(this);
        }

        internal override string Show()
        {
            Vector3 e = localEulerAngles, w = eulerAngles;
            return $"local angles {e}, world angles {w}";
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Setting anchoredPosition moves nothing here; in Unity it changes localPosition relative
        /// to the anchors and pivot.
        /// </summary>
        public Vector2 anchoredPosition;
        /// <summary>
        /// The rect is always centred, which Unity gives only for a pivot of (0.5, 0.5); Unity
        /// places it by the actual pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        internal override string Show() => $"size {sizeDelta}, " + base.Show();
    }
}
