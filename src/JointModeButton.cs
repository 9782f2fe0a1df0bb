using UnityEngine;
using UnityEngine.UI;

// This component should always be on the same GameObject as the Button it controls.
[RequireComponent(typeof(Button))]
public class JointModeButton : MonoBehaviour
{
    [SerializeField]
    private JointType jointType; // The specific type this button will set

    private JointSelect jointSelect; // The main JointSelect script to call
    private Button button;

    private void Awake()
    {
        // The listener is added in Awake, so it stays even if Setup is never called; the click
        // then logs an error.
        button = GetComponent<Button>();
        // Ask the button to run our OnButtonClick method whenever it is clicked.
        button.onClick.AddListener(OnButtonClick);
    }

    /// <summary>
    /// The JointSelect script calls this when it creates the popup, to push its reference.
    /// </summary>
    public void Setup(JointSelect selector)
    {
        jointSelect = selector;
    }

    // This method runs when the button is actually pressed
    private void OnButtonClick()
    {
        if (jointSelect != null)
        {
            // Just call the SetJoint method on JointSelect.cs and tell it which type this button represents.
            jointSelect.SetJoint(jointType);
        }
        else
        {
            Debug.LogError("JointSelect reference not set on JointModeButton!", gameObject);
        }
    }
}
