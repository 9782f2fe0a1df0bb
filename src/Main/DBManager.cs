using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Main
{
    public static class DBManager
    {
        public enum AppLicenseStatus
        {
            Unchecked,          // Default state - Check not performed yet
            Checking,           // Check in progress
            Valid,              // License OK
            Valid_NearingExpiry,// License OK, but expiring soon
            Invalid_Expired,    // License Expired
            Invalid_FullyExpired, // License fully expired
            Error_NoConnection, // Cannot check license - No connection
            Error_LicenseCheckFailed, // Cannot check license - Server error / API issue
            Error_DeviceNotFound // Cannot check license - Device MAC not found in DB
        }

        public enum AppVersionStatus
        {
            Unchecked,          // Default state
            Checking,           // Check in progress
            UpToDate,           // Device version matches or is newer than latest online
            UpdateAvailable,    // Device version is older than latest online
            Error_VersionCheckFailed, // Cannot check version
        }

        public static string username;
        public static string clinicianID;
        public static string name;
        public static string surname;
        public static string institutionID;
        public static string institution;

        // --- ONLINE STATUS DATA ---

        public static string MacAddressForPopup;
        public static bool IsOfflineModeActive { get; set; } = false;
        public static bool HasInternetConnection { get; set; } = true; // General internet check
        public static bool isServiceRequested { get; set; } = false;

        public static AppLicenseStatus CurrentLicenseStatus { get; set; } = AppLicenseStatus.Unchecked;
        public static AppVersionStatus CurrentVersionStatus { get; set; } = AppVersionStatus.Unchecked;

        public static string DeviceVersionFromDB { get; set; }
        public static string LatestVersionOnline { get; set; }
        public static string DownloadLink { get; set; }
        
        public static string DeviceMacAddress;

        public static string AppCurrentVersion = Application.version;

        public static Institution completeInstitutionData;
        // --- END ONLINE STATUS DATA ---

        public static bool loggedIn
        {
            get
            {
                return username != null;
            }
        }

        // Helper method to clear data on logout
        public static void LogOut()
        {
            username = null;
            clinicianID = null;
            name = null;
            surname = null;
            institutionID = null;
            institution = null;
            isServiceRequested = false;

            // Reset online status
            CurrentLicenseStatus = AppLicenseStatus.Unchecked;
            CurrentVersionStatus = AppVersionStatus.Unchecked;
            DeviceVersionFromDB = null;
            LatestVersionOnline = null;
            DownloadLink = null;
        }
    }

    public class Patient
    {
        public string id;
        public string name;
        public string surname;
        public string date;
        public string gender;
        public string height;
        public string injury;
        public string arm;
        public string notes;

        public Patient(string id, string name, string surname, string date, string gender, string height, string injury, string arm, string notes)
        {
            this.id = id;
            this.name = name;
            this.surname = surname;
            this.date = date;
            this.gender = gender;
            this.height = height;
            this.injury = injury;
            this.arm = arm;
            this.notes = notes;
        }
    }

    public class Report
    {
        public string name;
        public string type;
        public int galterioMode;
        public List<string> entryDate;
        public List<int> difficulty;
        public List<int> score;

        public Report(string name, string type, int galterioMode, List<string> entryDate, List<int> difficulty, List<int> score)
        {
            this.name = name;
            this.type = type;
            this.galterioMode = galterioMode;
            this.entryDate = entryDate;
            this.difficulty = difficulty;
            this.score = score;
        }
    }
}
