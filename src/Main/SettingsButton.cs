/*
 * Opens a settings card under this button's grandparent, scaling it from zero to full size over
 * 0.4 s of unscaled time with LeanTween. The button is disabled for the length of the animation so
 * a second click cannot start another animation partway through. Each call creates a new instance,
 * and this class never destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Main
{
    public class SettingsButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject _settingsCard;
        private GameObject _settingsInstance;

        public void OpenSettingsCard()
        {
            // Started by name, so the string must match the coroutine method SettingsCard.
            StartCoroutine("SettingsCard");

        }

        private IEnumerator SettingsCard()
        {
            _settingsInstance = Instantiate(_settingsCard, transform.parent.transform.parent);
            _settingsInstance.transform.localScale = Vector3.zero;
            _settingsInstance.transform.LeanScale(new Vector3(1f, 1f, 1f), 0.4f).setEaseOutQuart().setIgnoreTimeScale(true);
            GetComponent<UnityEngine.UI.Button>().interactable = false;
            yield return new WaitForSecondsRealtime(0.4f);
            GetComponent<UnityEngine.UI.Button>().interactable = true;
        }
    }
}
