/*
 * Writes the license controller's expiration date as dd.MM.yyyy text once, at start.
 */
using UnityEngine;

public class LicenseText : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text expirationText;
    
    private void Start()
    {
        expirationText.text = Control.LocationPointer.licenseController.expirationDate.ToString("dd.MM.yyyy");
    }
}
