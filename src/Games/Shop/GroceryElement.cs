/*
 * Plain data holder that pairs a grocery's display sprite with its scene object and its slot index
 * in the cart.
 */
using UnityEngine;

namespace Games.Shop
{
    public class GroceryElement
    {
        public Sprite imageSprite;
        public GameObject objectInstance;
        public int cartPosition;

        public GroceryElement(Sprite imageSprite, GameObject instance, int cartPosition)
        {
            this.imageSprite = imageSprite;
            objectInstance = instance;
            this.cartPosition = cartPosition;
        }
    }
}
