// Stand-in of UnityEngine.UI.Graphic and MaskableGraphic (Unity's engine API) for running the scripts under plain .NET.
// Nothing is drawn: colour and material are plain state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>The canvas default material (nothing assigns another here).</summary>
        public virtual Material material => Canvas.GetDefaultCanvasMaterial();

        /// <summary>The material after the object's modifiers; with no masks here, the material itself.</summary>
        public virtual Material materialForRendering => material;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
