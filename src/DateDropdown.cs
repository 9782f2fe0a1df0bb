using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Control;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Three linked dropdowns for day, month and year; the day list is rebuilt whenever month or year
/// changes so it only offers days that exist.
/// </summary>
public class DateDropdown : MonoBehaviour
{
    public TMP_Dropdown dayDropdown;
    public TMP_Dropdown monthDropdown;
    public TMP_Dropdown yearDropdown;

    private int selectedYear;
    private int selectedMonth;
    private int selectedDay;

    /// <summary>
    /// Order matters: year and month must be set before PopulateDayDropdown, because the day count
    /// comes from DateTime.DaysInMonth(selectedYear, selectedMonth).
    /// </summary>
    private void Start()
    {
        int startYear = 2001;
        int startMonthNo = 1;
        int startDayNo = 1;

        // Populate years from 100 years ago to current year
        PopulateYearDropdown();

        // Find the index in the dropdown that matches startYear
        string startYearString = startYear.ToString();
        // Years are matched by their text, not by index, since the list starts at the current year
        // minus 100 and its indexes shift every year.
        int targetIndex = -1;
        for (int i = 0; i < yearDropdown.options.Count; i++)
        {
            if (yearDropdown.options[i].text == startYearString)
            {
                targetIndex = i;
                break;
            }
        }

        if (targetIndex != -1)
        {
            yearDropdown.value = targetIndex;
            selectedYear = startYear;
        }
        else
        {
            // If the start year isn't found, default to last index (the newest year)
            if (yearDropdown.options.Count > 0)
            {
                // The last option is the current year, because the list is built in ascending
                // order.
                yearDropdown.value = yearDropdown.options.Count - 1;
                selectedYear = int.Parse(yearDropdown.options[yearDropdown.value].text);
            }
            else
            {
                selectedYear = DateTime.Now.Year;
            }
        }

        // Populate the month dropdown
        PopulateMonthDropdown();

        // Now set the month dropdown to the index for startMonthNo (January = 1)
        // If startMonthNo is out of range, default to January (index 0).
        if (startMonthNo >= 1 && startMonthNo <= 12)
        {
            // Month options are always the 12 months in order, so index = month - 1 (March = 3
            // goes to index 2).
            monthDropdown.value = startMonthNo - 1;
            selectedMonth = startMonthNo;
        }
        else
        {
            if (monthDropdown.options.Count > 0)
            {
                monthDropdown.value = 0;
                selectedMonth = 1;
            }
            else
            {
                selectedMonth = 1; // fallback if no months exist
            }
        }

        selectedDay = startDayNo;

        // Populate the day dropdown for the month & year
        PopulateDayDropdown();

        // Attach change listeners
        yearDropdown.onValueChanged.AddListener(delegate { OnYearChanged(yearDropdown); });
        // Listeners are added only after the initial values are set, so setting values during
        // setup does not trigger a rebuild of the day list.
        monthDropdown.onValueChanged.AddListener(delegate { OnMonthChanged(monthDropdown); });
        dayDropdown.onValueChanged.AddListener(delegate { OnDayChanged(dayDropdown); });

        // Initialize the variables from the dropdowns
        if (yearDropdown.options.Count > 0)
            selectedYear = int.Parse(yearDropdown.options[yearDropdown.value].text);

        // Re-reads all three values from the dropdowns so the fields match what is shown, even
        // where a fallback was used above.
        if (monthDropdown.options.Count > 0)
            selectedMonth = monthDropdown.value + 1;

        if (dayDropdown.options.Count > 0)
            selectedDay = int.Parse(dayDropdown.options[dayDropdown.value].text);
        else
            selectedDay = 1; // fallback if no days
    }

    /// <summary>
    /// Builds 101 entries, from the current year minus 100 up to the current year; for example 2025
    /// gives 1925 to 2025.
    /// </summary>
    private void PopulateYearDropdown()
    {
        yearDropdown.ClearOptions();
        List<TMP_Dropdown.OptionData> items = new List<TMP_Dropdown.OptionData>();
        int currentYear = DateTime.Now.Year;
        // from (currentYear - 100) to currentYear, in ascending order
        for (int year = currentYear - 100; year <= currentYear; year++)
        {
            items.Add(new TMP_Dropdown.OptionData(year.ToString()));
        }
        yearDropdown.AddOptions(items);
    }

