/// <summary>
/// This code stores all variables that are used throughout the code.
/// For more information about how to use scripts in Unity3D, see: https://docs.unity3d.com/Manual/CreatingAndUsingScripts.html
/// </summary>

public static class ConstantVariables
{
    /* Amount by which the games' axis' values are multiplied. 
     * - Vertical device has 2  plane directions (x and z), each with 1500 value
     * - Support device has 3 plane directions (x, y and z); each with 1000*consensusNumber value
    */
    public const float verticalPlaneMultiplier = 3000f;
    public const float supportPlaneMultiplier = 3000f;
    public const float supportShereMultiplier = 25f;
}

#region Enums
/// <summary>
/// ROM treats any value other than Left, including None, as the right arm.
/// </summary>
public enum SelectedArm { None, Right, Left }

public enum Setting2 { Disabled, ImageType, CardTheme, Pattern } // used for custom therapy programs

/// <summary>
/// Menus used for used for all scripts
/// </summary>
public enum MenusList
{
    None = -1,
    Starting,
    Login,
    Register,
    Patients,
    NewPatient,
    EditPatient,
    Main,
    InitializationHand,
    InitializationMaster,
    Assessments,
    TherapyPrograms,
    TherapyEdit,
    TherapyScenarios,
    Report,
    Graph,
    InitializationHandPicker
}

/*
 * 
 * Assessments are represented in the TBL_ASSESSMENT table by id.
 * The order of this enum should match with the table records' order.
 * */
public enum Assessments
{
    /// <summary>
    /// Numbering starts at 1 and continues implicitly, so ROM_Elbow_Flexion_Extension is 4 and
    /// ROM_Shoulder_Flexion_Extension is 5. GenericJointROM sends those IDs as strings, so
    /// inserting or reordering members breaks that match.
    /// </summary>
    Reaching = 1,
    Tracking,
    Tremor,
    ROM_Elbow_Flexion_Extension,
    ROM_Shoulder_Flexion_Extension,
    Rapid_Baseline,
    Precision_And_Motor_Control,
    Bimanual_Synergy,
    Functional_Speed_And_Reaction,
    Stability_Assisted,
    Stability_Unassisted,
}

/// <summary>
/// Joint Types used for ROM assessments
/// </summary>
public enum JointType
{
    /// <summary>
    /// With None at -1, ShoulderFlexionExtension is 0 and ElbowFlexionExtension is 3. The value is
    /// passed to dataToMatlab, so inserting members shifts the numbers it receives.
    /// </summary>
    None = -1,

    ShoulderFlexionExtension,
    ShoulderAbductionAdduction,
    ShoulderInternalExternalRotation,

    ElbowFlexionExtension,

    WristPronationSupination,
    WristUlnarRadialDeviation,
    WristFlexionExtension
}

/// <summary>
/// Device Modes used for measurements with data streaming using the Link/Pad, and are extracted using Matlab
/// </summary>
public enum DeviceMode
{
    None = -1,
    PadBimanual = 0,     // Pad bimanual mode used mainly by Course2 games
    PadUnimanual = 1,    // Pad unimanual mode, not currently used
    VerticalBimanual = 2,// Vertical bimanual used mainly by Course1 games
    VerticalUnimanual = 3,//Vertical unimanual used mainly by cognitive games
    SupportSphere = 4,   // Support sphere mode  used mainly by Course3 games, not rendered in game as unity does not have a sphere shape.
    /// <summary>
    /// The mode the ROM assessment sets before capturing.
    /// </summary>
    JointMode = 5,
    MixedMode = 6
}

public enum Difficulty { Easy, Medium, Hard, Custom }

/// <summary>
/// TherapyScenarios used everywhere almost in the project, stored in the table TBL_THERAPY_SCENARIO and referenced using id
/// </summary>
public enum TherapyScenarios
{
    /// <summary>
    /// None is 0, so the real scenarios start at 1 and number on in declaration order. Adding
    /// members anywhere but the end shifts every later id.
    /// </summary>
    None = 0,
    Algebra = 1,
    Alphabet,
    Badminton,
    BlockBreaker,
    Bowling,
    Coloring,
    Dots,
    FallingBlocks,
    Fog,
    FruitPicker,
    Garden,
    GermBuster, 
    Ghost,
    Kitchen,
    LawnMower,
    Lights,
    Marketplace,
    Match3,
    Memory,
    Puzzle,
    Racer,
    RocketDelivery,
    Sar,
    Shark,
    Shop,
    SimonSays,
    SlidePuzzle,
    Slots,
    Snowball,
    Space,
    Sup,
    TableTennis,
    Tennis,
    TicToc,
    TiltTable,
    WhackAMole,
    Labyrinth,
    ReachAndMatch
}

public enum MovementDirection { None = -1, Vertical, Horizontal, BothDirections }

/// <summary>
/// The directions of reaching targets
/// </summary>
public enum ReachingDirection
{
    North,
    NorthEast,
    East,
    SouthEast,
    South,
    SouthWest,
    West,
    NorthWest
}

public enum SecondSettingType { None = -1, MemoryTheme, PictureTheme, MovementShape, ReachAndMatchTheme }

/// <summary>
/// The parameters used by each therapy scenario
/// </summary>
public enum Parameters
{
    Performance, // ritmičnost
    Optimality, // optimalnost
    Velocity, // hitrost
    Deviation, // odstopanje
    Smoothnes, // gladkost
    Support, //uporaba ortoze
    MovementTime, // gibalni čas
    MQI // MQI
};

public enum LeanProp
{
    position,
    localPosition,
    x,
    y,
    z,
    localX,
    localY,
    localZ,
    scale,
    color
}

#endregion
