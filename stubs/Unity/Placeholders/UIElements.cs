// Stand-in of the UnityEngine.UIElements namespace (Unity's engine API): imported by the scripts, none of its types used.
namespace UnityEngine.UIElements
{
    /// <summary>Base element of UI Toolkit; inert. (Image, Button, Cursor and the like are left out on purpose:
    /// files importing this namespace also import UnityEngine.UI or declare those names.)</summary>
    public class VisualElement
    {
    }
}
