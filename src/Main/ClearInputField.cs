/*
 * Every frame the clear control is shown only while the input field holds text, and ClearInput
 * empties the field, which hides the control on the next frame.
 */
using TMPro;
using UnityEngine;

namespace Main {
    public class ClearInputField : MonoBehaviour {
        [SerializeField]
        private TMP_InputField inputField;

        [SerializeField]
        private GameObject clear;

        private void Update() {
            clear.SetActive(inputField.text != "");
        }

        /// <summary>
        /// Clears the text in the input field.
        /// </summary>
        public void ClearInput() {
            inputField.text = "";
        }
    }
}
