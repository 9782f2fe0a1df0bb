/*
 * Bundles an assessment with the device mode looked up for it and the movement settings built for
 * that mode.
 */
using UnityEngine;
using Control;
using Control.ROM;

namespace Main
{
    public class AssessmentSetupData
    {
        public Assessments assessment;
        public DeviceMode galterioMode;
        public MovementSettings settings;

        public AssessmentSetupData(Assessments assessment)
        {
            galterioMode = AssessmentInformation.GetDeviceMode(assessment);
            this.assessment = assessment;
            settings = GetSettings(galterioMode);
        }

        private MovementSettings GetSettings(DeviceMode galterioMode)
        {
            // Device mode, arm and joint come from the shared LocationPointer.dataToMatlab, and
            // the direction is always both directions. deviceModeValue is then set to the mode
            // looked up for this assessment.
            MovementSettings movementSettings = new MovementSettings(LocationPointer.dataToMatlab.deviceMode, LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, LocationPointer.dataToMatlab.jointOfInterest);
            movementSettings.deviceModeValue = galterioMode;
            return movementSettings;
        }
    }
}
