/*
 * Drives the cart forward until its z reaches a reference z set by ShopMain, carrying the cursor's
 * z along with it, and stays idle while ShopMain is doing setup.
 */
using UnityEngine;

namespace Games.Shop
{
    public class MoveCart : MonoBehaviour
    {
        [SerializeField] private Transform _startingPosition;
        [SerializeField] private ShopMain _mainScript;

        public GameObject Cursor;
        public GameObject CursorCapsule;

        float referencePos = -6f;

        private Rigidbody rigidCart;

        void Start()
        {
            rigidCart = gameObject.GetComponent<Rigidbody>();
            transform.position = new Vector3(transform.position.x, transform.position.y, referencePos);
        }

        void Update()
        {
            if (_mainScript.doingSetup)
                return;

            // The cart moves at 3 units/s until it is within 0.1 of the target, then at 0.5
            // units/s until it is within 0.01. A cart at or past the reference does not move, so
            // it only advances. For example, with the reference at −5 and the cart at −6, it goes
            // fast until −5.1, then slow until −5.01.
            if (transform.position.z < (referencePos - 0.1))
            {
                rigidCart.MovePosition(transform.position + transform.forward * Time.deltaTime * 3f);
                Cursor.transform.position = new Vector3(Cursor.transform.position.x, Cursor.transform.position.y, transform.position.z);
            }
            else if (transform.position.z < (referencePos - 0.01))
            {
                rigidCart.MovePosition(transform.position + transform.forward * Time.deltaTime * 0.5f);
                Cursor.transform.position = new Vector3(Cursor.transform.position.x, Cursor.transform.position.y, transform.position.z);
            }
        }

        public void SetReferencePos(float pos)
        {
            referencePos = pos;
        }

        public void TurnOnCapsuleCollider()
        {
            CursorCapsule.SetActive(true);
        }

        public void TurnOffCapsuleCollider()
        {
            CursorCapsule.SetActive(false);
        }

        public void ResetReferencePos()
        {
            referencePos = -6f;
            // Unlike SetReferencePos, which lets Update drive the cart to the target, this snaps
            // both the cart and the cursor back to z −6 at once.
            transform.position = new Vector3(transform.position.x, transform.position.y, referencePos);
            Cursor.transform.position = new Vector3(Cursor.transform.position.x, Cursor.transform.position.y, referencePos);
        }

    }
}
