/*
 * Wraps backend requests in coroutines started on this MonoBehaviour, and adds a loading popup and
 * a retry popup for requests that time out. Most public methods follow the same steps. Each builds
 * a retry action that calls the same method again with the same arguments, and creates a loading
 * popup if none is alive and suppression is off. It then starts the matching coroutine on
 * LocationPointer.databaseConnection, passing a timeout callback. That callback opens one of three
 * popup prefabs. While a popup is still alive, later timeouts add their retry to it instead of
 * opening a second popup.
 */
using Main;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.Networking;

namespace Control
{
    /// <summary>
    /// Holds no request state of its own beyond the two popup references and the suppression flag.
    /// Each request's context lives in the lambdas it passes to the coroutine.
    /// </summary>
    public class ConnectionTimeoutHandler : MonoBehaviour
    {
        /// <summary>
        /// Prefab for the retry-only popup. It is always parented under
        /// LocationPointer.menuController.
        /// </summary>
        [SerializeField]
        private GameObject logoutRetryPopupPrefab;

        /// <summary>
        /// Prefab for the discard/retry popup. The caller chooses its parent.
        /// </summary>
        [SerializeField]
        private GameObject discardRetryPopupPrefab;

        /// <summary>
        /// Prefab for the popup built with retry, discard and skip callbacks.
        /// </summary>
        [SerializeField]
        private GameObject discardSkipRetryPopupPrefab;

        /// <summary>
        /// Prefab instantiated as the loading indicator. Its LoadingTextController is started
        /// straight after spawning.
        /// </summary>
        [SerializeField]
        private GameObject loadingPopupPrefab;

        /// <summary>
        /// Shared by all three popup kinds, so only one no-connection popup is alive at a time.
        /// Unity's overloaded == treats a destroyed object as null, so once the popup is destroyed
        /// the next timeout instantiates a fresh one.
        /// </summary>
        private NoConnectionPopup activePopup;
        /// <summary>
        /// Reused by any call made while it is still alive. Two overlapping requests therefore hand
        /// the same GameObject to both coroutines. It becomes null again when Unity destroys the
        /// object or when EndExternalLoadingContext clears the reference.
        /// </summary>
        private GameObject activeLoadingPopup;

        // When true, individual query calls do not spawn their own loading
        // indicators — the caller owns the loading UI lifetime via
        // BeginExternalLoadingContext / EndExternalLoadingContext.
        private bool _suppressLoadingIndicator;

        private const string BaseApiUrl = "https://api.rehabclinic.example/api/";
        private StringTable _stringTable;

        private void Awake()
        {
            // Publishes this instance in a static slot, which is how other code reaches the
            // handler. If a second instance wakes, it replaces the first.
            LocationPointer.connectionTimeoutHandler = this;
        }

        /// <summary>
        /// Suppress the per-query loading popup for the duration of a multi-step
        /// flow. Callers are responsible for spawning a single shared loading
        /// popup before calling this and destroying it before calling
        /// <see cref="EndExternalLoadingContext"/>.
        /// </summary>
        public void BeginExternalLoadingContext()
        {
            // Only the checks guarding popup creation read this flag. AuthenticateClinician does
            // not check it and still spawns a popup.
            _suppressLoadingIndicator = true;
        }

        /// <summary>
        /// End a context started with <see cref="BeginExternalLoadingContext"/>.
        /// </summary>
        public void EndExternalLoadingContext()
        {
            _suppressLoadingIndicator = false;
            // Only drops the reference and does not destroy anything. The first query after the
            // context then spawns its own indicator instead of reusing an object the caller is
            // about to destroy or has already destroyed.
            activeLoadingPopup = null;
        }

        /// <summary>
        /// Either opens the retry-only popup or queues onRetry on the popup already showing. This
        /// lets several timed-out requests share one retry press.
        /// </summary>
        private void ShowLogoutRetryPopup(Action onRetry)
        {
            if (activePopup == null)
            {
                // show popup
                activePopup = Instantiate(logoutRetryPopupPrefab, LocationPointer.menuController.transform).GetComponent<NoConnectionPopup>();
                activePopup.Initialize(onRetry);
            } else
            {
                // Only the retry is added here, whatever kind of popup is currently open.
                activePopup.AddRetryAction(onRetry);
            }
        }

