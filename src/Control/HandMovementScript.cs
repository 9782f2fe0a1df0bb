/*
 * Turns the hand pose, joint angles and squeeze force found in LocationPointer.dataFromMatlab into
 * game inputs: a 2D position and a rotation, each clamped and mapped to -1..1, plus a
 * force-pressed flag. Every frame Update first applies the centring offsets kept on
 * LocationPointer.menuController (HandleOffsets) and then derives the outputs (SetValues). The
 * device mode, selected arm and joint copied from LocationPointer.dataToMatlab decide which axes
 * are read and which sign rules apply. SetCenter and SetROMRotationCenter capture the current pose
 * as the new zero, and the public getters let UI and games read the results. One instance at a
 * time stays registered in LocationPointer.handMovementScript.
 */
using Control.ROM;
using System;
using UnityEngine;

namespace Control
{
    public class HandMovementScript : MonoBehaviour
    {
        /// <summary>
        /// Mode, movement direction, joint and arm start at None; Awake and UpdateValues fill mode,
        /// joint and arm from dataToMatlab, and these choose the input axes, offsets and sign rules
        /// every later step uses.
        /// </summary>
        [NonSerialized] public DeviceMode deviceModeValue = DeviceMode.None;
        [NonSerialized] public MovementDirection movementDirectionValue = MovementDirection.None;
        [NonSerialized] public JointType jointTypeValue = JointType.None;
        [NonSerialized] public SelectedArm selectedArmValue = SelectedArm.None;

        /// <summary>
        /// Half of the rotation range in radians, 45 degrees by default; centred rotations beyond
        /// plus or minus this are clamped and end at -1 or 1.
        /// </summary>
        [NonSerialized] public float maxHalfAngle = Trigonometry.DegreesToRadians(45f);
        /// <summary>
        /// Set by GetJointRotation to a per-joint value on each JointMode frame; left unchanged
        /// when no joint is selected.
        /// </summary>
        [NonSerialized] public float maxTorque;
        /// <summary>
        /// Half-width of the position range, in whatever units GetRawPosition yields for the
        /// current mode (degrees of tilt for SupportSphere); UpdateMaxPositionDistance replaces it.
        /// </summary>
        [NonSerialized] public float maxPositionDistance = .5f;
        /// <summary>
        /// A squeeze counts as pressed when the force's y component is at or below minus this
        /// value.
        /// </summary>
        [NonSerialized] public float forceTreshold = 1f;
        [NonSerialized] public float filteredRotation;
        [NonSerialized] public bool isForcePressed;

        [NonSerialized] public Vector2 filteredPosition = Vector2.zero;

        /// <summary>
        /// Rotation pipeline written by SetValues in order: rawRotation, then romAngleRotation
        /// (minus romAngleOffset), then centeredRotation (minus angleOffset), then this value in
        /// -1..1.
        /// </summary>
        [NonSerialized] public float normalizedRotation;
        [NonSerialized] public float centeredRotation;
        /// <summary>
        /// Second offset, subtracted after the ROM offset; SetCenterROMFromGameUI resets it to 0.
        /// </summary>
        [NonSerialized] public float angleOffset;
        [NonSerialized] public float romAngleRotation;
        /// <summary>
        /// Raw rotation captured by SetROMRotationCenter; subtracting it makes the captured pose
        /// read as zero.
        /// </summary>
        [NonSerialized] public float romAngleOffset;
        [NonSerialized] public float rawRotation;
        [NonSerialized] public Vector2 normalizedPosition = Vector2.zero;
        [NonSerialized] public Vector2 rawPosition = Vector2.zero;
        [NonSerialized] public Vector3 rawSquezeForce = Vector3.zero;
        /// <summary>
        /// handPosition and handRotation hold the device pose after the menu centring offsets; in
        /// frames where LocationPointer.menuController is null they keep their previous values.
        /// </summary>
        [NonSerialized] public Vector3 handPosition = Vector3.zero;
        [NonSerialized] public Quaternion handRotation = Quaternion.identity;
        [NonSerialized] public bool rom2DSet;
        [NonSerialized] public bool romRotationSet;
        /// <summary>
        /// Last value passed to UpdateMaxPositionDistance; returned by GetPositionROM and stored as
        /// ROM in session results outside JointMode.
        /// </summary>
        [NonSerialized] public float selectedRomSquare;

