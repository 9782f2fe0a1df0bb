using UnityEngine;
using UnityEngine.UI;
using System; // Required for the Action delegate

public class DeleteConfirmationPopup : MonoBehaviour
{
    // This field is in the Inspector
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button confirmButton;

    private Action _onConfirmAction;

    // This method is called by the TherapyProgramsSettings script to set up the popup
    public void Initialize(Action onConfirm)
    {
        // Removing listeners first keeps a repeated Initialize from running the action more than
        // once per click.
        _onConfirmAction = onConfirm;

        // Clear any existing listeners just in case
        cancelButton.onClick.RemoveAllListeners();
        confirmButton.onClick.RemoveAllListeners();

        // Assign button functions
        cancelButton.onClick.AddListener(ClosePopup);
        confirmButton.onClick.AddListener(OnConfirmButtonClicked);
    }

    private void OnConfirmButtonClicked()
    {
        // Execute the delete action
        _onConfirmAction?.Invoke();

        // And close the popup
        ClosePopup();
    }

    public void ClosePopup()
    {
        Destroy(gameObject);
    }
}
