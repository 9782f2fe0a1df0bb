/*
 * Edits one therapy program on screen. On start it copies the program held in
 * LocationPointer.currentTherapyProgram into the title field, the toggles, the mode label and a
 * list of scenario cards. When a patient with an id is set, it also requests that patient's past
 * sessions, so newly added scenarios can reuse their last difficulty and duration. The mode popup
 * and the scenario picker call back into SelectDeviceMode and AddGame. Save and Start copy the UI
 * state back into the program, create it on the server when it has no id or update it otherwise,
 * and let the reply decide whether to go back or launch the games. The current mode is kept only
 * as the localized text of tittleMode, so every save and every add reads the mode id back from
 * that text.
 */
using System.Collections.Generic;
using System.Linq;
using Control;
using Control.ROM;
using Games;
using TMPro;
using Lean.Gui;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Windows;

namespace Main
{
    public class EditTherapyProgram : MonoBehaviour
    {
        [SerializeField] private Image GalterioModeImage;
        [SerializeField] private GameObject popupGalterioMode; // GalteRio's Mode
        [SerializeField] private GameObject confirmDeleteTPPopUpPrefab;
        [SerializeField] private TMP_InputField tittleName;
        [SerializeField] private TextMeshProUGUI tittleMode;

        [SerializeField] private LeanToggle random;
        [SerializeField] private LeanToggle pause;

        /// <summary>
        /// Card objects in display order. Their count enables Save and Start in Update, and
        /// CreateTherapyProgram and UpdateTherapyProgram rebuild activeTP.scenarios from them in
        /// this order.
        /// </summary>
        private List<GameObject> scenarioCards = new List<GameObject>();

        [SerializeField] private GameObject verticalTeLayout;
        [SerializeField] private GameObject therapyScenario;
        [SerializeField] private GameObject scrollEnding;//vertical scroll bar
        [SerializeField] private Sprite[] galterioIcons;
        [SerializeField] private GameObject scenarioPicker;
        [SerializeField] private Button StartButton;
        [SerializeField] private Button SaveButton;

        /// <summary>
        /// Localized mode names indexed by mode id 0 to 5, plus a seventh entry that
        /// GalterioModeName shows for any other id.
        /// </summary>
        [SerializeField] private List<LocalizedString> galterioModeText;
        /// <summary>
        /// Set by DeviceModeButton and destroyed by SelectDeviceMode once a mode is chosen.
        /// </summary>
        private GameObject popupGalterioModeInstance;
        /// <summary>
        /// The scroll-ending object kept as the last child of verticalTeLayout; AddGame moves it
        /// behind each new card.
        /// </summary>
        private GameObject scrollEndingInstance;

        /// <summary>
        /// Starts as the object in LocationPointer.currentTherapyProgram and is written back there
        /// before each create or update request.
        /// </summary>
        private TherapyProgram activeTP;
        /// <summary>
        /// Raw session records of the current patient, one string per session with '|'-separated
        /// fields. It stays empty until the server reply arrives, and games added before then get
        /// the defaults of FindLastUsedSettings.
        /// </summary>
        private List<string> _patientSessionHistory = new List<string>();

        [SerializeField] private AudioClip _clickSound;
        [SerializeField] private AudioClip _backSound;

        // Start is called before the first frame update
        void Start()
        {
            // The program must already be in LocationPointer when this screen starts, because
            // InitialFill and FillTherapyList dereference it directly.
            activeTP = LocationPointer.currentTherapyProgram;
            FetchPatientSessionHistory();

            InitialFill();
            FillTherapyList();
        }
        void Update()
        {
            // A program with no scenario cards can be neither saved nor started. This is
            // re-checked every frame, so it follows every add and remove.
            bool hasGames = scenarioCards.Count > 0;

            if (SaveButton != null)
                SaveButton.interactable = hasGames;

            if (StartButton != null)
                StartButton.interactable = hasGames;
        }

