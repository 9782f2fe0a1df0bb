// Small working replacement of the app's web API server, for running and testing the app on this machine (not the real server).
// The server's own data: tables kept in memory, seeded at start.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WebApi
{
    public class InstitutionRow
    {
        public int Id;
        public string Name = "", Address = "", Country = "", Phone = "", Email = "", InstitutionType = "", Description = "";
    }

    public class DeviceRow
    {
        public string MacAddress = "";
        public string AppVersion = "";
        public int ServiceRequested;
    }

    public class ClinicianRow
    {
        public int Id;
        public string Username = "";
        /// <summary>Seeds only: a plain password, hashed when the seed is added and then cleared.</summary>
        public string Password;
        public string PasswordHash = "", PasswordSalt = "";
        public string Name = "", Surname = "", Title = "";
        public int InstitutionId;
    }

    public class PatientRow
    {
        public int Id;
        public int InstitutionId;
        public string Name = "", Surname = "", DateOfBirth = "", Gender = "", Height = "", Injury = "", Arm = "", Notes = "";
    }

    /// <summary>A therapy program, or a program template (PatientId 0).</summary>
    public class ProgramRow
    {
        public int Id;
        public int PatientId;
        public string Name = "", Scenarios = "", Difficulties = "", Times = "", SecondSettings = "", Joints = "";
        public string GalterioMode = "0", Random = "0", Pause = "0";
    }

    public class TherapySessionRow
    {
        public int Id;
        public int PatientId, ClinicianId, InstitutionId;
        public string DateTime = "";
        public int ScenarioId, Difficulty, TimePlayed, SetTime, Score, DeviceMode, JointMode, Arm, Force, RomX, RomY, SecondSetting;
    }

    public class AssessmentSessionRow
    {
        public int Id;
        public int PatientId, ClinicianId, AssessmentId;
        public string DateTime = "";
        public string ResultData = "";
    }

    public class BugReportRow
    {
        public int Id;
        public string MacAddress = "", Description = "", DateTime = "";
    }

    public class AppVersionRow
    {
        public string Version = "", DownloadLink = "";
    }

    /// <summary>All tables; this is also the shape of a seed that Store.Add adds.</summary>
    public class StoreData
    {
        public List<InstitutionRow> Institutions = new List<InstitutionRow>();
        public List<DeviceRow> Devices = new List<DeviceRow>();
        public List<ClinicianRow> Clinicians = new List<ClinicianRow>();
        public List<PatientRow> Patients = new List<PatientRow>();
        public List<ProgramRow> TherapyPrograms = new List<ProgramRow>();
        public List<ProgramRow> ProgramTemplates = new List<ProgramRow>();
        public List<TherapySessionRow> TherapySessions = new List<TherapySessionRow>();
        public List<AssessmentSessionRow> AssessmentSessions = new List<AssessmentSessionRow>();
        public List<BugReportRow> BugReports = new List<BugReportRow>();
        public AppVersionRow AppVersion;
    }

    /// <summary>
    /// The data, from the built-in seed. Endpoints.Handle holds the lock while a request reads or changes it; a test
    /// that touches Data directly while the server runs should lock Sync too.
    /// </summary>
    public class Store
    {
        public readonly object Sync = new object();
        public StoreData Data { get; } = BuiltInSeed();

        public static StoreData BuiltInSeed()
        {
            StoreData data = new StoreData();
            data.Institutions.Add(new InstitutionRow
            {
                Id = 1,
                Name = "Rehab Clinic North",
                Address = "Main St 1",
                Country = "Slovenia",
                Phone = "+386 1 234 567",
                Email = "info@clinic.example",
                InstitutionType = "Hospital",
                Description = "Outpatient rehab"
            });
            // The app's own version (the engine stand-in's Application.version), so a start is up to date.
            data.AppVersion = new AppVersionRow { Version = "1.0.0", DownloadLink = "https://downloads.rehabclinic.example/app/1.5.0" };
            return data;
        }

        /// <summary>
        /// Adds the rows of a seed: rows without an id get the next free one, clinicians' plain passwords are hashed,
        /// a given app version replaces the current one.
        /// </summary>
        public void Add(StoreData seed)
        {
            AddRows(Data.Institutions, seed.Institutions, r => r.Id, (r, id) => r.Id = id);
            Data.Devices.AddRange(seed.Devices ?? new List<DeviceRow>());
            foreach (ClinicianRow c in seed.Clinicians ?? new List<ClinicianRow>())
            {
                if (Data.Clinicians.Any(x => x.Username == c.Username))
                {
                    throw new InvalidDataException("Seed clinician username already exists: " + c.Username);
                }
                if (c.Password != null)
                {
                    SetPassword(c, c.Password);
                }
                AddRows(Data.Clinicians, new List<ClinicianRow> { c }, r => r.Id, (r, id) => r.Id = id);
            }
            AddRows(Data.Patients, seed.Patients, r => r.Id, (r, id) => r.Id = id);
            AddRows(Data.TherapyPrograms, seed.TherapyPrograms, r => r.Id, (r, id) => r.Id = id);
            AddRows(Data.ProgramTemplates, seed.ProgramTemplates, r => r.Id, (r, id) => r.Id = id);
            AddRows(Data.TherapySessions, seed.TherapySessions, r => r.Id, (r, id) => r.Id = id);
            AddRows(Data.AssessmentSessions, seed.AssessmentSessions, r => r.Id, (r, id) => r.Id = id);
            AddRows(Data.BugReports, seed.BugReports, r => r.Id, (r, id) => r.Id = id);
            if (seed.AppVersion != null)
            {
                Data.AppVersion = seed.AppVersion;
            }
        }

        public static int NextId<T>(List<T> rows, Func<T, int> id)
        {
            return rows.Count == 0 ? 1 : rows.Max(id) + 1;
        }

        public static void SetPassword(ClinicianRow clinician, string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            clinician.PasswordSalt = Convert.ToBase64String(salt);
            clinician.PasswordHash = Convert.ToBase64String(Hash(password, salt));
            clinician.Password = null;
        }

        public static bool CheckPassword(ClinicianRow clinician, string password)
        {
            try
            {
                byte[] expected = Convert.FromBase64String(clinician.PasswordHash);
                byte[] actual = Hash(password, Convert.FromBase64String(clinician.PasswordSalt));
                return CryptographicOperations.FixedTimeEquals(expected, actual);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static byte[] Hash(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 100000, HashAlgorithmName.SHA256, 32);
        }

        private static void AddRows<T>(List<T> table, List<T> rows, Func<T, int> id, Action<T, int> setId)
        {
            foreach (T row in rows ?? new List<T>())
            {
                if (id(row) <= 0)
                {
                    setId(row, NextId(table, id));
                }
                else if (table.Any(r => id(r) == id(row)))
                {
                    throw new InvalidDataException(typeof(T).Name + " id " + id(row) + " already exists");
                }
                table.Add(row);
            }
        }
    }
}
