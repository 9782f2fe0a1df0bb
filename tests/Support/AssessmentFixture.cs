using System;
using System.Globalization;
using System.Linq;
using Control;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Support
{
    /// <summary>
    /// Base of the assessment tests (Tremor, ROM, Stability): the program online as PlayTest leaves
    /// it, with the Assessments screen (AssessmentsList and its cards) among the menus.
    /// StartAssessment opens an assessment from its card as the clinician does; Saved waits for its
    /// scene to close and returns the stored session.
    /// </summary>
    public abstract class AssessmentTest : PlayTest
    {
        /// <summary>When the test began, to the second (the saved date has no fractions).</summary>
        private readonly DateTime begun = DateTime.Now.AddSeconds(-1);

        protected AssessmentTest()
        {
            AddMenu(MenusList.Assessments, AssessmentList);
        }

        /// <summary>
        /// Goes to the Assessments screen and presses the assessment's card: AssessmentsList.OpenScene
        /// turns the menu camera off and loads the scene (built by buildScene) additively. Returns
        /// once the scene's objects have started.
        /// </summary>
        protected static void StartAssessment(global::Assessments assessment, Action buildScene)
        {
            string scene = AssessmentInformation.GetScene(assessment);
            Scenes.Register(scene, buildScene);
            Menus.ButtonNextMenu(MenusList.Assessments);
            AssessmentButton card = null;
            RunUntil(() => (card = Menus.GetComponentsInChildren<AssessmentButton>()
                .FirstOrDefault(c => Fields.Get<AssessmentSetupData>(c, "_assessmentData").assessment == assessment)) != null, "the assessment's card");
            card.GetComponent<Button>().onClick.Invoke();
            RunUntil(() => SceneManager.GetSceneByName(scene).isLoaded, "the scene " + scene);
            Engine.Step();
            Assert.False(Menus.gameObject.activeSelf);
        }

        /// <summary>
        /// Runs frames until the assessment's scene has closed and the menu is back; returns the one
        /// session the server stored, checked for the patient, clinician, assessment id and a date
        /// of this run in the app's "yyyy-MM-dd HH:mm:ss" form.
        /// </summary>
        protected AssessmentSessionRow Saved(global::Assessments assessment)
        {
            string scene = AssessmentInformation.GetScene(assessment);
            RunUntil(() => !SceneManager.GetSceneByName(scene).isLoaded && Menus.gameObject.activeSelf, "the saved session and the scene closed");
            AssessmentSessionRow row = Assert.Single(WebApiFixture.Data.AssessmentSessions);
            Assert.Equal((PatientId, ClinicianId, (int)assessment), (row.PatientId, row.ClinicianId, row.AssessmentId));
            DateTime date = DateTime.ParseExact(row.DateTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(date, begun, DateTime.Now);
            return row;
        }

        /// <summary>A button of the scene pressed: what it is wired to runs.</summary>
        protected static Button Wired(GameObject parent, string name, UnityEngine.Events.UnityAction action)
        {
            Button button = Ui<Button>(parent, name);
            button.onClick.AddListener(action);
            return button;
        }

        /// <summary>The Assessments screen: the search field, the column layout and the card prefabs.</summary>
        private static void AssessmentList(GameObject go)
        {
            GameObject card = Engine.Prefab("Assessment", c =>
            {
                Wire(c.AddComponent<AssessmentButton>(), "tName", Ui<TextMeshProUGUI>(c, "Name"),
                    "galterioMode", Ui<TextMeshProUGUI>(c, "Mode"), "galterioModeIcon", Ui<RawImage>(c, "Mode Icon"));
                c.AddComponent<Button>();
            });
            Wire(go.AddComponent<AssessmentsList>(), "Assessment", card, "AssessmentsColumn", Engine.Prefab("Assessments Column", null),
                "verticalAsLayout", Child(go, "Columns"), "searchField", Ui<TMP_InputField>(go, "Search"));
        }
    }
}
