// Stand-in of UnityEngine.Localization.Events.UnityEventString (Unity's Localization package) for running the scripts under plain .NET.
using System;
using UnityEngine.Events;

namespace UnityEngine.Localization.Events
{
    [Serializable]
    public class UnityEventString : UnityEvent<string>
    {
    }
}
