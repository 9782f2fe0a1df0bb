/*
 * Static slot sharing one TicTocMain reference; null until some code assigns it.
 */
using Control;

namespace Games.TicToc
{
    public static class TicTocLocationPointer
    {
        public static TicTocMain MainScript;
    }
}
