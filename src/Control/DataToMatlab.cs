/*
 * Builds the fixed 35-float command frame that MatlabCommunication sends to the external process
 * roughly every 20 ms. Most slots are constants. Only the status, patient and movement fields
 * change, through public fields and SetMovement. GetDataArray sets the slot order, and
 * GetByteDataArray packs it into bytes. The DeviceMode enum is translated into two separate
 * numeric codes before sending.
 */
using System;
using Control.ROM;
using UnityEngine;

namespace Control
{
    public class DataToMatlab : MonoBehaviour
    {
        /// <summary>
        /// Must equal the number of entries in GetDataArray. The byte buffer is sized from this
        /// value, so too few entries would overflow it and too many would leave trailing zero
        /// bytes.
        /// </summary>
        const int NumSendFloats = 35;

        const float RndNameTag = 0;
        const float TerminateSession = 0;
        const float ScaleFactorX = 0.001f;  
        const float ScaleFactorY = 0.001f;  
        const float CurrentSceneID = 103; 
        const float CenterPointPositionOffsetX = 0; 
        const float CenterPointPositionOffsetY = 0; 
        const float CenterPointPositionOffsetZ = 0; 
        const float CenterPointOrientationOffset = 0; 
        const float TargetPositionX = 0; 
        const float TargetPositionY = 0; 
        const float TargetPositionZ = 0; 
        const float ControlSignal1 = 0; 
        const float ControlSignal2 = 0;
        const float ControlSignal3 = 0;
        const float ControlSignal4 = 0;
        const float ControlSignal5 = 0;
        const float GameVariable1 = 0;
        const float GameVariable2 = 0;
        const float GameVariable3 = 0;
        const float GameVariable4 = 0;
        const float GameVariable5 = 0;
        const float LoggingEnabled = 0;
        const float GameState = 0;
        const float GameScore = 0;
        const float Reserve1 = 0;
        const float Reserve2 = 0;

        /// <summary>
        /// Starts at 1, as slot 31 expects for an active session; the inline note there gives -1
        /// for terminate.
        /// </summary>
        [NonSerialized] public float unityStatus = 1;
        [NonSerialized] public float initializationStatus;
        [NonSerialized] public DeviceMode deviceMode = DeviceMode.None; // 0x00 = Vertical     0x01 = Flat     0x02 = Pad    0x03 = Sphere    0x04 = JointMode 0x05 = MixedMode
        [NonSerialized] public SelectedArm selectedArm;  // 0x01 Right, 0x02 Left, 0x04 First arm in Vertical or second in summation
        [NonSerialized] public JointType jointOfInterest = JointType.None; //0x01 = Shoulder 0x02 = Elbow 0x004 = Wrist
        [NonSerialized] public float patientHeight;
        [NonSerialized] public float patientWeight;

        /// <summary>
        /// Registers this instance through LocationPointer so scenes can set the movement and
        /// patient values.
        /// </summary>
        private void Awake()
        {
            LocationPointer.dataToMatlab = this;
        }

        /// <summary>
        /// Only the vertical bimanual configuration counts as using force input.
        /// </summary>
        public bool IsForceUsed() => deviceMode == DeviceMode.VerticalBimanual;


            /// <summary>
            /// Called from the send thread on each cycle, so it reads whatever field values are
            /// current at that moment. Each float takes four bytes in the machine's native byte
            /// order, giving 140 bytes.
            /// </summary>
            public byte[] GetByteDataArray()
        {
            // Sized from NumSendFloats rather than from floatData.Length; the two must agree.
            byte[] byteData = new byte[NumSendFloats * 4];
            float[] floatData = GetDataArray();
            for (int i = 0; i < floatData.Length; i++)
            {
                // Float i goes to bytes 4i to 4i+3; for example, slot 20, CurrentSceneID at index
                // 19, occupies bytes 76 to 79.
                byte[] bytes = BitConverter.GetBytes(floatData[i]);
                for (int j = 0; j < 4; j++)
                {
                    byteData[i * 4 + j] = bytes[j];
                }
            }

            return byteData;
        }

