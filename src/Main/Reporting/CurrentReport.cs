/*
 * Routes report selections from the UI to two view objects built in Awake: a therapy view for
 * lists of Report and an assessment view for a single AssessmentReport. Awake also registers this
 * instance on Control.LocationPointer.currentReport. It builds the assessment view first because
 * the therapy view receives it as a constructor argument. The assessment path hides the scroll
 * chart, then switches on the report's type to pick which serialized dropdown option list to pass
 * along. Every other public method forwards straight to one of the views, so none of them can be
 * used before Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using TMPro;
using System;

namespace Main.Reporting
{
    public class CurrentReport : MonoBehaviour
    {
        [SerializeField] ScrollChart _chart;
        [SerializeField] GameObject _oldChart;
        [SerializeField] GameObject _oldGraph;
        [SerializeField] GameObject _oldChartGrid;

        /// <summary>
        /// The localized option lists and both of these dropdowns go only to the therapy view; the
        /// assessment view gets the dropdowns but not the localized lists.
        /// </summary>
        [SerializeField] List<LocalizedString> GalterioDropdownOptions;
        [SerializeField] TMP_Dropdown GalterioDropdown;

        [SerializeField] List<LocalizedString> DifficultyDropdownOptions;
        [SerializeField] TMP_Dropdown DifficultyDropdown;

        /// <summary>
        /// The first-setting and tremor date dropdowns are handed only to the assessment view.
        /// </summary>
        [SerializeField] TMP_Dropdown FirstSettingDropdown;

        [SerializeField] TMP_Dropdown TremorDateStartDropdown;
        [SerializeField] TMP_Dropdown TremorDateEndDropdown;

        /// <summary>
        /// Per-assessment option lists are not given to either view at construction;
        /// SelectReport(AssessmentReport) passes the one matching the report type on each call.
        /// </summary>
        [SerializeField] List<AdvancedDropdownOptions> _reachingModeDropdownOptions;
        [SerializeField] List<AdvancedDropdownOptions> _elbowModeDropdownOptions;
        [SerializeField] List<AdvancedDropdownOptions> _shoulderModeDropdownOptions;
        [SerializeField] List<AdvancedDropdownOptions> _stabilityModeDropdownOptions;
        [SerializeField] List<AdvancedDropdownOptions> _rapidBaselineDropdownOptions;
        [SerializeField] List<AdvancedDropdownOptions> _precisionAndMotorControlDropdownOptions;
        [SerializeField] List<AdvancedDropdownOptions> _bimanualSynergyDropdownOptions;
        [SerializeField] List<AdvancedDropdownOptions> _functionalSpeedAndReactionModeDropdownOptions;

        private TherapyReportView _therapyView;
        private AssessmentReportView _assessmentView;


        void Awake()
        {
            Control.LocationPointer.currentReport = this;
            _assessmentView = new AssessmentReportView(
                _chart, _oldChart, _oldGraph, _oldChartGrid,
                GalterioDropdown, DifficultyDropdown, FirstSettingDropdown,
                TremorDateStartDropdown, TremorDateEndDropdown);
            // Must come after the assessment view is created, since that instance is passed in
            // here; swapping the two statements would hand the therapy view a null reference.
            _therapyView = new TherapyReportView(
                _chart, _oldGraph, GalterioDropdownOptions, GalterioDropdown,
                DifficultyDropdownOptions, DifficultyDropdown, _assessmentView);
        }

        public void SelectReport(List<Report> currentReports)
        {
            _therapyView.Show(currentReports);
        }

        /// <summary>
        /// The chart is hidden before dispatch and is not re-shown here, so an unknown type logs an
        /// error and leaves the chart hidden. Reaching and Tremor use dedicated view methods; both
        /// stability variants share one option list.
        /// </summary>
        public void SelectReport(AssessmentReport currentReport)
        {
            _chart.gameObject.SetActive(false);
            // The report's type is cast to the Assessments enum, so any value without a named
            // member falls to the default branch.
            switch ((Assessments)currentReport.type)
            {
                case Assessments.Reaching:
                    _assessmentView.ShowReachingList(currentReport, _reachingModeDropdownOptions);
                    break;
                case Assessments.Tremor:
                    _assessmentView.ListTremorReports(currentReport);
                    break;
                case Assessments.ROM_Elbow_Flexion_Extension:
                    _assessmentView.GeneralShowReport(currentReport, _elbowModeDropdownOptions);
                    break;
                case Assessments.ROM_Shoulder_Flexion_Extension:
                    _assessmentView.GeneralShowReport(currentReport, _shoulderModeDropdownOptions);
                    break;
                case Assessments.Stability_Assisted:
                case Assessments.Stability_Unassisted:
                    _assessmentView.GeneralShowReport(currentReport, _stabilityModeDropdownOptions);
                    break;
                case Assessments.Rapid_Baseline:
                    _assessmentView.GeneralShowReport(currentReport, _rapidBaselineDropdownOptions);
                    break;
                case Assessments.Precision_And_Motor_Control:
                    _assessmentView.GeneralShowReport(currentReport, _precisionAndMotorControlDropdownOptions);
                    break;
                case Assessments.Bimanual_Synergy:
                    _assessmentView.GeneralShowReport(currentReport, _bimanualSynergyDropdownOptions);
                    break;
                case Assessments.Functional_Speed_And_Reaction:
                    _assessmentView.GeneralShowReport(currentReport, _functionalSpeedAndReactionModeDropdownOptions);
                    break;
                default:
                    Debug.LogError("Select Report: Unknown Assessment Type: " + currentReport.type.ToString());
                    break;
            }
        }

        public void CheckPlayedDifficulties()
        {
            _therapyView.CheckPlayedDifficulties();
        }

        public void ShowReport()
        {
            _therapyView.ShowReport();
        }

        /// <summary>
        /// Forwards to the assessment view.
        /// </summary>
        public void DropdownFirstSettingOnChange()
        {
            _assessmentView.DropdownFirstSettingOnChange();
        }

        /// <summary>
        /// Forwards to the assessment view.
        /// </summary>
        public void ShowTremorReport()
        {
            _assessmentView.ShowTremorReport();
        }
    }
}
