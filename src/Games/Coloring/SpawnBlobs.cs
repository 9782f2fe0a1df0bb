/*
 * Scatters up to eight paint blobs around the screen at startup, each in a different color. Each
 * enabled entry of area, from index 0 to 7, spawns a blob at a fixed point with a random spin and
 * adds it to paintBlobs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Coloring
{
    public class SpawnBlobs : MonoBehaviour
    {
        [SerializeField]
        private List<bool> area = new List<bool>();
        [SerializeField]
        private GameObject blob;
        [SerializeField]
        private GameObject cursor;
        [System.NonSerialized]
        public List<GameObject> paintBlobs;
        private List<bool> _usedColors;
        private readonly List<Color> _colors = new List<Color>()
        {
            new Color(0.1855938f, 0.6324536f, 0.8679245f, 0.7f),
            new Color(0.2839088f, 0.8207547f, 0.3208059f, 0.7f),
            new Color(0.8773585f, 0.2621039f, 0.2621039f, 0.7f),
            new Color(0.9339623f, 0.9082836f, 0.226148f, 0.7f),
            new Color(0.5831236f, 0.3015604f, 0.8962264f, 0.7f),
            new Color(0.3372549f, 0.8784314f, 0.6235294f, 0.7f),
            new Color(0.8207547f, 0.3381096f, 0.6747699f, 0.7f),
            new Color(0.8773585f, 0.6192467f, 0.2538269f, 0.7f)
        };

        private void Awake()
        {
            _usedColors = new List<bool>()
                { false, false, false, false, false, false, false, false };
        }
        
        private void Start()
        {
            paintBlobs = new List<GameObject>();

            // area needs at least 8 entries. The eight points sit symmetrically around the center,
            // mirrored across both axes.
            if (area[0])
                Spawn(520, 830);

            if (area[1])
                Spawn(1020, 330);

            if (area[2])
                Spawn(1020, -330);

            if (area[3])
                Spawn(520, -830);

            if (area[4])
                Spawn(-520, -830);

            if (area[5])
                Spawn(-1020, -330);

            if (area[6])
                Spawn(-1020, 330);

            if (area[7])
                Spawn(-520, 830);

            // Moving the cursor to the last sibling draws it after, and so above, the blobs just
            // added.
            cursor.transform.SetAsLastSibling();
        }

        private void Spawn(int x, int y)
        {
            // The integer range excludes 360, so the angle is 0 to 359 degrees.
            var rot = Random.Range(0, 360);
            var b = Instantiate(blob, transform);
            
            b.transform.localPosition = new Vector2(x, y);
            b.transform.eulerAngles = new Vector3(0.0f, 0.0f, rot);
            int rndColor = RandomColor();
            b.GetComponent<Image>().color = _colors[rndColor];
            paintBlobs.Add(b);
        }
        
        private int RandomColor()
        {
            int rnd;
            // Redraws until it hits an unused color. Start spawns at most eight blobs and there
            // are eight colors, so a free color always remains and the loop ends.
            do
            {
                rnd = Random.Range(0, 8);
            } while (_usedColors[rnd]);

            _usedColors[rnd] = true;
            return rnd;
        }
    }
}
