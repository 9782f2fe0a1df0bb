/*
 * Shows a line chart of therapy scores from a list of reports, one report per mode. Show stores
 * the reports and refills the mode dropdown with only the modes that have scores. That refill then
 * rebuilds the difficulty dropdown from the difficulties played in the selected mode, and finally
 * draws the chart. Two pointer lists map dropdown positions back to report indices and difficulty
 * codes, because both dropdowns skip unplayed entries. CheckPlayedDifficulties and ShowReport are
 * public, and each call reads the current dropdown values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using ChartUtil;

namespace Main.Reporting
{
/// <summary>
/// Drives the therapy score chart. Report i is labelled by _galterioDropdownOptions[i], so both lists
/// must use the same mode order.
/// </summary>
public class TherapyReportView
{
    private readonly ScrollChart                           _chart;
    private readonly GameObject                            _oldGraph;
    private readonly List<LocalizedString>                 _galterioDropdownOptions;
    private readonly TMP_Dropdown                          _galterioDropdown;
    private readonly List<LocalizedString>                 _difficultyDropdownOptions;
    private readonly TMP_Dropdown                          _difficultyDropdown;
    private readonly AssessmentReportView                  _assessmentView;

    private List<Report>       _currentReports;
    /// <summary>
    /// Entry k is the _currentReports index for mode dropdown position k. For example, if only
    /// reports 0 and 2 have scores, this holds [0, 2] and position 1 selects report 2.
    /// </summary>
    private readonly List<int> _galterioOptionsPointer      = new List<int>();
    /// <summary>
    /// Entry k is the difficulty code for difficulty dropdown position k, with -1 meaning All. For
    /// example, a mode played only on Easy and Hard gives [-1, 0, 2].
    /// </summary>
    private readonly List<int> _difficultyOptionsPointer = new List<int>();

    public TherapyReportView(
        ScrollChart            chart,
        GameObject             oldGraph,
        List<LocalizedString>  galterioDropdownOptions,
        TMP_Dropdown           galterioDropdown,
        List<LocalizedString>  difficultyDropdownOptions,
        TMP_Dropdown           difficultyDropdown,
        AssessmentReportView   assessmentView
        )
    {
        _chart                      = chart;
        _oldGraph                   = oldGraph;
        _galterioDropdownOptions      = galterioDropdownOptions;
        _galterioDropdown             = galterioDropdown;
        _difficultyDropdownOptions = difficultyDropdownOptions;
        _difficultyDropdown        = difficultyDropdown;
        _assessmentView            = assessmentView;
    }

    public void Show(List<Report> reports)
    {
        _oldGraph.SetActive(false);
        _currentReports = reports;
        CheckPlayedModes();          
    }

    private void CheckPlayedModes()
    {
        var availableOptions = new List<LocalizedString>();
        _galterioOptionsPointer.Clear();

        // A report is listed only if its score list is non-null and non-empty and a label exists
        // at its index. If no report qualifies, the mode dropdown is filled with nothing.
        for (int i = 0; i < _currentReports.Count; ++i)
        {
            if (_currentReports[i].score != null && _currentReports[i].score.Count > 0)
            {
                if (i < _galterioDropdownOptions.Count)
                {
                    availableOptions.Add(_galterioDropdownOptions[i]);
                    _galterioOptionsPointer.Add(i);
                }
                else
                {
                    Debug.LogWarning($"TherapyReportView: GalterioDropdownOptions does not have an entry for index {i}. This mode will not be displayed.");
                }
            }
        }
        
        _galterioDropdown.GetComponent<LocalizeCustomDropdown>().FillList(availableOptions);
        CheckPlayedDifficulties();          
    }

    public void CheckPlayedDifficulties()
    {
        _difficultyOptionsPointer.Clear();
        
        // Ensure _galterioOptionsPointer is not empty and dropdown value is valid
        if (_galterioDropdown.value >= _galterioOptionsPointer.Count || _galterioOptionsPointer.Count == 0)
        {
            // Returning here leaves the difficulty dropdown as it was and skips ShowReport, so no
            // chart is drawn.
            return;
        }
        
        int selectedActualModeIndex = _galterioOptionsPointer[_galterioDropdown.value];

        // _difficultyDropdownOptions is read at indices 0–3 as All, Easy, Medium and Hard. It
        // needs four entries once all three difficulties appear.
        var options = new List<LocalizedString>
        {
            _difficultyDropdownOptions[0]        // "All"
        };
        _difficultyOptionsPointer.Add(-1);       // -1 == All

        // Codes 0, 1 and 2 are Easy, Medium and Hard. Each is added at most once, however many
        // entries use it, and always in that fixed order.
        if (selectedActualModeIndex < _currentReports.Count && _currentReports[selectedActualModeIndex] != null && _currentReports[selectedActualModeIndex].difficulty != null)
        {
            // Easy
            if (_currentReports[selectedActualModeIndex].difficulty.Any(d => d == 0))
            {
                options.Add(_difficultyDropdownOptions[1]);
                _difficultyOptionsPointer.Add(0);
            }

            // Medium
            if (_currentReports[selectedActualModeIndex].difficulty.Any(d => d == 1))
            {
                options.Add(_difficultyDropdownOptions[2]);
                _difficultyOptionsPointer.Add(1);
            }

            // Hard
            if (_currentReports[selectedActualModeIndex].difficulty.Any(d => d == 2))
            {
                options.Add(_difficultyDropdownOptions[3]);
                _difficultyOptionsPointer.Add(2);
            }
        } else
        {
            Debug.LogWarning($"TherapyReportView: No difficulty data found for mode index {selectedActualModeIndex} or _currentReports[mode] is null.");
        }

        _difficultyDropdown.GetComponent<LocalizeCustomDropdown>().FillList(options);
        ShowReport();
    }

    public void ShowReport()
    {
        _assessmentView.DestroyChartInstances();

        if (_galterioOptionsPointer.Count == 0 || _galterioDropdown.value >= _galterioOptionsPointer.Count)
        {
            Debug.LogError("TherapyReportView: No Galterio modes available or invalid dropdown selection. Cannot show report.");
            return;
        }
        
        int actualModeIndex = _galterioOptionsPointer[_galterioDropdown.value]; // This is the actual index in _currentReports
        // The difficulty dropdown position is mapped through _difficultyOptionsPointer to a code,
        // where -1 means All.
        int selectedDifficultyValue = _difficultyOptionsPointer[_difficultyDropdown.value];

        // –– 1) Filtered data from selected mode ––
        if (actualModeIndex < 0 || actualModeIndex >= _currentReports.Count || _currentReports[actualModeIndex] == null) {
            Debug.LogError($"TherapyReportView: _currentReports[{actualModeIndex}] is null or out of bounds. Cannot generate report.");
            return;
        }

        // AsEnumerable selects LINQ's Reverse, which yields a reversed sequence and leaves the
        // stored lists untouched. Scores, difficulties and dates are all reversed, so index i
        // still refers to the same entry in each list.
        var entireScores     = _currentReports[actualModeIndex].score.AsEnumerable().Reverse().ToList();
        var entireDifficulties = _currentReports[actualModeIndex].difficulty.AsEnumerable().Reverse().ToList();
        // Keeps five characters starting at index 5. Every entryDate string must be at least ten
        // characters long, or Substring throws.
        var dates            = _currentReports[actualModeIndex].entryDate.AsEnumerable().Reverse().Select(d => d.Substring(5, 5)).ToList();

        Series[] series;
        List<string> legend = new List<string>();
        
        if (selectedDifficultyValue == -1) // compare all difficulties
        {
            series = AddAllScores(entireScores, entireDifficulties); // Pass both scores and difficulties
            // In All mode every entry is kept, so the dates line up one-to-one with the points of
            // each series.
            legend.AddRange(dates);
        }
        else // selectedDifficultyValue Option
        {
            var scores     = new List<int>();
            var scoreDates = new List<string>();

            // Filtering keeps scores and dates aligned. With difficulties [0, 1, 0] and Easy
            // selected, the entries at indices 0 and 2 are kept together with their dates.
            for (int i = 0; i < entireScores.Count; i++)
            {
                if (entireDifficulties[i] == selectedDifficultyValue)
                {
                    scores.Add(entireScores[i]);
                    scoreDates.Add(dates[i]);
                }
            }

            series = AddDifficultyScores(scores, selectedDifficultyValue);
            legend.AddRange(scoreDates);
        }

        _chart.FillChart(null, series, legend, ChartType.Line, false);
    }

    // -------------------------------------------------
    //  Series builders
    // -------------------------------------------------

    private Series[] AddAllScores(List<int> scores, List<int> difficulties)
    {
        // Builds three series of equal length with one slot per entry. The entry's score goes into
        // its own difficulty's series, and the other two get a hidden zero, so every x position
        // matches the shared date legend. Example: scores [40, 55] with difficulties [2, 0] give
        // Easy [hidden, 55], Medium [hidden, hidden] and Hard [40, hidden].
        var dataEasy   = new List<Data>();
        var dataMedium = new List<Data>();
        var dataHard   = new List<Data>();

        for (int i = 0; i < scores.Count; i++)
        {
            int scoreValue = scores[i];
            switch (difficulties[i])
            {
                case 0: // Easy
                    dataEasy.Add(new Data { value = scoreValue });
                    dataMedium.Add(new Data { value = 0, show = false });
                    dataHard.Add(new Data { value = 0, show = false });
                    break;
                case 1: // Medium
                    dataEasy.Add(new Data { value = 0, show = false });
                    dataMedium.Add(new Data { value = scoreValue });
                    dataHard.Add(new Data { value = 0, show = false });
                    break;
                case 2: // Hard
                    dataEasy.Add(new Data { value = 0, show = false });
                    dataMedium.Add(new Data { value = 0, show = false });
                    dataHard.Add(new Data { value = scoreValue });
                    break;
                // An unknown code still fills its slot, with all three points hidden, so later
                // points keep matching their dates.
                default:
                    Debug.LogWarning($"TherapyReportView: AddAllScores: Unknown difficulty '{difficulties[i]}' at index {i}.");
                    dataEasy.Add(new Data { value = 0, show = false });
                    dataMedium.Add(new Data { value = 0, show = false });
                    dataHard.Add(new Data { value = 0, show = false });
                    break;
            }
        }

        // Legend names are looked up from the string table on each call, so they follow the
        // currently selected locale.
        string legEasy   = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Difficulty_Easy");
        string legMedium = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Difficulty_Medium");
        string legHard   = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Difficulty_Hard");

        var series = new Series[]
        {
            new Series { name = legEasy,   show = true, colorIndex = 0, data = dataEasy   },
            new Series { name = legMedium, show = true, colorIndex = 1, data = dataMedium },
            new Series { name = legHard,   show = true, colorIndex = 2, data = dataHard   }
        };

        return series;
    }

    private Series[] AddDifficultyScores(List<int> scores, int selectedDiff)
    {
        // One series for selected difficulty
        var dataDiff = new List<Data>();

        for (int i = 0; i < scores.Count; i++)
            dataDiff.Add(new Data { value = scores[i] });

        string legDiff = LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable", "Legend_Score");

        // colorIndex is the difficulty code, so a single-difficulty chart uses the same color
        // index (0, 1 or 2) as that difficulty's series in the All chart.
        var series = new Series[]
        {
            new Series { name = legDiff, show = true, colorIndex = selectedDiff,   data = dataDiff }
        };

        return series;
    }
}
}
