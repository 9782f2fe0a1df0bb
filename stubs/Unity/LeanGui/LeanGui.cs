// Stand-in of Lean.Gui's LeanSelectable, LeanButton and LeanToggle (a Unity-side asset) for running the scripts under plain .NET.
using UnityEngine;
using UnityEngine.UI;

namespace Lean.Gui
{
    public class LeanSelectable : Selectable
    {
    }

    public class LeanButton : LeanSelectable
    {
    }

    public class LeanToggle : MonoBehaviour
    {
        /// <summary>Whether the toggle is on; plain state.</summary>
        public bool On { get; set; }
    }
}
