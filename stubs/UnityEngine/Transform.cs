// Plain stand-in for the Unity engine: Transform and RectTransform, position and rotation through
// the parents (no scale). Not Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a local position, local rotation and child list for each transform, and works out
    /// world values through the parent chain on each read and write; unlike Unity, nothing here has
    /// scale.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        // The angles last written through localEulerAngles, read back while the rotation is unchanged.
        Vector3 eulerHint;
        Quaternion eulerHintRotation;
        bool hasEulerHint;

        public Transform parent
        {
            get { return parentTransform; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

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

        public Vector3 localEulerAngles
        {
            get
            {
                if (hasEulerHint && eulerHintRotation.Equals(localRotationValue))
                {
                    return eulerHint;
                }
                return localRotationValue.eulerAngles;
            }
            set
            {
                eulerHint = new Vector3(Mathf.Repeat(value.x, 360), Mathf.Repeat(value.y, 360), Mathf.Repeat(value.z, 360));
                localRotationValue = Quaternion.Euler(value);
                eulerHintRotation = localRotationValue;
                hasEulerHint = true;
            }
        }

        public Vector3 position
        {
            // The parent's position plus its rotation applied to the local position. Unity's world
            // position also applies the parents' scale; this stub has none.
            get { return parentTransform == null ? localPositionValue : parentTransform.position + parentTransform.rotation * localPositionValue; }
            set { localPositionValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
            set { localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary> Turns the forward axis toward the point, keeping world up. </summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.magnitude < 1e-6f)
            {
                return;
            }
            float yaw = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            float pitch = -Mathf.Atan2(direction.y, new Vector2(direction.x, direction.z).magnitude) * Mathf.Rad2Deg;
            rotation = Quaternion.Euler(pitch, yaw, 0);
        }
    }

    /// <summary>
    /// Empty in this stub, unlike Unity, whose RectTransform adds anchors, pivot and size.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
