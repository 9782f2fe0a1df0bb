/*
 * Holds one frame of assessment values received as a float array and checks locally computed
 * values against them. ReadData must run first, because until then every field is -1. Each Compare
 * method tests one stored value against a computed one with CompareValue. It logs an error with
 * both numbers when they differ by more than _accuracy, and a plain message when they match.
 */
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class AssessmentParameters
    {
        /// <summary>
        /// Each of these fields mirrors one slot of the array read by ReadData, with the Mean
        /// fields taking slots 9 to 16.
        /// </summary>
        public float simulinkCounter = -1;
        public float mqi = -1;
        public float ip = -1;
        public float optimal = -1;
        public float velocity = -1;
        public float rms = -1;
        public float smoothness = -1;
        public float support = -1;
        public float timeEx = -1;
        public float mqiMean = -1;
        public float ipMean = -1;
        public float optimalMean = -1;
        public float velocityMean = -1;
        public float rmsMean = -1;
        public float smoothnessMean = -1;
        public float supportMean = -1;
        public float timeExMean = -1;
        public float capturedTime = -1;
        private float _accuracy;

        /// <summary>
        /// Copies slots 0 to 16 in a fixed order, so the array needs at least 17 elements or the
        /// indexing throws. The extra currentTime argument is stored as the capture time.
        /// </summary>
        public void ReadData(float[] dataArray, float currentTime)
        {
            simulinkCounter = dataArray[0];
            mqi = dataArray[1];
            ip = dataArray[2];
            optimal = dataArray[3];
            velocity = dataArray[4];
            rms = dataArray[5];
            smoothness = dataArray[6];
            support = dataArray[7];
            timeEx = dataArray[8];
            mqiMean = dataArray[9];
            ipMean = dataArray[10];
            optimalMean = dataArray[11];
            velocityMean = dataArray[12];
            rmsMean = dataArray[13];
            smoothnessMean = dataArray[14];
            supportMean = dataArray[15];
            timeExMean = dataArray[16];

            capturedTime = currentTime;
        }

        /// <summary>
        /// A mismatch is logged at error level with the stored and computed values. The other
        /// Compare methods follow the same pattern for their own fields.
        /// </summary>
        public void CompareMQI(float value)
        {
            if (!CompareValue(mqi, value, _accuracy))
            {
                Debug.LogError($"MQI was too different orig: {mqi}, calc: {value}");
            }
            else
            {
                Debug.Log("MQI is same.");
            }
        }

        public void CompareIP(float value)
        {
            if (!CompareValue(ip, value, _accuracy))
            {
                Debug.LogError($"IP was too different orig: {ip}, calc: {value}");
            }
            else
            {
                Debug.Log("IP is same.");
            }
        }

        public void CompareOPTIMAL(float value)
        {
            if (!CompareValue(optimal, value, _accuracy))
            {
                Debug.LogError($"OPTIMAL was too different orig: {optimal}, calc: {value}");
            }
            else
            {
                Debug.Log("OPTIMAL is same.");
            }
        }

        public void CompareVELOCITY(float value)
        {
            if (!CompareValue(velocity, value, _accuracy))
            {
                Debug.LogError($"VELOCITY was too different orig: {velocity}, calc: {value}");
            }
            else
            {
                Debug.Log("VELOCITY is same.");
            }
        }

        public void CompareRMS(float value)
        {
            if (!CompareValue(rms, value, _accuracy))
            {
                Debug.LogError($"RMS was too different orig: {rms}, calc: {value}");
            }
            else
            {
                Debug.Log("RMS is same.");
            }
        }

        public void CompareSMOOTH(float value)
        {
            if (!CompareValue(smoothness, value, _accuracy))
            {
                Debug.LogError($"SMOOTH was too different orig: {smoothness}, calc: {value}");
            }
            else
            {
                Debug.Log("SMOOTH is same.");
            }
        }

        public void CompareSUPP(float value)
        {
            if (!CompareValue(support, value, _accuracy))
            {
                Debug.LogError($"SUPP was too different orig: {support}, calc: {value}");
            }
            else
            {
                Debug.Log("SUPP is same.");
            }
        }

        public void CompareTIME(float value)
        {
            if (!CompareValue(timeEx, value, _accuracy))
            {
                Debug.LogError($"TIME was too different orig: {timeEx}, calc: {value}");
            }
            else
            {
                Debug.Log("T_EX is same.");
            }
        }

        /// <summary>
        /// True when the absolute difference is within accuracy, inclusive. For example, 5.0 and
        /// 5.3 with accuracy 0.5 differ by 0.3 and pass, while a NaN on either side makes the
        /// result false.
        /// </summary>
        public static bool CompareValue(float firstValue, float secondValue, float accuracy)
        {
            return Mathf.Abs((firstValue - secondValue)) <= accuracy;
        }
    }
}
