/*
 * Animates a removed piece's sprite flying away: Initialize sets the sprite, the start position
 * and a random upward launch, then Update applies gravity and horizontal damping until the piece
 * is more than 128 pixels off screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.Match3
{
	public class KilledPiece : MonoBehaviour
	{
		public bool falling;

		private Vector2 _moveDir;
		private RectTransform _rect;
		private Image _img;

		private const float Speed = 64;
		private const float Gravity = 256;


		public void Initialize(Sprite piece, Vector2 start)
		{
			falling = true;

			_moveDir = Vector2.up;
			// The launch velocity has x in [-1, 1] and y of 1, both then scaled by 32.
			_moveDir.x = Random.Range(-1f, 1f);
			_moveDir *= (Speed / 2f);

			_img = GetComponent<Image>();
			_rect = GetComponent<RectTransform>();

			_img.sprite = piece;
			_rect.anchoredPosition = start;
		}

		private void Update()
		{
			if (falling)
			{
				_moveDir.y -= Time.deltaTime * Gravity;
				_moveDir.x = Mathf.Lerp(_moveDir.x, 0, Time.deltaTime);
				_rect.anchoredPosition += (_moveDir * (Time.deltaTime * Speed));

				if (_rect.position.x < -128 || _rect.position.x > Screen.width + 128 || _rect.position.y < -128 ||
				    _rect.position.y > Screen.height + 128)
				{
					falling = false;
				}
			}
		}
	}
}
