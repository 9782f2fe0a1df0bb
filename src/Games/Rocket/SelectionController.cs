using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat skalowania prefabu a co za tym idzie zaznaczenia planety, prócz tego trzeba jeszcze w odpowiednim miejscu wstawić docelowy punkt.
    /// </summary>
    public class SelectionController : MonoBehaviour
    {

        private bool inflate;
        private bool initScaling;

        // Start is called before the first frame update
        void Start()
        {
            // Fades in from alpha 0 at 0.005 per frame (200 frames) and grows from 0 by 0.01 per
            // frame. After reaching 1 it pulses between 0.9 and 1.05.
            initScaling = true;
            transform.localScale = new Vector3(0f, 0f, 0f);
            Color color = GetComponent<Renderer>().material.color;
            color.a = 0f;
            GetComponent<Renderer>().material.color = color;
        }

        // Update is called once per frame
        void Update()
        {
            Color color = GetComponent<Renderer>().material.color;
            color.a += 0.005f;
            GetComponent<Renderer>().material.color = color;
            // changeSize also runs during the grow-in, so growth is briefly offset by its ±0.0005
            // step; after that it runs twice per frame.
            changeSize();
            if (transform.localScale.x < 1f && initScaling)
            {
                transform.localScale += new Vector3(0.01f, 0.01f, 0.01f);
            }
            else
            {
                initScaling = false;
                changeSize();
            }
        }

        private void changeSize()
        {
            if (transform.localScale.x >= 1.05f)
            {
                inflate = false;
            }

            if (transform.localScale.x <= 0.9f)
            {
                inflate = true;
            }

            if (inflate)
            {
                transform.localScale += new Vector3(0.0005f, 0.0005f, 0.0005f);
            }
            else
            {
                transform.localScale -= new Vector3(0.0005f, 0.0005f, 0.0005f);
            }
        }

    }
}
