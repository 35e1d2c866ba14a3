// Stand-in for Unity's Transform and RectTransform: the object hierarchy and a simple TRS (rotation is not
// applied to positions; world position = parent position + parent lossy scale * local position).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get { return parentT is null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition); }
            set { localPosition = parentT is null ? value : Divide(value - parentT.position, parentT.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return parentT is null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                localScale = parent is null ? s : Divide(s, parent.lossyScale);
            }
            Engine.SyncTree(this);
        }

        // AddComponent<RectTransform>() swaps the object's Transform for a RectTransform, as Unity does.
        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentT = old.parentT;
            if (!(parentT is null)) parentT.children[parentT.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in children) c.parentT = this;
            old.destroyed = true;
        }

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Here this is just the x and y of localPosition; Unity measures it from the anchor
        /// reference point to the pivot, which this stub does not model.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