        [NonSerialized] public bool forceEnabled = false;
        /// <summary>
        /// Raised by SetCenterROMFromGameUI; nothing in this class clears it.
        /// </summary>
        [NonSerialized] public bool changeRotationHandlePositions;

        private Vector3 _positionOffset = Vector3.zero;
        private Quaternion _rotationOffset = Quaternion.identity;
        private Vector3 _forceOffset = Vector3.zero;
        private float _jointAngle;
        private float _jointTorque;

        /// <summary>
        /// Per-arm angle offsets in radians, subtracted from the signed joint reading in
        /// GetJointRotation before the angle is wrapped.
        /// </summary>
        private float _leftShoulderFlexionExtensionOffset = 1.6f;
        private float _leftShoulderAbductionAdductionOffset = 1.5f;
        private float _leftShouledrIinternalExternalRotationOffset = -1.58f;
        private float _leftElbowFlexionExtensionOffset = 3.44f;
        private float _leftWristPronationSupinationOffset = -1.23f;
        private float _leftWristUlnarRadialDeviationOffset = 3.05f;
        private float _leftWristFlexionExtensionOffset = -1.56f;

        private float _rightElbowFlexionExtensionOffset;
        private float _rightWristUlnarRadialDeviationOffset;
        private float _rightWristFlexionExtensionOffset;

        private float _rightShoulderFlexionExtensionOffset = 1.39f;
        private float _rightShoulderAbductionAdductionOffset = 1.43f;
        private float _rightShoulderInternalExternalRotationOffset = -1.3f;
        private float _rightWristPronationSupinationOffset = 3.4f;


        // Future proofing.
        private float _nonJointZeroAngle = Mathf.PI / 2;
        /// <summary>
        /// Per-joint zero angles returned by GetZeroAngle in JointMode, chosen by arm; fields
        /// without an initializer are 0.
        /// </summary>
        private float _leftShoulderFlexionExtensionZeroAngle = Mathf.PI;
        private float _leftShoulderAbductionAdductionZeroAngle = Mathf.PI;
        private float _leftShoulderInternalExternalRotationZeroAngle = Mathf.PI / 2;
        private float _leftElbowFlexionExtensionZeroAngle = Mathf.PI;
        private float _leftWristPronationSupinationZeroAngle = Mathf.PI / 2;
        private float _leftWristUlnarRadialDeviationZeroAngle = Mathf.PI;
        private float _leftWristFlexionExtensionZeroAngle = Mathf.PI / 2;

        private float _rightShoulderFlexionExtensionZeroAngle;
        private float _rightShoulderAbductionAdductionZeroAngle;
        private float _rightShoulderInternalExternalRotationZeroAngle = Mathf.PI / 2;
        private float _rightElbowFlexionExtensionZeroAngle;
        private float _rightWristPronationSupinationZeroAngle = Mathf.PI / 2;
        private float _rightWristUlnarRadialDeviationZeroAngle;
        private float _rightWristFlexionExtensionZeroAngle = Mathf.PI / 2;

        /// <summary>
        /// Takes over the shared registration, destroying the game object of any other registered
        /// instance so only the newest survives, and reads mode, arm and joint from dataToMatlab.
        /// </summary>
        private void Awake()
        {
            //sets movement in progress
            LocationPointer.dataToMatlab.unityStatus = 2f;
            selectedArmValue = LocationPointer.dataToMatlab.selectedArm;
            deviceModeValue = LocationPointer.dataToMatlab.deviceMode;
            jointTypeValue = LocationPointer.dataToMatlab.jointOfInterest;
            // Unity defers Destroy to the end of the frame; by then the registration points here,
            // so the old instance's OnDestroy leaves it alone.
            if (LocationPointer.handMovementScript != null && LocationPointer.handMovementScript != this)
            {
                Destroy(LocationPointer.handMovementScript.gameObject);
            }
            LocationPointer.handMovementScript = this;
        }