        private void FetchPatientSessionHistory()
        {
            if (LocationPointer.currentPatient != null &&
                !string.IsNullOrEmpty(LocationPointer.currentPatient.id))
            {
                // The reply goes to ResultHandlerListTherapySessions. Without a patient id no
                // request is made and the history stays empty.
                LocationPointer.connectionTimeoutHandler.ListTherapySessions(
                    LocationPointer.currentPatient.id,
                    ResultHandlerListTherapySessions);
            }
        }

        private void ResultHandlerListTherapySessions(string result)
        {
            if (result == null)
            {
                Debug.LogError("Failed to fetch therapy sessions: result is null.");
                return;
            }

            // The reply is a tab-separated list of sessions. A trailing tab leaves an empty last
            // element, which is dropped: "a\tb\t" splits into ["a","b",""] and is trimmed to
            // ["a","b"].
            string[] sessions = result.Split('\t');

            if (sessions.Length > 0 && string.IsNullOrEmpty(sessions[sessions.Length - 1]))
            {
                System.Array.Resize(ref sessions, sessions.Length - 1);
            }

            // An empty reply trims to zero elements and leaves the previous history unchanged.
            if (sessions.Length > 0)
            {
                _patientSessionHistory = new List<string>(sessions);
            }
        }

        /// <summary>
        /// Finds the difficulty and duration of the patient's newest session of the given scenario.
        /// With no history or no match the results stay at Medium and 300.
        /// </summary>
        private void FindLastUsedSettings(TherapyScenarios scenario, out Difficulty difficulty, out int duration)
        {
            difficulty = Difficulty.Medium;
            duration = 300;

            if (_patientSessionHistory.Count == 0)
                return;

            // Field 0 of a record holds the scenario as its numeric enum value, so records are
            // matched by that text. A scenario with value 7 matches a record that starts with
            // "7|".
            string scenarioIdText = ((int)scenario).ToString();

            // The server lists sessions oldest first, so they are read from the end.
            foreach (string session in Enumerable.Reverse(_patientSessionHistory))
            {
                if (string.IsNullOrWhiteSpace(session))
                    continue;

                string[] fields = session.Split('|');
                // Field 8 (duration) is read below, so records with fewer than nine fields are
                // skipped. Field 2 holds the difficulty.
                if (fields.Length < 9)
                    continue;

                if (fields[0] == scenarioIdText)
                {
                    if (int.TryParse(fields[2], out int diffValue) && System.Enum.IsDefined(typeof(Difficulty), diffValue))
                    {
                        difficulty = (Difficulty)diffValue;
                    }

                    if (int.TryParse(fields[8], out int durationValue) && durationValue > 0)
                    {
                        duration = durationValue;
                    }
                    // The newest matching session wins. An invalid difficulty or a non-positive
                    // duration keeps that field's default.
                    return;
                }
            }
        }
        private void InitialFill()
        {
            // SelectDeviceMode, called below, sets the mode label that later saves read the mode
            // back from. It also sets the icon and the Pause lock.
            tittleName.text = activeTP.tName;
            random.On = activeTP.random;
            pause.On = activeTP.pause;
            // galterioMode is stored as a numeric string and is parsed with int.Parse, which throws
            // on non-numeric text.
            SelectDeviceMode((DeviceMode)int.Parse(activeTP.galterioMode));
        }

        /// <summary>
        /// Rebuilds the cards from activeTP.scenarios. Before that it destroys every child of the
        /// layout, including any earlier scroll-ending object.
        /// </summary>
        private void FillTherapyList()
        {
            // clear the previous list
            foreach (Transform child in verticalTeLayout.transform)
            {
                Destroy(child.gameObject);
            }
            // Destroy only takes effect at the end of the frame, so the list is cleared here to
            // stay in step with the layout.
            scenarioCards.Clear();

            if (activeTP.scenarios != null)
            {
                // Parsed the same way as in InitialFill, so the cards are built for the stored
                // mode.
                DeviceMode currentDeviceMode = (DeviceMode)int.Parse(activeTP.galterioMode);

                foreach (GameElement gameElement in activeTP.scenarios)
                {
                    CreateScenarioCard(gameElement, currentDeviceMode);
                }
            }

            // setting the vertical scroll  
            scrollEndingInstance = Instantiate(scrollEnding, verticalTeLayout.transform);
        }

