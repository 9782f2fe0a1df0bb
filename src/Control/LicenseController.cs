using Main;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Control
{
    /// <summary>
    /// Checks the device licence and the app version against the web API. The device is known by
    /// the MAC address in its frames, so the check first waits a bounded time for one. Calls made
    /// while a check runs are answered with that check's result.
    /// </summary>
    public class LicenseController : MonoBehaviour
    {
        [SerializeField]
        private float macAddressWaitSeconds = 10f;

        public DateTime expirationDate;

        private readonly List<Action<DBManager.AppLicenseStatus, DBManager.AppVersionStatus>> waitingCallbacks = new List<Action<DBManager.AppLicenseStatus, DBManager.AppVersionStatus>>();

        private bool checkRunning;

        private void Awake()
        {
            LocationPointer.licenseController = this;
        }

        /// <summary>
        /// Sets the DBManager statuses, shows the licence popup when it applies, then calls
        /// onComplete once with the results.
        /// </summary>
        public void StartLicenseAndVersionCheck(Action<DBManager.AppLicenseStatus, DBManager.AppVersionStatus> onComplete)
        {
            waitingCallbacks.Add(onComplete);
            if (!checkRunning)
            {
                checkRunning = true;
                StartCoroutine(CheckLicenseAndVersion());
            }
        }

        private IEnumerator CheckLicenseAndVersion()
        {
            DBManager.CurrentLicenseStatus = DBManager.AppLicenseStatus.Checking;
            DBManager.CurrentVersionStatus = DBManager.AppVersionStatus.Checking;

            ConnectionTimeoutHandler handler = LocationPointer.connectionTimeoutHandler;
            bool canAsk = handler != null && LocationPointer.databaseConnection != null;
            string versionReply = null;
            bool versionDone = !canAsk;
            if (canAsk)
            {
                handler.GetLatestAppVersion(reply => { versionReply = reply; versionDone = true; });
            }
            else
            {
                Debug.LogError("LicenseController: no connection handler or database connection, the status cannot be checked.");
            }

            // The MAC is 0 until the first device frame arrives.
            float waitEnd = Time.unscaledTime + macAddressWaitSeconds;
            while (DeviceMacAddress() == 0 && Time.unscaledTime < waitEnd)
            {
                yield return null;
            }
            long mac = DeviceMacAddress();
            string macText = mac.ToString("X16");

            string licenseReply = null;
            bool licenseAsked = canAsk && mac != 0;
            bool licenseDone = !licenseAsked;
            if (licenseAsked)
            {
                DBManager.DeviceMacAddress = macText;
                DBManager.MacAddressForPopup = macText;
                handler.GetDeviceLicense(macText, reply => { licenseReply = reply; licenseDone = true; });
            }
            else if (mac == 0)
            {
                Debug.LogError("LicenseController: no MAC address from the device, the licence cannot be checked.");
            }
            yield return new WaitUntil(() => versionDone && licenseDone);

            int numericStatus = -1;
            DBManager.AppLicenseStatus licenseStatus = licenseAsked ? ReadLicense(licenseReply, out numericStatus) : DBManager.AppLicenseStatus.Error_LicenseCheckFailed;
            DBManager.AppVersionStatus versionStatus = ReadVersion(versionReply);
            if (canAsk)
            {
                // Without a licence request the version request is the only sign of a connection.
                DBManager.HasInternetConnection = licenseAsked ? licenseReply != null : versionReply != null;
            }

            // A parsed licence reply means the device is registered, so its stored version is
            // brought up to date.
            if (numericStatus >= 0 && DBManager.DeviceVersionFromDB != DBManager.AppCurrentVersion)
            {
                string updateReply = null;
                bool updateDone = false;
                handler.UpdateDeviceVersion(macText, DBManager.AppCurrentVersion, reply => { updateReply = reply; updateDone = true; });
                yield return new WaitUntil(() => updateDone);
                if (updateReply == "0")
                {
                    DBManager.DeviceVersionFromDB = DBManager.AppCurrentVersion;
                }
                else
                {
                    Debug.LogWarning("LicenseController: device version not updated: " + updateReply);
                }
            }

            // The popup reads the global version status, so both are set first.
            DBManager.CurrentLicenseStatus = licenseStatus;
            DBManager.CurrentVersionStatus = versionStatus;
            if (LocationPointer.menuController != null)
            {
                LocationPointer.menuController.ShowLicenseStatusPopup(licenseStatus, numericStatus);
            }

            checkRunning = false;
            List<Action<DBManager.AppLicenseStatus, DBManager.AppVersionStatus>> callbacks = new List<Action<DBManager.AppLicenseStatus, DBManager.AppVersionStatus>>(waitingCallbacks);
            waitingCallbacks.Clear();
            foreach (Action<DBManager.AppLicenseStatus, DBManager.AppVersionStatus> callback in callbacks)
            {
                callback?.Invoke(licenseStatus, versionStatus);
            }
        }

        private static long DeviceMacAddress()
        {
            return LocationPointer.dataFromMatlab != null ? LocationPointer.dataFromMatlab.macAddress : 0;
        }

        /// <summary>
        /// Reply "license_status|expiration_date|institution_id|institution_name|device_version|service_requested"
        /// with status 0 valid, 1 nearing expiry, 2 expired, 3 fully expired; or "Device not found!".
        /// numericStatus is the status number, -1 when there is none.
        /// </summary>
        private DBManager.AppLicenseStatus ReadLicense(string reply, out int numericStatus)
        {
            numericStatus = -1;
            if (reply == null)
            {
                return DBManager.AppLicenseStatus.Error_NoConnection;
            }
            if (reply.StartsWith("Device not found"))
            {
                return DBManager.AppLicenseStatus.Error_DeviceNotFound;
            }

            string[] fields = reply.Split('|');
            int status;
            DateTime expiry;
            if (fields.Length < 6
                || !int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out status) || status < 0 || status > 3
                || !DateTime.TryParseExact(fields[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry))
            {
                Debug.LogError("LicenseController: licence check failed: " + reply);
                return DBManager.AppLicenseStatus.Error_LicenseCheckFailed;
            }

            numericStatus = status;
            expirationDate = expiry;
            // Registration needs the institution before anyone logs in.
            DBManager.institutionID = fields[2];
            DBManager.institution = fields[3];
            DBManager.DeviceVersionFromDB = fields[4];
            DBManager.isServiceRequested = fields[5] == "1";
            switch (status)
            {
                case 0:
                    return DBManager.AppLicenseStatus.Valid;
                case 1:
                    return DBManager.AppLicenseStatus.Valid_NearingExpiry;
                case 2:
                    return DBManager.AppLicenseStatus.Invalid_Expired;
                default:
                    return DBManager.AppLicenseStatus.Invalid_FullyExpired;
            }
        }

        /// <summary>
        /// Reply "version|download_link"; the app needs an update when its version is older.
        /// </summary>
        private static DBManager.AppVersionStatus ReadVersion(string reply)
        {
            string[] fields = reply?.Split('|');
            Version latest;
            Version current;
            if (fields == null || !Version.TryParse(fields[0], out latest) || !Version.TryParse(DBManager.AppCurrentVersion, out current))
            {
                Debug.LogError("LicenseController: version check failed: " + reply);
                return DBManager.AppVersionStatus.Error_VersionCheckFailed;
            }
            DBManager.LatestVersionOnline = fields[0];
            DBManager.DownloadLink = fields.Length > 1 ? fields[1] : null;
            return current < latest ? DBManager.AppVersionStatus.UpdateAvailable : DBManager.AppVersionStatus.UpToDate;
        }
    }
}
