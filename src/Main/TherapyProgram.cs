/*
 * Holds a therapy program: an identifier, a name, flags for random order and pausing, and an
 * ordered list of GameElement scenarios with the MovementSettings for its device mode. The string
 * constructor parses parallel comma-separated lists, where the n-th entry of each list belongs to
 * the n-th scenario. It also builds settings from the shared dataToMatlab state at the moment of
 * construction. The second constructor and Clone take values that are already parsed. The
 * As-String methods write the scenarios back out in the same positional comma-separated form, so
 * their outputs line up entry by entry.
 */
using System.Collections.Generic;
using System.Linq;
using Control.ROM;
using Games;
using UnityEngine;

namespace Main {
    public class TherapyProgram {
        public string id;
        public string tName;
        public string joints;
        public string galterioMode;
        public bool random;
        public bool pause;

        public List<GameElement> scenarios;
        public MovementSettings settings;

        /// <summary>
        /// scenarios, difficulties, time, second and joints must not be null, because each one is
        /// split on commas; random and pause count as true only when they are exactly "1".
        /// </summary>
        public TherapyProgram(string id, string tName, string scenarios, string difficulties, string time, string second, string joints, string galterioMode, string random, string pause) {
            this.id = id;
            this.tName = tName;
            this.scenarios = GetGameElementList(scenarios, difficulties, time, second, joints);
            // Settings is null when galterioMode is not "0" to "5", so callers must allow for that.
            settings = GetSettings(galterioMode);
            this.galterioMode = galterioMode;
            this.joints = joints;
            this.random = GetBool(random);
            this.pause = GetBool(pause);
        }

        /// <summary>
        /// scenarios is copied into a new list, so adding or removing entries on one program leaves
        /// the other's list unchanged; settings is kept as the same reference.
        /// </summary>
        public TherapyProgram(string id, string tName, string joints, string galterioMode, List<GameElement> scenarios, MovementSettings settings, bool random, bool pause) {
            this.id = id;
            this.tName = tName;
            this.joints = joints;
            this.galterioMode = galterioMode;
            this.scenarios = new List<GameElement>(scenarios);
            this.settings = settings;
            this.random = random;
            this.pause = pause;
        }

        List<GameElement> GetGameElementList(string scenarios, string difficulties, string time, string second, string joints) {
            List<GameElement> gameElements = new List<GameElement>();
            string[] scenarioArray = scenarios.Split(',');
            string[] difficultyArray = difficulties.Split(',');
            string[] timeArray = time.Split(',');
            string[] secondArray = second.Split(',');
            string[] jointArray = joints.Split(',');

            // Splitting an empty string yields one empty entry, so an empty scenario string gives
            // no elements whatever the other lists hold.
            if (scenarioArray.Length == 1 && string.IsNullOrEmpty(scenarioArray[0])) {
                return gameElements;
            }
            for (int i = 0; i < scenarioArray.Length; i++) {
                // Empty entries are skipped without shifting i, so the other lists stay matched by
                // position: scenarios "3,,7" with difficulties "2,4,6" pairs "3" with "2" and "7"
                // with "6".
                if (string.IsNullOrEmpty(scenarioArray[i])) {
                    continue;
                }
                string scenario = scenarioArray[i];
                // A missing or empty entry falls back to a default; with scenarios "3,7" and time
                // "10", the second element gets duration "5", and it gets difficulty "1", joint
                // "8" and second setting "-1" unless those lists supply values.
                string duration = (i < timeArray.Length && !string.IsNullOrEmpty(timeArray[i])) ? timeArray[i] : "5";
                string difficulty = (i < difficultyArray.Length && !string.IsNullOrEmpty(difficultyArray[i])) ? difficultyArray[i] : "1";
                string jointTypeStr = (i < jointArray.Length && !string.IsNullOrEmpty(jointArray[i])) ? jointArray[i] : "8";
                string secondSetting = (i < secondArray.Length && !string.IsNullOrEmpty(secondArray[i])) ? secondArray[i] : "-1";

                GameElement element = new GameElement(scenario, duration, difficulty, jointTypeStr, secondSetting) { };
                gameElements.Add(element);
            }
            return gameElements;
        }

