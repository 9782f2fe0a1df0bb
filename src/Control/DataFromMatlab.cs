/*
 * Stores the latest frame of device data received from the external process and exposes it as
 * public fields that other components read. MatlabCommunication decodes each incoming datagram
 * into 54 floats and passes them to StoreData on its receive thread, which overwrites every field
 * at once. Awake registers the instance through LocationPointer so readers can find it.
 */
using Assessmnets.Reaching;
using System;
using UnityEngine;

namespace Control
{
    public class DataFromMatlab : MonoBehaviour
    {

        /// <summary>
        /// These public values are replaced in full by each StoreData call and hold their defaults
        /// until the first datagram arrives.
        /// </summary>
        [NonSerialized] public Vector3 handPosition = Vector3.zero;
        [NonSerialized] public Quaternion handRotation = Quaternion.identity;
        [NonSerialized] public Vector3 localForce = Vector3.zero;
        [NonSerialized] public Vector3 armPowerRatio = Vector3.zero;
        [NonSerialized] public Vector3 shoulderAngles = Vector3.zero;
        [NonSerialized] public Vector3 wristAngles = Vector3.zero;
        [NonSerialized] public Vector3 shoulderTorques = Vector3.zero;
        [NonSerialized] public Vector3 wristTorques = Vector3.zero;

        /// <summary>
        /// Kept so the full frame is captured even though nothing outside this class can read these
        /// values.
        /// </summary>
        Vector3 _globalForce = Vector3.zero;
        Vector3 _globalScaledForce = Vector3.zero;
        Vector3 _localScaledForce = Vector3.zero;
        Vector2 _padPositionPoint1 = Vector2.zero;
        Vector2 _padPositionPoint2 = Vector2.zero;        

        [NonSerialized] public AssessmentParameters assessmentParameters;

        /// <summary>
        /// Copied from element 0 of each frame, so a reader can tell whether a new frame has
        /// arrived since its last read.
        /// </summary>
        [NonSerialized] public float matlabCounter;

        [NonSerialized] public float elbowAngle; //degrees   human convention, positive 30 degrees for flexion on right arm, opposite for left arm

        [NonSerialized] public float elbowTorque; //Nm forearm relative to upperarm right arme flexion is positive, opposite for left arm

        [NonSerialized] public int sensorError; // Byte flags: 0x01 = masterboard, 0x02 = forearmboard, 0x04 = upperarmboard, 0x08 = padboard

        [NonSerialized] public SensorStatus masterSensor;

        [NonSerialized] public SensorStatus forearmSensor;

        [NonSerialized] public SensorStatus upperArmSensor;

        [NonSerialized] public SensorStatus padSensor;

        /// <summary>
        /// Built from two floats whose bit patterns, rather than numeric values, carry the 64-bit
        /// number; see GetMacAddress.
        /// </summary>
        [NonSerialized] public long macAddress;

        [NonSerialized] public float padStatus; // Top right = 1, Bottom right = 2, Bottom left = 3, Top left = 4, Center = 0
        /// <summary>
        /// Receives element 37 truncated to an int; nothing outside this class can read it.
        /// </summary>
        int _reserve { get; set; }

        /// <summary>
        /// Registers this instance so other components reach it through LocationPointer.
        /// </summary>
        private void Awake()
        {
            LocationPointer.dataFromMatlab = this;
        }

        /// <summary>
        /// Unpacks a frame by fixed position and requires at least 54 elements, the highest index
        /// being 53. Changing the sender's layout means changing these indices together with
        /// NumReceiveFloats in MatlabCommunication.
        /// </summary>
        public void StoreData(float[] data)
        {
            matlabCounter = data[0];
            handPosition = new Vector3(data[1], data[2], data[3]);
            // The frame sends the scalar part first (element 4, then 5 to 7), while Unity's
            // constructor takes x, y, z before w, so the arguments are reordered.
            handRotation = new Quaternion(data[5], data[6], data[7], data[4]);
            _globalForce = new Vector3(data[8], data[9], data[10]);
            localForce = new Vector3(data[11], data[12], data[13]);
            _globalScaledForce = new Vector3(data[14], data[15], data[16]);
            _localScaledForce = new Vector3(data[17], data[18], data[19]);
            armPowerRatio = new Vector3(data[20], data[21], data[22]);
            shoulderAngles = new Vector3(data[23], data[24], data[25]);
            elbowAngle = data[26];
            wristAngles = new Vector3(data[27], data[28], data[29]);
            shoulderTorques = new Vector3(data[30], data[31], data[32]);
            elbowTorque = data[33];
            wristTorques = new Vector3(data[34], data[35], data[36]);
            _reserve = (int)data[37];
            // Elements 38 to 41 are battery values and 43 to 46 are per-board error values. Both
            // vectors are read in the same order: upper arm, forearm, master, pad.
            var batteryVector = new Vector4(data[38], data[39], data[40], data[41]);
            sensorError = (int)data[42];
            var sensorErrorVector = new Vector4(data[43], data[44], data[45], data[46]);
            upperArmSensor = new SensorStatus(batteryVector[0], sensorErrorVector[0]);
            forearmSensor = new SensorStatus(batteryVector[1], sensorErrorVector[1]);
            masterSensor = new SensorStatus(batteryVector[2], sensorErrorVector[2]);
            padSensor = new SensorStatus(batteryVector[3], sensorErrorVector[3]);
            // Elements 47 and 48 hold the address split across two floats.
            macAddress = GetMacAddress(data[47], data[48]);
            padStatus = data[49];
            _padPositionPoint1 = new Vector2(data[50], data[51]);
            _padPositionPoint2 = new Vector2(data[52], data[53]);
        }

        /// <summary>
        /// Reinterprets each float's raw bits as an int instead of converting its numeric value.
        /// Converting the value would lose the bit pattern.
        /// </summary>
        private long GetMacAddress(float firstPart, float secondPart)
        {
            int firstInt = BitConverter.ToInt32(BitConverter.GetBytes(firstPart), 0);
            int secondInt = BitConverter.ToInt32(BitConverter.GetBytes(secondPart), 0);
            // The first part becomes the high 32 bits. The second is cast to uint so its sign does
            // not spread into the high half. For example, firstInt 1 and secondInt -1 give
            // 0x1FFFFFFFF; without the cast, -1 would sign-extend to all ones and replace the high
            // half.
            long address = ((long)firstInt) << 32 | ((uint)secondInt);
            return address;
        }


    }
}
