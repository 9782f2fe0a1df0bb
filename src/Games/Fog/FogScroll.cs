/*
 * Animates a renderer's texture offset each frame. The x offset drifts steadily at ScrollX per
 * second, while the y offset swings between -1 and 1 as a sine of time scaled by ScrollY.
 */
using UnityEngine;

namespace Games.Fog
{
    public class FogScroll : MonoBehaviour
    {
        private Renderer imageRenderer;

        [SerializeField]
        private float ScrollX = 0.5f;

        [SerializeField]
        private float ScrollY = 0.5f;

        private void Awake()
        {
            this.imageRenderer = this.GetComponent<Renderer>();
        }

        private void Update()
        {
            float OffsetX = Time.time * this.ScrollX;
            float OffsetY = Mathf.Sin(Time.time * this.ScrollY);
            this.imageRenderer.material.mainTextureOffset = new Vector2(OffsetX, OffsetY);
        }
    }
}
