/*
 * Moves a UI cursor with the tracked hand. When isForcePressed is set, it picks a paint color,
 * triggers a Done, Undo or Reset button, or paints at the cursor through the ColorFill on the
 * object named Controller. Collision callbacks record what the cursor is over, and Update acts on
 * it. A one-second cooldown limits how often it acts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.Coloring
{
    public class Cursor : MonoBehaviour
    {
        [SerializeField]
        private bool reaching;
        private ColorFill _colorFill;
        private bool _doOnce;
        private Color _colColor;
        private Color _colorSelected;
        private bool _done;
        private bool _undo;
        private bool _reset;
        
        private void Start()
        {
            _colorFill = GameObject.Find("Controller").GetComponent<ColorFill>();
            _doOnce = true;
            _done = false;
            _undo = false;
            _reset = false;
        }

        private void Update()
        {
            var newPosition = Control.LocationPointer.handMovementScript.filteredPosition;
            
            // Scales the hand position by 1080 into local units, so an x of 0.25 puts the cursor
            // at 270.
            var newX = newPosition.x * 1080f;
            var newY = newPosition.y * 1080f;
            transform.localPosition = new Vector3(newX, newY, 0f);

            if (!Control.LocationPointer.handMovementScript.isForcePressed)
                return;

            if (!_doOnce)
                return;

            // These button branches do not return, so the same press still runs the color and
            // paint steps below.
            if (_done)
            {
                _colorFill.NextPicture();
                StartCoroutine(OnlyOnce());
            }

            if (_undo)
            {
                _colorFill.UndoPaint();
                StartCoroutine(OnlyOnce());
            }

            if (_reset)
            {
                _colorFill.ResetPaint();
                StartCoroutine(OnlyOnce());
            }

            var temp = transform.localPosition;

            // Black means no swatch is under the cursor, since OnCollisionExit2D resets the value
            // to black. Choosing a swatch only changes the cursor tint and starts no cooldown.
            if (_colColor != Color.black)
            {
                _colorSelected = _colColor;
                var colr = new Color(_colorSelected.r, _colorSelected.g, _colorSelected.b, 1f);
                transform.GetComponent<Image>().color = colr;
                return;
            }

            _colorFill.Paint(temp.x, temp.y, _colorSelected);

            if (reaching)
            {
                _colorSelected = Color.black;
                transform.GetComponent<Image>().color = _colorSelected;
            }
            
            StartCoroutine(OnlyOnce());
        }

        private System.Collections.IEnumerator OnlyOnce()
        {
            // Blocks new actions for one second. If runs overlap, each one sets the flag back to
            // true when its own wait ends.
            _doOnce = false;
            yield return new WaitForSeconds(1);
            _doOnce = true;
        }

        private void OnCollisionEnter2D(Collision2D col)
        {
            switch (col.transform.name)
            {
                case "Done":
                    _done = true;
                    break;
                case "Undo":
                    _undo = true;
                    break;
                case "Reset":
                    _reset = true;
                    break;
                default:
                    _colColor = col.gameObject.GetComponent<Image>().color;
                    break;
            }
        }

        private void OnCollisionExit2D()
        {
            _done = false;
            _undo = false;
            _reset = false;
            _colColor = Color.black;
        }
    }
}
