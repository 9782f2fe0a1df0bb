/*
 * Carries the four movement choices (device mode, arm, direction and joint type) as one object
 * passed to SetMovement; the only constructor sets all four, so the None defaults are always
 * replaced.
 */
namespace Control.ROM
{
    public class MovementSettings
    {
        public SelectedArm selectedArmValue;

        public DeviceMode deviceModeValue = DeviceMode.None;

        public MovementDirection movementDirectionValue = MovementDirection.None;

        public JointType jointTypeValue = JointType.None;


        /// <summary>
        /// Constructor for movement settings
        /// </summary>
        public MovementSettings(DeviceMode deviceMode, SelectedArm selectedArm, MovementDirection movementDirection, JointType jointType)
        {
            this.deviceModeValue = deviceMode;
            this.selectedArmValue = selectedArm;
            this.movementDirectionValue = movementDirection;

            this.jointTypeValue = jointType;
        }
    }
}
