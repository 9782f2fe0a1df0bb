/*
 * Plain containers for a patient report, with no logic. ReachingModeResult names one reaching mode
 * and its label/value results. PatientReportModel gathers section titles, caption labels,
 * institution header text, patient values and image byte arrays. It also holds a first and a final
 * Measurement for each assessment so the two can be compared. Reference properties left unset stay
 * null.
 */
using System.Collections.Generic;

public class ReachingModeResult
{
    public string ModeName { get; set; }
    /// <summary>
    /// A list of pairs rather than a dictionary, so display order is kept and the same label may
    /// appear twice.
    /// </summary>
    public List<KeyValuePair<string, string>> Results { get; set; }
}

public class PatientReportModel
{
    // Title Bar
    public string PatientInfoTitle { get; set; }
    public string TrainingInfoTitle { get; set; }
    public string OverviewTitle { get; set; }
    public string ReachingAssessmentTitle { get; set; }
    public string TremorAssessmentTitle { get; set; }

    //PatientInfo Label Variables
    public string NameLabel { get; set; }
    /// <summary>
    /// These captions for the patient details are kept apart from the matching value properties
    /// such as PatientName and BirthDate.
    /// </summary>
    public string BirthDateLabel { get; set; }
    public string InjuryTypeLabel { get; set; }
    public string AffectedArmLabel { get; set; }
    public string MainTitle { get; set; } 

    //Headers
    public string InstitutionName { get; set; }
    public string InstitutionAddress { get; set; }
    public string InstitutionEmail { get; set; }

    // Existing PatientInfo navigation property
    public string PatientName { get; set; }
    public string BirthDate { get; set; }
    public string InjuryType { get; set; }
    public string AffectedArm { get; set; }



    // TrainingInfo navigation property
    public List<KeyValuePair<string, string>> TrainingAndReportInfo { get; set; }

    //Overview
    public byte[] OverviewImageBytes { get; set; }
    /// <summary>
    /// Images are held as raw bytes; nothing here checks that they contain decodable image data.
    /// </summary>
    public byte[] TherapiesOverviewGraphImageBytes { get; set; }
    public string MostPlayedGameName { get; set; }

    //ProgressionScore
    public byte[] ProgressionScoreGraphImageBytes { get; set; }

    // Reaching Section Properties
    public bool ReachingDone { get; set; }
    /// <summary>
    /// Nothing ties ReachingDone to these lists, dates and graph images, so whoever fills the model
    /// has to keep them consistent.
    /// </summary>
    public List<ReachingModeResult> ReachingFirstMeasurementModes { get; set; }
    public string ReachingFirstMeasurementDate { get; set; }
    public List<ReachingModeResult> ReachingFinalMeasurementModes { get; set; }
    public string ReachingFinalMeasurementDate { get; set; }
    // Reaching Graph Section Properties
    public byte[] ReachingGraphImage1 { get; set; }
    /// <summary>
    /// There are four fixed image and description slots instead of a collection, so a fifth graph
    /// would need new properties.
    /// </summary>
    public string ReachingGraph1Description { get; set; }
    public byte[] ReachingGraphImage2 { get; set; }
    public string ReachingGraph2Description { get; set; }
    public byte[] ReachingGraphImage3 { get; set; }
    public string ReachingGraph3Description { get; set; }
    public byte[] ReachingGraphImage4 { get; set; }
    public string ReachingGraph4Description { get; set; }

    // Tremor Section Properties
    public bool TremorDone { get; set; }
    /// <summary>
    /// Like ReachingDone, TremorDone is independent of the tremor images and Measurement properties
    /// it describes.
    /// </summary>
    public byte[] TremorFirstMeasurementImage { get; set; }
    public string TremorFirstMeasurementDate { get; set; }
    public byte[] TremorFinalMeasurementImage { get; set; }
    public string TremorFinalMeasurementDate { get; set; }
    public Measurement ROMElbowFirstMeasurement { get; set; } // Nullable
    public Measurement ROMElbowFinalMeasurement { get; set; }
    public Measurement ROMShoulderFirstMeasurement { get; set; }
    public Measurement ROMShoulderFinalMeasurement { get; set; }
    public Measurement RapidBaselineFirstMeasurement { get; set; }
    public Measurement RapidBaselineFinalMeasurement { get; set; }
    public Measurement PrecisionAndMotorControlFirstMeasurement { get; set; }
    public Measurement PrecisionAndMotorControlFinalMeasurement { get; set; }
    public Measurement BimanualSynergyFirstMeasurement { get; set; }
    public Measurement BimanualSynergyFinalMeasurement { get; set; }
    public Measurement FunctionalSpeedAndReactionFirstMeasurement { get; set; }
    public Measurement FunctionalSpeedAndReactionFinalMeasurement { get; set; } 
    
    //FooterLogos
    public byte[] FooterGalterioLogoBytes { get; set; }
    public byte[] FooterEllevikLogoBytes { get; set; }

    // Stability Section Properties
    public Measurement StabilityAssistedFirstMeasurement { get; set; }
    /// <summary>
    /// Stability results follow the same first/final Measurement pairing as the assessments above.
    /// </summary>
    public Measurement StabilityAssistedFinalMeasurement { get; set; }
    public Measurement StabilityUnassistedFirstMeasurement { get; set; }
    public Measurement StabilityUnassistedFinalMeasurement { get; set; }
}
