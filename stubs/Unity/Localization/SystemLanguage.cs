// Stand-in of UnityEngine.SystemLanguage (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Basque = 2,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Portuguese = 28,
        Slovenian = 33,
        Spanish = 34
    }
}
