/*
 * Checks how GameElement turns five strings into scenario, minutes, difficulty, joint and second
 * setting, including the defaults used when a string can't be read.
 */
using Games;
using Tests.Support;
using Xunit;

namespace Tests.Rules
{
    public class GameElementTests : EngineTest
    {
        [Fact]
        public void StringsMapToScenarioDifficultyAndJointAndADotInTheMinutesAddsHalfAMinute()
        {
            var element = new GameElement("18", "5", "2", "3", "0");

            Assert.Equal((TherapyScenarios)18, element.scenario);
            Assert.Equal(Difficulty.Hard, element.difficulty);
            Assert.Equal(JointType.ElbowFlexionExtension, element.jointType);
            Assert.Equal(0, element.secondSetting);
            // The minutes field "2" gives 120 s, and "2." gives 150 s: a dot adds 30 s to the
            // whole minutes. ".5" gives 0 + 30 s, so digits after the dot are not read as a
            // fraction.
            Assert.Equal(120, new GameElement("4", "2", "1", "8", "-1").duration);
            Assert.Equal(150, new GameElement("4", "2.", "1", "8", "-1").duration);
            Assert.Equal(30, new GameElement("4", ".5", "1", "8", "-1").duration);
        }

        [Fact]
        public void UnreadableFieldsFallBackToDefaults()
        {
            // Unreadable text falls back to scenario None, 0 s, Medium, joint None and second
            // setting -1.
            var element = new GameElement("x", "", "abc", "", "?");

            Assert.Equal(TherapyScenarios.None, element.scenario);
            Assert.Equal(0, element.duration);
            Assert.Equal(Difficulty.Medium, element.difficulty);
            Assert.Equal(JointType.None, element.jointType);
            Assert.Equal(-1, element.secondSetting);
        }
    }
}