    private void PopulateMonthDropdown()
    {
        monthDropdown.ClearOptions();
        List<TMP_Dropdown.OptionData> items = new List<TMP_Dropdown.OptionData>();
        for (int month = 1; month <= 12; month++)
        {
            // Month labels come from StringFormatter, so their text is never parsed; the month is
            // always taken from the index.
            string monthShortName = StringFormatter.GetShortMonthString(month);
            items.Add(new TMP_Dropdown.OptionData(monthShortName));
        }
        monthDropdown.AddOptions(items);
    }
    
    /// <summary>
    /// Rebuilds the day list for selectedYear/selectedMonth and keeps selectedDay if it still
    /// exists; otherwise it moves to the last day of the month.
    /// </summary>
    private void PopulateDayDropdown()
    {
        dayDropdown.ClearOptions();
        List<TMP_Dropdown.OptionData> dayItems = new List<TMP_Dropdown.OptionData>();

        // Ensure selectedYear/Month are valid before using them
        if (selectedYear == 0) selectedYear = DateTime.Now.Year; // Fallback if 0
        // Zero would make DateTime.DaysInMonth throw, which can happen if this runs before the
        // year and month are set.
        if (selectedMonth == 0) selectedMonth = 1; // Fallback if 0

        // Leap years are handled here: February 2024 gives 29 days, February 2023 gives 28.
        int daysInMonth = DateTime.DaysInMonth(selectedYear, selectedMonth);

        for (int day = 1; day <= daysInMonth; day++)
        {
            dayItems.Add(new TMP_Dropdown.OptionData(day.ToString()));
        }
        dayDropdown.AddOptions(dayItems);

        string targetDayString = selectedDay.ToString();
        int targetIndexInOptions = -1;
        for(int i=0; i < dayItems.Count; i++)
        {
            if (dayItems[i].text == targetDayString)
            {
                targetIndexInOptions = i;
                break;
            }
        }
        if (targetIndexInOptions != -1)
        {
            dayDropdown.value = targetIndexInOptions;
        }
        else
        {
            // If selectedDay is invalid (e.g., selectedDay=31, daysInMonth=30)
            // default to the last possible day in the month
            dayDropdown.value = dayItems.Count > 0 ? dayItems.Count - 1 : 0;
        }
        
        // Final setting of selectedDay based on the potentially updated dropdown value
        if (dayDropdown.options.Count > 0)
        {
            // Clamped so that a value left over from the old, longer list can't index past the new
            // options.
            int currentSafeDayIndexPDD = Mathf.Clamp(dayDropdown.value, 0, dayDropdown.options.Count -1);
            selectedDay = int.Parse(dayDropdown.options[currentSafeDayIndexPDD].text);
        }
        else
        {
            selectedDay = 1; // Fallback if dayDropdown has no options
        }
    }

    public void OnYearChanged(TMP_Dropdown dropdown)
    {
        // Reads the year from the option text because the index is an offset from currentYear -
        // 100, not a year.
        selectedYear = int.Parse(dropdown.options[dropdown.value].text);
        PopulateDayDropdown();
    }

    public void OnMonthChanged(TMP_Dropdown dropdown)
    {
        selectedMonth = dropdown.value + 1;
        PopulateDayDropdown();
    }

    public void OnDayChanged(TMP_Dropdown dropdown)
    {
        if (dropdown.options.Any())
        {
            selectedDay = int.Parse(dropdown.options[dropdown.value].text);
        }
        else
        {
            selectedDay = 1;
        }
    }
    
    public DateTime GetSelectedDateTime()
    {
        // Years older than the list range, or never set, fall back to the current year.
        int yearForDate = (selectedYear < DateTime.Now.Year - 100 || selectedYear == 0) ? DateTime.Now.Year : selectedYear;
        int monthForDate = (selectedMonth < 1 || selectedMonth > 12) ? 1 : selectedMonth;
        
        int daysInCurrentSetMonth = 1;
        try {
            daysInCurrentSetMonth = DateTime.DaysInMonth(yearForDate, monthForDate);
        } catch (ArgumentOutOfRangeException) { 
            // If year/month combo is invalid, default to a valid one
            yearForDate = DateTime.Now.Year;
            monthForDate = DateTime.Now.Month;
            daysInCurrentSetMonth = DateTime.DaysInMonth(yearForDate, monthForDate);
        }
        // Clamps the day to the month length, so a stored 31 in April becomes 30 and the DateTime
        // constructor can't throw.
        int dayForDate = Mathf.Clamp(selectedDay, 1, daysInCurrentSetMonth);

        return new DateTime(yearForDate, monthForDate, dayForDate); 
    }

