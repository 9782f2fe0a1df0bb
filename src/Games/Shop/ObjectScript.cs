/*
 * Marks a grocery item as in the cart or on the floor while it rests in a Cart- or Floor-tagged
 * trigger and is not grasped, and then makes it ungraspable. ShopMain reads these flags to move
 * through the shopping list.
 */
using System;
using UnityEngine;

namespace Games.Shop
{
    public class ObjectScript : MonoBehaviour
    {
        [NonSerialized] public int objectType;
        [NonSerialized] public bool canBeGrasped;
        [NonSerialized] public bool isGrasped;
        [NonSerialized] public bool inCart;
        [NonSerialized] public bool onFloor;
        [NonSerialized] public bool onCheckout;

        void OnTriggerStay(Collider other)
        {
            if (other.gameObject.tag == "Cart" && !isGrasped)
            {
                inCart = true;
                canBeGrasped = false;
            }
            else if (other.gameObject.tag == "Floor" && !isGrasped)
            {
                onFloor = true;
                canBeGrasped = false;
            }
        }
    }
}
