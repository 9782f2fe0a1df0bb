/*
 * Reports the attached TextMeshPro text's preferred width, capped at a maximum, to parent layout
 * groups. It also runs in edit mode, so the layout refreshes as values change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
[ExecuteAlways]
[RequireComponent(typeof(TMP_Text))]
[AddComponentMenu("Layout/TMP Max Width Element")]
public class TMPMaxWidthElement : MonoBehaviour, ILayoutElement
{
    [Tooltip("Maximum preferred width this text element will report to parent layout groups.")]
    [SerializeField] private float maxWidth = 420f;

    private TMP_Text _tmp;
    
    /// <summary>
    /// Looks up the text component once and caches it.
    /// </summary>
    public TMP_Text TextComponent => _tmp != null ? _tmp : (_tmp = GetComponent<TMP_Text>());
    /// <summary>
    /// Only a real change of the cap triggers a layout rebuild.
    /// </summary>
    public float MaxWidth { get => maxWidth; set { if (!Mathf.Approximately(maxWidth, value)) { maxWidth = value; SetDirty(); } } }

    // ILayoutElement
    public int layoutPriority => 1;
    public float minWidth => 0;
    /// <summary>
    /// Priority 1 lets this width win over lower-priority layout elements on the object. With the
    /// default cap, text wanting 600 reports 420, and text wanting 300 reports 300.
    /// </summary>
    public float preferredWidth => TextComponent == null ? -1 : Mathf.Min(TextComponent.preferredWidth, maxWidth);
    public float flexibleWidth => -1;
    /// <summary>
    /// -1 makes layout groups ignore these values here, so they come from other elements.
    /// </summary>
    public float minHeight => -1;
    public float preferredHeight => -1;
    public float flexibleHeight => -1;

    public void CalculateLayoutInputHorizontal() { }
    public void CalculateLayoutInputVertical() { }

    protected virtual void OnEnable() => SetDirty();
    protected virtual void OnDisable() => SetDirty();
    protected virtual void OnValidate() => SetDirty();

    public void SetDirty()
    {
        // Inactive objects are skipped; enabling one later calls SetDirty again.
        if (gameObject.activeInHierarchy)
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
    }
}
}
