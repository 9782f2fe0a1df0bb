/*
 * Serializable pair of positive and negative angle floats, built empty or from both values at
 * once.
 */
using System;

namespace Assessmnets.ROM
{
    [Serializable]
    public class AssessmentROMData
    {
        public float positiveAngle;
        public float negativeAngle;

        public AssessmentROMData() { }
        public AssessmentROMData(float positiveAngle, float negativeAngle)
        {
            this.positiveAngle = positiveAngle;
            this.negativeAngle = negativeAngle;
        }
    }
}
