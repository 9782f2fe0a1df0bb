using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SoundController : MonoBehaviour
{
    [SerializeField] private AudioMixer mainMixer;
    [SerializeField] private Slider soundLevelSlider;

    // Key for saving the volume setting
    private const string SoundLevelKey = "SoundLevel";

    private void Start()
    {
        // Load the saved volume, defaulting to 1 (full volume) if it doesn't exist
        float savedVolume = PlayerPrefs.GetFloat(SoundLevelKey, 1f);

        // Set the slider's initial value without triggering the event
        if (soundLevelSlider != null)
        {
            // Setting value here fires onValueChanged only for listeners already added; the
            // listener is added below, after this.
            soundLevelSlider.value = savedVolume;
        }

        // Apply the loaded volume to the mixer
        if (mainMixer != null)
        {
            mainMixer.SetFloat("MasterVolume", LinearToDecibel(savedVolume));
        }

        // Add a listener to the slider to update the sound level when it changes
        if (soundLevelSlider != null)
        {
            soundLevelSlider.onValueChanged.AddListener(UpdateSoundLevel);
        }
    }

    // This method is called by the slider's OnValueChanged event
    public void UpdateSoundLevel(float sliderValue)
    {
        // Ensure we have a mixer to control
        if (mainMixer != null)
        {
            // Set the audio mixer volume
            mainMixer.SetFloat("MasterVolume", LinearToDecibel(sliderValue));
        }

        // Save the new volume setting immediately
        PlayerPrefs.SetFloat(SoundLevelKey, sliderValue);
        PlayerPrefs.Save();
    }

    // This is a helper function to correctly convert the 0.0001-1.0 slider value to the -80dB to 0dB range that audio mixers use.
    private float LinearToDecibel(float linear)
    {
        // The clamp stops Log10(0) from giving negative infinity; 0.0001 maps to -80 dB, 0.5 to
        // about -6 dB and 1 to 0 dB.
        return Mathf.Log10(Mathf.Max(linear, 0.0001f)) * 20f;
    }

    // This is the reverse function, to convert from the mixer's dB values back to the 0.0001-1.0 linear range.
    private float DecibelToLinear(float db)
    {
        // Inverse of LinearToDecibel: -20 dB gives 0.1.
        return Mathf.Pow(10, db / 20f);
    }
}
