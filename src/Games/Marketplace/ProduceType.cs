/*
 * Fourteen produce kinds for the marketplace; Avocado is the default, zero value.
 */
namespace Games.Marketplace
{
    public enum ProduceType
    {
        Avocado, Carrot, Eggplant, GreenApple, Kaki, Paprika, Peach, Pear, Potatoe, RedApple, Tangerine, Tomatoe, Watermelon, Zucchin
    }
}
