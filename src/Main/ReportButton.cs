using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Control;
using System.Linq;
using System.Text;

namespace Main
{
    /// <summary>
    /// One row in the report list. It is set either from grouped therapy reports or from a lazily
    /// built assessment report.
    /// </summary>
    public class ReportButton : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI _reportName;
        [SerializeField] TextMeshProUGUI _lastEntry;
        [SerializeField] TextMeshProUGUI _anagram;

        List<Report> currentReports;

        private System.Func<AssessmentReport> _assessmentDataBuilder;

        /// <summary>
        /// Function to be called when getting data regarding a combined group of sessions for the same therapy game
        /// </summary>
        /// <param name="report"></param>
        public void SetData(List<Report> report, string latestDate)
        {
            // report[0] is because each report is separated into groups of reports for a therapy game type
            // So using 0 simply gives us the therapy game type

            // because some results from the database will count sessions conducted by de-activated therapy scenarios
            // fixing this by only checking scenarios that are active
            // And using the ScenarioInformation class to report the numerical value associated with the therapy scenario's enum 
            if (System.Enum.TryParse(report[0].name, out TherapyScenarios parsedEnum))
            {
                _reportName.text = Control.ScenarioInformation.GetLocalizedScenarioName(parsedEnum);
            }
            else
            {
                // Fallback for if it fails to parse
                _reportName.text = AddSpacesToSentence(report[0].name); 
            }

            // Expects a date in year-month-day order with at least two day characters. For
            // "2024-03-15 10:00" the row shows "15 Mar 2024".
            string[] latestDateSplit = latestDate.Split('-');

            latestDateSplit[1] = latestDateSplit[1] switch
            {
                "01" => " Jan ",
                "02" => " Feb ",
                "03" => " Mar ",
                "04" => " Apr ",
                "05" => " May ",
                "06" => " Jun ",
                "07" => " Jul ",
                "08" => " Aug ",
                "09" => " Sep ",
                "10" => " Oct ",
                "11" => " Nov ",
                "12" => " Dec ",
                _ => latestDateSplit[1]
            };

            _lastEntry.text = latestDateSplit[2].Substring(0, 2) + latestDateSplit[1] + latestDateSplit[0];

            _anagram.text = report[0].name.Substring(0, 1);

            currentReports = report;
        }

        public void SetData(Assessments assessmentType, string latestDate, System.Func<AssessmentReport> dataBuilder)
        {
            string rawName = assessmentType.ToString();
            string langKey = "Assessment_" + rawName;
            string localizedName = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", langKey);
            
            // A result containing "Error" is treated as a missing table entry, and the raw enum
            // name is shown with spaces added instead.
            if (!string.IsNullOrEmpty(localizedName) && !localizedName.Contains("Error"))
            {
                _reportName.text = localizedName;
            }
            else
            {
                _reportName.text = AddSpacesToSentence(rawName);
            }
            _lastEntry.text = Control.StringFormatter.DateParser(latestDate);
            _anagram.text = _reportName.text.Substring(0, 1);

            _assessmentDataBuilder = dataBuilder;
        }

        public void SelectReport()
        {
            if (currentReports != null)
            {
                LocationPointer.currentReport.SelectReport(currentReports);
            }
            else if (_assessmentDataBuilder != null)
            {
                // The assessment report is built only when the button is selected.
                LocationPointer.currentReport.SelectReport(_assessmentDataBuilder());
            }
        }

        /// <summary>
        /// Adds a space before each capital letter or digit unless one is already there. For
        /// "BoxAndBlock2" the result is "Box And Block 2".
        /// </summary>
        private string AddSpacesToSentence(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return "";
            StringBuilder newText = new StringBuilder(text.Length * 2);
            newText.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                if (char.IsUpper(text[i]) || char.IsDigit(text[i]))
                    if (text[i - 1] != ' ')
                        newText.Append(' ');
                newText.Append(text[i]);
            }
            return newText.ToString();
        }

    }
}