        /// <summary>
        /// Position in this array is the protocol, and the numbered comments are one-based slot
        /// numbers. Reordering or inserting an entry shifts every slot after it.
        /// </summary>
        float[] GetDataArray()
        {
            // Several slots repeat RndNameTag as placeholders. The enum-based slots are sent as
            // their int values converted to float.
            float[] dataArray = new float[]
            {
                 initializationStatus, //1
                 RndNameTag,  //2
                 patientHeight,  //3
                 patientWeight,  //4

                 TerminateSession,  //5
                 RndNameTag,  //6
                 RndNameTag,  //7
                 RndNameTag,  //8
                 RndNameTag,  //9
                 RndNameTag,  //10
                 GetCorrectManualMode(deviceMode),    //11
                 GetCorrectDeviceMode(deviceMode),   //12      // NOTE IMPORTANT: device touches the data in matlab and overrides the data. State control in device
                 (int)jointOfInterest,   //13
                 RndNameTag,  //14
                 RndNameTag,  //15
                 RndNameTag,  //16
                 RndNameTag,  //17
                 ScaleFactorX,  //18
                 ScaleFactorY,  //19
                 CurrentSceneID,  //20
                 CenterPointPositionOffsetX,  //21
                 CenterPointPositionOffsetY,  //22
                 CenterPointPositionOffsetZ,  //23
                 CenterPointOrientationOffset,  //24
                 TargetPositionX,  //25
                 TargetPositionY,  //26
                 TargetPositionZ,  //27
                 ControlSignal1,  //28
                 ControlSignal2,  //29
                 ControlSignal3,  //30
                 unityStatus,  //31       // 1 active, -1 terminate
                 (int)selectedArm,  //32
                 GameScore,  //33
                 Reserve1,  //34
                 Reserve2  //35
            };

            return dataArray;
        }

        /// <summary>
        /// Copies the three movement choices at once, so the next frame sent reflects all of them
        /// together.
        /// </summary>
        public void SetMovement(MovementSettings movementSettings)
        {
            deviceMode = movementSettings.deviceModeValue;
            selectedArm = movementSettings.selectedArmValue;
            jointOfInterest = movementSettings.jointTypeValue;
        }

        /// <summary>
        /// Reduces the device mode to a unimanual or bimanual flag: unimanual modes, JointMode and
        /// SupportSphere give 0, the bimanual modes give 1, and None gives -1.
        /// </summary>
        private int GetCorrectManualMode(DeviceMode mode)
        {
            switch (mode)
            {
                case DeviceMode.None: return -1;
                case DeviceMode.PadUnimanual: return 0;
                case DeviceMode.VerticalUnimanual: return 0;
                case DeviceMode.JointMode: return 0;
                case DeviceMode.SupportSphere: return 0;
                case DeviceMode.PadBimanual: return 1;
                case DeviceMode.VerticalBimanual: return 1;
                // Other values log an error and fall back to 0, the unimanual code.
                default: Debug.LogError(mode + " is not a valid mode"); return 0;
            }
        }

        /// <summary>
        /// Groups modes by hardware layout regardless of arm count. For example, PadUnimanual and
        /// PadBimanual both give 2, and None gives -1.
        /// </summary>
        private int GetCorrectDeviceMode(DeviceMode mode)
        {
            switch (mode)
            {
                case DeviceMode.None: return -1;
                case DeviceMode.VerticalUnimanual: return 0;
                case DeviceMode.VerticalBimanual: return 0;
                case DeviceMode.PadUnimanual: return 2;
                case DeviceMode.PadBimanual: return 2;
                case DeviceMode.SupportSphere: return 3;
                case DeviceMode.JointMode: return 4;
                // Other values log an error and fall back to 0, the vertical code.
                default: Debug.LogError(mode + " is not a valid mode"); return 0;
            }
        }
    }
}
