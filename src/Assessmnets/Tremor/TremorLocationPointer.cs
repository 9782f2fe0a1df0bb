/*
 * Static slot sharing one TremorMain reference across classes; null until some code assigns it.
 */
using UnityEngine;

namespace Assessmnets.Tremor
{
    public static class TremorLocationPointer
    {
        public static TremorMain tremorScript;
    }
}
