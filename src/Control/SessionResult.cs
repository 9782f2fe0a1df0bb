/*
 * Holds one session result as plain fields. It can be created with defaults, parsed from a
 * pipe-separated record, or filled from explicit values. GetForm builds the upload form, where
 * force and range of motion are scaled to integers. The parsing constructor reverses that scaling,
 * and the reversal depends on the device mode.
 */
using System;

namespace Control
{
    public class SessionResult
    {
        /// <summary>
        /// id and dateTime start empty; only the parsing constructor sets id, and the value
        /// constructor does not set it.
        /// </summary>
        public string id = "";
        public string patientID;
        public string clinicianID;
        public string institution_id;
        public int scenario;
        public string dateTime = "";

        public int difficulty;
        public int level;
        public int elapsedTime;
        public int setTime;
        public int score;
        public int deviceMode;
        public int jointMode;
        public int arm;
        public float force;
        public float romX;
        public float romY;
        public int second_setting;

        /// <summary>
        /// IDs default to the string "0" and all numbers to zero; institution_id stays null.
        /// </summary>
        public SessionResult()
        {
            patientID = "0";
            clinicianID = "0";
            this.scenario = 0;
            this.difficulty = 0;
            this.level = 0;
            this.elapsedTime = 0;
            this.setTime = 0;
            this.score = 0;
            this.deviceMode = 0;
            this.jointMode = 0;
            this.arm = 0;
            this.force = 0;
            this.romX = 0f;
            this.romY = 0f;
            this.second_setting = 0;
        }

        /// <summary>
        /// Expects at least 17 fields in the fixed order id, patient, clinician, scenario, date,
        /// difficulty, elapsed time, set time, score, device mode, joint mode, arm, force, rom x,
        /// rom y, institution, second setting. level is not read and keeps its default of 0.
        /// </summary>
        public SessionResult(string data)
        {
            // Split does not trim, so a field with spaces fails int.Parse; a missing field throws
            // IndexOutOfRangeException.
            string[] values = data.Split('|');
            id = values[0];
            this.patientID = values[1];
            this.clinicianID = values[2];
            this.scenario = int.Parse(values[3]);
            this.dateTime = values[4];
            this.difficulty = int.Parse(values[5]);
            this.elapsedTime = int.Parse(values[6]);
            this.setTime = int.Parse(values[7]);
            this.score = int.Parse(values[8]);
            this.deviceMode = int.Parse(values[9]);
            this.jointMode = int.Parse(values[10]);
            this.arm = int.Parse(values[11]);
            // Reverses the scaling done when uploading; for example, "125" becomes 12.5.
            this.force = ForceTofloat(values[12]);
            // deviceMode is assigned above before this line, because the ROM scaling depends on
            // it.
            this.romX = RomToFloat(values[13], (DeviceMode)deviceMode);
            this.romY = RomToFloat(values[14], (DeviceMode)deviceMode);
            this.institution_id = values[15];
            this.second_setting = int.Parse(values[16]);
        }

        /// <summary>
        /// institution_id is the second parameter but is assigned near the end; the order of
        /// assignments does not matter here.
        /// </summary>
        public SessionResult(string patientID, string institution_id, string clinicianID, string dateTime, int scenario, int difficulty, int level, int elapsedTime, int setTime, int score, int deviceMode, int jointMode, int arm, float force, float romX, float romY, int second_setting)
        {
            this.patientID = patientID;
            this.clinicianID = clinicianID;
            this.dateTime = dateTime;
            this.scenario = scenario;
            this.difficulty = difficulty;
            this.level = level;
            this.elapsedTime = elapsedTime;
            this.setTime = setTime;
            this.score = score;
            this.deviceMode = deviceMode;
            this.jointMode = jointMode;
            this.arm = arm;
            this.force = force;
            this.romX = romX;
            this.romY = romY;
            this.institution_id = institution_id;
            this.second_setting = second_setting;
        }

        /// <summary>
        /// Builds the form for upload. id and level are not included, and the numbers are sent as
        /// text, with force and ROM first converted to scaled integers.
        /// </summary>
        public UnityEngine.WWWForm GetForm()
        {
            UnityEngine.WWWForm form = new UnityEngine.WWWForm();

            form.AddField("patient_id", patientID);
            form.AddField("clinician_id", clinicianID);
            form.AddField("institution_id", institution_id);
            form.AddField("date_time", dateTime);
            form.AddField("scenario_id", scenario.ToString());
            form.AddField("difficulty", difficulty.ToString());
            form.AddField("time_played", elapsedTime.ToString());
            form.AddField("set_time", setTime.ToString());
            form.AddField("score", score.ToString());
            form.AddField("device_mode", deviceMode.ToString());
            form.AddField("joint_mode", jointMode.ToString());
            form.AddField("arm", arm.ToString());
            // One decimal place of force survives; see ForceToInt.
            form.AddField("force", ForceToInt(force).ToString());
            form.AddField("rom_x", RomToInt(romX).ToString());
            form.AddField("rom_y", RomToInt(romY).ToString());
            // Uses the int overload of AddField instead of converting to a string first.
            form.AddField("second_setting", second_setting); 
            return form;
        }

        /// <summary>
        /// Scales by 10 and truncates toward zero; for example, 12.57 becomes 125 and -0.05 becomes
        /// 0.
        /// </summary>
        private int ForceToInt(float force)
        {
            return (Int32)(force * 10);
        }

        /// <summary>
        /// In JointMode the value is multiplied by 57.29578 and then by 100 before truncation; for
        /// example, 0.5 becomes 2864. In other modes it is truncated as it is, so 3.9 becomes 3.
        /// </summary>
        private int RomToInt(float rom)
        {
            if (deviceMode == (int)DeviceMode.JointMode)
                return (Int32)(rom * 57.29578f * 100);
            return (Int32)rom;
        }

        /// <summary>
        /// Uses the current culture's number format, so a decimal separator that differs from the
        /// culture's fails to parse.
        /// </summary>
        private float ForceTofloat(string force)
        {
            return float.Parse(force) / 10;
        }

        /// <summary>
        /// JointMode values are divided by 100, and other modes are used as they are; the parsed
        /// string may contain a fraction.
        /// </summary>
        private float RomToFloat(string rom, DeviceMode deviceMode)
        {
            if (deviceMode == DeviceMode.JointMode)
                return float.Parse(rom) / 100f;
            return float.Parse(rom);
        }
    }
}
