/*
 * Unity's UI graphic pipeline reads materialForRendering when drawing; this override returns a
 * per-instance copy, rebuilding it when the base material changes and releasing it in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.ROM
{
    /// <summary>
    /// An Image drawn only where the stencil differs, the opposite of what a Mask shows. The base
    /// material is copied and cached until the base material changes.
    /// </summary>
    public class InverseMask : Image
    {
        private Material _cachedMaterial;
        /// <summary>
        /// Remembers which base material the copy came from; it is compared by reference on every
        /// request.
        /// </summary>
        private Material _sourceMaterial;

        public override Material materialForRendering
        {
            get
            {
                Material baseMaterial = base.materialForRendering;
                if (_cachedMaterial == null || _sourceMaterial != baseMaterial)
                {
                    if (_cachedMaterial != null)
                    {
                        // Destroy is deferred and used only in play mode; in the editor
                        // DestroyImmediate releases the old copy at once.
                        if (Application.isPlaying)
                        {
                            Destroy(_cachedMaterial);
                        }
                        else
                        {
                            DestroyImmediate(_cachedMaterial);
                        }
                    }
                    _sourceMaterial = baseMaterial;
                    _cachedMaterial = new Material(baseMaterial);
                    // Only the stencil comparison is changed; every other property keeps the value
                    // copied from the base.
                    _cachedMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
                }

                return _cachedMaterial;
            }
        }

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