        /// <summary>
        /// Instantiates one card under the layout and configures it for the given mode. The card is
        /// tracked even if it has no TPScenario component.
        /// </summary>
        private void CreateScenarioCard(GameElement gameElement, DeviceMode mode)
        {
            var tpCardGO = Instantiate(therapyScenario, verticalTeLayout.transform);
            var tpcard = tpCardGO.GetComponent<TPScenario>();

            if (tpcard != null)
            {
                tpcard.SetDeviceMode(mode);
                tpcard.Configure(gameElement);
                tpcard.SetClickable(mode);
            }
            scenarioCards.Add(tpCardGO);
        }
        
        /// <summary>
        /// Joint mode forces the Pause toggle on and locks it. Every other mode unlocks it and
        /// leaves its value as it was.
        /// </summary>
        private void UpdatePauseToggleState(DeviceMode mode)
        {
            if (pause == null)
                return;

            bool interactable = true;

            if (mode == DeviceMode.JointMode)
            {
                pause.On = true;
                interactable = false;
            }

            // LeanButton (for Lean.Gui.LeanToggle)
            LeanButton leanButton = pause.GetComponent<LeanButton>();
            if (leanButton != null)
            {
                leanButton.interactable = interactable;
                return;
            }

            // UI.Button (for UnityEngine.UI.Toggle)
            Button uiButton = pause.GetComponent<Button>();
            if (uiButton != null)
            {
                uiButton.interactable = interactable;
            }
        }

        public void SelectDeviceMode(DeviceMode mode)
        {
            // The mode label is read back later by GalterioModeNameToId, so this text is the source
            // of the current mode.
            tittleMode.text = GalterioModeName(((int)mode).ToString());
            // galterioIcons must be ordered by DeviceMode value.
            GalterioModeImage.sprite = galterioIcons[(int)mode];

            // iterate on all items in the list 
            // cannot modify it while iterating on it, therefore, the two steps
            List<GameObject> removebleCards = new List<GameObject>();

            // Each card re-evaluates its clickability for the new mode. A card whose Button ends
            // up non-interactable is removed from the program, so switching modes can drop
            // scenarios.
            foreach (GameObject card in scenarioCards)
            {
                var tpCard = card.GetComponent<TPScenario>();
                if (tpCard != null)
                {
                    tpCard.SetDeviceMode(mode);
                    tpCard.SetClickable(mode);
                    tpCard.UpdatePillsLayout();
                }
                Button cardButton = card.GetComponent<Button>();
                if (cardButton != null && !cardButton.interactable)
                {
                    removebleCards.Add(card);
                }
            }

            foreach (GameObject card in removebleCards)
            {
                scenarioCards.Remove(card);
                Destroy(card);
            }
            // Update the Pause toggle 
            UpdatePauseToggleState(mode);

            // Destroy window
            if (popupGalterioModeInstance != null)
            {
                // Closes the mode popup when the choice came from it. During InitialFill no popup
                // exists, so nothing is destroyed.
                Destroy(popupGalterioModeInstance);
            }
        }

        /// <summary>
        /// Adds a card for a scenario chosen in the picker. It is seeded from the patient's newest
        /// session of that scenario, or with Medium and 300 when there is none.
        /// </summary>
        public void AddGame(TherapyScenarios scenario)
        {
            Difficulty difficulty;
            int duration;
            FindLastUsedSettings(scenario, out difficulty, out duration);

            // Enum.Parse accepts numeric strings, so the id "3" taken from the label gives the
            // DeviceMode with value 3.
            DeviceMode deviceMode = (DeviceMode)System.Enum.Parse(typeof(DeviceMode), GalterioModeNameToId(tittleMode.text));

            // A scenario that has a second setting starts it at 0; one whose type is None gets -1.
            int correctInitialSecondSetting = ScenarioInformation.GetCorrectSecondSetting(scenario) != SecondSettingType.None ? 0 : -1;

            GameElement newGame = new GameElement(
                scenario,
                duration,
                difficulty, 
                JointType.ShoulderFlexionExtension,
                correctInitialSecondSetting
            );

            CreateScenarioCard(newGame, deviceMode);

            // The new card was appended after the scroll-ending object, so that object is moved
            // back to the end.
            if (scrollEndingInstance != null)
            {
                // add to the end of the list
                scrollEndingInstance.transform.SetAsLastSibling();
            }
        }

