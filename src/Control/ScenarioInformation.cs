/*
 * Maps each TherapyScenarios value to what menus and loaders need: a category key or English
 * category label, a localization key and its translated name, a scene name, a second-setting type,
 * an icon, and several yes/no checks for availability and joint-mode support. Nearly all members
 * are static switches that any caller can use without an instance. GetScenarioIcon is the
 * exception: it needs the scene component, which Awake publishes through LocationPointer.
 * Localized names are built in two steps: GetName makes a key, then the GalterioLanguagesTable
 * string table translates it. The availability lists and the name, scene and icon switches all
 * cover the same 23 scenarios, so a new scenario must be added to every one of them, or some
 * lookups fall through to their default case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Control
{
    public class ScenarioInformation : MonoBehaviour
    {
        /// <summary>
        /// Icons are indexed by position and filled in the Inspector. GetScenarioIcon reads slots 0
        /// to 22, so the array needs at least 23 entries in that exact order, from Algebra at slot
        /// 0 to ReachAndMatch at slot 22.
        /// </summary>
        [SerializeField]
        private Texture[] _scenarioIcons;

        /// <summary>
        /// Stores this instance in the static LocationPointer.scenarioInformation so other code can
        /// call GetScenarioIcon on it. If several instances exist, the one whose Awake runs last is
        /// the one kept.
        /// </summary>
        private void Awake()
        {
            LocationPointer.scenarioInformation = this;
        }

        /// <summary>These functions has been added to link the same language items between our games and the BenchMarkScene (beause in the benchmaskscene we use a unique constant variable (no switch) in which we cannot use a localisation item (the call to a localisation takes several steps that cannot be defined as a constant, which results in a possible build failure). </summary>
        public static string GetCategoryKey(TherapyScenarios scenario)
        {
            // Returns a localization key, not display text. The grouping here matches
            // GetCategoryText case for case, so a change to one should be made in the other. It
            // covers more scenarios than the 23 that have scenes, such as Badminton, Kitchen or
            // Shark, so these get a category even though GetSceneName has no case for them.
            switch (scenario)
            {
                case TherapyScenarios.Algebra:
                    return "Category_Cognitive1D";
                case TherapyScenarios.SimonSays:
                    return "Category_Cognitive1D2D";

                case TherapyScenarios.Alphabet:
                case TherapyScenarios.Coloring:
                case TherapyScenarios.Dots:
                case TherapyScenarios.Match3:
                case TherapyScenarios.Memory:
                case TherapyScenarios.Puzzle:
                case TherapyScenarios.SlidePuzzle:
                case TherapyScenarios.Labyrinth:
                case TherapyScenarios.ReachAndMatch:
                    return "Category_Cognitive2D";

                case TherapyScenarios.Badminton:
                case TherapyScenarios.Bowling:
                case TherapyScenarios.TableTennis:
                case TherapyScenarios.Tennis:
                    return "Category_Sports2D";

                case TherapyScenarios.Ghost:
                case TherapyScenarios.RocketDelivery:
                case TherapyScenarios.Sar:
                case TherapyScenarios.Shark:
                case TherapyScenarios.Snowball:
                case TherapyScenarios.Space:
                case TherapyScenarios.Sup:
                case TherapyScenarios.TiltTable:
                case TherapyScenarios.WhackAMole:
                    return "Category_Fun2D";

                case TherapyScenarios.FruitPicker:
                case TherapyScenarios.Garden:
                case TherapyScenarios.Kitchen:
                case TherapyScenarios.LawnMower:
                case TherapyScenarios.Marketplace:
                case TherapyScenarios.Shop:
                    return "Category_ADL2D";

                case TherapyScenarios.BlockBreaker:
                case TherapyScenarios.FallingBlocks:
                case TherapyScenarios.Racer:
                case TherapyScenarios.Slots:
                case TherapyScenarios.TicToc:
                    return "Category_Fun1D";

                case TherapyScenarios.Fog:
                case TherapyScenarios.GermBuster:
                case TherapyScenarios.Lights:
                    return "Category_Fun1D2D";
                // Only a warning is logged, so an unlisted scenario still gets a usable key
                // instead of failing.
                default:
                    Debug.LogWarning(string.Format("Category key not defined for scenario: {0}", scenario));
                    return "Category_Uncategorized";
            }
        }

        /// <summary>
        /// Match3, for example, gives the key "Scenario_Match3". If the current table has that
        /// entry, its localized text is returned; otherwise an error is logged and the raw key is
        /// returned, so the caller still gets a readable, non-null string.
        /// </summary>
        public static string GetLocalizedScenarioName(TherapyScenarios scenario)
        {
            // GetTable returns the table directly rather than an async handle, and the null check
            // below covers the case where no table comes back.
            var table = LocalizationSettings.StringDatabase.GetTable("GalterioLanguagesTable");
            string key = GetName(scenario);

            if (table != null)
            {
                // GetEntry gives null when the key is absent from this table, which the else
                // branch reports.
                var entry = table.GetEntry(key);
                if (entry != null)
                {
                    return entry.GetLocalizedString();
                }
                else
                {
                    Debug.LogError($"Localization entry for scenario key '{key}' not found in GalterioLanguagesTable.");
                    return key; // Return key as fallback
                }
            }
            else
            {
                Debug.LogError("String table 'GalterioLanguagesTable' was null when trying to localize scenario name.");
                return key; // Return key as fallback
            }
        }

        /// <summary>
        /// Keys must exist in GalterioLanguagesTable. Lights, for example, has no case here and
        /// resolves to "Scenario_Unknown".
        /// </summary>
        private static string GetName(TherapyScenarios scenario)
        {
            // Each key is the "Scenario_" prefix plus the scenario's name, written out literally
            // per case, so renaming an enum member does not change its key.
            switch (scenario)
            {
                case TherapyScenarios.TicToc:
                    return "Scenario_TicToc";
                case TherapyScenarios.BlockBreaker:
                    return "Scenario_BlockBreaker";
                case TherapyScenarios.FallingBlocks:
                    return "Scenario_FallingBlocks";
                case TherapyScenarios.Match3:
                    return "Scenario_Match3";
                case TherapyScenarios.Racer:
                    return "Scenario_Racer";
                case TherapyScenarios.Alphabet:
                    return "Scenario_Alphabet";
                case TherapyScenarios.Marketplace:
                    return "Scenario_Marketplace";
                case TherapyScenarios.FruitPicker:
                    return "Scenario_FruitPicker";
                case TherapyScenarios.SlidePuzzle:
                    return "Scenario_SlidePuzzle";
                case TherapyScenarios.RocketDelivery:
                    return "Scenario_RocketDelivery";
                case TherapyScenarios.Shop:
                    return "Scenario_Shop";
                case TherapyScenarios.Snowball:
                    return "Scenario_Snowball";
                case TherapyScenarios.Algebra:
                    return "Scenario_Algebra";
                case TherapyScenarios.Dots:
                    return "Scenario_Dots";
                case TherapyScenarios.Fog:
                    return "Scenario_Fog";
                case TherapyScenarios.Ghost:
                    return "Scenario_Ghost";
                case TherapyScenarios.Memory:
                    return "Scenario_Memory";
                case TherapyScenarios.Puzzle:
                    return "Scenario_Puzzle";
                case TherapyScenarios.Sup:
                    return "Scenario_Sup";
                case TherapyScenarios.GermBuster:
                    return "Scenario_GermBuster";
                case TherapyScenarios.SimonSays: 
                    return "Scenario_SimonSays";
                case TherapyScenarios.Labyrinth: 
                    return "Scenario_Labyrinth";
                case TherapyScenarios.ReachAndMatch: 
                    return "Scenario_ReachAndMatch";
                // No error is logged here; GetLocalizedScenarioName logs one instead if this
                // fallback key is missing from the table.
                default:
                    return "Scenario_Unknown";
            }
        }

        /// <summary>
        /// Returns the SceneNames constant used to load the scenario, so scene strings are kept in
        /// one place. Each of the 23 available scenarios has a case. Every other enum value reaches
        /// the default, even one with a SceneNames constant such as TiltTable or Slots.
        /// </summary>
        public static string GetSceneName(TherapyScenarios scenario)
        {
            switch (scenario)
            {
                case TherapyScenarios.SimonSays:
                    return SceneNames.SimonSays;
                case TherapyScenarios.Match3:
                    return SceneNames.Match3;
                case TherapyScenarios.FallingBlocks:
                    return SceneNames.FallingBlocks;
                case TherapyScenarios.FruitPicker:
                    return SceneNames.FruitPicker;
                case TherapyScenarios.TicToc:
                    return SceneNames.TicToc;
                case TherapyScenarios.BlockBreaker:
                    return SceneNames.BlockBreaker;
                case TherapyScenarios.Racer:
                    return SceneNames.Racer;
                case TherapyScenarios.Alphabet:
                    return SceneNames.Alphabet;
                case TherapyScenarios.Marketplace:
                    return SceneNames.Marketplace;
                case TherapyScenarios.SlidePuzzle:
                    return SceneNames.SlidePuzzle;
                case TherapyScenarios.RocketDelivery:
                    return SceneNames.RocketDelivery;
                case TherapyScenarios.Shop:
                    return SceneNames.Shop;
                case TherapyScenarios.Snowball:
                    return SceneNames.Snowball;
                case TherapyScenarios.GermBuster:
                    return SceneNames.GermBuster;
                case TherapyScenarios.Algebra:
                    return SceneNames.Algebra;
                case TherapyScenarios.Dots:
                    return SceneNames.Dots;
                case TherapyScenarios.Fog:
                    return SceneNames.Fog;
                case TherapyScenarios.Ghost:
                    return SceneNames.Ghost;
                case TherapyScenarios.Memory:
                    return SceneNames.Memory;
                case TherapyScenarios.Puzzle:
                    return SceneNames.Puzzle;
                case TherapyScenarios.Sup:
                    return SceneNames.Sup;
                case TherapyScenarios.Labyrinth: 
                    return SceneNames.Labyrinth;
                case TherapyScenarios.ReachAndMatch: 
                    return SceneNames.ReachAndMatch;
                // Calling IsImplemented or IsScenarioGenerallyValid first keeps callers out of
                // this branch, since both return true for exactly the scenarios that have a case
                // above.
                default:
                    Debug.LogError(string.Format("Scenario {0} is not defined.", scenario));
                    return "";
            }
        }

        /// <summary>
        /// Picks the second-setting type for a scenario. Four picture-based scenarios share
        /// PictureTheme, while Memory, GermBuster and ReachAndMatch each have their own type. Every
        /// other scenario, including most of the 23 playable ones, gets None. Lights is listed here
        /// even though GetSceneName has no case for it.
        /// </summary>
        public static SecondSettingType GetCorrectSecondSetting(TherapyScenarios scenario)
        {
            switch (scenario)
            {
                case TherapyScenarios.Memory:
                    return SecondSettingType.MemoryTheme;
                case TherapyScenarios.GermBuster:
                    return SecondSettingType.MovementShape;
                case TherapyScenarios.SlidePuzzle:
                case TherapyScenarios.Puzzle:
                case TherapyScenarios.Fog:
                case TherapyScenarios.Lights:
                    return SecondSettingType.PictureTheme;
                case TherapyScenarios.ReachAndMatch: 
                    return SecondSettingType.ReachAndMatchTheme;
                default:
                    return SecondSettingType.None;
            }
        }

        // Adjust working scenarios here!
        [NonSerialized]
        public static readonly TherapyScenarios[] allowedOfflineScenarios = new TherapyScenarios[] {
            TherapyScenarios.TicToc,
            TherapyScenarios.SimonSays,
            TherapyScenarios.Racer,
            TherapyScenarios.Match3,
            TherapyScenarios.FallingBlocks,
            TherapyScenarios.BlockBreaker,
            TherapyScenarios.Alphabet,
            TherapyScenarios.FruitPicker,
            TherapyScenarios.Marketplace,
            TherapyScenarios.RocketDelivery,
            TherapyScenarios.Shop,
            TherapyScenarios.SlidePuzzle,
            TherapyScenarios.Snowball,
            TherapyScenarios.GermBuster,
            TherapyScenarios.Algebra,
            TherapyScenarios.Dots,
            TherapyScenarios.Fog,
            TherapyScenarios.Ghost,
            TherapyScenarios.Memory,
            TherapyScenarios.Puzzle,
            TherapyScenarios.Sup,
            TherapyScenarios.Labyrinth,
            TherapyScenarios.ReachAndMatch
        };

        /// <summary>
        /// Builds a fresh list on every call, so a caller can sort it or remove entries without
        /// affecting other callers. It holds the same 23 scenarios as allowedOfflineScenarios and
        /// IsImplemented, mostly in alphabetical order.
        /// </summary>
        public static List<TherapyScenarios> GetImplementedScenarios() {
            var implementedScenarios = new List<TherapyScenarios>();

            implementedScenarios.Add(TherapyScenarios.Algebra);
            implementedScenarios.Add(TherapyScenarios.Alphabet);
            implementedScenarios.Add(TherapyScenarios.BlockBreaker);
            implementedScenarios.Add(TherapyScenarios.Dots);
            implementedScenarios.Add(TherapyScenarios.FallingBlocks);
            implementedScenarios.Add(TherapyScenarios.Fog);
            implementedScenarios.Add(TherapyScenarios.FruitPicker);
            implementedScenarios.Add(TherapyScenarios.GermBuster);
            implementedScenarios.Add(TherapyScenarios.Ghost);
            implementedScenarios.Add(TherapyScenarios.Marketplace);
            implementedScenarios.Add(TherapyScenarios.Match3);
            implementedScenarios.Add(TherapyScenarios.Memory);
            implementedScenarios.Add(TherapyScenarios.Puzzle);
            implementedScenarios.Add(TherapyScenarios.Racer);
            implementedScenarios.Add(TherapyScenarios.RocketDelivery);
            implementedScenarios.Add(TherapyScenarios.Shop);
            implementedScenarios.Add(TherapyScenarios.SimonSays);
            implementedScenarios.Add(TherapyScenarios.SlidePuzzle);
            implementedScenarios.Add(TherapyScenarios.Snowball);
            implementedScenarios.Add(TherapyScenarios.Sup);
            implementedScenarios.Add(TherapyScenarios.TicToc);
            implementedScenarios.Add(TherapyScenarios.ReachAndMatch);
            implementedScenarios.Add(TherapyScenarios.Labyrinth);
            return implementedScenarios;
        }

        /// <summary>
        /// Tests membership in the same 23 scenarios as a switch rather than a list search, so no
        /// list is allocated. Lights, for example, returns false here even though
        /// GetCorrectSecondSetting and both category lookups have a case for it.
        /// </summary>
        public static bool IsImplemented(TherapyScenarios scenario)
        {
            switch (scenario)
            {
                case TherapyScenarios.TicToc:
                    return true;
                case TherapyScenarios.SimonSays:
                    return true;
                case TherapyScenarios.Racer:
                    return true;
                case TherapyScenarios.Match3:
                    return true;
                case TherapyScenarios.FallingBlocks:
                    return true;
                case TherapyScenarios.BlockBreaker:
                    return true;
                case TherapyScenarios.Alphabet:
                    return true;
                case TherapyScenarios.FruitPicker:
                    return true;
                case TherapyScenarios.Marketplace:
                    return true;
                case TherapyScenarios.RocketDelivery:
                    return true;
                case TherapyScenarios.Shop:
                    return true;
                case TherapyScenarios.SlidePuzzle:
                    return true;
                case TherapyScenarios.Snowball:
                    return true;
                case TherapyScenarios.GermBuster:
                    return true;
                case TherapyScenarios.Algebra:
                    return true;
                case TherapyScenarios.Dots:
                    return true;
                case TherapyScenarios.Fog:
                    return true;
                case TherapyScenarios.Ghost:
                    return true;
                case TherapyScenarios.Memory:
                    return true;
                case TherapyScenarios.Puzzle:
                    return true;
                case TherapyScenarios.Sup:
                    return true;
                case TherapyScenarios.Labyrinth:
                    return true;
                case TherapyScenarios.ReachAndMatch:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns English labels for the same grouping as GetCategoryKey. They are fixed text that
        /// bypasses the string table, so they do not follow the selected language. Fog, for
        /// example, gives "Fun 1D/2D" here and "Category_Fun1D2D" from GetCategoryKey.
        /// </summary>
        public static string GetCategoryText(TherapyScenarios scenario)
        {
            switch (scenario)
            {
                case TherapyScenarios.Algebra:
                    return "Cognitive 1D";
                case TherapyScenarios.SimonSays:
                    return "Cognitive 1D/2D";

                case TherapyScenarios.Alphabet:
                case TherapyScenarios.Coloring:
                case TherapyScenarios.Dots:
                case TherapyScenarios.Match3:
                case TherapyScenarios.Memory:
                case TherapyScenarios.Puzzle:
                case TherapyScenarios.SlidePuzzle:
                case TherapyScenarios.Labyrinth:
                case TherapyScenarios.ReachAndMatch:
                    return "Cognitive 2D";

                case TherapyScenarios.Badminton:
                case TherapyScenarios.Bowling:
                case TherapyScenarios.TableTennis:
                case TherapyScenarios.Tennis:
                    return "Sports 2D";

                case TherapyScenarios.Ghost:
                case TherapyScenarios.RocketDelivery:
                case TherapyScenarios.Sar:
                case TherapyScenarios.Shark:
                case TherapyScenarios.Snowball:
                case TherapyScenarios.Space:
                case TherapyScenarios.Sup:
                case TherapyScenarios.TiltTable:
                case TherapyScenarios.WhackAMole:
                    return "Fun 2D";

                case TherapyScenarios.FruitPicker:
                case TherapyScenarios.Garden:
                case TherapyScenarios.Kitchen:
                case TherapyScenarios.LawnMower:
                case TherapyScenarios.Marketplace:
                case TherapyScenarios.Shop:
                    return "ADL 2D";

                case TherapyScenarios.BlockBreaker:
                case TherapyScenarios.FallingBlocks:
                case TherapyScenarios.Racer:
                case TherapyScenarios.Slots:
                case TherapyScenarios.TicToc:
                    return "Fun 1D";

                case TherapyScenarios.Fog:
                case TherapyScenarios.GermBuster:
                case TherapyScenarios.Lights:
                    return "Fun 1D/2D";
                // As in GetCategoryKey, only a warning is logged; the returned placeholder here is
                // plain text rather than a key.
                default:
                    Debug.LogWarning(string.Format("Scenario {0} is not defined.", scenario));
                    return "NONE";
            }
        }
        /// <summary>
        /// Apart from Awake, this is the only member that needs an instance, which is why Awake
        /// publishes the component. Each scenario maps to a fixed slot in _scenarioIcons. Slots 0
        /// to 19 follow alphabetical order from Algebra to TicToc, then SimonSays, Labyrinth and
        /// ReachAndMatch take 20 to 22. Reordering the Inspector array changes which icon each
        /// scenario shows. Any other scenario gets null, so callers must handle a missing texture.
        /// </summary>
        public Texture GetScenarioIcon(TherapyScenarios scenario)
        {
            switch (scenario)
            {
                case TherapyScenarios.Algebra:
                    return _scenarioIcons[0];
                case TherapyScenarios.Alphabet:
                    return _scenarioIcons[1];
                case TherapyScenarios.BlockBreaker:
                    return _scenarioIcons[2];
                case TherapyScenarios.Dots:
                    return _scenarioIcons[3];
                case TherapyScenarios.FallingBlocks:
                    return _scenarioIcons[4];
                case TherapyScenarios.Fog:
                    return _scenarioIcons[5];
                case TherapyScenarios.FruitPicker:
                    return _scenarioIcons[6];
                case TherapyScenarios.GermBuster:
                    return _scenarioIcons[7];
                case TherapyScenarios.Ghost:
                    return _scenarioIcons[8];
                case TherapyScenarios.Marketplace:
                    return _scenarioIcons[9];
                case TherapyScenarios.Match3:
                    return _scenarioIcons[10];
                case TherapyScenarios.Memory:
                    return _scenarioIcons[11];
                case TherapyScenarios.Puzzle:
                    return _scenarioIcons[12];
                case TherapyScenarios.Racer:
                    return _scenarioIcons[13];
                case TherapyScenarios.RocketDelivery:
                    return _scenarioIcons[14];
                case TherapyScenarios.Shop:
                    return _scenarioIcons[15];
                case TherapyScenarios.SlidePuzzle:
                    return _scenarioIcons[16];
                case TherapyScenarios.Snowball:
                    return _scenarioIcons[17];
                case TherapyScenarios.Sup:
                    return _scenarioIcons[18];
                case TherapyScenarios.TicToc:
                    return _scenarioIcons[19];
                case TherapyScenarios.SimonSays: 
                    return _scenarioIcons[20];
                case TherapyScenarios.Labyrinth: 
                    return _scenarioIcons[21];
                case TherapyScenarios.ReachAndMatch: 
                    return _scenarioIcons[22];
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns true for exactly the same 23 scenarios as IsImplemented, written as grouped
        /// cases instead of one return per case. A scenario added to one of the two must be added
        /// to the other for them to agree.
        /// </summary>
        public static bool IsScenarioGenerallyValid(TherapyScenarios scenario) {

            switch (scenario) {
                case TherapyScenarios.Algebra:
                case TherapyScenarios.Alphabet:
                case TherapyScenarios.BlockBreaker:
                case TherapyScenarios.Dots:
                case TherapyScenarios.FallingBlocks:
                case TherapyScenarios.Fog:
                case TherapyScenarios.FruitPicker:
                case TherapyScenarios.GermBuster:
                case TherapyScenarios.Ghost:
                case TherapyScenarios.Marketplace:
                case TherapyScenarios.Match3:
                case TherapyScenarios.Memory:
                case TherapyScenarios.Puzzle:
                case TherapyScenarios.Racer:
                case TherapyScenarios.RocketDelivery:
                case TherapyScenarios.Shop:
                case TherapyScenarios.SimonSays:
                case TherapyScenarios.SlidePuzzle:
                case TherapyScenarios.Snowball:
                case TherapyScenarios.Sup:
                case TherapyScenarios.TicToc:
                case TherapyScenarios.Labyrinth:
                case TherapyScenarios.ReachAndMatch:
                    return true;
                default:
                    return false;
            }
        }

        // We also need to nuance whether or not the game has 1 semantic dimension/value or multiple values, because then 1D-dimension semantics with multiple directs are not compatible with the logic, whereas they are comptaible in online/offline mode
        public static bool Is1DGameCompatibleWithJointMode(TherapyScenarios scenario) {
            // Those that have 1D game that are compatible with the joint mode
            switch (scenario) {
                // Eight scenarios pass, and this set does not follow the category labels. Fog and
                // GermBuster (Fun 1D/2D) and Algebra and SimonSays (cognitive) sit alongside four
                // Fun 1D games, while Slots, also Fun 1D, is left out.
                case TherapyScenarios.Racer:
                case TherapyScenarios.FallingBlocks:
                case TherapyScenarios.TicToc:
                case TherapyScenarios.BlockBreaker:
                case TherapyScenarios.SimonSays:
                case TherapyScenarios.GermBuster:
                case TherapyScenarios.Fog:
                case TherapyScenarios.Algebra:
                    return true;

                // Those that are not (yet) compatible with the joint mode
                default:
                    return false;
            }
        }

        /// <summary>
        /// A narrower check: only TicToc passes. TicToc is also true in
        /// Is1DGameCompatibleWithJointMode, so any scenario true here is true there as well.
        /// </summary>
        public static bool IsOffline1DGameCompatibleWithJointMode(TherapyScenarios scenario) {
            // Only a few working scenarios yet
            switch (scenario) {
                case TherapyScenarios.TicToc:
                    return true;
                default:
                    return false;
            }
        }
    }

    // Sensor-status class that stores battery and RSSI status as floats
    public class SensorStatus
    {
        /// <summary>
        /// Readings are stored exactly as the constructor receives them, with no scaling or range
        /// check, so their units are whatever the caller passes in.
        /// </summary>
        public float batteryStatus;
        public float rssiStatus;

        public SensorStatus(float batteryStatus, float rssiStatus) {
            this.batteryStatus = batteryStatus;
            this.rssiStatus = rssiStatus;
        }
    }
}