        public MovementSettings GetSettings(string galterioMode) {
            // Device mode, arm and joint start from the current dataToMatlab values, and direction
            // starts as BothDirections; only the device mode is then replaced from galterioMode.
            MovementSettings settings = new MovementSettings(
                Control.LocationPointer.dataToMatlab.deviceMode,
                Control.LocationPointer.dataToMatlab.selectedArm,
                MovementDirection.BothDirections,
                Control.LocationPointer.dataToMatlab.jointOfInterest);
            // For example, "2" selects VerticalBimanual; any other text, including null or " 2",
            // logs an error and returns null.
            switch (galterioMode) {
                case "0":
                    settings.deviceModeValue = DeviceMode.PadBimanual;
                    break;
                case "1":
                    settings.deviceModeValue = DeviceMode.PadUnimanual;
                    break;
                case "2":
                    settings.deviceModeValue = DeviceMode.VerticalBimanual;
                    break;
                case "3":
                    settings.deviceModeValue = DeviceMode.VerticalUnimanual;
                    break;
                case "4":
                    settings.deviceModeValue = DeviceMode.SupportSphere;
                    break;
                case "5":
                    settings.deviceModeValue = DeviceMode.JointMode;
                    break;
                default:
                    Debug.LogError("galterioMode " + galterioMode + " was not defined.");
                    return null;
            }
            return settings;
        }

        bool GetBool(string input) {
            if (input == "1") {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes the same fields to the second constructor, so the clone gets its own scenario
        /// list but shares the settings object with this program.
        /// </summary>
        public TherapyProgram Clone() {
            return new TherapyProgram(this.id, this.tName, this.joints, this.galterioMode, this.scenarios, this.settings, this.random, this.pause);
        }

        /// <summary>
        /// Gets scenario IDs as comma-separated string
        /// </summary>
        public string GetScenariosAsString() {
            if (scenarios == null || !scenarios.Any()) return "";
            // Each scenario is written as the integer value of its enum, for example "3,7", and a
            // null or empty list gives "".
            return string.Join(",", scenarios.Select(s => ((int)s.scenario).ToString()));
        }

        /// <summary>
        /// Gets difficulties as comma-separated string
        /// </summary>
        public string GetDifficultiesAsString() {
            if (scenarios == null || !scenarios.Any()) return "";
            return string.Join(",", scenarios.Select(s => ((int)s.difficulty).ToString()));
        }

        /// <summary>
        /// Gets durations in minutes as comma-separated string
        /// </summary>
        public string GetTimesAsString() {
            if (scenarios == null || !scenarios.Any()) return "";
            // Duration is taken as seconds and written as minutes. 300 gives "5"; 150 gives "2.",
            // which GameElement reads back as two and a half minutes.
            return string.Join(",", scenarios.Select(s => {
                float minutes = s.duration / 60f;
                return (minutes % 1 == 0) ? ((int)minutes).ToString() : ((int)minutes).ToString() + ".";
            }));
        }

        /// <summary>
        /// Gets second settings as comma-separated string
        /// </summary>
        public string GetSecondarySettingsAsString() {
            if (scenarios == null || !scenarios.Any()) return "";
            return string.Join(",", scenarios.Select(s => s.secondSetting.ToString()));
        }

        /// <summary>
        /// Gets joint types as comma-separated string
        /// </summary>
        public string GetJointsAsString() {
            if (scenarios == null || !scenarios.Any()) return "";
            return string.Join(",", scenarios.Select(s => {
                // JointType.None is written as "8", the same text the parser substitutes for a
                // missing joint entry.
                if (s.jointType == JointType.None) return "8";
                return ((int)s.jointType).ToString();
            }));
        }
    }
}
