/*
 * Moves a cursor from either keyboard axes or the hand-tracking script's filtered position, and
 * carries one grasped object along with it. Each frame, `forceEnabled` on the hand script picks
 * the grasp mode. With force enabled, an object is held only while squeezing and dropped on
 * release. Without force, any hovered object not yet in its correct basket is picked up at once,
 * and it is let go only when the cursor enters a matching basket trigger. The trigger callbacks
 * set and clear `_hoveredObject`, which both grasp paths read.
 */
using UnityEngine;

namespace Games.Marketplace
{
	public class CursorMarket : MonoBehaviour
	{
		[SerializeField] private float _gainMultiplier = 1;

		// Keyboard movement
		private bool _keyboardMode = false; // If false, use haptic device

		private float _gain = 0.05f;


		private bool _squeezing = false;

		private GameObject _graspedObject = null;
		private GameObject _hoveredObject = null;

		void Update()
		{
			if (_keyboardMode)
			{
				var horizontalMovement = InputHelper.GetAxis("Horizontal") * _gain;
				var verticalMovement = InputHelper.GetAxis("Vertical") * _gain;

				// Each axis value is scaled by 0.05 and 500 per second, so a full axis tilt moves
				// 25 units per second along the cursor's local right or up vector.
				var targetPosition =
					transform.position +
					transform.right * horizontalMovement * Time.deltaTime * 500 +
					transform.up * verticalMovement * Time.deltaTime * 500;

				transform.position = targetPosition;

				_squeezing = InputHelper.GetKey(KeyCode.X);
			}
			else
			{
				var x = Control.LocationPointer.handMovementScript.filteredPosition.x;
				var z = Control.LocationPointer.handMovementScript.filteredPosition.y;

				// The device's 2D `y` drives world z while the cursor's height stays fixed. For
				// example, filtered (0.2, 0.5) with multiplier 10 gives x 2 and z 5.
				transform.position = new Vector3(x * _gainMultiplier, transform.position.y, z * _gainMultiplier);

				_squeezing = Control.LocationPointer.handMovementScript.isForcePressed;
			}

			if (Control.LocationPointer.handMovementScript.forceEnabled)
			{
				HandleGrasping();
			}
			else
			{
				HandleAutomaticGrasping();
			}
		}
		
		private void HandleAutomaticGrasping()
		{
			// The `inCorrectBasket` check keeps an object that was already delivered from being
			// picked up again.
			if (_graspedObject == null && _hoveredObject != null && !_hoveredObject.GetComponent<MarketplaceObject>().inCorrectBasket)
			{
				_graspedObject = _hoveredObject;

				// Gravity is switched off so the held object does not fall between the per-frame
				// position snaps below.
				_graspedObject.GetComponent<Rigidbody>().useGravity = false;
				_graspedObject.GetComponent<MarketplaceObject>().currentlyGrabbed = true;
			}

			if (_graspedObject != null)
			{
				_graspedObject.transform.position = transform.position;
			}
		}

		private void HandleGrasping()
		{
			if (_graspedObject == null && _squeezing && _hoveredObject != null)
			{
				_graspedObject = _hoveredObject;

				_graspedObject.GetComponent<Rigidbody>().useGravity = false;
				_graspedObject.GetComponent<MarketplaceObject>().currentlyGrabbed = true;
				// `_wasAlreadyGrabbed` is set only on this squeeze path, not in automatic
				// grasping.
				_graspedObject.GetComponent<MarketplaceObject>()._wasAlreadyGrabbed = true;
			}
			else if (!_squeezing && _graspedObject != null)
			{
				_graspedObject.GetComponent<MarketplaceObject>().currentlyGrabbed = false;
				_graspedObject.GetComponent<Rigidbody>().useGravity = true;
				_graspedObject = null;
			}

			if (_graspedObject != null)
			{
				_graspedObject.transform.position = transform.position;
			}
		}

		void OnTriggerStay(Collider other)
		{
			// In automatic mode the hover target is frozen while something is held.
			if (!Control.LocationPointer.handMovementScript.forceEnabled && _graspedObject != null)
				return;
			
			if (other.gameObject.tag == "Object")
			{
				_hoveredObject = other.gameObject;
			}
		}

		void OnTriggerEnter(Collider other) {
			// object in correct basket
			if (!Control.LocationPointer.handMovementScript.forceEnabled && _graspedObject != null && other.tag == "E1" &&
			    other.transform.parent.GetComponent<MarketplaceBasket>().produce == _graspedObject.GetComponent<MarketplaceObject>().produceType)
			{
					// The basket is read from the parent of the "E1" collider. Restoring gravity
					// and clearing the grab flag before nulling the reference lets the object drop
					// into the basket.
					_graspedObject.GetComponent<Rigidbody>().useGravity = true;
					_graspedObject.GetComponent<MarketplaceObject>().currentlyGrabbed = false;
					_graspedObject = null;
			}
		}

		void OnTriggerExit(Collider other)
		{
			// In automatic mode, leaving an object's trigger does not clear the hover.
			if (!Control.LocationPointer.handMovementScript.forceEnabled)
				return;
			
			if (other.gameObject.Equals(_hoveredObject))
			{
				_hoveredObject = null;
			}
		}
	}
}
