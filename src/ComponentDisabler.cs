/*
 * Keeps a control's child hierarchy in step with the interactable state of a Button,
 * TMP_InputField or TMP_Dropdown on the same object. Awake applies the starting state, and Update
 * polls every frame and acts only when a control's interactable value differs from its recorded
 * flag. Disabling turns off child buttons and fades images, raw images and texts to alpha 97.
 * Enabling turns buttons back on and sets alpha to 255.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ComponentDisabler : MonoBehaviour
{
    /// <summary>
    /// These flags hold the last seen interactable state for each control type. Because they start
    /// at true, Awake only has to act for controls that begin non-interactable.
    /// </summary>
    bool wasEnabledButton = true;
    bool wasEnabledInputField = true;
    bool wasEnabledDropdown = true;

    void Awake()
    {
        if (gameObject.GetComponent<Button>() != default)
        {
            if (gameObject.GetComponent<Button>().interactable == false)
            {
                wasEnabledButton = false;
                DisableChild(transform);
            }
        }

        if (gameObject.GetComponent<TMP_InputField>() != default)
        {
            if (gameObject.GetComponent<TMP_InputField>().interactable == false)
            {
                wasEnabledInputField = false;
                DisableChild(transform);
            }
        }

        if (gameObject.GetComponent<TMP_Dropdown>() != default)
        {
            if (gameObject.GetComponent<TMP_Dropdown>().interactable == false)
            {
                wasEnabledDropdown = false;
                DisableChild(transform);
            }
        }
        return;
    }

    void Update()
    {
        if (gameObject.GetComponent<Button>() != default)
        {
            // Comparing against the flag means each change is handled once: when interactable
            // turns false, the hierarchy is faded and the flag flips, so neither branch matches on
            // later frames until interactable turns true again.
            if (wasEnabledButton && gameObject.GetComponent<Button>().interactable == false)
            {
                wasEnabledButton = false;
                DisableChild(transform);
            }
            else if (!wasEnabledButton && gameObject.GetComponent<Button>().interactable == true)
            {
                wasEnabledButton = true;
                EnableChild(transform);
            }
        }

        if (gameObject.GetComponent<TMP_InputField>() != default)
        {
            if (wasEnabledInputField && gameObject.GetComponent<TMP_InputField>().interactable == false)
            {
                wasEnabledInputField = false;
                DisableChild(transform);
            }
            else if (!wasEnabledInputField && gameObject.GetComponent<TMP_InputField>().interactable == true)
            {
                wasEnabledInputField = true;
                EnableChild(transform);
            }
        }

        if (gameObject.GetComponent<TMP_Dropdown>() != default)
        {
            if (wasEnabledDropdown && gameObject.GetComponent<TMP_Dropdown>().interactable == false)
            {
                wasEnabledDropdown = false;
                DisableChild(transform);
                return;
            }
            else if (!wasEnabledDropdown && gameObject.GetComponent<TMP_Dropdown>().interactable == true)
            {
                wasEnabledDropdown = true;
                EnableChild(transform);
                return;
            }
        }
    }

    /// <summary>
    /// Post-order recursion: every descendant is handled before its parent, and the starting
    /// transform is processed last, so the control's own graphics are faded too.
    /// </summary>
    void DisableChild(Transform currentTransform)
    {
        foreach (Transform child in currentTransform)
        {
            DisableChild(child);
        }

        DisableElement(currentTransform);
    }

    void EnableChild(Transform currentTransform)
    {
        foreach (Transform child in currentTransform)
        {
            EnableChild(child);
        }

        EnableElement(currentTransform);
    }

    private void DisableElement(Transform child)
    {
        // Buttons named exactly "Remove Button" keep their interactable state, though their images
        // and texts are still faded below.
        if (child.GetComponent<Button>() != default && child.name != "Remove Button")
        {
            child.GetComponent<Button>().interactable = false;
        }

        if (child.GetComponent<Image>() != default)
        {
            Color32 prevColor = child.GetComponent<Image>().color;
            // Only alpha changes, with red, green and blue copied from the current colour; 97 of
            // 255 is roughly 38 percent opacity.
            child.GetComponent<Image>().color = new Color32(prevColor.r, prevColor.g, prevColor.b, 97);
        }

        if (child.GetComponent<RawImage>() != default)
        {
            Color32 prevColor = child.GetComponent<RawImage>().color;
            child.GetComponent<RawImage>().color = new Color32(prevColor.r, prevColor.g, prevColor.b, 97);
        }

        if (child.GetComponent<TMP_Text>() != default)
        {
            if (child.gameObject.name != "Placeholder")
            {
                Color32 prevColor = child.GetComponent<TMP_Text>().color;
                child.GetComponent<TMP_Text>().color = new Color32(prevColor.r, prevColor.g, prevColor.b, 97);
            }
            else
            {
                Color32 prevColor = child.GetComponent<TMP_Text>().color;
                // A text named "Placeholder" is faded further, to 25, so it stays dimmer than the
                // other disabled text at 97.
                child.GetComponent<TMP_Text>().color = new Color32(prevColor.r, prevColor.g, prevColor.b, 25);
            }
        }
    }

    private void EnableElement(Transform child)
    {
        // Every button in the hierarchy is made interactable, including ones named "Remove
        // Button", since no earlier per-button state is stored.
        if (child.GetComponent<Button>() != default)
        {
            child.GetComponent<Button>().interactable = true;
        }

        if (child.GetComponent<Image>() != default)
        {
            Color32 prevColor = child.GetComponent<Image>().color;
            child.GetComponent<Image>().color = new Color32(prevColor.r, prevColor.g, prevColor.b, 255);
        }

        if (child.GetComponent<RawImage>() != default)
        {
            Color32 prevColor = child.GetComponent<RawImage>().color;
            child.GetComponent<RawImage>().color = new Color32(prevColor.r, prevColor.g, prevColor.b, 255);
        }

        if (child.GetComponent<TMP_Text>() != default)
        {
            if (child.gameObject.name != "Placeholder")
            {
                Color32 prevColor = child.GetComponent<TMP_Text>().color;
                child.GetComponent<TMP_Text>().color = new Color32(prevColor.r, prevColor.g, prevColor.b, 255);
            }
            else
            {
                Color32 prevColor = child.GetComponent<TMP_Text>().color;
                // Placeholder text returns to 97 rather than 255, so it stays dimmer than entered
                // text; other alphas return to a fixed 255.
                child.GetComponent<TMP_Text>().color = new Color32(prevColor.r, prevColor.g, prevColor.b, 97);
            }
        }
    }
}
