// Stand-in of UnityEngine.WWWForm (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Form fields, posted url-encoded as Unity does for a form without binary data.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
    }
}
