// Stand-in of UnityEngine.UI.Graphic and MaskableGraphic (Unity's engine API) for running the scripts under plain .NET.
// Nothing is drawn: colour and material are plain state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultUiMaterial;

        private Color graphicColor = Color.white;
        private Material graphicMaterial;

        /// <summary>The canvas default material, made on first use.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (defaultUiMaterial == null)
                {
                    defaultUiMaterial = Canvas.GetDefaultCanvasMaterial();
                }
                return defaultUiMaterial;
            }
        }

        public virtual Color color
        {
            get => graphicColor;
            set => graphicColor = value;
        }

        public virtual Material material
        {
            get => graphicMaterial != null ? graphicMaterial : defaultGraphicMaterial;
            set => graphicMaterial = value;
        }

        /// <summary>The material after the object's modifiers; with no masks here, the material itself.</summary>
        public virtual Material materialForRendering => material;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
