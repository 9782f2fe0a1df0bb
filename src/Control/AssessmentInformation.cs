/*
 * Holds the fixed catalogue of assessments and maps each one to its scene name, localization key,
 * device mode, icon and asset key. The lookups are static, except the icon lookup, which needs the
 * icon array assigned in the inspector and is reached through the instance that Awake registers.
 * GetAssessments decides which assessments are offered. The other methods translate one enum value
 * at a time through parallel switch statements. Adding an assessment means adding a case to each
 * switch and, for icons, extending the inspector array in the same order.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Control
{
    public class AssessmentInformation : MonoBehaviour
    {
        /// <summary>
        /// Publishes this component through LocationPointer so callers can reach the icon array
        /// without a scene search; GetAssessmentIcon is the only member here that depends on this
        /// registration.
        /// </summary>
        private void Awake()
        {
            LocationPointer.assessmentInformation = this;
        }

        /// <summary>
        /// Returns a new list on each call, so callers may modify it freely. Its order is the
        /// display order, and it matches the index order used by GetAssessmentIcon.
        /// </summary>
        public static System.Collections.Generic.List<Assessments> GetAssessments()
        {
            var assessments = new System.Collections.Generic.List<Assessments>
            {
                Assessments.Reaching,
                Assessments.Tremor,
                Assessments.ROM_Elbow_Flexion_Extension,
                Assessments.ROM_Shoulder_Flexion_Extension,
                Assessments.Rapid_Baseline,
                Assessments.Precision_And_Motor_Control,
                Assessments.Bimanual_Synergy,
                Assessments.Functional_Speed_And_Reaction,
                Assessments.Stability_Assisted,
                Assessments.Stability_Unassisted,
            };

            // In offline mode the list is filtered against allowedOfflineAssessments; RemoveAll
            // keeps the survivors in their original order. Both arrays currently hold the same ten
            // values, so every entry is kept.
            if (Main.DBManager.IsOfflineModeActive)
            {
                // Only allow assessments provided offline
                assessments.RemoveAll(a => System.Array.IndexOf(allowedOfflineAssessments, a) == -1);
            }

            // Online, every assessment in the list is returned unfiltered.
            return assessments;
        }
        /// <summary>
        /// Membership here is the only thing that lets an assessment appear while offline; removing
        /// a value hides it from GetAssessments in offline mode without affecting online mode.
        /// </summary>
        [System.NonSerialized]
        public static readonly Assessments[] allowedOfflineAssessments = new Assessments[]
        {
            Assessments.Reaching,
            Assessments.Tremor,
            Assessments.ROM_Elbow_Flexion_Extension,
            Assessments.ROM_Shoulder_Flexion_Extension,
            Assessments.Rapid_Baseline,
            Assessments.Precision_And_Motor_Control,
            Assessments.Bimanual_Synergy,
            Assessments.Functional_Speed_And_Reaction,
            Assessments.Stability_Assisted,
            Assessments.Stability_Unassisted,
        };


        /// <summary>
        /// Maps an assessment to the scene name constant the caller loads for it.
        /// </summary>
        public static string GetScene(Assessments assessment)
        {
            switch (assessment)
            {
                case Assessments.Reaching: return SceneNames.Reaching;
                case Assessments.Tremor: return SceneNames.Tremor;
                case Assessments.ROM_Elbow_Flexion_Extension: return SceneNames.ElbowRom;
                case Assessments.ROM_Shoulder_Flexion_Extension: return SceneNames.ShoulderRomFlexionExtension;
                case Assessments.Rapid_Baseline: return SceneNames.RapidBaseline;
                case Assessments.Precision_And_Motor_Control: return SceneNames.PrecisionAndMotorControl;
                case Assessments.Bimanual_Synergy: return SceneNames.BimanualSynergy;
                case Assessments.Functional_Speed_And_Reaction: return SceneNames.FunctionalSpeedAndReaction;
                case Assessments.Stability_Assisted: return SceneNames.StabilityAssisted;
                case Assessments.Stability_Unassisted: return SceneNames.StabilityUnassisted;
                // Values without a case log an error and return the literal "UNKNOWN" instead of
                // throwing, so the caller receives a scene name that none of the SceneNames
                // constants match.
                default: Debug.LogError("Assessmnet was " + assessment + "."); return "UNKNOWN";
            }
        }

        /// <summary>
        /// Resolves the display name by using GetName's key against the string table for the active
        /// locale. It falls back to the raw key when the lookup fails, so the UI shows something
        /// instead of failing.
        /// </summary>
        public static string GetLocalizedAssessmentName(Assessments assessment)
        {
            var stringDatabase = LocalizationSettings.StringDatabase;
            var table = stringDatabase.GetTable("GalterioLanguagesTable");
            // The key is computed before the table check so both failure branches can return it.
            // For example, Tremor gives "Assessment_Tremor", which is returned as-is if the entry
            // or the table is missing.
            string key = GetName(assessment);
            if (table != null)
            {
                var entry = table.GetEntry(key);
                if (entry != null)
                {
                    return entry.GetLocalizedString();
                }
                else
                {
                    Debug.LogError($"Localization entry for scenario key '{key}' not found in GalterioLanguagesTable.");
                    // A missing entry returns the untranslated key, which makes the gap visible on
                    // screen as well as in the log.
                    return key;
                }
            }
            else
            {
                Debug.LogError("String table 'GalterioLanguagesTable' was null when trying to localize scenario name.");
                // The same key fallback applies when the whole table is unavailable.
                return key;
            }
        }

        /// <summary>
        /// These keys must match entries in GalterioLanguagesTable.
        /// </summary>
        private static string GetName(Assessments assessment)
        {
            // Each key must have an entry in the table used by GetLocalizedAssessmentName;
            // otherwise that method falls back to showing the key itself.
            switch (assessment)
            {
                case Assessments.Reaching: return "Assessment_Reaching";
                case Assessments.Tremor: return "Assessment_Tremor";
                case Assessments.ROM_Elbow_Flexion_Extension: return "Assessment_ROM_Elbow_Flexion_Extension";
                case Assessments.ROM_Shoulder_Flexion_Extension: return "Assessment_ROM_Shoulder_Flexion_Extension";
                case Assessments.Rapid_Baseline: return "Assessment_Rapid_Baseline";
                case Assessments.Precision_And_Motor_Control: return "Assessment_Precision_And_Motor_Control";
                case Assessments.Bimanual_Synergy: return "Assessment_Bimanual_Synergy";
                case Assessments.Functional_Speed_And_Reaction: return "Assessment_Functional_Speed_And_Reaction";
                case Assessments.Stability_Assisted: return "Assessment_Stability_Assisted";
                case Assessments.Stability_Unassisted: return "Assessment_Stability_Unassisted";
                // Unmapped values log an error and yield "UNKNOWN", which
                // GetLocalizedAssessmentName then looks up like any other key.
                default: Debug.LogError("Assessmnet was " + assessment + "."); return "UNKNOWN";

            }
        }

        /// <summary>
        /// Translates a device mode into its localized label by looking up a fixed key per mode in
        /// the same string table. Unlike GetLocalizedAssessmentName, it does not check the table or
        /// entry for null before reading the string.
        /// </summary>
        public static string GetLocalizedGalterioModeText(DeviceMode deviceMode)
        {
            var stringDatabase = LocalizationSettings.StringDatabase;
            StringTable table = stringDatabase.GetTable("GalterioLanguagesTable");
            string deviceModeString;
            switch (deviceMode)
            {
                case DeviceMode.PadBimanual:
                    deviceModeString = table.GetEntry("Galterio_Mode_Bimanual_Pad").GetLocalizedString();
                    break;
                case DeviceMode.PadUnimanual:
                    deviceModeString = table.GetEntry("Galterio_Mode_Unimanual_Pad").GetLocalizedString();
                    break;
                case DeviceMode.VerticalBimanual:
                    deviceModeString = table.GetEntry("Galterio_Mode_Bimanual_Vertical").GetLocalizedString();
                    break;
                case DeviceMode.VerticalUnimanual:
                    deviceModeString = table.GetEntry("Galterio_Mode_Unimanual_Vertical").GetLocalizedString();
                    break;
                case DeviceMode.SupportSphere:
                    deviceModeString = table.GetEntry("Galterio_Mode_Support_Sphere").GetLocalizedString();
                    break;
                case DeviceMode.JointMode:
                    deviceModeString = table.GetEntry("Galterio_Mode_Isolated_Joint").GetLocalizedString();
                    break;
                case DeviceMode.MixedMode:
                    deviceModeString = table.GetEntry("Galterio_Mode_Mixed").GetLocalizedString();
                    break;
                // Modes without a key, such as None, skip the table and return "UNKNOWN"
                // untranslated.
                default:
                    deviceModeString = "UNKNOWN";
                    break;
            }

            return deviceModeString;
        }
        /// <summary>
        /// Gives the hardware configuration each assessment runs in. Several assessments share a
        /// mode: both ROM assessments use JointMode, and both stability assessments use
        /// SupportSphere. Values without a case return None.
        /// </summary>
        public static DeviceMode GetDeviceMode(Assessments assessment)
        {
            switch (assessment)
            {
                case Assessments.Reaching: return DeviceMode.MixedMode;
                case Assessments.Tremor: return DeviceMode.PadUnimanual;
                case Assessments.ROM_Elbow_Flexion_Extension: return DeviceMode.JointMode;
                case Assessments.ROM_Shoulder_Flexion_Extension: return DeviceMode.JointMode;
                case Assessments.Rapid_Baseline: return DeviceMode.PadBimanual;
                case Assessments.Precision_And_Motor_Control: return DeviceMode.PadUnimanual;
                case Assessments.Bimanual_Synergy: return DeviceMode.VerticalBimanual;
                case Assessments.Functional_Speed_And_Reaction: return DeviceMode.VerticalUnimanual;
                case Assessments.Stability_Assisted: return DeviceMode.SupportSphere;
                case Assessments.Stability_Unassisted: return DeviceMode.SupportSphere;
                default: return DeviceMode.None;
            }
        }

        /// <summary>
        /// Icons are read by position, so index 0 must be Reaching, index 1 Tremor, and so on in
        /// GetAssessments order. Entries 8 and 9 may be left out.
        /// </summary>
        [SerializeField]
        private Texture[] _assessmentIcons;
        /// <summary>
        /// The first eight cases index the array directly and require at least eight elements. The
        /// two stability cases check the length first and return null when the array is shorter.
        /// For example, with a nine-element array, Stability_Assisted gets element 8 and
        /// Stability_Unassisted gets null.
        /// </summary>
        public Texture GetAssessmentIcon(Assessments assessment)
        {
            switch (assessment)
            {
                case Assessments.Reaching: return _assessmentIcons[0];
                case Assessments.Tremor: return _assessmentIcons[1];
                case Assessments.ROM_Elbow_Flexion_Extension: return _assessmentIcons[2];
                case Assessments.ROM_Shoulder_Flexion_Extension: return _assessmentIcons[3];
                case Assessments.Rapid_Baseline: return _assessmentIcons[4];
                case Assessments.Precision_And_Motor_Control: return _assessmentIcons[5];
                case Assessments.Bimanual_Synergy: return _assessmentIcons[6];
                case Assessments.Functional_Speed_And_Reaction: return _assessmentIcons[7];
                case Assessments.Stability_Assisted: 
                    return _assessmentIcons.Length > 8 ? _assessmentIcons[8] : null;
                case Assessments.Stability_Unassisted: 
                    return _assessmentIcons.Length > 9 ? _assessmentIcons[9] : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Supplies the key used for an assessment's description assets. It is separate from
        /// GetName because these keys have no prefix and, for the two ROM assessments, differ from
        /// the enum names.
        /// </summary>
        public static string GetAssetKey(Assessments assessment)
        {
            switch (assessment)
            {
                case Assessments.Reaching: return "Reaching";
                case Assessments.Tremor: return "Tremor";
                // The key shortens the enum name, so description assets for elbow ROM must use
                // "ROM_Elbow", not the full enum name.
                case Assessments.ROM_Elbow_Flexion_Extension: return "ROM_Elbow";
                case Assessments.ROM_Shoulder_Flexion_Extension: return "ROM_Shoulder_FlexionExtension"; 
                case Assessments.Rapid_Baseline: return "Rapid_Baseline";
                case Assessments.Precision_And_Motor_Control: return "Precision_And_Motor_Control";
                case Assessments.Bimanual_Synergy: return "Bimanual_Synergy";
                case Assessments.Functional_Speed_And_Reaction: return "Functional_Speed_And_Reaction";
                case Assessments.Stability_Assisted: return "Stability_Assisted";
                case Assessments.Stability_Unassisted: return "Stability_Unassisted";
                // Unlike the other lookups, this one returns null for an unmapped value, so
                // callers must handle a null key.
                default: Debug.LogError($"Assessment {assessment} is not defined for descriptions."); return null;
            }
        }
    }

}
