/*
 * Scores a single reach from the hand samples collected for one target, its start and target
 * points, radius, movement time and arm-ratio samples. The second constructor computes
 * performance, optimality, velocity, deviation, smoothness and support, each capped at 10. It
 * averages those six into MQI; movementTime is stored but left out of that average. The first four
 * scores share the path length from GetActualPath, and smoothness runs a zero-padded FFT over the
 * speed profile. The empty constructor serves averaged results whose fields are set directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class ReachingEstimation
    {
        public float performance;
        public float optimality;
        public float velocity;
        public float deviation;
        public float smoothness;
        public float support;
        public float movementTime;
        public float MQI;

        public ReachingEstimation()
        {
        }

        public ReachingEstimation(List<Vector2> handPositions,  Vector2 startingPosition, Vector2 targetPosition, float targetRadious, float movementTime,
            List<float> armRatio, float maxStayTime)
        {
            performance = GetPerformance(handPositions, startingPosition, targetPosition, targetRadious, movementTime);
            optimality = GetOptimality(handPositions, startingPosition, targetPosition);
            velocity = GetVelocity(handPositions, movementTime, maxStayTime);
            deviation = GetDeviation(handPositions, startingPosition, targetPosition);
            smoothness = GetSmoothnes(handPositions, movementTime);
            support = GetSupport(armRatio);
            this.movementTime = movementTime;
            // For example, scores of 8, 6, 7, 9, 5 and 10 give an MQI of 7.5.
            MQI = (performance + optimality + velocity + deviation + smoothness + support) / 6;
        }

        /// <summary>
        /// An enum value without a case logs an error and returns -1.
        /// </summary>
        public float GetValue(Parameters parameter)
        {
            switch (parameter)
            {
                case Parameters.Performance:
                    return performance;
                case Parameters.Optimality:
                    return optimality;
                case Parameters.Velocity:
                    return velocity;
                case Parameters.Deviation:
                    return deviation;
                case Parameters.Smoothnes:
                    return smoothness;
                case Parameters.Support:
                    return support;
                case Parameters.MovementTime:
                    return movementTime;
                case Parameters.MQI:
                    return MQI;
            }
            
            Debug.LogError($"Parameter {parameter} is not defined");
            return -1;
        }

        /// <summary>
        /// Takes log2 of path length over target radius plus one, divides by movement time twice
        /// and multiplies by 5, capping at 10 with no lower bound. For example, path 3 and radius 1
        /// give 2; at 2 s that becomes 2/2 = 1, then 5*1/2 = 2.5, while at 1 s it reaches 10.
        /// </summary>
        public float GetPerformance(List<Vector2> handPoistions, Vector2 startPosition, Vector2 targetPosition,
            float targetRadious, float movementTime)
        {
            float result = Mathf.Log(GetActualPath(handPoistions) / targetRadious + 1, 2);
            result = result / movementTime;
            result = 5 * result / movementTime;
            if (result > 10)
            {
                result = 10;
            }

            return result;

        }

        /// <summary>
        /// Maps the ratio of straight-line distance to travelled path linearly, so 0.25 gives 0,
        /// 0.55 gives 5 and 0.85 or more gives 10. A path shorter than the straight line scores 0,
        /// including a path of 0 when fewer than 11 samples exist.
        /// </summary>
        public float GetOptimality(List<Vector2> handPoistions, Vector2 startingPosition, Vector2 targetPosition)
        {
            float optimalDistance = (targetPosition - startingPosition).magnitude;
            float realDistance = GetActualPath(handPoistions);
            if (realDistance < optimalDistance)
            {
                return 0;
            }

            float caclulatedResult = ((optimalDistance / realDistance) - 0.25f) * 10 / 0.6f;
            {
                if (caclulatedResult < 0)
                {
                    caclulatedResult = 0;
                }
                else
                {
                    if (caclulatedResult > 10)
                    {
                        caclulatedResult = 10;
                    }
                }
            }

            return caclulatedResult;
        }

        /// <summary>
        /// Estimates path length from every tenth sample. With 25 samples it is |p10 - p0| + |p20 -
        /// p10|, and samples after the last multiple of ten are ignored.
        /// </summary>
        private static float GetActualPath(List<Vector2> handPositions)
        {
            return GetMagnitudesList(GetMovementIncrements(handPositions)).Sum();
        }

        private static List<Vector2> GetMovementIncrements(List<Vector2> handPosition)
        {
            List<Vector2> movementIncrements = new List<Vector2>();
            for (int i = 1; i < handPosition.Count; i++)
            {
                if (i % 10 == 0)
                {
                    movementIncrements.Add((handPosition[i] - handPosition[i - 10]));
                }
            }

            return movementIncrements;
        }


        private static List<float> GetMagnitudesList(List<Vector2> list)
        {
            List<float> magnitudes = new List<float>();
            foreach (var vector in list)
            {
                magnitudes.Add(vector.magnitude);
            }

            return magnitudes;
        }

        /// <summary>
        /// Three times path length over (movement time minus half the stay time), capped at 10. For
        /// example, path 2, time 1.05 s and stay 0.1 s give 3 * 2 / 1.0 = 6.
        /// </summary>
        public float GetVelocity(List<Vector2> handPositions, float movementTime, float maxStayTime)
        {
            float currentDistance = GetActualPath(handPositions);
            float result = 3 * (currentDistance / (movementTime - maxStayTime / 2));
            if (result > 10)
            {
                result = 10;
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when the path is shorter than the straight line. Otherwise each sample's cross
        /// product with the start-to-target line gives its perpendicular distance times the line's
        /// length. The root mean square of these maps to 1000 / (1 + 100 * rmse), capped at 10, so
        /// the score drops below 10 only past an rmse of 0.99; an rmse of 4 gives about 2.49.
        /// </summary>
        public float GetDeviation(List<Vector2> handPositions, Vector2 startPoint, Vector2 endPoint)
        {
            float optimalDistance = (endPoint - startPoint).magnitude;
            float actualPath = GetActualPath(handPositions);
            if (actualPath < optimalDistance)
            {
                return 0;
            }

            float sum = 0;
            Vector3 line = endPoint - startPoint;
            for (int i = 0; i < handPositions.Count; i++)
            {
                float distance = Vector3.Cross(line, handPositions[i] - startPoint).magnitude;
                sum += distance * distance;
            }

            float rmse = Mathf.Sqrt(sum / handPositions.Count);
            float result = 10 / (1 + 100 * rmse) * 100;
            if (result > 10)
            {
                result = 10;
            }

            return result;
        }
        private float DistanceBetweenPointAndOptimalPath(Vector2 startPoint, Vector2 endPoint, Vector2 currentPoint)
        {
            return -1;
        }

        /// <summary>
        /// Computes speeds from consecutive samples with dT = movement time / sample count, then
        /// takes the magnitude spectrum of the zero-padded speeds, normalized by its zero-frequency
        /// bin. It sums the arc length of that curve over the first Kc bins (up to 20 Hz), using
        /// 1/(Kc - 1) as the step on the frequency axis. Two divided by that length is clamped to
        /// 0..1 and scaled to 10.
        /// </summary>
        public float GetSmoothnes(List<Vector2> handPosition, float movementTime)
        {
            float dT = movementTime / handPosition.Count;
            List<float> velocityList = GetVelocityList(handPosition, dT);
            int NFFT = CalculateNFFT(velocityList);
            int Kc = CalculateKC(NFFT, dT);
            double dImps = 1f / (Kc - 1);
            List<float> dV = CalculateDeltaV(velocityList, NFFT);
            double sumParenthesis = 0;
            // The loop stays in range: dV holds NFFT - 1 differences and NFFT is at least 16,
            // while Kc is at most NFFT/2 + 1.
            for (int i = 0; i < Kc; i++)
            {
                sumParenthesis += Math.Sqrt(dImps * dImps + dV[i] * dV[i]);
            }

            float SmoothAux = 2f / (float)sumParenthesis;
            // NaN occurs, for example, when every speed is zero: the spectrum is then divided by a
            // zero bin-0 magnitude, and the NaN spreads through dV and the sum.
            if (float.IsNaN(SmoothAux) || SmoothAux < 0)
            {
                SmoothAux = 0;
            }
            else if (SmoothAux > 1)
            {
                SmoothAux = 1;
            }
            
            return SmoothAux *10;
        }

        /// <summary>
        /// Returns one speed per pair of consecutive samples, so n positions give n - 1 speeds.
        /// </summary>
        private List<float> GetVelocityList(List<Vector2> handPosition, float dT)
        {
            var magnitudeDiff = new List<float>();
            for (int i = 1; i < handPosition.Count; i++)
            {
                magnitudeDiff.Add((handPosition[i] - handPosition[i - 1]).magnitude);
            }

            for (int i = 0; i < magnitudeDiff.Count; i++)
            {
                magnitudeDiff[i] = magnitudeDiff[i] / dT;
            }

            return magnitudeDiff;
        }

        private List<float> MagnitudeDiff(List<float> list)
        {
            List<float> results = new List<float>();
            for (int i = 1; i < list.Count; i++)
            {
                results.Add(list[i] - list[i - 1]);
            }

            return results;
        }

        private int CalculateNFFT(List<float> velocityList)
        {
            // Example: 60 speed samples gives ceil(log2 60 + 4) = 10, then 2 to the 10th = 1024.
            return (int)Mathf.Pow(2, (int)Mathf.Ceil(Mathf.Log(velocityList.Count, 2) + 4));
        }

        private int CalculateKC(int NFFT, float dT)
        {
            // Sampling rate rounded with MatlabRound; for example, 1/dT of 60.24 gives 60.
            float Fs = MatlabRound(1 / dT);
            int numberOfPoints = (int)(NFFT / 2f) + 1;
            var linespace = GetLinspace(0, 1, numberOfPoints);
            var f = GetF(Fs, linespace);
            // Count of frequency bins up to 20 Hz, e.g. 51 points at 100 Hz (1 Hz apart) give 21.
            return f.Count(frequency => frequency <= 20);
        }

        private List<float> GetLinspace(float x1, float x2, int num)
        {
            float step = (x2 - x1) / (num - 1);
            List<float> result = new List<float>();
            for (int i = 0; i < num; i++)
            {
                result.Add(x1 + (i * step));
            }

            return result;
        }

        private List<float> GetF(float Fs, List<float> linespace)
        {
            float FsOver2 = Fs / 2;
            List<float> result = new List<float>();
            foreach (var value in linespace)
            {
                result.Add(value * FsOver2);
            }

            return result;
        }

        /// <summary>
        /// Pads the speeds to NFFT and transforms them in place with the MathNet forward FFT. It
        /// returns the differences between successive normalized magnitudes.
        /// </summary>
        private List<float> CalculateDeltaV(List<float> velocity, int NFFT)
        {
            double[] Y = CreateY(velocity, NFFT);
            var arrayWithZeroPadding = GetArrayWithZeroPadding(Y);
            var complexArray = GetComplexArray(arrayWithZeroPadding);
            Fourier.Forward(complexArray);

            var absY = GetAbsoluteY(complexArray);
            return MagnitudeDiff(absY);
        }

        private Complex32[] GetComplexArray(double[] array)
        {
            Complex32[] complexArray = new Complex32[array.Length];

            for (int i = 0; i < array.Length; i++)
            {
                complexArray[i] = new Complex32((float)array[i], 0);
            }

            return complexArray;
        }

        /// <summary>
        /// Rounds the length up to a power of two, leaving the extra entries at zero.
        /// </summary>
        private double[] GetArrayWithZeroPadding(double[] array)
        {
            int logNFFT = (int)Math.Ceiling(Mathf.Log(array.Length, 2));
            double[] result = new double[(int)Mathf.Pow(2, logNFFT)];
            for (int i = 0; i < array.Length; i++)
            {
                result[i] = array[i];
            }

            return result;
        }


        private double[] CreateY(List<float> velocity, int NFFT)
        {
            double[] Y = new double[NFFT];
            for (int i = 0; i < NFFT; i++)
            {
                if (i < velocity.Count)
                {
                    Y[i] = velocity[i];
                }
                else
                {
                    Y[i] = 0;
                }
            }

            return Y;
        }

        /// <summary>
        /// Divides each magnitude by that of bin 0, so the first value is 1 unless bin 0 is zero.
        /// </summary>
        private List<float> GetAbsoluteY(Complex32[] list)
        {
            float total = AbsComplex(list[0]);
            List<float> results = new List<float>();
            foreach (var number in list)
            {
                results.Add(AbsComplex(number) / total);
            }

            return results;
        }

        private float AbsComplex(Complex32 number)
        {
            return Mathf.Sqrt((number.Real * number.Real) + (number.Imaginary * number.Imaginary));
        }

        List<double> DoubleDiff(List<double> list)
        {
            List<double> results = new List<double>();
            for (int i = 1; i < list.Count; i++)
            {
                results.Add(list[i] - list[i - 1]);
            }

            return results;
        }

        /// <summary>
        /// Averages the values FilterData returns that lie below -0.1, adds 1 and clamps to 0..1
        /// before scaling to 10. For example, -0.3 and -0.5 average -0.4, giving 6. With no value
        /// below -0.1 the score is 10, and an average of -1 or less gives 0.
        /// </summary>
        public float GetSupport(List<float> armRatio)
        {
            var filteredData = FilterData(armRatio);
            List<float> validData = new List<float>();
            for (int i = 0; i < filteredData.Count; i++)
            {
                if (filteredData[i] < -0.1f)
                {
                    validData.Add(filteredData[i]);
                }
            }

            float result;
            if (validData.Count > 0)
            {
                result = 1 + GetAverage(validData);
            }
            else
            {
                result = 1;
            }

            if (result > 1)
            {
                result = 1;
            }

            if (result <= 0)
            {
                result = 0;
            }

            return result * 10;
        }

        private List<float> FilterData(List<float> armRatio)
        {
            List<float> result = new List<float>();
            foreach (var value in armRatio)
            {
                result.Add(value / 100f);
            }

            return armRatio;
        }

        /// <summary>
        /// An empty list would divide by zero, so GetSupport calls this only when values exist.
        /// </summary>
        private float GetAverage(List<float> list)
        {
            float sum = 0;
            foreach (var value in list)
            {
                sum += value;
            }

            return sum / list.Count;
        }

        public float GetMovementTime()
        {
            return -1;
        }

        /// <summary>
        /// Rounds halves away from zero, so 2.5 becomes 3 where Math.Round's default would give 2.
        /// </summary>
        private int MatlabRound(float value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
