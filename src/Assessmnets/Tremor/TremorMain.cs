/*
 * Runs a spiral-tracing tremor test. A countdown enables this object's trigger collider, and
 * touching the "Start" marker begins sampling the cursor every 0.02 s while a reference cursor
 * walks the reference spiral one point per sample. After 2193 samples, the point-to-point
 * distances between the drawn and reference spirals are Fourier-transformed, the magnitudes are
 * merged into whole-hertz bins, and the 3–12 Hz part is charted on a new card. The full binned
 * series is kept in FFT for saving. Finishing and discarding both end by unloading the scene and
 * re-enabling the menu camera.
 */
using Assessmnets.Tremor;
using ChartUtil;
using Control;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Series = ChartUtil.Series;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace Assessmnets.Tremor
{
    public class TremorMain : MonoBehaviour
    {
        #region SERIALIZED_VARIABLES

        [SerializeField]
        private LineRenderer referenceSpiral;
        
        [SerializeField]
        private LineRenderer drawnSpiral;

        [SerializeField]
        private GameObject cursor;

        [SerializeField]
        private GameObject start;

        [SerializeField]
        private GameObject end;

        [SerializeField]
        private GameObject referenceCursor;

        [SerializeField]
        private GameObject chart;

        [SerializeField]
        private GameObject reportCard;

        [SerializeField]
        private Transform graphParent;

        #region PRIVATE SERIALIZED FIELDS
        [Space(20)]


        [SerializeField]
        private Button startButton;

        [SerializeField]
        private Button discardButton;

        [SerializeField]
        private TextMeshProUGUI countdownText;

        [Space(20)]

        [SerializeField]
        private AudioListener _audioListener;

        #endregion

        #endregion

        #region PRIVATE VARIABLES

        /// <summary>
        /// Holds the magnitude of each transform output in bin order; CompareSpirals fills it and
        /// DrawGraph indexes it by bin.
        /// </summary>
        private List<float> absFFT;

        // help variables
        private int count = -1;

        /// <summary>
        /// Sized to pointsNumber; CompareSpirals writes the distances into it and the transform
        /// then overwrites them in place.
        /// </summary>
        private Complex32[] distances = new Complex32[pointsNumber];

        /// <summary>
        /// Set on the first touch of the start marker, so later touches cannot start a second
        /// sampling loop.
        /// </summary>
        private bool track;

        private ChartUtil.Series FFT;

        /// <summary>
        /// Sample count for one test: UserDraw stops after index 2192, and DrawGraph reads the
        /// first 1096 bins, about half of this count.
        /// </summary>
        private const int pointsNumber = 2193;
        #endregion

        #region STANDARD_FUNCTIONS

        private void Awake()
        {
            // Publishes this instance through the static pointer so other scripts can reach it.
            TremorLocationPointer.tremorScript = this;

            if (this.discardButton != null)
            {
                this.discardButton.onClick.AddListener(this.ButtonDiscard);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
           
        }

        // Update is called once per frame
        void Update()
        {
            if(LocationPointer.handMovementScript == null) 
            {
                return;
            }
            
            Vector2 normedDevice = LocationPointer.handMovementScript.normalizedPosition;

            // The factor 7 matches the outer radius of the reference spiral, so the full
            // normalized range covers the whole drawing.
            float x = normedDevice.x * 7f;
            float y = normedDevice.y * 7f;

            this.transform.localPosition = new Vector3(x, y, 0);
        }

        private IEnumerator ActivateTrigger()
        {
            this.countdownText.gameObject.SetActive(true);

            Color originalColor = this.countdownText.color;
            Vector3 originalScale = countdownText.transform.localScale;

            // Counts 3, 2, 1, with each number lasting about one second of frame time.
            for (int i = 3; i > 0; i--)
            {
                this.countdownText.text = i.ToString();

                float timer = 0f;
                float duration = 1f;
                while (timer < duration)
                {
                    timer += Time.deltaTime;
                    float t = timer / duration;

                    float alpha = 1f;
                    // Alpha fades in over the first 20% of each second and fades out over the last
                    // 20%, so at t = 0.1 and at t = 0.9 it is 0.5.
                    if (t < 0.2f)
                    {

                        alpha = Mathf.Lerp(0f, 1f, t / 0.2f);
                    }
                    else if (t > 0.8f)
                    {
                        alpha = Mathf.Lerp(1f, 0f, (t - 0.8f) / 0.2f);
                    }
                    this.countdownText.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);

                    // Povećava font sa originalne veličine na 1.5x originalne veličine
                    float scaleMultiplier = Mathf.Lerp(1f, 1.5f, t);
                    countdownText.transform.localScale = originalScale * scaleMultiplier;

                    yield return null;
                }
            }

            // Vraćanje na početnu providnost i veličinu fonta
            this.countdownText.color = originalColor;
            countdownText.transform.localScale = originalScale;

            // The collider is enabled only after the countdown, so the start marker cannot trigger
            // sampling early.
            this.GetComponent<CircleCollider2D>().enabled = true;
            this.countdownText.gameObject.SetActive(false);
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Matches the collider's object name exactly.
            if (collision.name == "Start" && !track)
            {
                this.track = true;
                // A 0.02 s interval gives 50 samples per second, the same rate later passed to
                // Fourier.FrequencyScale.
                this.InvokeRepeating("UserDraw", 0f, 0.02f);
            }
        }

        private void UserDraw()
        {
            count++;
            if (count <= 2192)
            {
                // The reference cursor advances one spiral point per sample, pacing the user along
                // the reference curve.
                this.referenceCursor.transform.position = this.referenceSpiral.GetPosition(count);
            }
            else
            {
                // On the 2194th call, count is 2193; repetition stops before the comparison runs.
                this.CancelInvoke();
                CompareSpirals();
            }

            // These lines also run on that final call, after CompareSpirals, so the drawn line
            // ends with one point more than was compared.
            this.drawnSpiral.positionCount += 1;
            this.drawnSpiral.SetPosition(count, this.cursor.transform.position);

        }

        private void CompareSpirals()
        {
            this.absFFT = new List<float>();
            // array for storing distances between reference spiral and drawn one
            // method for storing distances

            for (int i = 0; i < this.drawnSpiral.positionCount; i++)
            {
                // Points are paired by sample index, so each distance measures how far the user
                // was from the paced reference point at the same moment.
                float distance = Vector3.Distance(this.drawnSpiral.GetPosition(i), this.referenceSpiral.GetPosition(i));

                // The float converts to a complex value with a zero imaginary part.
                distances[i] = distance;
            }
           
            // MathNet transforms the array in place with its default scaling options.
            Fourier.Forward(distances);

            foreach (Complex32 complex in distances)
            {
                // Takes the magnitude of each complex coefficient.
                absFFT.Add(Mathf.Sqrt(complex.Real * complex.Real + complex.Imaginary * complex.Imaginary));
            }
            this.DrawGraph();
        }

        private void DrawGraph()
        {
            // removing high HFF components
            int highestIndex = 0;
            int firstBin = 0;
            List<global::ChartUtil.Data> FFTDataList = new List<global::ChartUtil.Data>();
            // The bin spacing is 50 / 2193 ≈ 0.0228 Hz, so the first 1096 bins span 0 to about
            // 24.97 Hz, below half the sample rate.
            for (int i = 0; i < 1096; i++)
            {
                // Rounding each bin's frequency to whole hertz gives the key that merges
                // neighbouring bins; about 44 bins share each hertz.
                double roundedIndex = System.Math.Round((float)Fourier.FrequencyScale(pointsNumber, 50)[i]);

                // check if it's already in the list
                bool isSaved = false;
                int index = 0;
                // Linear search for an existing entry with the same rounded frequency.
                foreach (Data data in FFTDataList)
                {
                    if (data.x == roundedIndex)
                    {
                        isSaved = true;
                        break;
                    }
                    index++;
                }


                if (isSaved)
                {
                    // average it: running mean over the bins merged so far
                    FFTDataList[index].value += (absFFT[i] - FFTDataList[index].value) / (i - firstBin + 1);
                }
                else
                {
                    // saving it to the list
                    Data newData = new Data();
                    newData.x = (float)roundedIndex;
                    newData.value = absFFT[i];

                    FFTDataList.Add(newData);
                    // Marks where the current hertz group starts; the running mean relies on
                    // frequencies ascending, so each group's bins are contiguous.
                    firstBin = i;
                }
            }
            reportCard.SetActive(true);
            GameObject card = Instantiate(chart, graphParent);
            // FFT keeps the full 0–25 Hz series, and this unfiltered series is what
            // FinishAssessment serializes.
            this.FFT = new Series
            {
                name = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Title_Tremor_Amplitude"),
                show = true,
                colorIndex = -1,
                data = FFTDataList
            };



            // making a new list for Filtered FFT
            List<global::ChartUtil.Data> filteredFFTData = new List<global::ChartUtil.Data>();

            foreach (global::ChartUtil.Data data in FFTDataList)
            {
                // Keeps only the 3–12 Hz entries, with both ends included.
                if (data.x >= 3 && data.x <= 12)
                {
                    filteredFFTData.Add(data);
                }
            }

            // creating the graph
            Series filteredFFT = new Series
            {
                name = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Title_Tremor_Amplitude"),
                show = true,
                colorIndex = -1,
                data = filteredFFTData
            };

            string yAxisName = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Title_Amplitude");
            string dataName = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Title_Frequency");
            string title = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Title_Tremor_Frequency_Analysis");

            Locale cultureInfo = LocalizationSettings.SelectedLocale;

            // setting options
            card.GetComponent<ChartUtil.ChartOptions>().yAxis.title = yAxisName;
            card.GetComponent<ChartUtil.ChartOptions>().yAxis.axisDivision = 10;
            card.GetComponent<ChartUtil.ChartOptions>().xAxis.title = dataName;
            card.GetComponent<ChartUtil.ChartOptions>().title.mainTitle = title;
            // An empty culture name is used when no locale is selected.
            card.GetComponent<ChartUtil.ChartOptions>().plotOptions.cultureInfoName = cultureInfo != null ? cultureInfo.Identifier.Code : "";
            card.GetComponent<ChartUtil.ChartOptions>().plotOptions.columnStacking = ColumnStacking.normal;
            // The card's existing series and categories are replaced, and each column is labelled
            // with its whole-hertz value.
            card.GetComponent<ChartUtil.ChartData>().series.Clear();
            card.GetComponent<ChartUtil.ChartData>().series.Add(filteredFFT);
            card.GetComponent<ChartUtil.ChartData>().categories.Clear();
            foreach (Data data in filteredFFTData)
            {
                card.GetComponent<ChartUtil.ChartData>().categories.Add(StringFormatter.formatFloat(data.x, "F0"));
            }

        }

        #endregion

        // END STANDARD FUNCTIONS
        #region BUTTON_FUNCTIONS

        public void FinishAssessment()
        {
            // Saving needs all three objects; without them the test still closes through the same
            // handler.
            if (LocationPointer.connectionTimeoutHandler != null && LocationPointer.currentPatient != null && Main.DBManager.clinicianID != null)
            {
                Debug.Log("Saving Assessment: PatientID='" + LocationPointer.currentPatient.id + "', ClinicianID='" + Main.DBManager.clinicianID + "', Scenario='3'");
                // If no analysis has run, FFT is still null and the content is the JSON literal
                // null.
                string jsonContent = JsonConvert.SerializeObject(this.FFT);
                Debug.Log("JSON Data for Assessment: " + jsonContent);

                // Formatiranje DateTime u SQL Server kompatibilan format
                string Date = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                // Both the result callback and the discard callback lead to
                // ResultHandlerCreateAssessmentSession, so the scene closes either way.
                LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(
                    LocationPointer.currentPatient.id,
                    Main.DBManager.clinicianID,
                    "3",
                    Date,
                    jsonContent,
                    this.startButton.transform.parent,
                    this.ResultHandlerCreateAssessmentSession,
                    () =>
                    {
                        Debug.Log("Tremor session creation discarded by user.");
                        this.ResultHandlerCreateAssessmentSession(null);
                    }
                );
            }
            else
            {
                Debug.LogWarning("Required DB connection objects are null, cannot save assessment.");
                // Ako čuvanje ne radi, hvataj sledeću scenu
                ResultHandlerCreateAssessmentSession(null);
            }
        }
        /// <summary>
        /// The result text is not used; the teardown matches DrawReference.ExitTremor.
        /// </summary>
        private void ResultHandlerCreateAssessmentSession(string resultText)
        {
            // we deactivate the listener first
            this.SetAudioListener(false);
            SceneManager.UnloadSceneAsync(SceneNames.Tremor);
            LocationPointer.menuController.EnableCamera(true);
        }
        public void ButtonDiscard()
        {
            this.ResultHandlerCreateAssessmentSession(null);
        }

        public void StartAssessmnet()
        {
            // Disabling the button prevents a second countdown coroutine from starting.
            this.startButton.interactable = false;
            this.StartCoroutine(this.ActivateTrigger());
        }

        public void SetAudioListener(bool enabled)
        {
            if (this._audioListener != null)
            {
                this._audioListener.enabled = enabled;
            }
        }

        #endregion
    }
}
