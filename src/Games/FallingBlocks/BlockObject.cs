/*
 * When a block wakes, every child sprite is tinted with one colour picked at random from a fixed
 * palette of six. All parts of a block therefore share a colour, and the colour changes from block
 * to block. The dimension field is only stored here, for other code to read.
 */
using UnityEngine;

namespace Games.FallingBlocks
{
    public class BlockObject : MonoBehaviour
    {
        readonly Color[] _blockColors = new Color[]{
            new Color(0.8274510f, 0.8274510f, 0.8274510f), new Color(0.9019608f, 0.2392157f, 0.2515825f),
            new Color(0.2850555f, 0.9019608f, 0.2392157f), new Color(0.9010328f, 0.9010328f, 0.2392157f),
            new Color(0.8481262f, 0.2392157f, 0.9019608f), new Color(0.9019608f, 0.4669777f, 0.2392157f)
        };

        public Vector2 dimension;

        void Awake()
        {
            // Random.Range with int arguments excludes the upper bound, so 6 yields indices 0 to
            // 5, matching the palette length.
            int randomColor = Random.Range(0, 6);
            Color ourColor = _blockColors[randomColor];

            for (int i = 0; i < this.transform.childCount; i++)
            {
                this.transform.GetChild(i).GetComponent<SpriteRenderer>().color = ourColor;
            }
        }
    }
}
