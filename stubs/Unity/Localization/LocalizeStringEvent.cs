// Stand-in of UnityEngine.Localization.Components.LocalizeStringEvent (Unity's Localization package) for running the scripts under plain .NET.
namespace UnityEngine.Localization.Components
{
    /// <summary>The string reference of a localized text. Nothing is wired to its update event here, so setting
    /// the entry only records it.</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        public LocalizedString StringReference { get; set; } = new LocalizedString();

        public void SetEntry(string entryName)
        {
            StringReference ??= new LocalizedString();
            StringReference.TableEntryReference = entryName;
        }
    }
}
