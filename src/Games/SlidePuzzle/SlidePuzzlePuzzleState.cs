/*
 * Holds a shared static SlidePuzzlePlayer reference and lists four puzzle setup and scoring
 * states.
 */
using UnityEngine;

namespace Games.SlidePuzzle
{
    public static class SlidePuzzleLocationPointer
    {
        public static SlidePuzzlePlayer player;
    }

    public enum SlidePuzzleState
    {
        NoPuzzle, PuzzleBeingSetup, PuzzleReady, PuzzleBeingScored
    }
}
