/*
 * Shows the linked password field's text in plain form while the pointer is over this element, and
 * masks it again when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class PasswordShow : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TMP_InputField passwordField;

    public void OnPointerEnter(PointerEventData eventData)
    {
        passwordField.contentType = TMP_InputField.ContentType.Standard;
        // Rich text is off while revealed so tag-like characters in the password display
        // literally; ForceLabelUpdate redraws the field at once.
        passwordField.richText = false;
        passwordField.ForceLabelUpdate();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        passwordField.contentType = TMP_InputField.ContentType.Password;
        passwordField.richText = true;
        passwordField.ForceLabelUpdate();
    }
}