        // pop - pup menu of different Modes
        public void DeviceModeButton()
        {
            // The popup is placed beside this screen and given a back-reference, so its choice
            // reaches SelectDeviceMode.
            popupGalterioModeInstance = Instantiate(popupGalterioMode, this.transform.parent);
            popupGalterioModeInstance.GetComponent<PopUpGalterioModeScript>().parentScript = this;
        }

        /// <summary>
        /// Removes the first card whose gameid starts with gameid[0]. Later array elements are not
        /// compared, and an id that matches no card does nothing.
        /// </summary>
        public void RemoveGame(int[] gameid)
        {
            GameObject cardToRemove = null;
            foreach (GameObject card in scenarioCards)
            {
                if (card.GetComponent<TPScenario>().gameid[0] == gameid[0])
                {
                    cardToRemove = card;
                    break;
                }
            }

            if (cardToRemove != null)
            {
                scenarioCards.Remove(cardToRemove);
                Destroy(cardToRemove);
            }
        }

        // open the window with a SCENARIO's list
        public void ButtonAddScenario()
        {
            // The picker goes under this object's first child. It is given the current mode so its
            // buttons disable scenarios that mode cannot run.
            GameObject instantiatedPrefab = Instantiate(scenarioPicker, this.transform.GetChild(0));
            TEScenarioList ListScript = instantiatedPrefab.GetComponentInChildren<TEScenarioList>();

            if (ListScript != null)
            {
                DeviceMode currentDeviceMode = (DeviceMode)System.Enum.Parse(typeof(DeviceMode), GalterioModeNameToId(tittleMode.text));
                ListScript.SetCurrentDeviceMode(currentDeviceMode);
            }
        }

        /// <summary>
        /// Saves and then returns to the previous menu. A program without an id is created first,
        /// and the reply must parse as a positive integer to become its id; after a failed create
        /// the menu still goes back. An existing program goes back only on "0" or on a reply that
        /// contains "no changes made".
        /// </summary>
        public void ButtonTpEdit()
        {
            if (string.IsNullOrEmpty(activeTP.id))
            {
                CreateTherapyProgram((result) =>
                {
                    int newId;
                    if (int.TryParse(result, out newId) && newId > 0)
                    {
                        Debug.Log($"New therapy program created with ID: {newId}");
                        activeTP.id = newId.ToString();
                        // The new id is set on the published program as well, so later saves from
                        // this screen take the update path.
                        LocationPointer.currentTherapyProgram.id = newId.ToString();
                        LocationPointer.menuController.ButtonPrevousMenu(false);
                    }
                    else
                    {
                        Debug.LogError("Failed to create new therapy program. Server response: " + result);
                        LocationPointer.menuController.ButtonPrevousMenu(false);
                    }
                });
            }
            else
            {
                UpdateTherapyProgram((result) =>
                {
                    if (result == "0" || result.Contains("no changes made"))
                    {
                        LocationPointer.menuController.ButtonPrevousMenu(false);
                    }
                    else
                    {
                        Debug.LogError("Failed to save program: " + result);
                    }
                });
            }
        }

