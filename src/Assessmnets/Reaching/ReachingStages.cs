/*
 * Declares reaching stages from Start to End, each bimanual stage before its unimanual one.
 */
namespace Assessmnets.Reaching
{
    public enum ReachingStages
    {
        Start, BimanualPad, UnimanualPad, BimanualVertical, UnimanualVertical, End
    }
}
