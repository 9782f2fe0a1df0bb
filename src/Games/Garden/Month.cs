/*
 * The twelve months in calendar order; January has underlying value zero.
 */
namespace Games.Garden
{
    public enum Month
    {
       January, February, March, April, May, June, July, August, September, October, November, December
    }
}
