/*
 * Sets up the tremor scene and draws its reference spiral. On start it switches the shared device
 * data to single-handed pad mode, wires the range-of-motion panel's exit and close callbacks, and
 * fills the reference LineRenderer with an Archimedean spiral whose radius grows to 7, the same
 * scale TremorMain applies to the cursor. OpenROM records the movement settings and shows a second
 * range-of-motion object, while ExitTremor tears the scene down.
 */
using UnityEngine;
using Control.Positioning;
using Control;
using Control.ROM;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Assessmnets.Tremor
{

    public class DrawReference : MonoBehaviour
    {
        [SerializeField]
        private TremorMain _tremorMain;

        [SerializeField]
        private LineRenderer referenceSpiral;

        [SerializeField]
        private RangeOfMotionSetter motionSetter;

        [SerializeField]
        private GameObject _setupImage;

        [SerializeField]
        private GameObject _romSet;

        private void Start()
        {
            LocationPointer.dataToMatlab.deviceMode = DeviceMode.PadUnimanual;
            // Called only after the mode is set, so it runs with PadUnimanual already in the
            // shared data.
            LocationPointer.handMovementScript.UpdateValues();

            motionSetter.SetupObject(
                new UnityAction(this.ExitTremor),
                new UnityAction(this.CloseROM)
            );

            this.DrawReferenceSpiral();
        }


        public void ExitTremor()
        {
            this._tremorMain.SetAudioListener(false);
            SceneManager.UnloadSceneAsync(SceneNames.Tremor);
            LocationPointer.menuController.EnableCamera(true);
        }

        public void CloseROM()
        {
            this.motionSetter.gameObject.SetActive(false);
        }

        private void DrawReferenceSpiral()
        {
            float intAxisA = 3;
            float axisA = 7;
            float centerX = 0;
            float centerY = 0;
            float startingAngle = 0;
            int pointIndex = 1;

            // The spiral makes three full turns: interval = 3 × 2π ≈ 18.85 rad, and progress = 7 /
            // 18.85 ≈ 0.371 is the radius gained per radian, so the last point lies at radius 7.
            float interval = intAxisA * 2 * Mathf.PI;
            float progress = axisA / interval;

            float deltaD = 0.03f;

            this.referenceSpiral.SetPosition(0, new Vector2(centerX, centerY));
            // The first angle is the one whose radius equals the 0.03 step (0.03 / 0.371 ≈ 0.081
            // rad); index 0 already holds the center point.
            float angle = deltaD / progress;
            while (angle <= interval)
            {
                float increment = progress * angle;
                float currentAngle = angle + startingAngle;

                float x = centerX + Mathf.Cos(currentAngle) * increment;
                float y = centerY + Mathf.Sin(currentAngle) * increment;

                this.referenceSpiral.SetPosition(pointIndex, new Vector2(x, y));
                // Dividing the step by the current radius keeps consecutive points about 0.03
                // units apart along the curve, so inner turns take larger angle steps than outer
                // ones.
                angle += deltaD / increment;
                pointIndex++;
            }
        }

        public void OpenROM()
        {
            this._setupImage.SetActive(false);
            // Movement runs in both directions with no joint, and the arm is whichever one is
            // already selected in the shared data.
            MovementSettings movementSettings = new MovementSettings(DeviceMode.PadUnimanual, LocationPointer.dataToMatlab.selectedArm, MovementDirection.BothDirections, JointType.None);

            LocationPointer.dataToMatlab.SetMovement(movementSettings);

            this._romSet.GetComponent<RangeOfMotionSetter>().SetupObject(
                new UnityAction(this.ExitTremor),
                new UnityAction(this.CloseROM)
            );
            this._romSet.SetActive(true);
        }
    }
}
