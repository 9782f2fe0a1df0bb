/*
 * Serializable data for one dropdown entry: a localized parameter name, unit text and a data
 * index.
 */
using UnityEngine.Localization;

namespace Main.Reporting
{
[System.Serializable]
public class AdvancedDropdownOptions
{
    public LocalizedString parameterName;
    public string preLocalizedUnit;
    public LocalizedString unit;
    public int dataIndex;
}
}