        /// <summary>
        /// Re-reads mode, arm and joint after they change in dataToMatlab, as
        /// ScenarioLoader.NextGame does when a JointMode program moves to a game with another
        /// joint.
        /// </summary>
        public void UpdateValues()
        {
            selectedArmValue = LocationPointer.dataToMatlab.selectedArm;
            deviceModeValue = LocationPointer.dataToMatlab.deviceMode;
            jointTypeValue = LocationPointer.dataToMatlab.jointOfInterest;
        }

        /// <summary>
        /// Order matters: SetValues reads handPosition, handRotation and rawSquezeForce, which
        /// HandleOffsets has just refreshed.
        /// </summary>
        private void Update()
        {
            HandleOffsets();
            SetValues();
        }

        /// <summary>
        /// Clears the shared reference only if it still points here, so destroying a replaced
        /// instance does not unregister its replacement.
        /// </summary>
        private void OnDestroy()
        {
            if (LocationPointer.handMovementScript == this)
            {
                LocationPointer.handMovementScript = null;
            }
        }

        /// <summary>
        /// True when no component is NaN or infinite; a zero quaternion passes and callers handle
        /// it separately.
        /// </summary>
        private bool IsQuaternionValid(Quaternion q)
        {
            return !float.IsNaN(q.x) && !float.IsNaN(q.y) && !float.IsNaN(q.z) && !float.IsNaN(q.w) &&
                   !float.IsInfinity(q.x) && !float.IsInfinity(q.y) && !float.IsInfinity(q.z) && !float.IsInfinity(q.w);
        }

        /// <summary>
        /// Applies the centre captured by SetCenter. Right after SetCenter, rotationOffset is the
        /// inverse of the pose read then, so raw * offset gives identity and the hand reads as
        /// centred.
        /// </summary>
        private void HandleOffsets()
        {
            if (LocationPointer.menuController != null)
            {
                // ROM2DOffset is the raw position stored by SetCenter, so the hand reads as zero
                // at the centring point.
                handPosition = LocationPointer.dataFromMatlab.handPosition - LocationPointer.menuController.ROM2DOffset; 

                Quaternion rawHandRotation = LocationPointer.dataFromMatlab.handRotation;
                Quaternion menuOffset = LocationPointer.menuController.rotationOffset;

                // Each input quaternion is checked and normalized on its own, so a bad device
                // sample or a bad offset falls back to identity for this frame instead of
                // spreading NaN into the product.
                if (!IsQuaternionValid(rawHandRotation))
                {
                    Debug.LogError("HandleOffsets: dataFromMatlab.handRotation is invalid (NaN/Infinity). Using Quaternion.identity for this part of calculation.");
                    rawHandRotation = Quaternion.identity;
                }
                else if (rawHandRotation.x == 0 && rawHandRotation.y == 0 && rawHandRotation.z == 0 && rawHandRotation.w == 0)
                {
                    Debug.LogWarning("HandleOffsets: dataFromMatlab.handRotation is a zero quaternion. Using Quaternion.identity for this part of calculation.");
                    rawHandRotation = Quaternion.identity;
                }
                else
                {
                    rawHandRotation.Normalize();
                }

                if (!IsQuaternionValid(menuOffset))
                {
                    Debug.LogError("HandleOffsets: menuController.rotationOffset is invalid (NaN/Infinity). Using Quaternion.identity for this part of calculation.");
                    menuOffset = Quaternion.identity;
                }
                else if (menuOffset.x == 0 && menuOffset.y == 0 && menuOffset.z == 0 && menuOffset.w == 0)
                {
                    // An all-zero offset is treated as no offset, without a warning.
                    menuOffset = Quaternion.identity;
                }
                else
                {
                    menuOffset.Normalize();
                }

                // The offset multiplies on the right; quaternion products do not commute, so
                // swapping the operands changes the result.
                handRotation = rawHandRotation * menuOffset;
            }

            // This final check also covers frames where menuController is null and handRotation
            // keeps its last value.
            if (!IsQuaternionValid(handRotation))
            {
                Debug.LogError("HandleOffsets: Final this.handRotation is invalid (NaN/Infinity). Resetting to Quaternion.identity.");
                handRotation = Quaternion.identity;
            }
            else if (handRotation.x == 0 && handRotation.y == 0 && handRotation.z == 0 && handRotation.w == 0)
            {
                Debug.LogWarning("HandleOffsets: Final this.handRotation is a zero quaternion. Resetting to Quaternion.identity as zero quaternion is not a valid rotation.");
                handRotation = Quaternion.identity;
            }
            else
            {
                handRotation.Normalize(); // Ensure it's a valid unit quaternion
            }
            // Force is passed through with no offset applied.
            rawSquezeForce = LocationPointer.dataFromMatlab.localForce;
        }

