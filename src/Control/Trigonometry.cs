using System;
using UnityEngine;
//***** This class is responsible to provide several trigonometry calcultion used to compute positions in the scene *****/
namespace Control {
    /// <summary>
    /// Provides trigonometric utilities for kinesthetic rehabilitation systems, converting device measurements to human joint angles.
    /// </summary>
    /// <remarks>This static utility class serves as the foundation for transforming Unity's coordinate system and device-specific 
    /// measurements into standardized human biomechanical angles. It handles the mathematical conversions required for 
    /// the GALTERIO rehabilitation robot system, which tracks hand movements and applies forces to simulate joint movements.
    ///
    /// Key functionality includes angle normalization (both signed -180°/180° and unsigned 0°/360°), radian-degree conversions, 
    /// and coordinate system transformations (Unity pixels to real-world units). The class supports various trigonometric operations
    /// needed for different therapy device modes, from VR position tracking to joystick orientation mapping.</remarks>
    public static class Trigonometry {
        /// <summary>
        /// Converts any angle representation to a signed angle within the range -180° to 180°.
        /// </summary>
        /// <param name="unsignedAngle">Input angle in degrees from unsigned angle system</param>
        /// <returns>Equivalent angle in signed degrees range -180° to 180°</returns>
        /// <remarks>Handles wraparound cases where input angles exceed normal ranges, automatically normalizing through modulo operations before conversion.</remarks>
        public static float GetSignedValueDeg(float unsignedAngle) {
            // C# % keeps the sign of the dividend, so the result lies in (-360, 360); for example
            // -450 becomes -90 and 370 becomes 10.
            float normalized = FixAngleDeg(unsignedAngle);
            if (normalized >= -180 && normalized <= 180) {
                return normalized;
            } else if (normalized >= 180) {
                // Any value above 180 is shifted down by a full turn, for example 270 becomes -90.
                // The value 180 itself is caught by the first branch and stays 180.
                return normalized - 360;
            } else {
                // Values below -180 are shifted up, for example -270 becomes 90.
                return 360 + normalized;
            }
        }

        /// <summary>
        /// Converts any angle representation to a signed angle within the range -π to π radians.
        /// </summary>
        /// <param name="unsignedAngle">Input angle in radians from unsigned angle system</param>
        /// <returns>Equivalent angle in signed radians range -π to π</returns>
        public static float GetSignedValueRad(float unsignedAngle) {
            float normalized = FixAngleRad(unsignedAngle);
            if (normalized >= -Mathf.PI && normalized <= Mathf.PI) {
                return normalized;
            } else if (normalized >= Mathf.PI) {
                // Same wrap as the degree version; pi itself stays pi.
                return normalized - 2 * Mathf.PI;
            } else {
                return 2 * Mathf.PI + normalized;
            }
        }
        /// <summary>
        /// Converts any angle to the equivalent unsigned representation within 0° to 360° range.
        /// </summary>
        /// <param name="signedAngle">Input angle in degrees from any coordinate system</param>
        /// <returns>Equivalent angle in unsigned degrees range 0° to 360°</returns>
        /// <remarks>Automatically handles modulo operations before applying the standard range enforcement. This produces cleaner, more intuitive angle values for sensor processing and rotation calculations.</remarks>
        public static float GetUnsignedValueDeg(float signedAngle) {
            // The remainder is in (-360, 360), so a single addition of 360 is enough for
            // negatives; for example -90 becomes 270. An exact 360 input yields 0.
            float normalized = FixAngleDeg(signedAngle);
            if (normalized >= 0 && normalized <= 360) {
                return normalized;
            } else {
                return 360 + normalized;
            }
        }

        /// <summary>
        /// Converts any angle representation to the equivalent unsigned angle within 0 to 2π radians.
        /// </summary>
        /// <param name="signedAngle">Input angle in radians from any coordinate system</param>
        /// <returns>Equivalent angle in unsigned radians from 0 to 2π</returns>
        /// <remarks>Efficiently maps negative angles into the positive 0 to 2π range by adding full rotation (2π) to negative values, ensuring consistent unsigned angle representation.</remarks>
        public static float GetUnsignedValueRad(float signedAngle) {
            // For example -pi/2 becomes 3pi/2; an exact 2pi input yields 0.
            float normalized = FixAngleRad(signedAngle);
            if (normalized >= 0 && normalized <= 2 * Mathf.PI) {
                return normalized;
            } else {
                return 2 * Mathf.PI + normalized;
            }
        }
        /// <summary>
        /// Normalizes an angle in degrees using modulo operation, stabilizes negative angles within -360 to 360 range.
        /// </summary>
        /// <param name="angle">Input angle in degrees to be normalized</param>
        /// <returns>Normalized angle within modulo range, stabilizes negative angles within -360 to 360. Further operations may be needed to assimilate the range or sign</returns>
        public static float FixAngleDeg(float angle) {
            return angle % 360;
        }

