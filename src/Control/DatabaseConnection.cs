using Main;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Control
{
    /// <summary>
    /// Runs the web API requests. Each one posts a url-encoded form to the base address plus an
    /// endpoint and reads a plain-text reply: rows split on tabs, fields on '|', "0" for success.
    /// The loading popup handed in is destroyed on every exit path, before any callback runs. When
    /// no answer comes at all (connection error or timeout) only onTimeout runs, or the result
    /// callback gets null when there is no onTimeout. A server error reaches string callbacks as
    /// "Error: HTTP {code}" and typed callbacks as null, or an empty list for patients.
    /// </summary>
    public class DatabaseConnection : MonoBehaviour
    {
        [SerializeField]
        private string baseApiUrl = "https://api.rehabclinic.example/api/";

        /// <summary>
        /// Longer than the loading text's last phase change (about 7.3 s).
        /// </summary>
        [SerializeField]
        private int requestTimeoutSeconds = 12;

        private void Awake()
        {
            LocationPointer.databaseConnection = this;
            // The environment overrides the serialized address, so a build can be pointed at
            // another server without being rebuilt.
            string url = Environment.GetEnvironmentVariable("API_BASE_URL");
            if (!string.IsNullOrEmpty(url))
            {
                baseApiUrl = url.EndsWith("/") ? url : url + "/";
            }
        }

        /// <summary>
        /// Calls back null on success, after storing the clinician in DBManager; any other reply
        /// is the server's error text.
        /// </summary>
        public IEnumerator AuthenticateClinicianCoroutine(Clinician clinician, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("authenticate_clinician.php", () => Form("username", clinician.username, "password", clinician.password),
                reply => resultHandler?.Invoke(StoreClinician(clinician, reply)), onTimeout, loadingPopup);
        }

        public IEnumerator GetInstitutionInformationCoroutine(string institutionId, Action<Institution> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("get_institution.php", () => Form("institution_id", institutionId), reply =>
            {
                Institution institution = Parse(reply, data => new Institution(data));
                if (institution != null)
                {
                    DBManager.completeInstitutionData = institution;
                }
                resultHandler?.Invoke(institution);
            }, onTimeout, loadingPopup);
        }

        public IEnumerator DoesClinicianExistCoroutine(Clinician clinician, string institutionId, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup = null)
        {
            return Post("does_clinician_exist.php", () => Form("username", clinician.username, "institution_id", institutionId), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator CreateClinicianCoroutine(Clinician clinician, string institutionId, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("create_clinician.php", () => Form("name", clinician.name, "surname", clinician.surname, "title", clinician.title,
                "username", clinician.username, "password", clinician.password, "institution_id", institutionId), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator CreatePatientCoroutine(Patient patient, string institutionId, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("create_patient.php", () => PatientForm(patient, "institution_id", institutionId), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator UpdatePatientCoroutine(Patient patient, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("update_patient.php", () => PatientForm(patient, "patient_id", patient.id), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator DeletePatientCoroutine(string patientId, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("delete_patient.php", () => Form("patient_id", patientId), resultHandler, onTimeout, loadingPopup);
        }

        /// <summary>
        /// Always calls back a list, empty when there are no patients or the server failed.
        /// </summary>
        public IEnumerator ListPatientsCoroutine(string institutionId, string medicalDeviceProfileIdFilter, Action<List<Patient>> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("list_patients.php", () => Form("institution_id", institutionId, "medical_device_profile_id", medicalDeviceProfileIdFilter),
                reply => resultHandler?.Invoke(ParsePatients(reply)), onTimeout, loadingPopup);
        }

        public IEnumerator ListTherapyProgramsCoroutine(string patientId, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("list_therapy_programs.php", () => Form("patient_id", patientId), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator UpdateTherapyProgramCoroutine(TherapyProgram program, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("update_therapy_program.php", () => ProgramForm(program, "program_id", program.id), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator DeleteTherapyProgramCoroutine(string programId, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("delete_therapy_program.php", () => Form("program_id", programId), resultHandler, onTimeout, loadingPopup);
        }

        /// <summary>
        /// Calls back the new program's id on success.
        /// </summary>
        public IEnumerator CreateTherapyProgramCoroutine(string patientId, TherapyProgram program, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("create_therapy_program.php", () => ProgramForm(program, "patient_id", patientId), resultHandler, onTimeout, loadingPopup);
        }

        /// <summary>
        /// Has no result callback, so the outcome is only logged.
        /// </summary>
        public IEnumerator CreateTherapySessionCoroutine(SessionResult result, Action onTimeout, GameObject loadingPopup)
        {
            return Post("create_therapy_session.php", () => result.GetForm(), reply =>
            {
                if (reply == "0")
                {
                    Debug.Log("DatabaseConnection: therapy session saved.");
                }
                else
                {
                    Debug.LogError("DatabaseConnection: therapy session not saved: " + reply);
                }
            }, onTimeout, loadingPopup);
        }

        /// <summary>
        /// Calls back null when the patient has no matching session.
        /// </summary>
        public IEnumerator GetLastTherapySessionCoroutine(string patientId, TherapyScenarios scenario, DeviceMode deviceMode, SelectedArm selectedArm, JointType selectedJoint, Action<SessionResult> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("get_last_therapy_session.php", () => Form("patient_id", patientId, "scenario_id", ((int)scenario).ToString(), "device_mode", ((int)deviceMode).ToString(),
                "arm", ((int)selectedArm).ToString(), "joint_mode", ((int)selectedJoint).ToString()),
                reply => resultHandler?.Invoke(Parse(reply, data => new SessionResult(data))), onTimeout, loadingPopup);
        }

        public IEnumerator ListTherapySessionsCoroutine(string patientId, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("list_therapy_sessions.php", () => Form("patient_id", patientId), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator ListAssessmentSessionsCoroutine(string patientId, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("list_assessment_sessions.php", () => Form("patient_id", patientId), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator CreateAssessmentSessionCoroutine(string patientID, string clinicianID, string assessmentScenario, string dateTime, string resultJsonData, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("create_assessment_session.php", () => Form("patient_id", patientID, "clinician_id", clinicianID, "assessment_id", assessmentScenario,
                "date_time", dateTime, "result_data", resultJsonData), resultHandler, onTimeout, loadingPopup);
        }

        /// <summary>
        /// The device and version calls have no timeout callback, so no answer calls back null.
        /// </summary>
        public IEnumerator GetDeviceLicenseCoroutine(string uniqueDeviceId, Action<string> resultHandler)
        {
            return Post("get_device_license.php", () => Form("mac_address", uniqueDeviceId), resultHandler, null, null);
        }

        public IEnumerator GetLatestAppVersionCoroutine(Action<string> resultHandler)
        {
            return Post("get_latest_app_version.php", () => new WWWForm(), resultHandler, null, null);
        }

        public IEnumerator UpdateDeviceVersionCoroutine(string uniqueDeviceId, string version, Action<string> resultHandler)
        {
            return Post("update_device_version.php", () => Form("mac_address", uniqueDeviceId, "version", version), resultHandler, null, null);
        }

        public IEnumerator UpdateDeviceServiceFlagCoroutine(string uniqueDeviceId, bool flag, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("update_device_service_flag.php", () => Form("mac_address", uniqueDeviceId, "service_flag", flag ? "1" : "0"), resultHandler, onTimeout, loadingPopup);
        }

        public IEnumerator CreateBugReportCoroutine(string uniqueDeviceId, string bugDescription, Action<string> resultHandler, Action onTimeout, GameObject loadingPopup)
        {
            return Post("create_bug_report.php", () => Form("mac_address", uniqueDeviceId, "description", bugDescription), resultHandler, onTimeout, loadingPopup);
        }

        /// <summary>
        /// Sends the request up to three times, a second apart, until the server answers with a
        /// success code. Shows no UI; after the third failure it calls back null.
        /// </summary>
        public IEnumerator TrySendApiRequest3Times(string endpoint, WWWForm form, Action<string> resultHandler, string callerName)
        {
            for (int attempt = 1; attempt <= 3; attempt++)
            {
                string reply = null;
                yield return Post(endpoint, () => form, answer => reply = answer, null, null,
                    error => Debug.LogWarning($"DatabaseConnection: {callerName} attempt {attempt} got {error}"));
                if (reply != null)
                {
                    resultHandler?.Invoke(reply);
                    yield break;
                }
                if (attempt < 3)
                {
                    yield return new WaitForSecondsRealtime(1f);
                }
            }
            Debug.LogError($"DatabaseConnection: {callerName} failed three times on {endpoint}.");
            resultHandler?.Invoke(null);
        }

        /// <summary>
        /// Posts one form and hands the trimmed reply to onReply. A form that cannot be built, a
        /// protocol error or a data error goes to onError as "Error: ..." text (to onReply when
        /// onError is null). No answer calls onTimeout, or onReply with null when there is none.
        /// </summary>
        private IEnumerator Post(string endpoint, Func<WWWForm> buildForm, Action<string> onReply, Action onTimeout, GameObject loadingPopup, Action<string> onError = null)
        {
            onError = onError ?? onReply;
            UnityWebRequest request = null;
            string buildError = null;
            try
            {
                request = UnityWebRequest.Post(baseApiUrl + endpoint, buildForm());
                request.timeout = requestTimeoutSeconds;
            }
            catch (Exception e)
            {
                buildError = e.Message;
            }
            if (buildError != null)
            {
                Debug.LogError($"DatabaseConnection: {endpoint} was not sent: {buildError}");
                CloseLoadingPopup(loadingPopup);
                onError?.Invoke("Error: " + buildError);
                yield break;
            }

            using (request)
            {
                yield return request.SendWebRequest();
                CloseLoadingPopup(loadingPopup);
                switch (request.result)
                {
                    case UnityWebRequest.Result.Success:
                        // Callers compare replies such as "0" exactly, so whitespace and a byte
                        // order mark are removed.
                        onReply?.Invoke((request.downloadHandler.text ?? "").TrimStart('\uFEFF').Trim());
                        break;
                    case UnityWebRequest.Result.ConnectionError:
                        Debug.LogWarning($"DatabaseConnection: no answer from {endpoint}: {request.error}");
                        if (onTimeout != null)
                        {
                            onTimeout();
                        }
                        else
                        {
                            onReply?.Invoke(null);
                        }
                        break;
                    default:
                        Debug.LogError($"DatabaseConnection: {endpoint} failed: {request.error}");
                        onError?.Invoke("Error: HTTP " + request.responseCode);
                        break;
                }
            }
        }

        private static void CloseLoadingPopup(GameObject loadingPopup)
        {
            // Requests may share one popup, so it may already be destroyed.
            if (loadingPopup != null)
            {
                Destroy(loadingPopup);
            }
        }

        /// <summary>
        /// Takes field names and values in turn. A null value is sent empty, because AddField
        /// rejects null.
        /// </summary>
        private static WWWForm Form(params string[] namesAndValues)
        {
            WWWForm form = new WWWForm();
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                form.AddField(namesAndValues[i], namesAndValues[i + 1] ?? "");
            }
            return form;
        }

        private static WWWForm PatientForm(Patient patient, string idName, string idValue)
        {
            return Form(idName, idValue, "name", patient.name, "surname", patient.surname, "date_of_birth", patient.date, "gender", patient.gender,
                "height", patient.height, "injury", patient.injury, "arm", patient.arm, "notes", patient.notes);
        }

        private static WWWForm ProgramForm(TherapyProgram program, string idName, string idValue)
        {
            return Form(idName, idValue, "name", program.tName, "scenarios", program.GetScenariosAsString(), "difficulties", program.GetDifficultiesAsString(),
                "times", program.GetTimesAsString(), "second_settings", program.GetSecondarySettingsAsString(), "joints", program.GetJointsAsString(),
                "galterio_mode", program.galterioMode, "random", program.random ? "1" : "0", "pause", program.pause ? "1" : "0");
        }

        /// <summary>
        /// Reply "0|clinician_id|name|surname|title|institution_id|institution_name". Returns null
        /// once the clinician is stored, otherwise the text to report as the error.
        /// </summary>
        private static string StoreClinician(Clinician clinician, string reply)
        {
            string[] fields = reply.Split('|');
            if (fields[0] != "0")
            {
                return reply;
            }
            DBManager.username = clinician.username;
            DBManager.clinicianID = fields[1];
            DBManager.name = fields[2];
            DBManager.surname = fields[3];
            DBManager.institutionID = fields[5];
            DBManager.institution = fields[6];
            return null;
        }

        /// <summary>
        /// Rows "id|name|surname|date_of_birth|gender|height|injury|arm|notes"; the notes may hold
        /// '|' themselves. Rows with fewer fields are skipped.
        /// </summary>
        private static List<Patient> ParsePatients(string reply)
        {
            List<Patient> patients = new List<Patient>();
            if (string.IsNullOrEmpty(reply) || reply.StartsWith("Error"))
            {
                return patients;
            }
            foreach (string row in reply.Split('\t'))
            {
                string[] p = row.Split('|');
                if (p.Length < 8)
                {
                    Debug.LogWarning("DatabaseConnection: patient row skipped: " + row);
                    continue;
                }
                patients.Add(new Patient(p[0], p[1], p[2], p[3], p[4], p[5], p[6], p[7], string.Join("|", p, 8, p.Length - 8)));
            }
            return patients;
        }

        /// <summary>
        /// Null for no reply, an empty reply, an error text or a reply the parser rejects.
        /// </summary>
        private static T Parse<T>(string reply, Func<string, T> parse) where T : class
        {
            if (string.IsNullOrEmpty(reply) || reply.StartsWith("Error"))
            {
                return null;
            }
            try
            {
                return parse(reply);
            }
            catch (Exception e)
            {
                Debug.LogError($"DatabaseConnection: could not read the reply '{reply}': {e.Message}");
                return null;
            }
        }
    }
}
