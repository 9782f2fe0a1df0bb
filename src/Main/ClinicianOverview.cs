using TMPro;
using UnityEngine;

namespace Main {
    /// <summary>
    /// Displays clinician info in the menu and handles logout.
    /// </summary>
    public class ClinicianOverview : MonoBehaviour {
        /// <summary>
        /// Displays the clinician's full name.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI nameSurname;

        /// <summary>
        /// Displays the clinician's institution.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI institution;

        /// <summary>
        /// Displays the clinician's initials.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI anagram;

        private void Start() {
            nameSurname.text = DBManager.name + " " + DBManager.surname;
            institution.text = DBManager.institution;
            // Guards Substring against an empty name; a null name would still throw.
            if (DBManager.name != "") {
                anagram.text = DBManager.name.Substring(0, 1);
            }
        }

        /// <summary>
        /// Logs out the user by returning to the previous menu and destroys this object.
        /// </summary>
        public void LogOut() {
            // Passing true tells the menu controller this is a logout, while ChangePatient passes
            // false.
            Control.LocationPointer.menuController.ButtonPrevousMenu(true);
            Destroy(gameObject);
        }
    }
}