        /// <summary>
        /// On first use, the popup gets onRetry and onDiscard, with null in the skip slot. If a
        /// popup is already open, only onRetry is added, and this call's onDiscard is not passed
        /// on.
        /// </summary>
        private void ShowDiscardRetryPopup(Action onRetry, Transform parent, Action onDiscard = null)
        {
            if (activePopup == null)
            {
                // show popup
                activePopup = Instantiate(discardRetryPopupPrefab, parent).GetComponent<NoConnectionPopup>();
                activePopup.Initialize(onRetry, onDiscard, null);
            }
            else
            {
                activePopup.AddRetryAction(onRetry);
            }
        }

        /// <summary>
        /// Same pattern as the other two, but the first popup receives all three callbacks. A later
        /// call again contributes only its retry action.
        /// </summary>
        private void ShowDSRPopup(Action onRetry, Action onDiscard, Action onSkip)
        {
            if (activePopup == null)
            {
                // show popup
                activePopup = Instantiate(discardSkipRetryPopupPrefab, LocationPointer.menuController.transform).GetComponent<NoConnectionPopup>();
                activePopup.Initialize(onRetry, onDiscard, onSkip);
            }
            else
            {
                activePopup.AddRetryAction(onRetry);
            }
        }

        /// <summary>
        /// The retry action re-enters this method, so a retry also re-checks for a loading popup
        /// before sending again.
        /// </summary>
        public void AuthenticateClinician(Clinician clinician, Action<string> resultHandler)
        {
            Action retryAction = () => AuthenticateClinician(clinician, resultHandler);
            // This check has no _suppressLoadingIndicator condition, so authentication shows a
            // loading popup even inside an external loading context.
            if (activeLoadingPopup == null) {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                // The BeginSequence argument is false for every listing or fetching call in this
                // class. It is true for every call that creates, updates or deletes.
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(false);
            }
            // The timeout callback opens the retry-only popup. The loading popup reference is
            // passed as it stands, which may be null when suppression is on.
            StartCoroutine(LocationPointer.databaseConnection.AuthenticateClinicianCoroutine(clinician, resultHandler, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        public void GetInstitutionInformation(string institutionId, Action<Institution> resultHandlerCallback)
        {
            Action retryAction = () => GetInstitutionInformation(institutionId, resultHandlerCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(false);
            }
            StartCoroutine(LocationPointer.databaseConnection.GetInstitutionInformationCoroutine(institutionId, resultHandlerCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// Private existence check used only by CreateClinician's nested timeout path. It shows no
        /// loading popup. If it times out itself, it offers a retry of the check alone.
        /// </summary>
        private void DoesClinicianExist(Clinician clinician, string institutionId, Action<string> resultHandler)
        {
            Action retryAction = () => DoesClinicianExist(clinician, institutionId, resultHandler);
            StartCoroutine(LocationPointer.databaseConnection.DoesClinicianExistCoroutine(clinician, institutionId, resultHandler, () => ShowLogoutRetryPopup(retryAction)));
        }

        /// <summary>
        /// A timed-out create may still have reached the server, so on timeout this asks whether
        /// the clinician now exists before offering a retry. No loading popup is created or passed
        /// for any of these requests.
        /// </summary>
        public void CreateClinician(Clinician clinician, string institutionId, Action<string> resultHandlerCallback, Action onDiscard)
        {
            Action retryAction = () => CreateClinician(clinician, institutionId, resultHandlerCallback, onDiscard);
            // The final null is passed in the position where the other coroutines receive the
            // loading popup.
            StartCoroutine(LocationPointer.databaseConnection.CreateClinicianCoroutine(clinician, institutionId, resultHandlerCallback, () =>
            {
                // The existence check runs as a plain coroutine, without going through
                // DoesClinicianExist, so its own timeout is handled by the lambda below.
                StartCoroutine(LocationPointer.databaseConnection.DoesClinicianExistCoroutine(clinician, institutionId, (message) => {
                    // Only a reply starting with "No clinicians found!" counts as not created and
                    // leads to the discard/retry popup. Any other reply, including null, is
                    // forwarded to the caller as if it were the create result.
                    if (message != null && message.StartsWith("No clinicians found!"))
                    {
                        ShowDiscardRetryPopup(retryAction, LocationPointer.menuController.transform, onDiscard);
                    }
                    else
                    {
                        resultHandlerCallback?.Invoke(message);
                    }
                },
                () =>
                {
                    // If the existence check also times out, the user gets a retry-only popup. Its
                    // retry repeats the check rather than the create.
                    ShowLogoutRetryPopup(() =>
                    {
                        DoesClinicianExist(clinician, institutionId, (message) =>
                        {
                            // Here a null reply is treated like "not found", unlike the outer
                            // handler. For example, a null reply after a second timeout re-runs
                            // the whole create through retryAction.
                            if (message == null || message.StartsWith("No clinicians found!"))
                            {
                                retryAction.Invoke();
                            }
                            else
                            {
                                resultHandlerCallback?.Invoke(message);
                            }
                        });
                    });
                }));  
            }, null));
        }

        /// <summary>
        /// Standard wrapper: conditionally spawn the loading popup, then start the coroutine with a
        /// retry-only popup on timeout.
        /// </summary>
        public void CreatePatient(Patient newPatient, string institutionId, Action<string> handleResultCallback)
        {
            Action retryAction = () => CreatePatient(newPatient, institutionId, handleResultCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            StartCoroutine(LocationPointer.databaseConnection.CreatePatientCoroutine(newPatient, institutionId, handleResultCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// Same steps as CreatePatient. A retry resends the same Patient object reference, not a
        /// snapshot of it.
        /// </summary>
        public void UpdatePatient(Patient patient, Action<string> handleResultCallback)
        {
            Action retryAction = () => UpdatePatient(patient, handleResultCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            StartCoroutine(LocationPointer.databaseConnection.UpdatePatientCoroutine(patient, handleResultCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// Retry deletes the same patientId again.
        /// </summary>
        public void DeletePatient(string patientId, Action<string> resultHandlerCallback)
        {
            Action retryAction = () => DeletePatient(patientId, resultHandlerCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            StartCoroutine(LocationPointer.databaseConnection.DeletePatientCoroutine(patientId, resultHandlerCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// The default filter string is sent whenever the caller leaves it out. Retry keeps
        /// whatever filter the first call used.
        /// </summary>
        public void ListPatients(string institutionId, Action<List<Patient>> resultHandlerCallback, string medicalDeviceProfileIdFilter = "KNBM0001")
        {
            // The filter is captured explicitly so that a retry does not fall back to the default.
            Action retryAction = () => ListPatients(institutionId, resultHandlerCallback, medicalDeviceProfileIdFilter);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(false);
            }
            StartCoroutine(LocationPointer.databaseConnection.ListPatientsCoroutine(institutionId, medicalDeviceProfileIdFilter, resultHandlerCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// The result reaches the caller as a string for it to parse.
        /// </summary>
        public void ListTherapyPrograms(string patientId, Action<string> resultHandlerCallback)
        {
            Action retryAction = () => ListTherapyPrograms(patientId, resultHandlerCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(false);
            }
            StartCoroutine(LocationPointer.databaseConnection.ListTherapyProgramsCoroutine(patientId, resultHandlerCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// Same wrapper steps, with a retry-only popup on timeout.
        /// </summary>
        public void UpdateTherapyProgram(TherapyProgram program, Action<string> resultHandlerCallback)
        {
            Action retryAction = () => UpdateTherapyProgram(program, resultHandlerCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            StartCoroutine(LocationPointer.databaseConnection.UpdateTherapyProgramCoroutine(program, resultHandlerCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// Same wrapper steps. Retry deletes the same programId again.
        /// </summary>
        public void DeleteTherapyProgram(string programId, Action<string> resultHandlerCallback)
        {
            Action retryAction = () => DeleteTherapyProgram(programId, resultHandlerCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            StartCoroutine(LocationPointer.databaseConnection.DeleteTherapyProgramCoroutine(programId, resultHandlerCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// Retry recreates with the same patientId and program object.
        /// </summary>
        public void CreateTherapyProgram(string patientId, TherapyProgram program, Action<string> resultHandlerCallback)
        {
            Action retryAction = () => CreateTherapyProgram(patientId, program, resultHandlerCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            StartCoroutine(LocationPointer.databaseConnection.CreateTherapyProgramCoroutine(patientId, program, resultHandlerCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// Unlike most calls, the loading popup and the discard/retry popup are both parented under
        /// the caller's transform, not the menu controller. No result callback is passed on.
        /// </summary>
        public void CreateTherapySession(SessionResult result, Transform parent)
        {
            Action retryAction = () => CreateTherapySession(result, parent);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, parent);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            // The coroutine's timeout callback opens discard/retry, and discarding logs out if a
            // clinician overview exists, otherwise it returns to the previous menu.
            Action onTimeout = () =>
            {
                ShowDiscardRetryPopup(retryAction, parent, () =>
                {
                    if (LocationPointer.clinicianOverview != null)
                    {
                        LocationPointer.clinicianOverview.LogOut();
                    }
                    else
                    {
                        LocationPointer.menuController.ButtonPrevousMenu(true);
                    }
                });
            };
            // Called before the coroutine starts. It therefore runs whether or not the upload
            // later succeeds, and again on every retry.
            PatientSessionManager.InvalidateCache();
            StartCoroutine(LocationPointer.databaseConnection.CreateTherapySessionCoroutine(result, onTimeout, activeLoadingPopup));
        }

        /// <summary>
        /// The scenario, mode, arm and joint are all captured so a retry asks for the same last
        /// session.
        /// </summary>
        public void GetLastTherapySession(string patientId, TherapyScenarios scenario, DeviceMode deviceMode, SelectedArm selectedArm, JointType selectedJoint, Action<SessionResult> setupCallback)
        {
            Action retryAction = () => GetLastTherapySession(patientId, scenario, deviceMode, selectedArm, selectedJoint, setupCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(false);
            }
            StartCoroutine(LocationPointer.databaseConnection.GetLastTherapySessionCoroutine(patientId, scenario, deviceMode, selectedArm, selectedJoint, setupCallback, () => ShowLogoutRetryPopup(retryAction), activeLoadingPopup));
        }

        /// <summary>
        /// Same wrapper steps as the other list calls, with the timeout callback stored in a local
        /// first.
        /// </summary>
        public void ListTherapySessions(string patientId, Action<string> parserCallback)
        {
            Action retryAction = () => ListTherapySessions(patientId, parserCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(false);
            }
            // A timeout here offers retry only, with no discard option.
            Action onTimeout = () => ShowLogoutRetryPopup(retryAction);
            StartCoroutine(LocationPointer.databaseConnection.ListTherapySessionsCoroutine(patientId, parserCallback, onTimeout, activeLoadingPopup));
        }

        /// <summary>
        /// This overload parents its loading popup under the menu controller and offers retry only
        /// on timeout.
        /// </summary>
        public void ListAssessmentSessions(string patientId, Action<string> resultHandlerCallback)
        {
            Action retryAction = () => ListAssessmentSessions(patientId, resultHandlerCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(false);
            }
            Action onTimeout = () => ShowLogoutRetryPopup(retryAction);
            StartCoroutine(LocationPointer.databaseConnection.ListAssessmentSessionsCoroutine(patientId, resultHandlerCallback, onTimeout, activeLoadingPopup));
        }

        /// <summary>
        /// This overload parents both the loading popup and the DSR popup under the given
        /// transform. On timeout it can also hand control to the caller's discard or skip
        /// callbacks.
        /// </summary>
        public void ListAssessmentSessions(string patientId, Transform parent, Action<string> parserCallback, Action onDiscard, Action onSkip)
        {
            Action retryAction = () => ListAssessmentSessions(patientId, parent, parserCallback, onDiscard, onSkip);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, parent);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(false);
            }
            // The onDiscard and onSkip callbacks reach the popup only if this is the first timeout
            // while no popup is open.
            Action onTimeout = () => ShowDSRPopup(retryAction, onDiscard, onSkip);
            StartCoroutine(LocationPointer.databaseConnection.ListAssessmentSessionsCoroutine(patientId, parserCallback, onTimeout, activeLoadingPopup));
        }

        /// <summary>
        /// All eight arguments are captured, so a retry resends the same timestamp and JSON payload
        /// rather than rebuilding them.
        /// </summary>
        public void CreateAssessmentSession(string patientID, string clinicianID, string assessmentScenario, string dateTime, string resultJsonData, Transform parent, Action<string> resultHandler, Action onDiscard)
        {
            Action retryAction = () => CreateAssessmentSession(patientID, clinicianID, assessmentScenario, dateTime, resultJsonData, parent, resultHandler, onDiscard);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, parent);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            Action onTimeout = () => ShowDiscardRetryPopup(retryAction, parent, onDiscard);
            // As in CreateTherapySession, this runs before the request. It repeats on each retry
            // even if an earlier attempt timed out.
            PatientSessionManager.InvalidateCache();
            StartCoroutine(LocationPointer.databaseConnection.CreateAssessmentSessionCoroutine(patientID, clinicianID, assessmentScenario, dateTime, resultJsonData, resultHandler, onTimeout, activeLoadingPopup));
        }

        /// <summary>
        /// Fire-and-forget wrapper with no loading popup, retry action or timeout callback. Any
        /// failure handling is left to the coroutine and the callback.
        /// </summary>
        public void GetDeviceLicense(string uniqueDeviceId, Action<string> resultHandlerCallback)
        {
            StartCoroutine(LocationPointer.databaseConnection.GetDeviceLicenseCoroutine(uniqueDeviceId, resultHandlerCallback));
        }

        /// <summary>
        /// Same minimal wrapper: no loading popup and no retry.
        /// </summary>
        public void GetLatestAppVersion(Action<string> resultHandlerCallback)
        {
            StartCoroutine(LocationPointer.databaseConnection.GetLatestAppVersionCoroutine(resultHandlerCallback));
        }

        /// <summary>
        /// Same minimal wrapper. The caller learns the outcome only through resultHandlerCallback.
        /// </summary>
        public void UpdateDeviceVersion(string uniqueDeviceId, string version, Action<string> resultHandlerCallback)
        {
            StartCoroutine(LocationPointer.databaseConnection.UpdateDeviceVersionCoroutine(uniqueDeviceId, version, resultHandlerCallback));
        }

        /// <summary>
        /// When onDiscard is left null, the popup is opened with no discard callback. It is
        /// parented under the menu controller.
        /// </summary>
        public void UpdateDeviceServiceFlag(string uniqueDeviceId, bool flag, Action<string> resultHandlerCallback, Action onDiscard = null)
        {
            Action retryAction = () => UpdateDeviceServiceFlag(uniqueDeviceId, flag, resultHandlerCallback, onDiscard);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            Action onTimeout = () => ShowDiscardRetryPopup(retryAction, LocationPointer.menuController.transform, onDiscard);
            StartCoroutine(LocationPointer.databaseConnection.UpdateDeviceServiceFlagCoroutine(uniqueDeviceId, flag, resultHandlerCallback, onTimeout, activeLoadingPopup));
        }

        /// <summary>
        /// Uses the discard/retry popup with a null discard callback.
        /// </summary>
        public void CreateBugReport(string uniqueDeviceId, string bugDescription, Action<string> resultHandlerCallback)
        {
            Action retryAction = () => CreateBugReport(uniqueDeviceId, bugDescription, resultHandlerCallback);
            if (activeLoadingPopup == null && !_suppressLoadingIndicator)
            {
                activeLoadingPopup = Instantiate(loadingPopupPrefab, LocationPointer.menuController.transform);
                activeLoadingPopup.GetComponent<LoadingTextController>().BeginSequence(true);
            }
            Action onTimeout = () => ShowDiscardRetryPopup(retryAction, LocationPointer.menuController.transform, null);
            StartCoroutine(LocationPointer.databaseConnection.CreateBugReportCoroutine(uniqueDeviceId, bugDescription, resultHandlerCallback, onTimeout, activeLoadingPopup));
        }

        /// <summary>
        /// Sends an empty WWWForm through TrySendApiRequest3Times, passing the method's name as the
        /// last argument. It creates no loading popup and no timeout popup of its own.
        /// </summary>
        public void ListProgramTemplates(Action<string> resultHandlerCallback)
        {
            WWWForm form = new WWWForm();
            Debug.Log("TODO - check for timeout");
            StartCoroutine(LocationPointer.databaseConnection.TrySendApiRequest3Times("list_program_templates.php", form, resultHandlerCallback, nameof(ConnectionTimeoutHandler.ListProgramTemplates)));
        }
    }

}
