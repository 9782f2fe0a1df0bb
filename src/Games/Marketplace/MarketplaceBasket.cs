/*
 * Holds a basket's produce type and shows the matching sticker sprite.
 */
using UnityEngine;

namespace Games.Marketplace
{
    public class MarketplaceBasket : MonoBehaviour
    {
        [SerializeField] private Sprite[] _produceTextures;
        [SerializeField] private SpriteRenderer _sticker;
    
        public ProduceType produce { get; private set; }

        public void SetProduceType(ProduceType produce)
        {
            this.produce = produce;
            // The enum's integer value indexes `_produceTextures`, so the array must follow
            // `ProduceType` order.
            _sticker.sprite = _produceTextures[(int) produce];
        }
    }
}
