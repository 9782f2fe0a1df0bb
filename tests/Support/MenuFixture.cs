using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Control;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;

namespace Tests.Support
{
    /// <summary>
    /// Base of the tests of the online screens: project statics cleared, the web API replacement
    /// back on its seed, and the MainMenu objects built. Licensed tests start behind the licence
    /// check: DBManager holds what a valid licence reply gives (the device's institution).
    /// </summary>
    public abstract class WebTest : EngineTest
    {
        protected readonly MenuFixture App;

        protected WebTest(bool licensed = true)
        {
            MenuFixture.ClearStatics();
            WebApiFixture.Fresh();
            if (licensed)
            {
                DBManager.CurrentLicenseStatus = DBManager.AppLicenseStatus.Valid;
                DBManager.institutionID = MenuFixture.InstitutionId;
                DBManager.institution = MenuFixture.InstitutionName;
            }
            App = new MenuFixture();
        }

        protected static StoreData Data => WebApiFixture.Data;

        /// <summary>The text of a screen's label, found by its serialized field name.</summary>
        protected static string Text(Component owner, string field) => Fields.Get<TMP_Text>(owner, field).text;

        public override void Dispose()
        {
            base.Dispose();
            MenuFixture.ClearStatics();
            LocalizationTables.Folder = MenuFixture.DefaultTables;
        }
    }

    /// <summary>
    /// The MainMenu scene's objects the online screens reach: MenuController with a MenuMapping per
    /// screen (each prefab holding the screen's component and the UI objects its fields point
    /// at) and the licence popup; ConnectionTimeoutHandler with its loading and no-connection
    /// popups; DatabaseConnection, CurrentPatient, DataFromMatlab, DataToMatlab and
    /// ScenarioInformation (MenuScreens.cs has the Main and therapy screens' prefabs).
    /// </summary>
    public partial class MenuFixture
    {
        public const string InstitutionId = "1";
        public const string InstitutionName = "Rehab Clinic North";
        /// <summary>
        /// The string table of the prefab-only labels: the form dropdowns' options (English values as
        /// the code stores them) and the report's "All" difficulties.
        /// </summary>
        public const string OptionTable = "FormOptions";

        public static readonly string DefaultTables = LocalizationTables.Folder;
        private static readonly Lazy<string> tables = new Lazy<string>(WriteTables);

        public MenuController Menu { get; private set; }
        public DataFromMatlab Device { get; private set; }
        /// <summary>The mixer asset the menu and the settings card's volume slider point at.</summary>
        public AudioMixer Mixer { get; } = Media.Mixer("MainMixer");

