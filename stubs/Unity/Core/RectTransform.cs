// Stand-in of UnityEngine.RectTransform (Unity's engine API) for running the scripts under plain .NET.
// Every GameObject of the stand-in carries a RectTransform, so UI code finds one wherever it looks.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Setting this only stores the value. Unity also calls OnRectTransformDimensionsChange on
        /// the object's scripts when its size changes.
        /// </summary>
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        private Vector2 ParentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;

        private Vector2 AnchorReference
        {
            get
            {
                if (!(parent is RectTransform p))
                {
                    return Vector2.zero;
                }
                Rect parentRect = p.rect;
                Vector2 anchor = new Vector2(
                    Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                    Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
                return new Vector2(parentRect.x + anchor.x * parentRect.width, parentRect.y + anchor.y * parentRect.height);
            }
        }

        /// <summary>
        /// This is derived from the stored localPosition, so resizing the parent or changing
        /// anchors or pivot changes anchoredPosition and leaves localPosition as it was. Unity
        /// keeps anchoredPosition and moves localPosition instead.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference;
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize;
                Vector2 size = new Vector2(
                    sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x,
                    sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += new Vector2(offset.x * (1f - pivot.x), offset.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y));
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += new Vector2(offset.x * pivot.x, offset.y * pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize;
            Vector2 delta = sizeDelta;
            if (axis == Axis.Horizontal)
            {
                delta.x = size - parentSize.x * (anchorMax.x - anchorMin.x);
            }
            else
            {
                delta.y = size - parentSize.y * (anchorMax.y - anchorMin.y);
            }
            sizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }
}
