using UnityEngine;
using UnityEngine.UI;

namespace Games.Match3
{
    /// <summary>
    /// One piece of the match-three board. It shows the sprite of its value, glides each frame
    /// towards the position of its board cell, and hands the cursor's press and release to the
    /// board.
    /// </summary>
    public class NodePiece : MonoBehaviour
    {
        /// <summary>
        /// Piece kind, from 1 up; the sprite is the board's sprite for this value.
        /// </summary>
        public int value;
        public Point index;

        /// <summary>
        /// Pixels per second, so a 160 pixel cell is crossed in a tenth of a second.
        /// </summary>
        private const float Speed = 1600f;
        private const float SelectedScale = 1.15f;

        private Match3Main _board;
        private RectTransform _rect;
        private Image _img;
        private Vector2 _pos;

        /// <summary>
        /// True once the piece stands on its cell's position.
        /// </summary>
        public bool Settled => _rect.anchoredPosition == _pos;

        public Vector2 Position => _rect.anchoredPosition;

        public Sprite Sprite => _img.sprite;

        /// <summary>
        /// Also used to give a cleared piece a new value when it comes back as a new piece.
        /// </summary>
        public void Initialize(Match3Main board, int v)
        {
            _board = board;
            _rect = GetComponent<RectTransform>();
            _img = GetComponent<Image>();
            value = v;
            _img.sprite = board.GetSprite(v);
            Select(false);
        }

        /// <summary>
        /// Called by Node.SetPiece: the piece now belongs to cell p and starts moving there.
        /// </summary>
        public void SetIndex(Point p)
        {
            index = p;
            _pos = _board.GetPosition(p);
            name = "Node [" + p.x + ", " + p.y + "]";
        }

        /// <summary>
        /// Puts the piece at once at a position, e.g. above the board for a new piece that then
        /// falls to its cell.
        /// </summary>
        public void PlaceAt(Vector2 position)
        {
            _rect.anchoredPosition = position;
        }

        public void Select(bool selected)
        {
            transform.localScale = Vector3.one * (selected ? SelectedScale : 1f);
        }

        /// <summary>
        /// The cursor pressed this piece: the board selects it, or swaps it with the selected
        /// neighbour.
        /// </summary>
        public void CallMove()
        {
            _board.SelectPiece(this);
        }

        /// <summary>
        /// The cursor let go of this piece after pressing it (force mode only).
        /// </summary>
        public void DropPiece()
        {
            _board.DropPiece(this);
        }

        private void Update()
        {
            // Scaled time, so a paused game also stops the pieces.
            if (_board != null && !Settled)
            {
                _rect.anchoredPosition = Vector2.MoveTowards(_rect.anchoredPosition, _pos, Speed * Time.deltaTime);
            }
        }
    }
}
