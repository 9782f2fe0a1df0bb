/*
 * Checks the angle and number helpers of EllevikMathf and Trigonometry with fixed inputs and
 * expected outputs, and needs no engine setup. The cases cover ranges that wrap through zero,
 * folding angles into 0..360, a modulo that stays non-negative, minutes-and-seconds text, linear
 * remapping, signed and unsigned degrees, clockwise against counterclockwise angles, and which
 * joints count as horizontal.
 */
using Control;
using UnityEngine;
using Xunit;

namespace Tests.Rules
{
    public class AngleRuleTests
    {
        [Fact]
        public void RangeCheckWrapsThroughZero()
        {
            // The start 330 is above the end 50, so the range wraps through zero: 10 is inside,
            // -20 counts as 340 and is inside, and 100 is outside.
            Assert.True(EllevikMathf.IsAngleInsideRange(10f, 330f, 50f));
            Assert.True(EllevikMathf.IsAngleInsideRange(-20f, 330f, 50f));
            Assert.False(EllevikMathf.IsAngleInsideRange(100f, 330f, 50f));
            // The start 50 is below the end 200, so nothing wraps: the end value 200 is still
            // inside and 40 is outside.
            Assert.True(EllevikMathf.IsAngleInsideRange(200f, 50f, 200f));
            Assert.False(EllevikMathf.IsAngleInsideRange(40f, 50f, 200f));
        }

        [Fact]
        public void SmallestAngleKeepsTheFractionOfNegativeAngles()
        {
            // The fraction is kept, not truncated: -30.5 becomes 360 - 30.5 = 329.5, and 370 folds
            // to 10.
            Assert.Equal(329.5f, EllevikMathf.GetSmallestAngle(-30.5f), 3);
            Assert.Equal(359.5f, EllevikMathf.GetSmallestAngle(-0.5f), 3);
            Assert.Equal(10f, EllevikMathf.GetSmallestAngle(370f), 3);
        }

        [Fact]
        public void ModuloIsNeverNegative()
        {
            // -1 gives 359 rather than the -1 that C#'s % would give.
            Assert.Equal(359, EllevikMathf.Modulo(-1, 360));
            Assert.Equal(1, EllevikMathf.Modulo(361, 360));
        }

        [Fact]
        public void TimeIsTruncatedToMinutesAndSeconds()
        {
            // 125.9 s is 2 min 5.9 s, truncated to "02:05"; minutes have no two-digit cap, so 6000
            // s gives "100:00".
            Assert.Equal("02:05", EllevikMathf.TimeToString(125.9f));
            Assert.Equal("100:00", EllevikMathf.TimeToString(6000f));
        }

        [Fact]
        public void TranslateRangeRemapsLinearly()
        {
            // 5 is halfway through 0..10, so it maps halfway into 100..200, giving 150; a reversed
            // target also works, and 18 maps to -18.
            Assert.Equal(150f, 5f.TranslateRange(0f, 10f, 100f, 200f), 3);
            Assert.Equal(-18f, 18f.TranslateRange(0f, 18f, 0f, -18f), 3);
        }

        [Fact]
        public void SignedAndUnsignedDegreesWrapByAFullTurn()
        {
            // 270 gives -90 and -270 gives 90, while 180 stays +180.
            Assert.Equal(-90f, Trigonometry.GetSignedValueDeg(270f), 3);
            Assert.Equal(90f, Trigonometry.GetSignedValueDeg(-270f), 3);
            Assert.Equal(180f, Trigonometry.GetSignedValueDeg(180f), 3);
            Assert.Equal(270f, Trigonometry.GetUnsignedValueDeg(-90f), 3);
        }

        [Fact]
        public void ClockwiseAngleIsTheComplementOfTheCounterClockwiseOne()
        {
            // For the same inputs the two directions sum to 2π; the inputs (1, 1) clockwise give
            // 2π, not 0.
            Assert.Equal(1.5f * Mathf.PI, Trigonometry.GetAngleRad(Mathf.PI / 2f, 0f, false), 4);
            Assert.Equal(0.5f * Mathf.PI, Trigonometry.GetAngleRad(Mathf.PI / 2f, 0f, true), 4);
            Assert.Equal(2f * Mathf.PI, Trigonometry.GetAngleRad(1f, 1f, true), 4);
        }

        [Fact]
        public void RotationJointsAreHorizontal()
        {
            Assert.True(Trigonometry.IsJointHorizontal(JointType.ShoulderInternalExternalRotation));
            Assert.True(Trigonometry.IsJointHorizontal(JointType.WristFlexionExtension));
            Assert.False(Trigonometry.IsJointHorizontal(JointType.ElbowFlexionExtension));
        }
    }
}
