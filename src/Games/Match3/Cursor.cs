/*
 * Moves a pointer each frame from either keyboard axes or a filtered hand position, then turns its
 * contact with a NodePiece into a press. Update sets the position and the squeeze flag before
 * CheckForPress runs, while the collision callbacks record which piece is being touched. When
 * force input is enabled, a squeeze presses the touched piece once and a later release drops it.
 * Otherwise the piece is pressed after about one second of continuous contact, with the countdown
 * shown through the Image fill amount.
 */
using System;
using Control;
using UnityEngine;

namespace Games.Match3
{
	public class Cursor : MonoBehaviour
	{
		//*******************************PARAM******************
		private float _gainMultiplier = 1500f;

		private float _yLimit = 1100f;
		private float _indicatorTimer = MaxIndicatorTimer;
		private const float MaxIndicatorTimer = 1;
		private float _gain = 50f;

		private Boolean _collision;
		private Collision2D _pressed;
		private Collision2D _selectedCollider;

		[NonSerialized] public bool moving;
		//****************************************************
		 
		private bool _squeezing;
		private bool _mustRelease;
		private bool _keyboardMode;
		// Use this for initialization
		void Start()
		{
			_collision = false;
		}

		// Update is called once per frame
		void Update()
		{
			if (_keyboardMode)
			{
				var pos = transform.localPosition + new Vector3(InputHelper.GetAxis("Horizontal"),
					InputHelper.GetAxis("Vertical")) * _gain;
				transform.localPosition = pos;
				_squeezing = InputHelper.GetKey(KeyCode.X);
			}
			else
			{
				Vector2 handPos = LocationPointer.handMovementScript.filteredPosition;
				float x = (handPos.x) * (_gainMultiplier);
				float y = (handPos.y) * (_gainMultiplier);
				// Only y is clamped, to ±1100, and x stays unbounded; for example, handPos.y 0.9
				// gives 1350, which is clamped to 1100.
				if (y > _yLimit)
				{
					y = _yLimit;
				}

				else if (y < -_yLimit)
				{
					y = -_yLimit;
				}
				transform.localPosition = new Vector3(x, y, 0F);
				_squeezing = LocationPointer.handMovementScript.isForcePressed; // true if down 
			}

			CheckForPress();

			if (!_squeezing)
			{
				// The latch clears only on release, so one continuous squeeze can trigger at most
				// one Press.
				_mustRelease = false;
			}
		}

		void OnCollisionEnter2D(Collision2D col)
		{
			_collision = true;
			_pressed = col;
		}

		void OnCollisionExit2D()
		{
			_indicatorTimer = MaxIndicatorTimer;
			GetComponent<UnityEngine.UI.Image>().fillAmount = 1f;
			_collision = false;
			_pressed = null;
		}

		private void CheckForPress()
		{
			if (LocationPointer.handMovementScript.forceEnabled)
			{
				if (!_mustRelease && _collision && _squeezing)
				{
					Press(_pressed);
					_selectedCollider = _pressed;
					// Clearing _collision means a fresh collision enter is needed before another
					// press.
					_collision = false;
					_mustRelease = true;
                        
				}
				else if (!_squeezing && _selectedCollider != null)
				{
					_selectedCollider.transform.GetComponent<NodePiece>().DropPiece();
					_selectedCollider = null;
				}
			}
			else
			{
				if(moving) return;
				if (_collision)
				{
					
					// The fill drains from 1 to 0 over one second of contact, and leaving the
					// piece resets it to full in OnCollisionExit2D.
					_indicatorTimer -= Time.deltaTime;
					GetComponent<UnityEngine.UI.Image>().fillAmount = _indicatorTimer;
					if (_indicatorTimer <= 0)
					{
						Press(_pressed);
						_indicatorTimer = MaxIndicatorTimer;
						GetComponent<UnityEngine.UI.Image>().fillAmount = 1f;
						_collision = false;
						
					}
					
				}
			}
		}

		private void Press(Collision2D col)
		{
			col.transform.GetComponent<NodePiece>().CallMove();
			
		}
	}
}
