using UnityEngine;

using Main.Reporting;
using Games.BlockBreaker;
using Games.Memory;
using Games.SlidePuzzle;
using Games.Snowball;
using Games.WhackAMole;
using Games.Tilt_Table;
using Games.TicToc;
using Games.Garden;
using Games.Racer;
using Games.Labyrinth;
using Games.FruitPicker;
using Main;
using Games.Rocket;

namespace Control
{
    /// <summary>
    /// Used to enable indirect referencing of game objects
    /// through code, so that class-to-class links are not required. 
    /// This prevents the need to include long chains of preloaded
    /// objects solely to connect indirect scripts. 
    /// </summary>
    public static class LocationPointer
    {
        /// <summary>
        /// Every field starts as null and stays null until some script assigns it, so a caller must
        /// not read one before its owner has set it.
        /// </summary>
        public static DataFromMatlab dataFromMatlab;
        public static DataToMatlab dataToMatlab;
        public static HandMovementScript handMovementScript;
        public static LicenseController licenseController;
        public static DeviceStatus deviceStatus;
        public static MenuController menuController;
        public static BMButtonController bmButtonController;
        /// <summary>
        /// Each slot holds a single instance, and a new assignment replaces the previous reference
        /// for every reader.
        /// </summary>
        public static CurrentPatient currentPatient;
        public static CurrentReport currentReport;
        public static ClinicianOverview clinicianOverview;
        public static ScenarioLoader scenarioLoader;
        public static DatabaseConnection databaseConnection;
        public static ConnectionTimeoutHandler connectionTimeoutHandler;
        public static ResourceLoader resourceLoader;
        public static ScenarioInformation scenarioInformation;
        public static AssessmentInformation assessmentInformation;
        public static TherapyProgramList therapyProgramList;
        /// <summary>
        /// This is a separate slot from therapyProgramList, and each must be assigned on its own.
        /// </summary>
        public static TherapyProgram currentTherapyProgram;
    }
}
