// Stand-in of UnityEngine.PlayerPrefs (Unity's engine API) for running the scripts under plain .NET.
// Kept in a text file under the persistent data path: one "type key value" line each.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        /// <summary>Read from the file on first use after a start or UnityStandIn.Engine.Reset.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    Load();
                }
                return values;
            }
        }

        private static void Load()
        {
            values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                switch (parts[0])
                {
                    case "int":
                        values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                        break;
                    case "float":
                        values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                        break;
                    default:
                        values[key] = Unescape(parts[2]);
                        break;
                }
            }
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only this method writes the file; Unity also writes preferences to disk on its own when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                switch (pair.Value)
                {
                    case int i:
                        lines.Add($"int\t{Escape(pair.Key)}\t{i.ToString(CultureInfo.InvariantCulture)}");
                        break;
                    case float f:
                        lines.Add($"float\t{Escape(pair.Key)}\t{f.ToString("R", CultureInfo.InvariantCulture)}");
                        break;
                    default:
                        lines.Add($"string\t{Escape(pair.Key)}\t{Escape((string)pair.Value)}");
                        break;
                }
            }
            File.WriteAllLines(FilePath, lines, Encoding.UTF8);
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value ?? "";

        /// <summary>Forgets what is in memory, so the next read comes from the file again.</summary>
        internal static void Forget() => values = null;
    }
}
