// Stand-in of UnityEngine.Transform and UnityEngine.Space (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] private Transform parentTransform;
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        /// <summary>
        /// Only this transform's own setters and SetParent raise the flag. In Unity, a change to an
        /// ancestor also sets it on every descendant.
        /// </summary>
        public bool hasChanged { get; set; } = true;

        public Vector3 localPosition
        {
            get => localPositionValue;
            set
            {
                localPositionValue = value;
                hasChanged = true;
            }
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set
            {
                localRotationValue = value;
                hasChanged = true;
            }
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set
            {
                localScaleValue = value;
                hasChanged = true;
            }
        }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => ReferenceEquals(parentTransform, null) ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPosition = ReferenceEquals(parentTransform, null) ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => ReferenceEquals(parentTransform, null) ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotation = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// This multiplies scales component by component and ignores rotation. Unity derives
        /// lossyScale from the world matrix, so a rotated child under a non-uniformly scaled parent
        /// gives different values there.
        /// </summary>
        public Vector3 lossyScale => ReferenceEquals(parentTransform, null)
            ? localScaleValue
            : Multiply(parentTransform.lossyScale, localScaleValue);

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 forward => rotation * Vector3.forward;

        public Matrix4x4 localToWorldMatrix => ReferenceEquals(parentTransform, null)
            ? Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue)
            : parentTransform.localToWorldMatrix * Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t.parentTransform, null))
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Nothing stops p from being this transform or one of its descendants. Unity refuses
            // such a parent with an error.
            if (ReferenceEquals(p, parentTransform))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SceneManagement.SceneData oldScene = root.gameObject.sceneData;

            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (ReferenceEquals(p, null))
            {
                gameObject.sceneData = oldScene;
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
                localScale = Divide(worldScale, parentScale);
            }
            hasChanged = true;
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                Loop.OnHierarchyActiveChanged(gameObject, isActive);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // A root object is left in place here. In Unity, this reorders the object among its
            // scene's root objects.
            if (ReferenceEquals(parentTransform, null))
            {
                return;
            }
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPositionValue + localRotationValue * Multiply(localScaleValue, point);
            return ReferenceEquals(parentTransform, null) ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = ReferenceEquals(parentTransform, null) ? point : parentTransform.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotationValue) * (p - localPositionValue), localScaleValue);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion delta = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = localRotationValue * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion delta = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation = localRotationValue * delta;
            }
            else
            {
                rotation = delta * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion delta = Quaternion.AngleAxis(angle, axis);
            position = point + delta * (position - point);
            rotation = delta * rotation;
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        /// <summary>
        /// This enumerates a copy of the child list taken when enumeration starts, so children
        /// added or removed during a foreach are not seen. Unity's enumerator reads the live
        /// children by index.
        /// </summary>
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        internal static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        internal static Vector3 Divide(Vector3 a, Vector3 b)
            => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        internal void DetachFromParent()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }
    }
}
