// Stand-in of UnityEngine.Localization.Locale and LocaleIdentifier (Unity's Localization package) for running the scripts under plain .NET.
using System;
using System.Globalization;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        private readonly string code;

        public LocaleIdentifier(string code)
        {
            this.code = code ?? "";
        }

        /// <summary>
        /// This stub maps only these eight languages and gives an empty code for every other
        /// SystemLanguage, while Unity maps most system languages to their codes.
        /// </summary>
        public LocaleIdentifier(SystemLanguage systemLanguage)
        {
            switch (systemLanguage)
            {
                case SystemLanguage.Basque: code = "eu"; break;
                case SystemLanguage.English: code = "en"; break;
                case SystemLanguage.French: code = "fr"; break;
                case SystemLanguage.German: code = "de"; break;
                case SystemLanguage.Italian: code = "it"; break;
                case SystemLanguage.Portuguese: code = "pt"; break;
                case SystemLanguage.Slovenian: code = "sl"; break;
                case SystemLanguage.Spanish: code = "es"; break;
                default: code = ""; break;
            }
        }

        public string Code => code ?? "";

        /// <summary>The culture of the code, or null when .NET does not know it.</summary>
        public CultureInfo CultureInfo
        {
            get
            {
                if (string.IsNullOrEmpty(code))
                {
                    return null;
                }
                try
                {
                    return CultureInfo.GetCultureInfo(code);
                }
                catch (CultureNotFoundException)
                {
                    return null;
                }
            }
        }

        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);

        public static implicit operator LocaleIdentifier(SystemLanguage systemLanguage) => new LocaleIdentifier(systemLanguage);

        public bool Equals(LocaleIdentifier other) => string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Code);

        public override string ToString()
        {
            CultureInfo culture = CultureInfo;
            return $"{(culture != null && culture.EnglishName != "" ? culture.EnglishName : "Custom")}({Code})";
        }
    }

    /// <summary>A language the tables are in; as the format provider it gives its culture's number and date formats.</summary>
    public class Locale : Object, IFormatProvider
    {
        private readonly CultureInfo culture;

        internal Locale(LocaleIdentifier identifier)
        {
            Identifier = identifier;
            culture = identifier.CultureInfo ?? CultureInfo.InvariantCulture;
            string language = identifier.CultureInfo?.EnglishName;
            LocaleName = string.IsNullOrEmpty(language) || language.StartsWith("Unknown") ? identifier.Code : $"{language} ({identifier.Code})";
            name = LocaleName;
        }

        public LocaleIdentifier Identifier { get; }

        public string LocaleName { get; set; }

        public object GetFormat(Type formatType) => culture.GetFormat(formatType);

        public override string ToString() => LocaleName;
    }
}
