/*
 * Moves the picking cursor from keyboard axes or from the filtered hand position and lets it grab,
 * carry and release fruit. Move runs first each frame and updates both the position and the
 * squeezing flag; a held fruit is then snapped to the cursor. OnTriggerStay does the grabbing and
 * releasing under two rules. When hand force is enabled, a fruit is grabbed while squeezing and
 * released wherever the squeeze ends. Otherwise any touched fruit is grabbed and released only
 * over the basket. The crow ends a hold through FruitStolen.
 */
using Control;
using UnityEngine;

namespace Games.FruitPicker
{
	public class CursorFPScript : MonoBehaviour
	{
		private float _gainMultiplier = 1.2f;
		private float _gain = .05f;
		private float _limit = 1.5f;
		
		private bool _keyboardMode;
		private bool _squeezing;
		private bool grasped;
		private GameObject graspedObject;
		public GameObject Crow;
    	private GameObject _hoveredObject;

		void Start ()
		{
			grasped = false;
			graspedObject = null;
		}


		void Update ()
		{
			Move();

			//Update grasped object position
			if(grasped)
			{
				// A stolen fruit (state 4) is no longer pulled along, and a held fruit keeps its
				// own z.
				if(graspedObject != null && graspedObject.GetComponent<FruitScript>().state != 4)
					graspedObject.transform.position = new Vector3(transform.position.x, transform.position.y, graspedObject.transform.position.z );
			}
		}

		private void OnTriggerEnter(Collider other)
        {
        	if (!LocationPointer.handMovementScript.forceEnabled)
				return;

        	if (other.gameObject.tag == "Fruit" && other.gameObject.GetComponent<FruitScript>().GetState() != 2)
				_hoveredObject = other.gameObject;
        }


		void OnTriggerStay (Collider other)
		{
			if(LocationPointer.handMovementScript.forceEnabled) {
				//Handling situations where the object is stolen by the crow
				if (grasped && graspedObject == null) {
					// Clears a hold whose fruit reference has become null; a destroyed Unity
					// object also compares equal to null.
					grasped = false;
					return;
				}

				//Squeezing and apple in range
				if (_squeezing && !grasped) {
					if(other.gameObject.tag == "Fruit") {
						// Fruit already in the basket (2) or stolen (4) cannot be grabbed;
						// grabbing marks the fruit as picked and stops its motion.
						if(other.gameObject.GetComponent<FruitScript>().GetState() != 2 && other.gameObject.GetComponent<FruitScript>().GetState() != 4)
						{
							graspedObject = other.gameObject;
							grasped = true;
							graspedObject.GetComponent<FruitScript>().SetState(1);
							graspedObject.GetComponent<Rigidbody>().linearVelocity = new Vector3(0f, 0f, 0f);
						}
					}
				}
				//Released force with apple grasped
				else if (grasped && !_squeezing) {
					// Releasing sends an approaching crow away, and turning off isTrigger makes
					// the fruit a solid collider that falls under gravity.
					Crow.GetComponent<CrowScript>().MoveAway();
					graspedObject.GetComponent<Rigidbody>().useGravity = true;
					graspedObject.GetComponent<Collider>().isTrigger = false;
					graspedObject.GetComponent<FruitScript>().PlayReleaseSound();
					graspedObject = null;
					grasped = false;
				}
			}
			else {
				//Handling situations where the object is stolen by the crow
				if (grasped && graspedObject == null) {
					grasped = false;
					return;
				}
				//Pressed and apple in range
				if (!grasped) {
					if(other.gameObject.tag == "Fruit") {
						if(other.gameObject.GetComponent<FruitScript>().GetState() != 2 && other.gameObject.GetComponent<FruitScript>().GetState() != 4)
						{
							graspedObject = other.gameObject;
							grasped = true;
							graspedObject.GetComponent<FruitScript>().SetState(1);
							graspedObject.GetComponent<Rigidbody>().linearVelocity = new Vector3(0f, 0f, 0f);
						}
					}
				}
				//Released with apple grasped
				else if(other.gameObject.tag == "Basket")
				{
					// Without force control, the fruit is let go only while the cursor overlaps
					// the basket.
					graspedObject.GetComponent<Rigidbody>().useGravity = true;
					graspedObject.GetComponent<Collider>().isTrigger = false;
					graspedObject = null;
					grasped = false;
				}
			}
		}

		public GameObject GetGraspedObject()
		{
			return graspedObject;
		}

		/// <summary>
		/// Expects a fruit to be held, because it marks that fruit as stolen before clearing the
		/// hold.
		/// </summary>
		public void FruitStolen()
		{
			graspedObject.GetComponent<FruitScript>().SetState(4);
			graspedObject = null;
			grasped = false;
		}

		/// <summary>
		/// Keyboard example: a full axis value with gain 0.05 at 60 frames per second moves about
		/// 0.42 units per frame (0.05 × 500 / 60), and the result is clamped to ±1.5 on both axes.
		/// </summary>
		void Move ()
		{
			if (_keyboardMode) {
				float horComp = InputHelper.GetAxis ("Horizontal") * _gain;
				float verComp = InputHelper.GetAxis ("Vertical") * _gain;
				Vector3 newPos = transform.position + transform.right * horComp * Time.deltaTime * 500 + transform.up * verComp * Time.deltaTime * 500;
				if (newPos.x > _limit)
					newPos.x = _limit;
				else if (newPos.x < -_limit)
					newPos.x = -_limit;
				
				if (newPos.y > _limit)
					newPos.y = _limit;
				else if (newPos.y < -_limit)
					newPos.y = -_limit;
				transform.position = newPos;
				_squeezing = InputHelper.GetKey (KeyCode.X);
			} else {
				float xposition = LocationPointer.handMovementScript.filteredPosition.x;
				float yposition = LocationPointer.handMovementScript.filteredPosition.y;
				// Hand mode scales the filtered position by 1.2 and fixes z at 0; no clamp is
				// applied in this mode.
				transform.position = new Vector3(xposition * _gainMultiplier, yposition * _gainMultiplier, 0f);
				_squeezing = LocationPointer.handMovementScript.isForcePressed;
			}
		}
	}
}
