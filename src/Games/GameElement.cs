/*
 * Describes one therapy game entry: the scenario, a duration in seconds, a difficulty, a joint
 * type and a second integer setting. It can be built from typed values or from strings. Each
 * string field is parsed on its own. A missing or unparsable field falls back to a default and
 * logs a message, and the other fields are still filled.
 */
using UnityEngine;

namespace Games
{
    // Below is Therapy specific
    public class GameElement {
        public TherapyScenarios scenario;
        public int      duration;
        public JointType jointType = JointType.None;
        public Difficulty difficulty = Difficulty.Medium;
        /// <summary>
        /// -1 is kept when no valid second setting is given.
        /// </summary>
        public int       secondSetting = -1;

        public GameElement (TherapyScenarios scenario, int duration, Difficulty difficulty, JointType jointType, int second) {
            this.scenario = scenario;
            this.duration = duration;
            this.difficulty = difficulty;
            this.jointType = jointType;
            this.secondSetting = second;
        }

        public GameElement (string scenarioStr, string durationStr, string difficultyStr, string jointTypeStr, string secondStr) {
            if (string.IsNullOrEmpty(scenarioStr))
            {
                Debug.LogError("GameElement Constructor: scenarioStr is null or empty. Cannot create valid GameElement.");
                this.scenario = TherapyScenarios.None;
            }
            else if (int.TryParse(scenarioStr, out int scenarioInt))
                this.scenario = (TherapyScenarios)scenarioInt;
            else
            {
                Debug.LogError($"GameElement Constructor: Could not parse scenarioStr '{scenarioStr}' to int.");
                this.scenario = TherapyScenarios.None;
            }
            // The duration text is read as minutes, with a dot meaning an extra half minute (see
            // GetDuration).
            duration = GetDuration(durationStr);
            
            // get DIFFICULTY and JointType
            if (string.IsNullOrEmpty(difficultyStr) || !int.TryParse(difficultyStr, out int tempDifficulty))
            {
                // This TryParse only checks that the text is a number; GetDifficulty maps the
                // string itself. So a number outside 0–2, such as "5", passes here and still ends
                // up Medium through the switch default.
                Debug.LogWarning($"GameElement Constructor: difficultyStr '{difficultyStr}' is null, empty, or invalid. Defaulting to Medium.");
                this.difficulty = Difficulty.Medium; 
            }
            else 
                difficulty  = GetDifficulty(difficultyStr);

            // A number that JointConverter does not list, such as "7", passes this check and is
            // logged as undefined there, giving None.
            if (string.IsNullOrEmpty(jointTypeStr) || !int.TryParse(jointTypeStr, out int tempJT)) // Attempt parse to check validity before calling JointConverter
            {
                Debug.LogWarning($"GameElement Constructor: jointTypeStr '{jointTypeStr}' is null, empty, or invalid. Defaulting to None.");
                this.jointType = JointType.None;
            }
            else 
                jointType   = JointConverter(jointTypeStr);

            // Second setting 
            if (string.IsNullOrEmpty(secondStr) || !int.TryParse(secondStr, out int tempSS))
            {
                // On success the parsed integer is stored as is, negatives included.
                Debug.LogWarning($"GameElement Constructor: secondStr '{secondStr}' is null, empty, or invalid. Defaulting to -1.");
                this.secondSetting = -1;
            }
            else
                secondSetting = tempSS;   
        }

        /// <summary>
        /// Turns minutes into seconds. A dot adds 30 seconds, and only the text before the first
        /// dot is read as whole minutes. So "2.5" gives 30 + 2 × 60 = 150, "3" gives 180, ".5"
        /// gives 30, and "2.0" also gives 150. Text that fails to parse as minutes contributes
        /// nothing and logs a warning.
        /// </summary>
        private int GetDuration (string durationString) {
            int duration = 0;
            if (string.IsNullOrEmpty(durationString))
            {
                Debug.LogWarning("GameElement.GetDuration: Received null or empty duration string. Defaulting to 0 seconds.");
                return duration; // Return default 0
            }

            string currentDurationPart = durationString;

            if (currentDurationPart.Contains('.'))
            {
                duration += 30;
                currentDurationPart = currentDurationPart.Split('.')[0];
            }
            
            if (!string.IsNullOrEmpty(currentDurationPart))
            {
                if (int.TryParse(currentDurationPart, out int minute))
                {
                    duration += minute * 60;
                }
                else
                {
                    Debug.LogWarning($"GameElement.GetDuration: Could not parse '{currentDurationPart}' to an integer for minutes. Original duration string: '{durationString}'. Defaulting partial/total duration.");
                }
            }
            else if (duration != (durationString.Contains('.') ? 30 : 0) )
            {
                Debug.LogWarning($"GameElement.GetDuration: Processed duration string is empty. Original: '{durationString}'. Defaulting to current result which might be 0.");
            }

            return duration;
        }

        /// <summary>
        /// Only the exact strings "0", "1" and "2" map to Easy, Medium and Hard. Anything else
        /// gives Medium, the same as the constructor's fallback.
        /// </summary>
        private Difficulty GetDifficulty (string tempDifficulty) {

            switch(tempDifficulty)
            {
                case "0":
                return Difficulty.Easy;
                case "1":
                return Difficulty.Medium;
                case "2":
                return Difficulty.Hard;
                
                default:
                return Difficulty.Medium;
            }
        }

        /// <summary>
        /// "-1" and "8" both mean no joint. Any other unlisted string is logged as an error and
        /// also gives None.
        /// </summary>
        private JointType JointConverter(string jointType)
        {
            switch (jointType)
            {
                case "0":
                    return JointType.ShoulderFlexionExtension;
                case "1":
                    return JointType.ShoulderAbductionAdduction;
                case "2":
                    return JointType.ShoulderInternalExternalRotation;
                case "3":
                    return JointType.ElbowFlexionExtension;
                case "4":
                    return JointType.WristPronationSupination;
                case "5":
                    return JointType.WristUlnarRadialDeviation;
                case "6":
                    return JointType.WristFlexionExtension;
                case "-1":
                case "8":
                    return JointType.None;
                default:
                    Debug.LogError($"Joint {jointType} is not defined.");
                    return JointType.None;
            }
        }
    }
}
