/*
 * Checks how SessionResult reads a '|'-separated reply row into typed fields, with the scaling of
 * force and ROM values.
 */
using System;
using Control;
using Xunit;

namespace Tests.Rules
{
    public class SessionResultTests
    {
        [Fact]
        public void ReplyRowIsReadWithForceInTenths()
        {
            var result = new SessionResult("812|12|7|4|2025-03-02 10:15:00|1|298|300|1520|2|0|1|150|250|300|3|-1");

            Assert.Equal("812", result.id);
            Assert.Equal("12", result.patientID);
            Assert.Equal(4, result.scenario);
            Assert.Equal(298, result.elapsedTime);
            Assert.Equal(300, result.setTime);
            // The force is read in tenths, so 150 gives 15, while romX keeps the 250 that was
            // sent.
            Assert.Equal(15f, result.force);
            Assert.Equal(250f, result.romX);
            Assert.Equal("3", result.institution_id);
            Assert.Equal(-1, result.second_setting);
        }

        [Fact]
        public void JointModeRomComesBackInDegrees()
        {
            // In this joint-mode row the ROM values are hundredths of a degree: 5729 gives 57.29
            // and 2865 gives 28.65.
            var result = new SessionResult("1|12|7|36|2025-03-02 10:15:00|0|60|60|10|5|3|1|0|5729|2865|3|-1");

            Assert.Equal(57.29f, result.romX, 3);
            Assert.Equal(28.65f, result.romY, 3);
        }

        [Fact]
        public void ShortRowThrows()
        {
            // A four-field row throws IndexOutOfRangeException, so fields are read by index
            // without checking how many there are.
            Assert.Throws<IndexOutOfRangeException>(() => new SessionResult("1|12|7|4"));
        }
    }
}
