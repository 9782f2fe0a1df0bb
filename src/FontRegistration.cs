using QuestPDF.Drawing;
using System.IO;
using UnityEngine;

public static class FontRegistration
{
    private static bool _fontsRegistered = false;

    /// <summary>
    /// Registers the Roboto-Regular.ttf font from the StreamingAssets folder 
    /// with QuestPDF's FontManager.
    /// </summary>
    public static void RegisterQuestPdfFonts()
    {
        // The flag is set only after a successful registration, so a missing file or a failure is
        // retried on the next call.
        if (_fontsRegistered)
        {
            return; // Already registered
        }

        // Every exception is caught and logged, so callers never see an exception from this
        // method.
        try
        {
            // Construct the full path to the font file
            string fontPath = Path.Combine(Application.streamingAssetsPath, "Roboto-Regular.ttf");

            // Check if the file actually exists before attempting to read it
            if (File.Exists(fontPath))
            {
                // Read the font file content and register it with QuestPDF.
                FontManager.RegisterFont(File.OpenRead(fontPath));
                
                _fontsRegistered = true;
                Debug.Log("Successfully registered Roboto font for QuestPDF.");
            }
            else
            {
                Debug.LogError("Font file not found at: " + fontPath);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Error registering font for QuestPDF: " + ex.Message);
        }
    }
}
