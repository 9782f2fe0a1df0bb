// Stand-in of UnityEngine.UI layout types (Unity's engine API: ILayoutElement, LayoutRebuilder, LayoutGroup,
// GridLayoutGroup) for running the scripts under plain .NET. There is no layout engine: rebuilds are no-ops.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();

        float minWidth { get; }

        float preferredWidth { get; }

        float flexibleWidth { get; }

        float minHeight { get; }

        float preferredHeight { get; }

        float flexibleHeight { get; }

        int layoutPriority { get; }
    }

    public class LayoutRebuilder
    {
        private LayoutRebuilder()
        {
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        private int count = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        /// <summary>At least 1, as in Unity.</summary>
        public int constraintCount
        {
            get => count;
            set => count = Mathf.Max(1, value);
        }
    }
}