        /// <summary>
        /// Same save flow as ButtonTpEdit, but a successful save launches the program instead of
        /// going back. On failure the screen stays open.
        /// </summary>
        public void ButtonTpStart()
        {
            if (string.IsNullOrEmpty(activeTP.id))
            {
                CreateTherapyProgram((result) =>
                {
                    int newId;
                    if (int.TryParse(result, out newId) && newId > 0)
                    {
                        Debug.Log($"New therapy program created with ID: {newId}");
                        activeTP.id = newId.ToString();
                        LocationPointer.currentTherapyProgram.id = newId.ToString();

                        PrepareAndLaunchTherapyProgram();
                    }
                    else
                    {
                        Debug.LogError("Failed to create new therapy program. Server response: " + result);
                        Debug.LogError("Failed to save program before starting: " + result);
                    }

                });
            }
            else
            {
                UpdateTherapyProgram((result) =>
                {
                    if (result == "0" || result.Contains("no changes made"))
                    {
                        PrepareAndLaunchTherapyProgram();
                    }
                    else
                    {
                        Debug.LogError("Failed to save program before starting: " + result);
                    }
                });
            }
        }

        /// <summary>
        /// Converts the stored mode id into a DeviceMode in the settings before the program goes to
        /// the scenario loader.
        /// </summary>
        private void PrepareAndLaunchTherapyProgram()
        {
            activeTP.settings.deviceModeValue = GetDeviceMode(activeTP.galterioMode);

            // update before loading
            activeTP = LocationPointer.currentTherapyProgram;
            LocationPointer.dataToMatlab.deviceMode = activeTP.settings.deviceModeValue;

            // The first scenario's joint becomes the joint of interest. With no scenarios the
            // previous value in dataToMatlab stays.
            if (activeTP.scenarios.Any())
            {
                // can be "None" if the TP is empty!
                LocationPointer.dataToMatlab.jointOfInterest = activeTP.scenarios[0].jointType;
            }
            // The loader returns to this edit menu when the games end.
            LocationPointer.scenarioLoader.menuLoadedOnExit = MenusList.TherapyEdit;
            LocationPointer.scenarioLoader.SetGames(activeTP);
        }

        public void ButtonTpDelete()
        {
            // Deletion happens only after the popup confirms, by calling
            // ConfirmDeleteTherapyProgram.
            if (confirmDeleteTPPopUpPrefab != null)
            {
                var popup = Instantiate(confirmDeleteTPPopUpPrefab, this.transform.parent);
                var scriptComponent = popup.GetComponent<DeleteConfirmationPopup>();
                scriptComponent.Initialize(ConfirmDeleteTherapyProgram);
            }
        }

        private void ConfirmDeleteTherapyProgram()
        {
            LocationPointer.connectionTimeoutHandler.DeleteTherapyProgram(activeTP.id, ResultHandlerDeleteTherapyProgram);
        }

        private void ResultHandlerDeleteTherapyProgram(string result)
        {
            // Only the reply "0" counts as success and leaves this screen.
            if (result == "0")
            {
                LocationPointer.menuController.ButtonPrevousMenu(false);
            }
            else
            {
                Debug.LogError("Failed to delete program: " + result);
            }
        }

        /// <summary>
        /// Copies every editable value from the UI into activeTP and publishes it as the current
        /// program before sending the create request. The callback gets the server's raw reply.
        /// </summary>
        private void CreateTherapyProgram(System.Action<string> resultHandlerCallback)
        {
            activeTP.tName = tittleName.text;
            activeTP.galterioMode = GalterioModeNameToId(tittleMode.text);
            activeTP.random = random.On;
            activeTP.pause = pause.On;
            // The settings are derived from the mode id assigned just above, so that assignment
            // must come first.
            activeTP.settings = activeTP.GetSettings(activeTP.galterioMode);

            // Each card's GameElement is taken from its TPScenario and given the card's current
            // difficulty, time, joint and second setting, in card order.
            activeTP.scenarios = scenarioCards.Select(c => { var tp = c.GetComponent<TPScenario>(); var gameElement = tp.currentScenario; gameElement.difficulty = tp.difficulty; gameElement.duration = tp.time; gameElement.jointType = tp.joint; gameElement.secondSetting = tp.secondSetting; return gameElement; }).ToList();

            LocationPointer.currentTherapyProgram = activeTP;

            LocationPointer.connectionTimeoutHandler.CreateTherapyProgram(LocationPointer.currentPatient.id, activeTP, resultHandlerCallback);
        }

