using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.ROM
{
    /// <summary>
    /// An Image drawn only where the stencil differs, the opposite of what a Mask shows. The base
    /// material is copied once and cached.
    /// </summary>
    public class InverseMask : Image
    {
        private Material _cachedMaterial;

        public override Material materialForRendering
        {
            get
            {
                if (_cachedMaterial == null)
                {
                    _cachedMaterial = new Material(base.materialForRendering);
                    _cachedMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
                }

                return _cachedMaterial;
            }
        }

        /// <summary>
        /// The copied material is owned here: Destroy is used in play mode and DestroyImmediate in
        /// edit mode.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_cachedMaterial != null)
            {
                if (Application.isPlaying)
                {
                    Destroy(_cachedMaterial);
                }
                else
                {
                    DestroyImmediate(_cachedMaterial);
                }
            }
            base.OnDestroy();
        }
    }
}