    /// <summary>
    /// Shows the given date in all three dropdowns without firing the change callbacks while it
    /// does so.
    /// </summary>
    public void SetDate(DateTime dateToSet)
    {
        // Temporarily disable listeners to avoid recursive calls to PopulateDayDropdown
        var originalYearListeners = yearDropdown.onValueChanged;
        var originalMonthListeners = monthDropdown.onValueChanged;
        var originalDayListeners = dayDropdown.onValueChanged;

        // Swapping in empty events means each value assignment below runs no handler, so
        // PopulateDayDropdown is not re-entered partway through.
        yearDropdown.onValueChanged = new TMP_Dropdown.DropdownEvent();
        monthDropdown.onValueChanged = new TMP_Dropdown.DropdownEvent();
        dayDropdown.onValueChanged = new TMP_Dropdown.DropdownEvent();

        try
        {
            selectedYear = dateToSet.Year;
            selectedMonth = dateToSet.Month;
            selectedDay = dateToSet.Day;

            // --- Year ---
            // Ensure dropdown is populated before finding index (if not already)
            if (yearDropdown.options.Count == 0) PopulateYearDropdown();
            string yearToSetString = selectedYear.ToString();
            int yearIndex = yearDropdown.options.FindIndex(opt => opt.text == yearToSetString);
            // A date outside the 101-year range leaves the year dropdown where it was, while
            // selectedYear keeps the requested value.
            if (yearIndex != -1) { yearDropdown.value = yearIndex; }
            else { Debug.LogWarning($"Year {selectedYear} not found."); }
            yearDropdown.RefreshShownValue();

            // --- Month ---
            if (monthDropdown.options.Count == 0) PopulateMonthDropdown();
            if (selectedMonth >= 1 && selectedMonth <= 12) { monthDropdown.value = selectedMonth - 1; }
            else { Debug.LogWarning($"Month {selectedMonth} invalid, defaulting to Jan."); monthDropdown.value = 0; selectedMonth = 1; }
            monthDropdown.RefreshShownValue();

            // --- Day ---
            // Now call PopulateDayDropdown, which will use the updated selectedYear/Month
            // and attempt to set its own dropdown and the selectedDay correctly.
            PopulateDayDropdown();
            
            // PopulateDayDropdown may have replaced selectedDay with the month's last day, so this
            // searches for the adjusted value.
            string dayToSetString = selectedDay.ToString(); // selectedDay might have been adjusted by PopulateDayDropdown's logic
            int dayIndex = dayDropdown.options.FindIndex(opt => opt.text == dayToSetString);
            if (dayIndex != -1) {
                dayDropdown.value = dayIndex;
            } else {
                if (dayDropdown.options.Count > 0) {
                     // Ensure selectedDay is updated to what the dropdown actually shows
                     selectedDay = int.Parse(dayDropdown.options[dayDropdown.value].text);
                     Debug.LogWarning($"Day {dayToSetString} for {selectedMonth}/{selectedYear} not found or invalid. Dropdown is at {selectedDay}.");
                } else {
                    Debug.LogError("Day dropdown has no options!");
                    selectedDay = 1; 
                }
            }
            dayDropdown.RefreshShownValue();
        }
        finally
        {
            // Restore original listeners
            yearDropdown.onValueChanged = originalYearListeners;
            monthDropdown.onValueChanged = originalMonthListeners;
            dayDropdown.onValueChanged = originalDayListeners;

            // Clears the restored events and adds the three handlers again, so each dropdown ends
            // with exactly one handler whatever it had before.
            yearDropdown.onValueChanged.RemoveAllListeners();
            monthDropdown.onValueChanged.RemoveAllListeners();
            dayDropdown.onValueChanged.RemoveAllListeners();
            yearDropdown.onValueChanged.AddListener(delegate { OnYearChanged(yearDropdown); });
            monthDropdown.onValueChanged.AddListener(delegate { OnMonthChanged(monthDropdown); });
            dayDropdown.onValueChanged.AddListener(delegate { OnDayChanged(dayDropdown); });
        }
    }
}