        /// <summary>
        /// Does the same UI-to-program copy as CreateTherapyProgram, then sends an update request
        /// instead of a create.
        /// </summary>
        private void UpdateTherapyProgram(System.Action<string> resultHandlerCallback)
        {
            // update static to view changes in this window once opened
            activeTP.tName = tittleName.text;
            activeTP.galterioMode = GalterioModeNameToId(tittleMode.text);
            activeTP.random = random.On;
            activeTP.pause = pause.On;
            activeTP.settings = activeTP.GetSettings(activeTP.galterioMode);

            activeTP.scenarios = scenarioCards.Select(c => { var tp = c.GetComponent<TPScenario>(); var gameElement = tp.currentScenario; gameElement.difficulty = tp.difficulty; gameElement.duration = tp.time; gameElement.jointType = tp.joint; gameElement.secondSetting = tp.secondSetting; return gameElement; }).ToList();
            LocationPointer.currentTherapyProgram = activeTP;

            LocationPointer.connectionTimeoutHandler.UpdateTherapyProgram(activeTP, resultHandlerCallback);
        }

        /// <summary>
        /// Reverse lookup against the strings of the current locale. Unknown text falls back to
        /// "0". galterioModeText must hold the names for ids 0 to 5 in order.
        /// </summary>
        private string GalterioModeNameToId(string name)
        {
            string galterioPadBimanual = galterioModeText[0].GetLocalizedString();
            string galterioPadUnimanual = galterioModeText[1].GetLocalizedString();
            string galterioVerticalBimanual = galterioModeText[2].GetLocalizedString();
            string galterioVerticalUnimanual = galterioModeText[3].GetLocalizedString();
            string galterioSupportSphereGrasp = galterioModeText[4].GetLocalizedString();
            string galterioJointMode = galterioModeText[5].GetLocalizedString();

            // The comparison is exact. If two entries translate to the same text, the lower id
            // wins.
            if (name == galterioPadBimanual)
            {
                return "0";
            }
            else if (name == galterioPadUnimanual)
            {
                return "1";
            }
            else if (name == galterioVerticalBimanual)
            {
                return "2";
            }
            else if (name == galterioVerticalUnimanual)
            {
                return "3";
            }
            else if (name == galterioSupportSphereGrasp)
            {
                return "4";
            }
            else if (name == galterioJointMode)
            {
                return "5";
            }

            return "0";
        }

        /// <summary>
        /// Ids outside 0 to 5 use the seventh entry, so galterioModeText needs at least seven entries.
        /// </summary>
        private string GalterioModeName(string nameId)
        {
            return nameId switch
            {
                "0" => galterioModeText[0].GetLocalizedString(),
                "1" => galterioModeText[1].GetLocalizedString(),
                "2" => galterioModeText[2].GetLocalizedString(),
                "3" => galterioModeText[3].GetLocalizedString(),
                "4" => galterioModeText[4].GetLocalizedString(),
                "5" => galterioModeText[5].GetLocalizedString(),
                _ => galterioModeText[6].GetLocalizedString()
            };
        }

        /// <summary>
        /// Maps the stored mode id to the enum. Any other string, including an empty one, gives
        /// DeviceMode.None.
        /// </summary>
        private DeviceMode GetDeviceMode(string nameId)
        {
            return nameId switch
            {
                "0" => DeviceMode.PadBimanual,
                "1" => DeviceMode.PadUnimanual,
                "2" => DeviceMode.VerticalBimanual,
                "3" => DeviceMode.VerticalUnimanual,
                "4" => DeviceMode.SupportSphere,
                "5" => DeviceMode.JointMode,
                _ => DeviceMode.None
            };
        }

        /// <summary>
        /// Plays the click sound when the toggle is now on and the back sound when it is off. It
        /// needs a LeanToggle on the given object and an AudioSource on this one.
        /// </summary>
        public void PlayToggleSound(GameObject toggle)
        {
            var soundClip = toggle.GetComponent<LeanToggle>().On ? _clickSound : _backSound;

            GetComponent<AudioSource>().PlayOneShot(soundClip, 1.0F);
        }
    }

}
