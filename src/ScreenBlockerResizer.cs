using UnityEngine;

// Ensures the component works in the editor as well, not just at runtime.
[ExecuteAlways]
[RequireComponent(typeof(RectTransform))]
public class ScreenBlockerResizer : MonoBehaviour
{
    // We use Start() instead of Awake() to ensure the parent Canvas is fully initialized before we query it.
    void Start()
    {
        AdjustSize();
    }

    // Re-adjust every frame while in the editor or in debug builds.
    void Update()
    {
        // In play mode the size is set only in Start unless this is a debug build, so a later
        // canvas resize in a release build is not followed.
        if (!Application.isPlaying || Debug.isDebugBuild)
        {
            AdjustSize();
        }
    }

    private void AdjustSize()
    {
        // Find the canvas this object belongs to.
        Canvas parentCanvas = GetComponentInParent<Canvas>();

        // Guard against being outside a canvas.
        if (parentCanvas == null)
        {
            return;
        }

        // Get THIS component's RectTransform.
        RectTransform selfRectTransform = GetComponent<RectTransform>();

        // Anchor to the center of the parent canvas to ensure perfect alignment.
        selfRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        selfRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        // Center anchors mean sizeDelta is the full size, not an offset from the parent.
        selfRectTransform.anchoredPosition = Vector2.zero;

        // Calculate the final size.
        // The canvas rect size is the total resolution the UI is drawn on (e.g., 1920x1200).
        // The blocker gets exactly that size, positioned from its center, so it covers the entire canvas.
        // Using rootCanvas is crucial. Even if the blocker is inside a "Panel" with its own sub-canvas,
        // rootCanvas always refers to the topmost canvas of the entire UI hierarchy.
        // This ensures we are always measuring the correct, main canvas size, not an isolated part of it.
        Vector2 canvasSize = parentCanvas.rootCanvas.GetComponent<RectTransform>().rect.size;
        // Sized from the root canvas but anchored to the direct parent, so full coverage holds
        // only when the parent is centred on the canvas.
        selfRectTransform.sizeDelta = canvasSize;
    }
}