        /// <summary>
        /// Derives all outputs from this frame's pose. For example rawRotation 0.5, romAngleOffset
        /// 0.2 and angleOffset 0.1 give 0.3 and then 0.2 before each wrap by GetSignedValueRad, and
        /// that centred value is then sign-flipped, clamped and mapped.
        /// </summary>
        private void SetValues()
        {
            // Euler angles are computed once and shared by the position and rotation readers;
            // Unity reports them in degrees from 0 to 360.
            Vector3 currentHandEulerAngles = handRotation.eulerAngles;
            rawPosition = GetRawPosition(handPosition, currentHandEulerAngles); 
            normalizedPosition = GetNormalizedPosition(rawPosition, maxPositionDistance);
            filteredPosition = GetFilteredPosition(normalizedPosition); //only added for now for future implementation of a filter and filterOrder attribute

            rawRotation = GetRawRotation(currentHandEulerAngles, deviceModeValue, jointTypeValue, selectedArmValue);
            romAngleRotation = Trigonometry.GetSignedValueRad(rawRotation - romAngleOffset);
            centeredRotation = Trigonometry.GetSignedValueRad(romAngleRotation - angleOffset);
            normalizedRotation = GetNormalizedRotation(centeredRotation, maxHalfAngle, IsRightRotationPositive());
            filteredRotation = GetFilteredRotation(normalizedRotation); //only added for now for future implementation of a filter and filterOrder attribute

            isForcePressed = GetForcePressed(rawSquezeForce, forceTreshold);
        }