        /// <summary>
        /// Normalizes an angle in radians using modulo operation, stabilizes negative angles within -2π to 2π range.
        /// </summary>
        /// <param name="angle">Input angle in radians to be normalized</param>
        /// <returns>Normalized angle within modulo range, stabilizes negative angles within -2π to 2π. Further operations may be needed to assimilate the range or sign</returns>
        public static float FixAngleRad(float angle) {
            return angle % (2 * Mathf.PI);
        }

        /// <summary>
        /// Converts an angular difference between two angles using signed rotation direction.
        /// </summary>
        /// <param name="startAngle">Starting angle in radians</param>
        /// <param name="endAngle">Ending angle in radians</param>
        /// <param name="clockwise">True for clockwise rotation, false for unsigned</param>
        /// <returns>Angular distance in radians between the two angles in the chosen direction</returns>
        /// <remarks>Useful for measuring angular distances in radians in a directed manner. The clockwise parameter determines whether to return the small angle representation, for instance when (startAngle = 90°, endAngle = 320°, clockwise = false), then it will return 320° - 90°, but if clockwise = true, it will return 360° - (320° - 90°).</remarks>
        public static float GetAngleRad(float startAngle, float endAngle, bool clockwise) {
            // The raw difference is first put in [0, 2pi), so the counter-clockwise result is
            // always in that range; for example start pi/2 and end 0 give 3pi/2.
            float angle = GetUnsignedValueRad(endAngle - startAngle);
            if (clockwise) {
                // The clockwise distance is the complement of a full turn, so identical angles
                // give 2pi here rather than 0.
                return 2 * Mathf.PI - angle;
            } else {
                return angle;
            }
        }

        /// <summary>
        /// Calculates the mathematically correct angle of Unity's anchored mouse position coordinates.
        /// </summary>
        /// <param name="anchoredMousePosition">(x, y) position from an UI click event in Unity pixel units</param>
        /// <returns>Angle in radians with trigonometric corrections for all four quadrants</returns>
        /// <remarks>Addresses standard Math.Atan2 limitations by applying quadrant-specific corrections to ensure proper angle representation across all coordinate combinations.</remarks>
        public static float GetCorrectAngle(Vector2 anchoredMousePosition) {
            // Asin gives only -pi/2 to pi/2, so the quadrant branches below rebuild the full
            // angle. A zero vector divides 0 by 0 and yields NaN.
            float normalized = Mathf.Asin(anchoredMousePosition.y / anchoredMousePosition.magnitude);
            if (anchoredMousePosition.x >= 0 && anchoredMousePosition.y >= 0) {
                return normalized;
            } else if (anchoredMousePosition.x <= 0 && anchoredMousePosition.y >= 0) {
                // Second quadrant: mirror across the y axis, for example (-1, 1) gives pi - pi/4 =
                // 3pi/4.
                return Mathf.PI - normalized;
            } else if (anchoredMousePosition.x <= 0 && anchoredMousePosition.y <= 0) {
                // Third quadrant: Asin is negative here, so pi minus it lands between pi and
                // 3pi/2; for example (-1, -1) gives 5pi/4.
                return Mathf.PI - normalized;
            } else {
                // Fourth quadrant: adding a full turn keeps the result positive, for example (1,
                // -1) gives 7pi/4. The overall range is [0, 2pi].
                return 2 * Mathf.PI + normalized;
            }
        }

        /// <summary>
        /// Calculates the mathematically correct angle from the position of the mouse in degrees.
        /// </summary>
        /// <param name="anchoredMousePosition">Position from an UI click event in pixel units</param>
        /// <returns>Angle in pure degrees ranging 0 to 360</returns>
        public static float GetCorrectAngleDeg(Vector2 anchoredMousePosition) {
            // RadiansToDegrees(1) is the radian-to-degree factor; a result of exactly 2pi maps to
            // 0 after the unsigned wrap.
            return GetUnsignedValueDeg(GetCorrectAngle(anchoredMousePosition) * Trigonometry.RadiansToDegrees(1));
        }

        /// <summary>
        /// Determines if a specific joint/part of the body operates on a horizontal plane.
        /// </summary>
        /// <param name="joint">Human joint to check for horizontal movement</param>
        /// <returns>True if the joint operates horizontally in space, False if it operates on a vertical plane</returns>
        public static bool IsJointHorizontal(JointType joint) {
            // Only these three joints count as horizontal; every other joint type, including any
            // added later, falls to vertical.
            switch (joint) {
                case JointType.ShoulderInternalExternalRotation:
                case JointType.WristPronationSupination:
                case JointType.WristFlexionExtension:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts angles from degrees to radians using mathematical constant.
        /// </summary>
        /// <param name="angleInDegrees">Angle input in degrees</param>
        /// <returns>Angle output in radians</returns>
        public static float DegreesToRadians(float angleInDegrees) {
            return angleInDegrees * Mathf.Deg2Rad;
        }

        /// <summary>
        /// Converts angles from radians to degrees using mathematical constant.
        /// </summary>
        /// <param name="angleInRadians">Angle input in radians</param>
        /// <returns>Angle output in degrees</returns>
        public static float RadiansToDegrees(float angleInRadians) {
            return angleInRadians * Mathf.Rad2Deg;
        }
    }
}