        public MenuFixture()
        {
            LocalizationTables.Folder = tables.Value;
            GameObject deletePopup = Engine.Prefab("DeleteConfirmationPopup", p => Wire(p.AddComponent<DeleteConfirmationPopup>(),
                "cancelButton", Ui<Button>(p, "Cancel"), "confirmButton", Ui<Button>(p, "Confirm")));
            List<MenuMapping> menus = new List<MenuMapping>
            {
                Map(MenusList.Starting, MenusList.None, null),
                Map(MenusList.Login, MenusList.Starting, LogIn),
                Map(MenusList.Register, MenusList.Starting, Register),
                Map(MenusList.Patients, MenusList.Starting, PatientList),
                Map(MenusList.NewPatient, MenusList.Patients, go => PatientForm(go.AddComponent<NewPatient>(), "addPatientButton", Ui<Button>(go, "Add"),
                    "createPatientText", Key("Patient_Creating"))),
                Map(MenusList.EditPatient, MenusList.Patients, go => PatientForm(go.AddComponent<EditPatient>(), "confirmDeletePatientPopUpPrefab", deletePopup)),
                Map(MenusList.Main, MenusList.Patients, MainScreen),
                Map(MenusList.TherapyPrograms, MenusList.Main, TherapyProgramList),
                Map(MenusList.TherapyEdit, MenusList.TherapyPrograms, go => EditTherapyProgram(go, deletePopup)),
                Map(MenusList.TherapyScenarios, MenusList.Main, TherapyScenarios)
            };
            GameObject licensePopup = Engine.Prefab("LicensePopUp", p => Wire(p.AddComponent<LicensePopUp>(), "licenseText", Ui<TextMeshProUGUI>(p, "Text"),
                "closeButton", Ui<Button>(p, "Close"), "downloadButton", Ui<Button>(p, "Download")));
            GameObject loadingPopup = Engine.Prefab("LoadingPopup", p => Wire(p.AddComponent<LoadingTextController>(),
                "visibleContentParent", Child(p, "Content"), "overlayText", Ui<TextMeshProUGUI>(p, "Text"),
                "loadPhase1Key", Key("Loading_Phase_1"), "loadPhase2Key", Key("Loading_Phase_2"), "loadPhase3Key", Key("Loading_Phase_3"),
                "savePhase1Key", Key("Saving_Phase_1"), "savePhase2Key", Key("Saving_Phase_2"), "savePhase3Key", Key("Saving_Phase_3")));

            Engine.Build(() =>
            {
                GameObject canvas = new GameObject("MainMenu");
                Menu = canvas.AddComponent<MenuController>();
                Wire(Menu, "menuMappings", menus, "licensePopUp", licensePopup, "logoImage", Child(canvas, "Logo"),
                    "mainMenuAudioListener", canvas.AddComponent<AudioListener>(), "_audioMixer", Mixer);
                GameObject managers = new GameObject("Managers");
                Wire(managers.AddComponent<ConnectionTimeoutHandler>(), "loadingPopupPrefab", loadingPopup,
                    "logoutRetryPopupPrefab", NoConnectionPopup("LogoutRetryPopup", "logoutButton", "retryButton"),
                    "discardRetryPopupPrefab", NoConnectionPopup("DiscardRetryPopup", "discardButton", "retryButton"),
                    "discardSkipRetryPopupPrefab", NoConnectionPopup("DiscardSkipRetryPopup", "discardButton", "skipButton", "retryButton"));
                managers.AddComponent<DatabaseConnection>();
                managers.AddComponent<CurrentPatient>();
                Device = managers.AddComponent<DataFromMatlab>();
                managers.AddComponent<DataToMatlab>();
                Wire(managers.AddComponent<ScenarioInformation>(), "_scenarioIcons", new Texture[23]);
            });
            Engine.Step();
        }

        public MenusList Active => Fields.Get<MenusList>(Menu, "activeMenuEnum");

        /// <summary>The screen component of the active menu.</summary>
        public T Screen<T>() => Fields.Get<GameObject>(Menu, "activeMenu").GetComponent<T>();

        /// <summary>Goes to the menu the way a menu button does and waits for the slide to end.</summary>
        public T GoTo<T>(MenusList menu)
        {
            Menu.ButtonNextMenu(menu);
            RunUntil(() => Active == menu);
            return Screen<T>();
        }

        /// <summary>Adds a screen to the menu mappings, with the menu its back button goes to.</summary>
        public void AddMenu(MenusList menu, MenusList back, Action<GameObject> build)
        {
            Fields.Get<List<MenuMapping>>(Menu, "menuMappings").Add(Map(menu, back, build));
        }

        /// <summary>The first active T under the MenuController (popups are instantiated there).</summary>
        public T Popup<T>() where T : Component => Menu.GetComponentInChildren<T>();

        /// <summary>Runs frames until the condition holds; fails the test after 60 s of frame time.</summary>
        public static void RunUntil(Func<bool> condition, string what = "condition")
        {
            Assert.True(Engine.RunUntil(condition, 60f), "Timed out waiting for " + what);
        }

        /// <summary>Presses a button of a component, found by its serialized field name.</summary>
        public static void Press(Component owner, string buttonField)
        {
            Fields.Get<Button>(owner, buttonField).onClick.Invoke();
        }

        /// <summary>Forgets what tests put in LocationPointer and DBManager.</summary>
        public static void ClearStatics()
        {
            foreach (FieldInfo slot in typeof(LocationPointer).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                slot.SetValue(null, null);
            }
            DBManager.LogOut();
            DBManager.completeInstitutionData = null;
            DBManager.MacAddressForPopup = null;
            DBManager.DeviceMacAddress = null;
            DBManager.IsOfflineModeActive = false;
            DBManager.HasInternetConnection = true;
            DBManager.AppCurrentVersion = Application.version;
        }

