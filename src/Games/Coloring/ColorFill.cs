/*
 * Runs a flood-fill coloring page. At start it picks a random unused texture from mandalas, shows
 * it in the mandalaHolder RawImage, and turns every dark opaque pixel to pure black so outlines
 * act as fill borders. Paint shifts the input coordinates, refuses to start on black, and hands
 * the seed to FillStack, a stack-based scanline fill that tests every pixel with the tolerant
 * ColorCompare. Each paint records its seed and the replaced color so UndoPaint can reverse one
 * fill, and ResetPaint whitens colored pixels. Once every texture has been used, NextPicture calls
 * Showcase, which shows the painted textures in a grid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Coloring
{
// Reference: https://answers.unity.com/questions/1472801/2d-texture-pixel-based-flood-fill-algorithm.html

// Attach this to a GUI Texture element
    public class ColorFill : MonoBehaviour
    {
        /// <summary>
        /// Pages are used by reference, so fills write into these Texture2D objects and Showcase
        /// later shows them painted. GetPixel and SetPixel need the textures to be readable.
        /// </summary>
        [SerializeField] private List<Texture2D> mandalas;
        [SerializeField] private GameObject mandalaHolder;

        [SerializeField] private GameObject showcase;
        [SerializeField] private GameObject showcaseItem;

        [SerializeField] private GameObject done;
        [SerializeField] private GameObject undo;
        [SerializeField] private GameObject reset;

        [SerializeField] private ThColorMain main;
        [SerializeField] private AudioSource _audioSource;

        private Texture2D _coloringPage;
        private int _score;

        /// <summary>
        /// _usedMandalas holds indices into mandalas in pick order, without duplicates. _undoTarget
        /// is either empty or holds six values: raw x, raw y, then the replaced color's r, g, b and
        /// a.
        /// </summary>
        private List<int> _usedMandalas;
        private List<float> _undoTarget;
        private SpawnBlobs _spawnBlobs;

        private void Start()
        {
            // Disable the showcase, so we don´t see it when we´re in the main menu (scores and star appear behind the colors.)
            showcase.SetActive(false);

            _usedMandalas = new List<int>();
            _undoTarget = new List<float>();
            _score = 0;

            // To set blobs inactive
            _spawnBlobs = GameObject.Find("Canvas").GetComponent<SpawnBlobs>();

            // set the next image
            NextPicture();

            // make sure each outline in the image has a color of "black".Uses Each Pixel.
            for (int i = 0; i < _coloringPage.width; i++)
            {
                // This pass runs once, on the texture chosen by the NextPicture call above.
                for (int j = 0; j < _coloringPage.height; j++)
                {
                    // Make all non-white pixels black (This also includes outer perimeter black lines in pngs)
                    float r = _coloringPage.GetPixel(i, j).r;
                    float g = _coloringPage.GetPixel(i, j).g;
                    float b = _coloringPage.GetPixel(i, j).b;
                    float a = _coloringPage.GetPixel(i, j).a;
                    // Example: a grey (0.5, 0.5, 0.5, 1) pixel turns black. Pure white and fully
                    // transparent pixels stay as they are, and so does (1, 0, 0, 1), because its
                    // red channel is not below 1.
                    if (r < 1.0f && g < 1.0f && b < 1.0f && a != 0.0f)
                    {
                        _coloringPage.SetPixel(i, j, Color.black);
                    }
                }
            }

            // Apply uploads the SetPixel changes; without it the RawImage would keep showing the
            // unchanged image.
            _coloringPage.Apply();
        }


        public void NextPicture()
        {
            // Retries random indices until one is not in _usedMandalas. The count check inside the
            // loop ends this once all are used, hands over to Showcase, and leaves _coloringPage
            // on the last page.
            int randomMandala;
            do
            {
                if (_usedMandalas.Count == mandalas.Count)
                {
                    Showcase();
                    return;
                }

                randomMandala = Random.Range(0, mandalas.Count);
            } while (_usedMandalas.Any(m => m == randomMandala));

            _usedMandalas.Add(randomMandala);
            _coloringPage = mandalas[randomMandala];
            mandalaHolder.GetComponent<RawImage>().texture = _coloringPage;
        }

        // x,y is the location within the white texture.
        // new color is the output we want.
        public void Paint(float x, float y, Color newColor)
        {
            // target the color had been
            Color oldColor = _coloringPage.GetPixel((int) x + 1024, (int) y + 1024);

            //If the base color is black, stop.
            //Anything within the compare threshold counts as black - all the other colors are so far off they dont get caught, while all the black would if we didnt.
            if (ColorCompare(oldColor, Color.black))
            {
                return;
            }

            // A black paint color is swapped for white, so fills never create new black areas.
            // Since Paint refuses to start on black, such an area could not be filled again.
            if (ColorCompare(newColor, Color.black))
            {
                newColor = Color.white;
            }

            // The lookup above and this fill both add 1024 to x and y. The undo record below keeps
            // the unshifted values, and UndoPaint adds the offset again.
            FillStack((int) x + 1024, (int) y + 1024, newColor, oldColor);

            // Points require the seed pixel to be exactly white (exact equality, not the
            // tolerance) and the new color to differ, so repainting a colored region earns
            // nothing; each qualifying fill adds 10.
            if (oldColor == Color.white && !ColorCompare(oldColor, newColor))
            {
                _score += 10;
                main.UpdateScore(_score);
            }

            _coloringPage.Apply();

            // Only one undo step exists, because each paint replaces the previous record. Example:
            // painting at (10, -5) over white stores 10, -5, 1, 1, 1, 1.
            _undoTarget.Clear();
            _undoTarget.Add(x);
            _undoTarget.Add(y);
            _undoTarget.Add(oldColor.r);
            _undoTarget.Add(oldColor.g);
            _undoTarget.Add(oldColor.b);
            _undoTarget.Add(oldColor.a);
            _audioSource.Play();
        }

        /// <summary>
        /// Reads the color now at the recorded seed and fills that region back to the stored color.
        /// The record is then cleared, so a second call does nothing; the score the paint added
        /// stays.
        /// </summary>
        public void UndoPaint()
        {
            if (_undoTarget.Count == 0)
            {
                return;
            }
            
            Color oldColor = _coloringPage.GetPixel((int) _undoTarget[0] + 1024, (int) _undoTarget[1] + 1024);
            FillStack((int) _undoTarget[0] + 1024, (int) _undoTarget[1] + 1024,
                new Color(_undoTarget[2], _undoTarget[3], _undoTarget[4], _undoTarget[5]), oldColor);
            _coloringPage.Apply();
            _undoTarget.Clear();
        }

        /// <summary>
        /// Sets every pixel that is not exactly white, black or Color.clear back to white, keeping
        /// outlines and transparent areas. Score and the undo record are not touched.
        /// </summary>
        public void ResetPaint()
        {
            for (int i = 0; i < _coloringPage.height; i++)
            {
                for (int j = 0; j < _coloringPage.width; j++)
                {
                    Color test = _coloringPage.GetPixel(i, j);
                    if (test != Color.white && test != Color.black && test != Color.clear)
                    {
                        _coloringPage.SetPixel(i, j, Color.white);
                    }
                }
            }

            _coloringPage.Apply();
        }

        // helper function for Fill
        static void PushBack(Stack<int> stack, int x, int y)
        {
            // A coordinate pair is stored as two consecutive ints, x then y, so PopBack must pop y
            // first.
            stack.Push(x);
            stack.Push(y);
        }

        // helper function for Fill
        static bool PopBack(Stack<int> stack, out int x, out int y)
        {
            x = -1;
            y = -1;
            // Returning false with both outputs at -1 when fewer than two ints remain is what ends
            // FillStack's loop.
            if (stack.Count < 2)
            {
                return false;
            }

            y = stack.Pop();
            x = stack.Pop();
            return true;
        }

        /// <summary>
        /// Colors count as equal when second's red, green and blue each lie within 0.025 of
        /// first's; alpha is not compared. Example: (0.02, 0.01, 0) matches black, but (0.03, 0, 0)
        /// does not.
        /// </summary>
        static bool ColorCompare(Color first, Color second)
        {
            float basered = first.r;
            float basegreen = first.g;
            float baseblue = first.b;

            double basered_up = basered + 0.025;
            double basered_down = basered - 0.025;
            double basegreen_up = basegreen + 0.025;
            double basegreen_down = basegreen - 0.025;
            double baseblue_up = baseblue + 0.025;
            double baseblue_down = baseblue - 0.025;


            if (second.r < basered_down || second.r > basered_up
                                        || second.g < basegreen_down || second.g > basegreen_up
                                        || second.b < baseblue_down || second.b > baseblue_up)
            {
                return false;
            }

            return true;
        }

        void FillStack(int x, int y, Color newColor, Color oldColor)
        {
            // color in oldColor
            if (ColorCompare(oldColor, newColor))
            {
                return;
            }

            Stack<int> stack = new Stack<int>();
            PushBack(stack, x, y);
            while (PopBack(stack, out x, out y))
            {
                int savex = x;
                // Walks left while pixels match oldColor, stopping past the left edge. The
                // increment afterwards steps back onto the first matching pixel of the run, and
                // the next loop fills rightward to the edge or the first non-matching pixel.
                while (savex >= 0 && ColorCompare(_coloringPage.GetPixel(savex, y), oldColor))
                {
                    savex--;
                }

                savex++;
                // spanUp and spanDown push only one seed per run of matching pixels in rows y-1
                // and y+1. A flag resets when the neighbour stops matching, so the next run gets
                // its own seed. Example: neighbours matching at x 3-5 and 8-9 push seeds at 3 and
                // 8.
                bool spanUp, spanDown;
                spanUp = spanDown = false;
                while (savex < _coloringPage.width && ColorCompare(_coloringPage.GetPixel(savex, y), oldColor))
                {
                    _coloringPage.SetPixel(savex, y, newColor);
                    if (!spanUp && y > 0 && ColorCompare(_coloringPage.GetPixel(savex, y - 1), oldColor))
                    {
                        PushBack(stack, savex, y - 1);
                        spanUp = true;
                    }
                    else if (spanUp && y > 0 && !ColorCompare(_coloringPage.GetPixel(savex, y - 1), oldColor))
                    {
                        spanUp = false;
                    }

                    if (!spanDown && y < _coloringPage.height - 1 &&
                        ColorCompare(_coloringPage.GetPixel(savex, y + 1), oldColor))
                    {
                        PushBack(stack, savex, y + 1);
                        spanDown = true;
                    }
                    else if (spanDown && y < _coloringPage.height - 1 &&
                             !ColorCompare(_coloringPage.GetPixel(savex, y + 1), oldColor))
                    {
                        spanDown = false;
                    }

                    savex++;
                }
            }
        }


        /// <summary>
        /// Ends the session. It hides the page, shows every used texture in its painted state,
        /// hides the blobs and the done, undo and reset controls, and clears _usedMandalas so a
        /// later NextPicture picks from all pages again.
        /// </summary>
        void Showcase()
        {
            mandalaHolder.SetActive(false);
            showcase.SetActive(true);
            // Column count follows page count: up to 2 pages use 1 column, 3-8 use 2, 9-18 use 3,
            // and more use 4. Cells are square, 1660 divided by columns in integer math; for
            // example, 3 columns give 553.
            GridLayoutGroup layout;
            layout = showcase.GetComponent<GridLayoutGroup>();
            //1024 = half
            //1660 = total
            if (_usedMandalas.Count <= 2)
            {
                layout.constraintCount = 1;
            }
            else if (_usedMandalas.Count >= 3 && _usedMandalas.Count <= 8)
            {
                layout.constraintCount = 2;
            }
            else if (_usedMandalas.Count >= 9 && _usedMandalas.Count <= 18)
            {
                layout.constraintCount = 3;
            }
            else
            {
                layout.constraintCount = 4;
            }

            int smallSize = 1660 / layout.constraintCount;
            layout.cellSize = new Vector2(smallSize, smallSize);

            foreach (int mandalaIndex in _usedMandalas)
            {
                GameObject entry = Instantiate(showcaseItem, showcase.transform);
                entry.GetComponent<RawImage>().texture = mandalas[mandalaIndex];
            }

            //SetInactiveBlobs
            foreach (GameObject blob in _spawnBlobs.paintBlobs)
            {
                blob.SetActive(false);
            }

            done.SetActive(false);
            undo.SetActive(false);
            reset.SetActive(false);
            _usedMandalas.Clear();
        }
    }
}
