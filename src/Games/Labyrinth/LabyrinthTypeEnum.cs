/*
 * Labyrinth element kinds with explicit integer values; None, at zero, is the default.
 */
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;

namespace Games.Labyrinth
{
    public enum LabyrinthTypeEnum
    {
        None = 0,
        StartPoint = 1,
        MidPoint = 2,
        EndPoint = 3,
        Wall = 4,
        ScorablePath = 5
    }
}