        public static LocalizedString Key(string entry) => new LocalizedString("GalterioLanguagesTable", entry);

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>A child that starts inactive (messages, prompts and popups a screen shows later).</summary>
        public static GameObject Hidden(GameObject parent, string name)
        {
            GameObject child = Child(parent, name);
            child.SetActive(false);
            return child;
        }

        public static T Ui<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

        /// <summary>Sets serialized fields by name, as a scene or prefab load would.</summary>
        public static T Wire<T>(T target, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                Fields.Set(target, (string)namesAndValues[i], namesAndValues[i + 1]);
            }
            return target;
        }

        public static MenuMapping Map(MenusList menu, MenusList back, Action<GameObject> build)
        {
            return new MenuMapping { menuType = menu, customBackTarget = back, menuPrefab = Engine.Prefab(menu.ToString(), build) };
        }

        private static GameObject NoConnectionPopup(string name, params string[] buttons)
        {
            return Engine.Prefab(name, p =>
            {
                NoConnectionPopup popup = p.AddComponent<NoConnectionPopup>();
                foreach (string button in buttons)
                {
                    Fields.Set(popup, button, Ui<Button>(p, button));
                }
            });
        }

        private static void LogIn(GameObject go)
        {
            LogIn login = go.AddComponent<LogIn>();
            login.usernameField = Ui<TMP_InputField>(go, "Username");
            login.passwordField = Ui<TMP_InputField>(go, "Password");
            login.submitButton = Ui<Button>(go, "Submit");
            login.feedback = Ui<TextMeshProUGUI>(go, "Feedback");
            login.fillAllFields = Key("Login_Fill_All_Fields");
            login.invalidCredentials = Key("Login_Invalid_Credentials");
            login.serverConnectionError = Key("Login_Server_Connection_Error");
            login.clinicianOverview = Engine.Prefab("ClinicianOverview", p => Wire(p.AddComponent<ClinicianOverview>(),
                "nameSurname", Ui<TextMeshProUGUI>(p, "Name"), "institution", Ui<TextMeshProUGUI>(p, "Institution"), "anagram", Ui<TextMeshProUGUI>(p, "Anagram")));
        }

        private static void Register(GameObject go)
        {
            Register register = go.AddComponent<Register>();
            foreach (string field in new[] { "nameField", "surnameField", "usernameField", "passwordField", "repeatPasswordField", "institutionField" })
            {
                Fields.Set(register, field, Ui<TMP_InputField>(go, field));
            }
            register.titleDropdown = Ui<TMP_Dropdown>(go, "Title");
            register.titleDropdown.AddOptions(new List<string> { "Dr.", "Prof." });
            register.submitButton = Ui<Button>(go, "Submit");
            register.feedback = Ui<TextMeshProUGUI>(go, "Feedback");
            register.fillAllFields = Key("Login_Fill_All_Fields");
            register.passwordsDoNotMatch = Key("Register_Passwords_Do_Not_Match");
            register.userAlreadyExists = Key("Register_User_Already_Exists");
            register.serverRegistrationError = Key("Register_Server_Error");
        }

        private static void PatientList(GameObject go)
        {
            Wire(go.AddComponent<PatientList>(),
                "patient", Engine.Prefab("Patient", p => Wire(p.AddComponent<PatientButton>(), "nameSurname", Ui<TextMeshProUGUI>(p, "Name"),
                    "dateOfBirth", Ui<TextMeshProUGUI>(p, "Date"), "anagram", Ui<TextMeshProUGUI>(p, "Anagram"))),
                "patientColumn", Engine.Prefab("PatientColumn", null),
                "_noPatientsText", Hidden(go, "NoPatients"),
                "verticalPatientsLayout", Child(go, "Columns"),
                "searchField", Ui<TMP_InputField>(go, "Search"),
                "loading", Child(go, "Loading"));
        }

