/*
 * Offers logout, discard, skip and retry choices after a connection failure. Initialize binds each
 * button to a caller-supplied callback, and each handler runs its callback, if one was given, and
 * then destroys the popup. Logout goes through the clinician overview when one is registered and
 * otherwise through the menu controller's logout path back to the starting menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NoConnectionPopup : MonoBehaviour
{
    [SerializeField] private Button logoutButton;
    [SerializeField] private Button discardButton;
    [SerializeField] private Button skipButton;
    [SerializeField] private Button retryButton;

    public void Initialize(Action retryAction)
    {
        // In the retry-only form, discard just closes the popup and skip is made non-interactive.
        Initialize(retryAction, null, null);
    }

    public void Initialize(Action retryAction, Action discardAction, Action skipAction)
    {
        if (logoutButton != null)
        {
            // Existing listeners are cleared before adding, so calling Initialize again replaces
            // these handlers rather than stacking them.
            logoutButton.onClick.RemoveAllListeners();
            logoutButton.onClick.AddListener(OnLogout);
        }

        if (discardButton != null)
        {
            if (discardAction != null)
            {
                discardButton.onClick.RemoveAllListeners();
                discardButton.onClick.AddListener(() => OnDiscard(discardAction));
            }
            else
            {
                discardButton.onClick.RemoveAllListeners();
                discardButton.onClick.AddListener(() => ClosePopup());
            }
        }

        if (skipButton != null)
        {
            if (skipAction != null)
            {
                skipButton.onClick.RemoveAllListeners();
                skipButton.onClick.AddListener(() => OnSkip(skipAction));
            }
            else
            {
                skipButton.interactable = false;
            }
        }

        if (retryButton != null)
        {
            retryButton.onClick.RemoveAllListeners();
            retryButton.onClick.AddListener(() => OnRetry(retryAction));
        }
    }

    private void OnLogout()
    {
        if (Control.LocationPointer.clinicianOverview != null)
        {
            Control.LocationPointer.clinicianOverview.LogOut();
        }
        else
        {
            Control.LocationPointer.menuController.ButtonPrevousMenu(true);
        }

        ClosePopup();
    }

    private void OnDiscard(Action discardAction)
    {
        if (discardAction != null)
        {
            discardAction();
        }
        ClosePopup();
    }

    private void OnSkip(Action skipAction)
    {
        if (skipAction != null)
        {
            skipAction();
        }
        ClosePopup();
    }

    private void OnRetry(Action retryAction)
    {
        if (retryAction != null)
        {
            retryAction();
        }
        ClosePopup();
    }

    public void AddRetryAction(Action retryAction)
    {
        // Optionally, add an action to the Retry button
        if (retryButton != null)
        {
            // Adds to the listeners set by Initialize rather than replacing them, so one click
            // runs each registered retry callback in the order it was added.
            retryButton.onClick.AddListener(() => OnRetry(retryAction));
        }
    }

    public void ClosePopup()
    {
        // Close the popup (e.g., destroy the GameObject)
        Destroy(gameObject);
    }
}
