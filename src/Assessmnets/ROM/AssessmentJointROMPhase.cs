/*
 * Lists the three phases a joint ROM assessment can be in.
 */
using Control;
using Main.Reporting;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assessmnets.ROM
{
    public enum AssessmentJointROMPhase
    {
        WaitingForMovement,
        Holding,
        AngleSet
    }
}