        /// <summary>The fields NewPatient and EditPatient share, plus the screen's own.</summary>
        private static void PatientForm(MonoBehaviour form, params object[] more)
        {
            GameObject go = form.gameObject;
            GameObject date = Child(go, "Date");
            Wire(form, "nameField", Ui<TMP_InputField>(go, "Name"), "surnameField", Ui<TMP_InputField>(go, "Surname"),
                "heightField", Ui<TMP_InputField>(go, "Height"), "notesField", Ui<TMP_InputField>(go, "Notes"),
                "dateField", Wire(date.AddComponent<DateDropdown>(), "dayDropdown", Ui<TMP_Dropdown>(date, "Day"),
                    "monthDropdown", Ui<TMP_Dropdown>(date, "Month"), "yearDropdown", Ui<TMP_Dropdown>(date, "Year")),
                "genderDropdown", Options(go, "Gender", "Male", "Female", "Other"),
                "injuryDropdown", Options(go, "Injury", "Cerebrovascular Accident (CVA)", "Traumatic brain injury (TBI)", "Spinal cord injury (SCI)",
                    "Amyotrophic lateral sclerosis (ALS)", "Multiple sclerosis (MS)", "General traumatic injury", "Other"),
                "armDropdown", Options(go, "Arm", "Left", "Right", "Both"),
                "feedback", Ui<TextMeshProUGUI>(go, "Feedback"),
                "fillFieldsError", Key("Patient_Fill_Fields_Error"), "heightError", Key("Patient_Height_Error"));
            Wire(form, more);
        }

        /// <summary>A dropdown whose options are localized strings of the option table.</summary>
        private static TMP_Dropdown Options(GameObject parent, string name, params string[] values)
        {
            TMP_Dropdown dropdown = Ui<TMP_Dropdown>(parent, name);
            dropdown.AddOptions(values.ToList());
            dropdown.gameObject.AddComponent<LocalizeCustomDropdown>().dropdownOptions = values.Select(v => new LocalizedString(OptionTable, v)).ToList();
            return dropdown;
        }

        /// <summary>The TherapyPrograms screen: the patient's program cards in columns, search and Add.</summary>
        public static void TherapyProgramList(GameObject go)
        {
            go.AddComponent<NewTherapyPrgoram>();
            Wire(go.AddComponent<TherapyProgramList>(),
                "therapyProgram", Engine.Prefab("TherapyProgram", p => Wire(p.AddComponent<TherapyProgramButton>(), "tName", Ui<TextMeshProUGUI>(p, "Name"),
                    "galterioMode", Ui<TextMeshProUGUI>(p, "Mode"), "galterioModeIcon", Ui<Image>(p, "Icon"), "galterioIcons", new Sprite[6],
                    "startTherapyProgramButton", Ui<Button>(p, "Start"), "galterioModeText", ModeNames(6))),
                "therapyProgramColumn", Engine.Prefab("TherapyProgramColumn", null),
                "_noTherapyProgrammsText", Hidden(go, "NoPrograms"),
                "verticalTpLayout", Child(go, "Columns"),
                "searchField", Ui<TMP_InputField>(go, "Search"),
                "addTherapyProgramButton", Ui<Button>(go, "Add"),
                "loading", Child(go, "Loading"));
        }

        /// <summary>The device modes' names in DeviceMode order, the first count of them.</summary>
        public static List<LocalizedString> ModeNames(int count)
        {
            string[] modes = { "Bimanual_Pad", "Unimanual_Pad", "Bimanual_Vertical", "Unimanual_Vertical", "Support_Sphere", "Isolated_Joint", "Mixed" };
            return modes.Take(count).Select(m => Key("Galterio_Mode_" + m)).ToList();
        }

        /// <summary>
        /// The program's tables plus the option table the prefabs' dropdowns point at, in a folder
        /// of this test run.
        /// </summary>
        private static string WriteTables()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rehab-tests-tables-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(DefaultTables, "*.json"))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }
            string[] values =
            {
                "Male", "Female", "Other", "Left", "Right", "Both", "Cerebrovascular Accident (CVA)", "Traumatic brain injury (TBI)",
                "Spinal cord injury (SCI)", "Amyotrophic lateral sclerosis (ALS)", "Multiple sclerosis (MS)", "General traumatic injury", "All"
            };
            File.WriteAllText(Path.Combine(folder, OptionTable + ".en.json"),
                System.Text.Json.JsonSerializer.Serialize(values.ToDictionary(v => v, v => v)));
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(folder, true);
            return folder;
        }
    }
}
