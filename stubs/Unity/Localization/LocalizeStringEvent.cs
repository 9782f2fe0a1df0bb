// Stand-in of UnityEngine.Localization.Components.LocalizeStringEvent (Unity's Localization package) for running the scripts under plain .NET.
using UnityEngine.Localization.Events;

namespace UnityEngine.Localization.Components
{
    /// <summary>Raises OnUpdateString with its string's text when enabled, when the entry changes and when
    /// the selected locale changes (a scene wires OnUpdateString to a text's setter).</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        private LocalizedString m_StringReference = new LocalizedString();
        private UnityEventString m_UpdateString = new UnityEventString();

        public LocalizedString StringReference
        {
            get => m_StringReference;
            set
            {
                m_StringReference = value;
                if (isActiveAndEnabled)
                {
                    RefreshString();
                }
            }
        }

        public UnityEventString OnUpdateString
        {
            get => m_UpdateString;
            set => m_UpdateString = value;
        }

        public void SetEntry(string entryName)
        {
            m_StringReference ??= new LocalizedString();
            m_StringReference.TableEntryReference = entryName;
            if (isActiveAndEnabled)
            {
                RefreshString();
            }
        }

        public void RefreshString()
        {
            if (m_StringReference == null || string.IsNullOrEmpty(m_StringReference.TableEntryReference))
            {
                return;
            }
            m_UpdateString?.Invoke(m_StringReference.GetLocalizedString());
        }

        private void OnEnable()
        {
            Settings.LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
            RefreshString();
        }

        private void OnDisable()
        {
            Settings.LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
        }

        private void OnSelectedLocaleChanged(Locale locale) => RefreshString();
    }
}