        /// <summary>
        /// Decides whether centred rotations are negated before clamping. It returns false, keeping
        /// the sign, only in JointMode with a non-left arm for shoulder flexion/extension, shoulder
        /// abduction/adduction and elbow flexion/extension; every other case negates.
        /// </summary>
        private bool IsRightRotationPositive()
        {
            if (deviceModeValue != DeviceMode.JointMode)
                return true;

            if (selectedArmValue == SelectedArm.Left)
                return true;
            else
            {
                switch (jointTypeValue)
                {
                    case JointType.ShoulderFlexionExtension:
                    case JointType.ShoulderAbductionAdduction:
                    case JointType.ElbowFlexionExtension:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks two input axes by device mode: Vertical reads position x and y, Pad reads x and z,
        /// SupportSphere reads tilt angles in degrees. None and JointMode give zero silently; any
        /// other mode logs an error and gives zero.
        /// </summary>
        private Vector2 GetRawPosition(Vector3 currentHandPosition, Vector3 currentHandEulerAngles)
        {
            float rawPositionX = 0.0f;
            float rawPositionY = 0.0f;

            //applies device specific rules in deciding what to read from the hand positions and euler angles
            if (deviceModeValue is DeviceMode.VerticalBimanual or DeviceMode.VerticalUnimanual)
            {
                rawPositionX = currentHandPosition.x;
                rawPositionY = currentHandPosition.y;
            }
            else if (deviceModeValue is DeviceMode.PadBimanual or DeviceMode.PadUnimanual)
            {
                rawPositionX = currentHandPosition.x;
                rawPositionY = currentHandPosition.z;
            }
            else if (deviceModeValue == DeviceMode.SupportSphere)
            {
                // Since Euler z lies in 0..360, -z lies in -360..0; adding 360 below -180 brings
                // it into -180..180. For example z = 350 gives -350 and then 10, while z = 10
                // stays -10.
                rawPositionX = -currentHandEulerAngles.z;
                if (rawPositionX < -180)
                {
                    rawPositionX += 360;
                }
                rawPositionY = currentHandEulerAngles.x;
                // Same wrap for x: 350 becomes -10 and 20 stays 20, so small tilts either side of
                // level give small signed values.
                if (rawPositionY > 180)
                {
                    rawPositionY -= 360;
                }
            }
            else if (deviceModeValue is not (DeviceMode.None or DeviceMode.JointMode))
            {
                Debug.LogError($"DeviceMode {deviceModeValue} is not defined.");
            }
            Vector2 rawRotationPos = new(rawPositionX, rawPositionY);
            return rawRotationPos;
        }

        /// <summary>
        /// Each axis is clamped to plus or minus maxPosDistance before mapping, so inputs past the
        /// edge stick at the ends. With the default 0.5, an x of 0.8 becomes 0.5, the top of the
        /// -0.5..0.5 source range given to TranslateRange with target -1..1.
        /// </summary>
        private Vector2 GetNormalizedPosition(Vector2 rawHandPos, float maxPosDistance)
        {
            float positionX = rawHandPos.x;
            float positionY = rawHandPos.y;
            //applies limits on min and max rotation
            if (positionX > maxPosDistance)
            {
                positionX = maxPosDistance;
            }
            else if (positionX < -maxPosDistance)
            {
                positionX = -maxPosDistance;
            }

            if (positionY > maxPosDistance)
            {
                positionY = maxPosDistance;
            }
            else if (positionY < -maxPosDistance)
            {
                positionY = -maxPosDistance;
            }

            //normalizes position to move between 1 and -1
            float normalizedPositionX = EllevikMathf.TranslateRange(positionX, -maxPosDistance, maxPosDistance, -1f, 1f);
            float normalizedPositionY = EllevikMathf.TranslateRange(positionY, -maxPosDistance, maxPosDistance, -1f, 1f);

            return new (normalizedPositionX, normalizedPositionY);
        }

        /// <summary>
        /// Returns the position unchanged.
        /// </summary>
        private Vector2 GetFilteredPosition(Vector2 normPosition)
        {
            //implementation of a filtered signal
            return normPosition;
        }

        /// <summary>
        /// Gets the rotation of the hand from the input data, it can be the rotation coming from unity or matlab, depending on the given parameters.
        /// </summary>
        private float GetRawRotation(Vector3 currentHandEulerAngles, DeviceMode deviceMode, JointType jointType, SelectedArm selectedArm)
        {
            float newRotation = 0.0f;
            // Vertical modes use hand roll (Euler z) converted from degrees to radians, and
            // JointMode uses the joint angle; SupportSphere, Pad and None leave 0 without logging.
            if (deviceMode is DeviceMode.VerticalUnimanual or DeviceMode.VerticalBimanual)
            {
                newRotation = currentHandEulerAngles.z * Mathf.Deg2Rad;
            }
            else if (deviceMode == DeviceMode.JointMode)
            {
                newRotation = GetJointRotation(jointType, selectedArm);
            }
            else if (deviceMode is not (DeviceMode.SupportSphere or DeviceMode.PadBimanual or DeviceMode.PadUnimanual or DeviceMode.None))
            {
                Debug.LogError($"DeviceMode {deviceMode} is not defined.");
            }
            // Every result, including the zeros of modes without rotation, goes through
            // GetSignedValueRad.
            return (Trigonometry.GetSignedValueRad(newRotation));
        }

        /// <summary>
        /// Depending on the JointType given gets the current angle depicted and uses the offset from the choosen limit to correct possible angles.
        /// </summary>
        private float GetJointRotation(JointType jointType, SelectedArm selectedArm)
        {
            var data = LocationPointer.dataFromMatlab;
            // arm is 1 for the left arm and -1 for any other value, including SelectedArm.None, so
            // it flips each joint reading between sides.
            var arm = selectedArm == SelectedArm.Left ? 1 : -1;
            // Each case reads one device angle, applies the arm sign and a per-joint sign,
            // subtracts the arm's offset and wraps with FixAngleRad, then stores that joint's
            // torque and maxTorque. For the left shoulder, a flexion reading of 0.5 with offset
            // 1.6 gives FixAngleRad(-2.1), which is then negated.
            switch (jointType)
            {
                case JointType.ShoulderFlexionExtension:
                    var shoulderFlexionExtensionOffset = selectedArm == SelectedArm.Left ? _leftShoulderFlexionExtensionOffset : _rightShoulderFlexionExtensionOffset;
                    _jointAngle = Trigonometry.FixAngleRad(-arm * data.shoulderAngles.x - shoulderFlexionExtensionOffset);
                    if (selectedArm == SelectedArm.Left)
                        _jointAngle = -_jointAngle;
                    _jointTorque = data.shoulderTorques.x;
                    maxTorque = 20f;
                    break;

                case JointType.ShoulderAbductionAdduction:
                    var shoulderAbductionAdductionOffset = selectedArm == SelectedArm.Left ? _leftShoulderAbductionAdductionOffset : _rightShoulderAbductionAdductionOffset;

                    var phi = Trigonometry.FixAngleRad(data.shoulderAngles.y);
                    var theta = Trigonometry.FixAngleRad(data.shoulderAngles.z);
                    // Combines the two shoulder angles into one abduction angle; with theta = 0 it
                    // reduces to atan2(sin phi, cos phi), which is phi itself for phi in -pi..pi.
                    var abductionAngle = Mathf.Atan2(Mathf.Sin(phi), Mathf.Cos(phi) * Mathf.Cos(theta));

                    _jointAngle = Trigonometry.FixAngleRad(arm * abductionAngle - shoulderAbductionAdductionOffset);
                    if (selectedArm == SelectedArm.Left)
                        _jointAngle = -_jointAngle;
                    _jointTorque = data.shoulderTorques.y;
                    maxTorque = 20f;
                    break;

                case JointType.ShoulderInternalExternalRotation:
                    var shoulderInternalExternalRotationOffset = selectedArm == SelectedArm.Left ? _leftShouledrIinternalExternalRotationOffset : _rightShoulderInternalExternalRotationOffset;
                    _jointAngle = Trigonometry.FixAngleRad(arm * data.shoulderAngles.z - shoulderInternalExternalRotationOffset);
                    _jointTorque = data.shoulderTorques.z;
                    maxTorque = 15f;
                    break;

                case JointType.ElbowFlexionExtension:
                    var elbowFlexionExtensionOffset = selectedArm == SelectedArm.Left ? _leftElbowFlexionExtensionOffset : _rightElbowFlexionExtensionOffset;
                    _jointAngle = Trigonometry.FixAngleRad(-arm * data.elbowAngle - elbowFlexionExtensionOffset);
                    if (selectedArm == SelectedArm.Left)
                        _jointAngle = -_jointAngle;
                    _jointTorque = data.elbowTorque;
                    maxTorque = 10f;
                    break;

                case JointType.WristPronationSupination:
                    var wristPronationSupinationOffset = selectedArm == SelectedArm.Left ? _leftWristPronationSupinationOffset : _rightWristPronationSupinationOffset;
                    _jointAngle = Trigonometry.FixAngleRad(arm * data.wristAngles.x - wristPronationSupinationOffset);
                    _jointTorque = data.wristTorques.x;
                    maxTorque = 5f;
                    break;

                case JointType.WristUlnarRadialDeviation:
                    var wristUlnarRadialDeviationOffset = selectedArm == SelectedArm.Left ? _leftWristUlnarRadialDeviationOffset : _rightWristUlnarRadialDeviationOffset;
                    _jointAngle = Trigonometry.FixAngleRad(-arm * data.wristAngles.y - wristUlnarRadialDeviationOffset);
                    _jointTorque = data.wristTorques.y;
                    maxTorque = 5f;
                    break;

                case JointType.WristFlexionExtension:
                    var wristFlexionExtensionOffset= selectedArm == SelectedArm.Left ? _leftWristFlexionExtensionOffset : _rightWristFlexionExtensionOffset;
                    _jointAngle = Trigonometry.FixAngleRad(-arm * data.wristAngles.z - wristFlexionExtensionOffset);
                    _jointTorque = data.wristTorques.z;
                    maxTorque = 5;
                    break;

                // None leaves _jointAngle and maxTorque as they were, so the previous joint angle
                // is returned again.
                case JointType.None:
                    break;

                default:
                    Debug.LogError($"JointType {jointType} is not defined.");
                    break;
            }
            return _jointAngle;
        }

        /// <summary>
        /// Negates when requested, clamps to plus or minus maxHalfAng and maps to -1..1. With the
        /// default 45 degrees (about 0.785 rad), a centred 1.0 rad that is negated becomes -1.0 and
        /// is clamped to -0.785, the bottom of the range.
        /// </summary>
        private float GetNormalizedRotation(float centRotation, float maxHalfAng, bool isRightRotPositive)
        {
            // make the movement lefty
            if (isRightRotPositive)
            {
                centRotation = -centRotation;
            }

            //applies limits on min and max
            if (centRotation > maxHalfAng)
            {
                centRotation = maxHalfAng;
            }
            else if (centRotation < -maxHalfAng)
            {
                centRotation = -maxHalfAng;
            }

            //normalizes rotation to stay between 1 and -1
            return EllevikMathf.TranslateRange(centRotation, -maxHalfAng, maxHalfAng, -1f, 1f);
        }

        /// <summary>
        /// Returns the rotation unchanged.
        /// </summary>
        private float GetFilteredRotation(float normRotation)
        {
            //implementation of a filtered signal
            return normRotation;
        }

        /// <summary>
        /// Only the y component counts, and only in the negative direction: with threshold 1, y =
        /// -1.2 is pressed, y = -0.5 is not, and no positive y is.
        /// </summary>
        private bool GetForcePressed(Vector3 rawSqzForce, float tresh)
        {
            return rawSqzForce.y <= -tresh;
        }

        /// <summary>
        /// Captures the current raw pose as centre. The position offset is stored first, so it
        /// changes even when the rotation is rejected; an invalid or zero rotation stores identity,
        /// after which HandleOffsets passes rotation through unchanged.
        /// </summary>
        public void SetCenter()
        {
            if (LocationPointer.menuController == null)
            {
                Debug.LogError("SetCenter called but LocationPointer.menuController is null. Cannot set center offsets.");
                return;
            }

            LocationPointer.menuController.ROM2DOffset = LocationPointer.dataFromMatlab.handPosition;

            Quaternion currentMatlabRotation = LocationPointer.dataFromMatlab.handRotation;

            if (!IsQuaternionValid(currentMatlabRotation))
            {
                Debug.LogError("SetCenter: dataFromMatlab.handRotation is invalid (NaN/Infinity). Using Quaternion.identity for rotationOffset.");
                LocationPointer.menuController.rotationOffset = Quaternion.identity;
                return;
            }

            if (currentMatlabRotation.x == 0 && currentMatlabRotation.y == 0 && currentMatlabRotation.z == 0 && currentMatlabRotation.w == 0)
            {
                Debug.LogError("SetCenter: dataFromMatlab.handRotation is a zero quaternion. Inverse is undefined. Using Quaternion.identity for rotationOffset.");
                LocationPointer.menuController.rotationOffset = Quaternion.identity;
                return;
            }

            currentMatlabRotation.Normalize();

            // Storing the inverse makes rawRotation * rotationOffset equal identity for the pose
            // read now.
            LocationPointer.menuController.rotationOffset = Quaternion.Inverse(currentMatlabRotation);
        }

        /// <summary>
        /// Returns the rest angle for the current setup: one shared value outside JointMode, else
        /// the per-arm value for the joint; JointType.None and unknown joints log an error and
        /// return 0.
        /// </summary>
        public float GetZeroAngle()
        {
            if (deviceModeValue != DeviceMode.JointMode)
            {
                return _nonJointZeroAngle;
            }

            var isLeftSelected = selectedArmValue == SelectedArm.Left;
            switch (jointTypeValue)
            {
                case JointType.ShoulderFlexionExtension:
                    return isLeftSelected ? _leftShoulderFlexionExtensionZeroAngle : _rightShoulderFlexionExtensionZeroAngle;
                case JointType.ShoulderAbductionAdduction:
                    return isLeftSelected ? _leftShoulderAbductionAdductionZeroAngle : _rightShoulderAbductionAdductionZeroAngle;
                case JointType.ShoulderInternalExternalRotation:
                    return isLeftSelected ? _leftShoulderInternalExternalRotationZeroAngle : _rightShoulderInternalExternalRotationZeroAngle;
                case JointType.ElbowFlexionExtension:
                    return isLeftSelected ? _leftElbowFlexionExtensionZeroAngle : _rightElbowFlexionExtensionZeroAngle;
                case JointType.WristPronationSupination:
                    return isLeftSelected ? _leftWristPronationSupinationZeroAngle : _rightWristPronationSupinationZeroAngle;
                case JointType.WristUlnarRadialDeviation:
                    return isLeftSelected ? _leftWristUlnarRadialDeviationZeroAngle : _rightWristUlnarRadialDeviationZeroAngle;
                case JointType.WristFlexionExtension:
                    return isLeftSelected ? _leftWristFlexionExtensionZeroAngle : _rightWristFlexionExtensionZeroAngle;
                default:
                    Debug.LogError($"Value {jointTypeValue} is not defined.");
                    return 0f;
            }
        }

        /// <summary>
        /// Stores the screen value for GetPositionROM and turns it into the position half-range:
        /// Vertical and Pad divide by 3000, so 1500 gives the default 0.5; SupportSphere divides by
        /// 25, so 500 gives 20 degrees of tilt. None and JointMode keep the previous
        /// maxPositionDistance.
        /// </summary>
        public void UpdateMaxPositionDistance(float screenValue)
        {
            selectedRomSquare = screenValue;
            //positions depend on which device mode
            if (deviceModeValue is DeviceMode.VerticalUnimanual or DeviceMode.VerticalBimanual)
            {
                maxPositionDistance = screenValue / 3000;
            }
            else if (deviceModeValue is DeviceMode.PadUnimanual or DeviceMode.PadBimanual)
            {
                maxPositionDistance = screenValue / 3000;
            }
            else if (deviceModeValue == DeviceMode.SupportSphere)
            {
                maxPositionDistance = screenValue / 25;
            }
        }

        /// <summary>
        /// Takes the current rawRotation as the ROM zero, so while the pose holds the next
        /// SetValues subtracts to 0. romAngleRotation is zeroed now so readers see 0 before that
        /// frame, and the same value becomes the menu indicator offset.
        /// </summary>
        public void SetROMRotationCenter()
        {
            romAngleOffset = rawRotation;
            LocationPointer.handMovementScript.romAngleRotation = 0f;
            LocationPointer.menuController.ROMRotationMovementIndicatorOffset = rawRotation;
        }

        /// <summary>
        /// Re-centres ROM rotation and clears angleOffset so centeredRotation follows
        /// romAngleRotation, sets the menu's top handle offset to maxHalfAngle and raises
        /// changeRotationHandlePositions.
        /// </summary>
        public void SetCenterROMFromGameUI()
        {
            SetROMRotationCenter();
            LocationPointer.menuController.ROMRotationTopHandleOffset = maxHalfAngle;
            angleOffset = 0;
            changeRotationHandlePositions = true;
        }

        public float GetPositionROM()
        {
            return selectedRomSquare;
        }

        public float GetForceTreshhold()
        {
            return forceTreshold;
        }

        public float GetHorizontalRotation()
        {
            // Elbow flexion/extension is reported with the opposite sign for horizontal
            // indicators.
            if (jointTypeValue is JointType.ElbowFlexionExtension)
            {
                return -normalizedRotation;
            }
            return normalizedRotation;
        }

        //gets rotation useful for updating the moving indicator in game UI
        public float GetVerticalRotation()
        {
            // The "is A or B" pattern binds to jointTypeValue, so the sign flips for the left arm
            // on every joint except ulnar/radial deviation, and for the right arm on ulnar/radial
            // deviation or shoulder internal/external rotation.
            if ((selectedArmValue == SelectedArm.Left && jointTypeValue is not JointType.WristUlnarRadialDeviation) ||
                (selectedArmValue == SelectedArm.Right && jointTypeValue is JointType.WristUlnarRadialDeviation or JointType.ShoulderInternalExternalRotation))
            {
                return -normalizedRotation;
            }
            return normalizedRotation;
        }
    }
}
