// Small working replacement of the app's web API server, for running and testing the app on this machine (not the real server).
// The endpoints DatabaseConnection calls (shared/notes/web-api.md §2-§3): form fields in, plain text out.
// Rows are joined by '\t', fields by '|'; "0" means success; an empty body means "none".

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WebApi
{
    public class Endpoints
    {
        private const string DeviceNotFound = "Device not found!";
        private const string UserExists = "User already exists!";

        private readonly Store store;
        private readonly string encryptionKey;
        private readonly Dictionary<string, Func<Dictionary<string, string>, string>> handlers;
        private StoreData data => store.Data;

        public Endpoints(Store store, string encryptionKey)
        {
            this.store = store;
            this.encryptionKey = encryptionKey;
            handlers = new Dictionary<string, Func<Dictionary<string, string>, string>>
            {
                ["authenticate_clinician"] = AuthenticateClinician,
                ["get_institution"] = GetInstitution,
                ["does_clinician_exist"] = DoesClinicianExist,
                ["create_clinician"] = CreateClinician,
                ["create_patient"] = CreatePatient,
                ["update_patient"] = UpdatePatient,
                ["delete_patient"] = DeletePatient,
                ["list_patients"] = ListPatients,
                ["list_therapy_programs"] = ListTherapyPrograms,
                ["create_therapy_program"] = CreateTherapyProgram,
                ["update_therapy_program"] = UpdateTherapyProgram,
                ["delete_therapy_program"] = DeleteTherapyProgram,
                ["create_therapy_session"] = CreateTherapySession,
                ["get_last_therapy_session"] = GetLastTherapySession,
                ["list_therapy_sessions"] = ListTherapySessions,
                ["list_assessment_sessions"] = ListAssessmentSessions,
                ["create_assessment_session"] = CreateAssessmentSession,
                // A replacement of a licence server always refuses: no data, setting or date makes it answer a licence.
                ["get_device_license"] = f => DeviceNotFound,
                ["get_latest_app_version"] = GetLatestAppVersion,
                ["update_device_version"] = UpdateDeviceVersion,
                ["update_device_service_flag"] = UpdateDeviceServiceFlag,
                ["create_bug_report"] = CreateBugReport,
                ["list_program_templates"] = f => ProgramRows(data.ProgramTemplates)
            };
        }

        /// <summary>
        /// Answers one request ("name.php" or "name"); null for an unknown endpoint.
        /// </summary>
        public string Handle(string endpoint, Dictionary<string, string> form)
        {
            string name = endpoint.EndsWith(".php", StringComparison.OrdinalIgnoreCase) ? endpoint[..^4] : endpoint;
            if (!handlers.TryGetValue(name, out Func<Dictionary<string, string>, string> handler))
            {
                return null;
            }
            lock (store.Sync)
            {
                return handler(form);
            }
        }

        // Clinicians and institution

        private string AuthenticateClinician(Dictionary<string, string> f)
        {
            string username = Get(f, "username");
            string password = Get(f, "password", false);
            if (username == "" || password == "")
            {
                return "Username and password are required";
            }
            ClinicianRow c = FindClinician(username);
            if (c == null || !Store.CheckPassword(c, password))
            {
                return "Invalid username or password";
            }
            string institution = data.Institutions.FirstOrDefault(i => i.Id == c.InstitutionId)?.Name ?? "";
            return Join("0", c.Id, c.Name, c.Surname, c.Title, c.InstitutionId, institution);
        }

        private string GetInstitution(Dictionary<string, string> f)
        {
            string missing = Missing(f, "institution_id");
            if (missing != null)
            {
                return missing;
            }
            InstitutionRow i = data.Institutions.FirstOrDefault(x => x.Id.ToString() == Get(f, "institution_id"));
            if (i == null)
            {
                return "Error: Institution not found";
            }
            string[] fields = { i.Name, i.Address, i.Country, i.Phone, i.Email, i.InstitutionType, i.Description };
            return i.Id + "|" + string.Join("|", fields.Select(Encrypt));
        }

        private string DoesClinicianExist(Dictionary<string, string> f)
        {
            return Missing(f, "username") ?? (FindClinician(Get(f, "username")) != null ? UserExists : "No clinicians found!");
        }

        private string CreateClinician(Dictionary<string, string> f)
        {
            string username = Clean(Get(f, "username"));
            string password = Get(f, "password", false);
            if (username == "" || password == "" || Get(f, "institution_id") == "")
            {
                return "Username, password, and institution ID are required";
            }
            if (!Int(Get(f, "institution_id"), out int institutionId) || data.Institutions.All(i => i.Id != institutionId))
            {
                return "Error: Institution not found";
            }
            if (FindClinician(username) != null)
            {
                return UserExists;
            }
            ClinicianRow c = new ClinicianRow
            {
                Id = Store.NextId(data.Clinicians, r => r.Id),
                Username = username,
                Name = Clean(Get(f, "name")),
                Surname = Clean(Get(f, "surname")),
                Title = Clean(Get(f, "title")),
                InstitutionId = institutionId
            };
            Store.SetPassword(c, password);
            data.Clinicians.Add(c);
            return "0";
        }

        private ClinicianRow FindClinician(string username)
        {
            return data.Clinicians.FirstOrDefault(c => string.Equals(c.Username, Clean(username), StringComparison.OrdinalIgnoreCase));
        }

        // Patients

        private string CreatePatient(Dictionary<string, string> f)
        {
            string missing = Missing(f, "institution_id");
            if (missing != null)
            {
                return missing;
            }
            if (!Int(Get(f, "institution_id"), out int institutionId) || data.Institutions.All(i => i.Id != institutionId))
            {
                return "Error: Institution not found";
            }
            PatientRow p = new PatientRow { InstitutionId = institutionId };
            string error = ReadPatient(f, p);
            if (error != null)
            {
                return error;
            }
            p.Id = Store.NextId(data.Patients, r => r.Id);
            data.Patients.Add(p);
            return "0";
        }

        private string UpdatePatient(Dictionary<string, string> f)
        {
            PatientRow p = FindPatient(f, out string error);
            if (p == null)
            {
                return error;
            }
            PatientRow updated = new PatientRow { Id = p.Id, InstitutionId = p.InstitutionId };
            error = ReadPatient(f, updated);
            if (error != null)
            {
                return error;
            }
            data.Patients[data.Patients.IndexOf(p)] = updated;
            return "0";
        }

        private string DeletePatient(Dictionary<string, string> f)
        {
            PatientRow p = FindPatient(f, out string error);
            if (p == null)
            {
                return error;
            }
            data.Patients.Remove(p);
            data.TherapyPrograms.RemoveAll(r => r.PatientId == p.Id);
            data.TherapySessions.RemoveAll(r => r.PatientId == p.Id);
            data.AssessmentSessions.RemoveAll(r => r.PatientId == p.Id);
            return "0";
        }

        /// <summary>medical_device_profile_id is accepted and ignored: it never hides a patient.</summary>
        private string ListPatients(Dictionary<string, string> f)
        {
            return Missing(f, "institution_id") ?? string.Join("\t", data.Patients
                .Where(p => p.InstitutionId.ToString() == Get(f, "institution_id"))
                .OrderBy(p => p.Id)
                .Select(p => Join(p.Id, p.Name, p.Surname, p.DateOfBirth, p.Gender, p.Height, p.Injury, p.Arm, p.Notes)));
        }

        private string ReadPatient(Dictionary<string, string> f, PatientRow p)
        {
            string missing = Missing(f, "name", "surname", "date_of_birth");
            if (missing != null)
            {
                return missing;
            }
            if (!DateTime.TryParseExact(Get(f, "date_of_birth"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                return "Error: date_of_birth must be yyyy-MM-dd";
            }
            if (Get(f, "height") != "" && !Int(Get(f, "height"), out _))
            {
                return "Error: height must be a whole number";
            }
            p.Name = Clean(Get(f, "name"));
            p.Surname = Clean(Get(f, "surname"));
            p.DateOfBirth = Get(f, "date_of_birth");
            p.Gender = Clean(Get(f, "gender"));
            p.Height = Get(f, "height");
            p.Injury = Clean(Get(f, "injury"));
            p.Arm = Clean(Get(f, "arm"));
            p.Notes = Clean(Get(f, "notes", false));
            return null;
        }

        private PatientRow FindPatient(Dictionary<string, string> f, out string error)
        {
            error = Missing(f, "patient_id");
            if (error != null)
            {
                return null;
            }
            PatientRow p = data.Patients.FirstOrDefault(x => x.Id.ToString() == Get(f, "patient_id"));
            error = p == null ? "Error: Patient not found" : null;
            return p;
        }

        // Therapy programs and templates

        private string ListTherapyPrograms(Dictionary<string, string> f)
        {
            return Missing(f, "patient_id") ?? ProgramRows(data.TherapyPrograms.Where(r => r.PatientId.ToString() == Get(f, "patient_id")));
        }

        private string CreateTherapyProgram(Dictionary<string, string> f)
        {
            PatientRow p = FindPatient(f, out string error);
            if (p == null)
            {
                return error;
            }
            ProgramRow program = new ProgramRow { PatientId = p.Id };
            error = ReadProgram(f, program);
            if (error != null)
            {
                return error;
            }
            program.Id = Store.NextId(data.TherapyPrograms, r => r.Id);
            data.TherapyPrograms.Add(program);
            return program.Id.ToString();
        }

        private string UpdateTherapyProgram(Dictionary<string, string> f)
        {
            ProgramRow program = FindProgram(f, out string error);
            if (program == null)
            {
                return error;
            }
            ProgramRow updated = new ProgramRow { Id = program.Id, PatientId = program.PatientId };
            error = ReadProgram(f, updated);
            if (error != null)
            {
                return error;
            }
            if (ProgramRow(updated) == ProgramRow(program))
            {
                return "Error: no changes made";
            }
            data.TherapyPrograms[data.TherapyPrograms.IndexOf(program)] = updated;
            return "0";
        }

        private string DeleteTherapyProgram(Dictionary<string, string> f)
        {
            ProgramRow program = FindProgram(f, out string error);
            if (program == null)
            {
                return error;
            }
            data.TherapyPrograms.Remove(program);
            return "0";
        }

        private ProgramRow FindProgram(Dictionary<string, string> f, out string error)
        {
            error = Missing(f, "program_id");
            if (error != null)
            {
                return null;
            }
            ProgramRow program = data.TherapyPrograms.FirstOrDefault(x => x.Id.ToString() == Get(f, "program_id"));
            error = program == null ? "Error: Program not found" : null;
            return program;
        }

        /// <summary>
        /// Lists are comma-separated, one entry per scenario: whole numbers, times in minutes with an optional trailing '.'.
        /// </summary>
        private string ReadProgram(Dictionary<string, string> f, ProgramRow program)
        {
            string missing = Missing(f, "galterio_mode");
            if (missing != null)
            {
                return missing;
            }
            if (!Int(Get(f, "galterio_mode"), out int mode) || mode < 0 || mode > 5)
            {
                return "Error: galterio_mode must be 0 to 5";
            }
            string[] names = { "scenarios", "difficulties", "times", "second_settings", "joints" };
            string[] lists = names.Select(n => new string(Get(f, n).Where(ch => !char.IsWhiteSpace(ch)).ToArray())).ToArray();
            int count = -1;
            for (int i = 0; i < names.Length; i++)
            {
                string[] items = lists[i] == "" ? Array.Empty<string>() : lists[i].Split(',');
                bool valid = items.All(x => Int(names[i] == "times" && x.EndsWith('.') ? x[..^1] : x, out _));
                if (!valid)
                {
                    return "Error: " + names[i] + " must be a comma-separated list of whole numbers";
                }
                if (count >= 0 && items.Length != count)
                {
                    return "Error: scenarios, difficulties, times, second_settings and joints must have the same number of entries";
                }
                count = items.Length;
            }
            program.Name = Clean(Get(f, "name"));
            program.Scenarios = lists[0];
            program.Difficulties = lists[1];
            program.Times = lists[2];
            program.SecondSettings = lists[3];
            program.Joints = lists[4];
            program.GalterioMode = mode.ToString();
            program.Random = Flag(Get(f, "random")) == 1 ? "1" : "0";
            program.Pause = Flag(Get(f, "pause")) == 1 ? "1" : "0";
            return null;
        }

        private static string ProgramRows(IEnumerable<ProgramRow> programs)
        {
            return string.Join("\t", programs.OrderBy(r => r.Id).Select(ProgramRow));
        }

        private static string ProgramRow(ProgramRow r)
        {
            return Join(r.Id, r.Name, r.Scenarios, r.Difficulties, r.Times, r.SecondSettings, r.Joints, r.GalterioMode, r.Random, r.Pause);
        }

        // Therapy sessions

        private string CreateTherapySession(Dictionary<string, string> f)
        {
            string missing = Missing(f, "patient_id", "clinician_id", "institution_id", "date_time", "scenario_id");
            if (missing != null)
            {
                return missing;
            }
            string dateTime = NormalDateTime(Get(f, "date_time"));
            if (dateTime == null)
            {
                return "Error: date_time must be yyyy-MM-dd HH:mm:ss";
            }
            string[] numbers =
            {
                "patient_id", "clinician_id", "institution_id", "scenario_id", "difficulty", "time_played", "set_time", "score",
                "device_mode", "joint_mode", "arm", "force", "rom_x", "rom_y", "second_setting"
            };
            Dictionary<string, int> n = new Dictionary<string, int>();
            foreach (string name in numbers)
            {
                string text = Get(f, name);
                if (text == "")
                {
                    n[name] = name == "second_setting" ? -1 : 0;
                }
                else if (Int(text, out int value))
                {
                    n[name] = value;
                }
                else
                {
                    return "Error: " + name + " must be a whole number";
                }
            }
            if (data.Patients.All(p => p.Id != n["patient_id"]))
            {
                return "Error: Patient not found";
            }
            data.TherapySessions.Add(new TherapySessionRow
            {
                Id = Store.NextId(data.TherapySessions, r => r.Id),
                PatientId = n["patient_id"],
                ClinicianId = n["clinician_id"],
                InstitutionId = n["institution_id"],
                DateTime = dateTime,
                ScenarioId = n["scenario_id"],
                Difficulty = n["difficulty"],
                TimePlayed = n["time_played"],
                SetTime = n["set_time"],
                Score = n["score"],
                DeviceMode = n["device_mode"],
                JointMode = n["joint_mode"],
                Arm = n["arm"],
                Force = n["force"],
                RomX = n["rom_x"],
                RomY = n["rom_y"],
                SecondSetting = n["second_setting"]
            });
            return "0";
        }

        /// <summary>
        /// The newest session of the patient with the same scenario, device mode and arm (and joint mode in device mode 5),
        /// as the 17 fields SessionResult(string) parses; an empty body when there is none.
        /// </summary>
        private string GetLastTherapySession(Dictionary<string, string> f)
        {
            string missing = Missing(f, "patient_id", "scenario_id", "device_mode", "arm");
            if (missing != null)
            {
                return missing;
            }
            if (!Int(Get(f, "patient_id"), out int patient) || !Int(Get(f, "scenario_id"), out int scenario)
                || !Int(Get(f, "device_mode"), out int mode) || !Int(Get(f, "arm"), out int arm))
            {
                return "Error: patient_id, scenario_id, device_mode and arm must be whole numbers";
            }
            int joint = 0;
            if (mode == 5 && !Int(Get(f, "joint_mode"), out joint))
            {
                return "Error: joint_mode is required when device_mode is 5";
            }
            TherapySessionRow s = data.TherapySessions
                .Where(r => r.PatientId == patient && r.ScenarioId == scenario && r.DeviceMode == mode && r.Arm == arm)
                .Where(r => mode != 5 || r.JointMode == joint)
                .OrderByDescending(r => r.DateTime, StringComparer.Ordinal)
                .ThenByDescending(r => r.Id)
                .FirstOrDefault();
            if (s == null)
            {
                return "";
            }
            return Join(s.Id, s.PatientId, s.ClinicianId, s.ScenarioId, s.DateTime, s.Difficulty, s.TimePlayed, s.SetTime, s.Score,
                s.DeviceMode, s.JointMode, s.Arm, s.Force, s.RomX, s.RomY, s.InstitutionId, s.SecondSetting);
        }

        private string ListTherapySessions(Dictionary<string, string> f)
        {
            return Missing(f, "patient_id") ?? string.Join("\t", data.TherapySessions
                .Where(r => r.PatientId.ToString() == Get(f, "patient_id"))
                .OrderBy(r => r.DateTime, StringComparer.Ordinal)
                .ThenBy(r => r.Id)
                .Select(s => Join(s.ScenarioId, s.DateTime, s.Difficulty, s.TimePlayed, s.Score, s.DeviceMode, s.JointMode, s.Arm, s.SetTime)));
        }

        // Assessment sessions

        private string CreateAssessmentSession(Dictionary<string, string> f)
        {
            string missing = Missing(f, "patient_id", "clinician_id", "assessment_id", "date_time", "result_data");
            if (missing != null)
            {
                return missing;
            }
            string dateTime = NormalDateTime(Get(f, "date_time"));
            if (dateTime == null)
            {
                return "Error: date_time must be yyyy-MM-dd HH:mm:ss";
            }
            if (!Int(Get(f, "assessment_id"), out int assessment) || !Int(Get(f, "clinician_id"), out int clinician))
            {
                return "Error: assessment_id and clinician_id must be whole numbers";
            }
            PatientRow p = FindPatient(f, out string error);
            if (p == null)
            {
                return error;
            }
            data.AssessmentSessions.Add(new AssessmentSessionRow
            {
                Id = Store.NextId(data.AssessmentSessions, r => r.Id),
                PatientId = p.Id,
                ClinicianId = clinician,
                AssessmentId = assessment,
                DateTime = dateTime,
                ResultData = Get(f, "result_data", false)
            });
            return "0";
        }

        /// <summary>Rows assessment_id|date_time|data, data being the stored result_data encrypted.</summary>
        private string ListAssessmentSessions(Dictionary<string, string> f)
        {
            return Missing(f, "patient_id") ?? string.Join("\t", data.AssessmentSessions
                .Where(r => r.PatientId.ToString() == Get(f, "patient_id"))
                .OrderBy(r => r.DateTime, StringComparer.Ordinal)
                .ThenBy(r => r.Id)
                .Select(r => r.AssessmentId + "|" + r.DateTime + "|" + Encrypt(r.ResultData)));
        }

        // Device, licence, version, service and bug reports

        private string GetLatestAppVersion(Dictionary<string, string> f)
        {
            AppVersionRow v = data.AppVersion;
            return v == null || v.Version == "" ? "Error: No app version found" : Join(v.Version, v.DownloadLink);
        }

        private string UpdateDeviceVersion(Dictionary<string, string> f)
        {
            string missing = Missing(f, "mac_address", "version");
            if (missing != null)
            {
                return missing;
            }
            DeviceRow device = FindDevice(Get(f, "mac_address"));
            if (device == null)
            {
                return DeviceNotFound;
            }
            device.AppVersion = Clean(Get(f, "version"));
            return "0";
        }

        /// <summary>Records the flag; an unknown MAC gets a device row with no institution and no licence.</summary>
        private string UpdateDeviceServiceFlag(Dictionary<string, string> f)
        {
            string missing = Missing(f, "mac_address", "service_flag");
            if (missing != null)
            {
                return missing;
            }
            int flag = Flag(Get(f, "service_flag"));
            if (flag < 0)
            {
                return "Error: service_flag must be 0 or 1";
            }
            DeviceRow device = FindDevice(Get(f, "mac_address"));
            if (device == null)
            {
                device = new DeviceRow { MacAddress = Clean(Get(f, "mac_address")).ToUpperInvariant() };
                data.Devices.Add(device);
            }
            device.ServiceRequested = flag;
            return "0";
        }

        private string CreateBugReport(Dictionary<string, string> f)
        {
            string missing = Missing(f, "mac_address", "description");
            if (missing != null)
            {
                return missing;
            }
            data.BugReports.Add(new BugReportRow
            {
                Id = Store.NextId(data.BugReports, r => r.Id),
                MacAddress = Clean(Get(f, "mac_address")).ToUpperInvariant(),
                Description = Clean(Get(f, "description", false)),
                DateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
            });
            return "0";
        }

        private DeviceRow FindDevice(string mac)
        {
            return data.Devices.FirstOrDefault(d => string.Equals(d.MacAddress, Clean(mac), StringComparison.OrdinalIgnoreCase));
        }

        // Helpers

        /// <summary>
        /// AES-256-CBC, PKCS7; key = SHA-256 of the UTF-8 key string; output Base64(random 16-byte IV || ciphertext).
        /// </summary>
        private string Encrypt(string plain)
        {
            using Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(encryptionKey ?? ""));
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain ?? ""), iv, PaddingMode.PKCS7);
            return Convert.ToBase64String(iv.Concat(cipher).ToArray());
        }

        private static string Get(Dictionary<string, string> f, string name, bool trim = true)
        {
            if (!f.TryGetValue(name, out string value) || value == null)
            {
                return "";
            }
            return trim ? value.Trim() : value;
        }

        private static string Missing(Dictionary<string, string> f, params string[] names)
        {
            string[] missing = names.Where(n => string.IsNullOrWhiteSpace(Get(f, n))).ToArray();
            return missing.Length == 0 ? null : "Error: Missing required field(s): " + string.Join(", ", missing);
        }

        private static bool Int(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>"1"/"true" is 1, "0"/"false" is 0, anything else -1.</summary>
        private static int Flag(string text)
        {
            string t = text.Trim().ToLowerInvariant();
            return t == "1" || t == "true" ? 1 : t == "0" || t == "false" ? 0 : -1;
        }

        /// <summary>Removes the row and field separators from stored free text.</summary>
        private static string Clean(string text)
        {
            return (text ?? "").Replace("\t", "").Replace("|", "");
        }

        /// <summary>The text when it is a yyyy-MM-dd HH:mm:ss date and time, else null.</summary>
        private static string NormalDateTime(string text)
        {
            return DateTime.TryParseExact(text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _) ? text : null;
        }

        private static string Join(params object[] fields)
        {
            return string.Join("|", fields.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)));
        }
    }
}
