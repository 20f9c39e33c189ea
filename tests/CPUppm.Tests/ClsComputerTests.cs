/*
 * Checks ClsComputer's two saved forms, config bytes and '|'-separated upload text, and the user
 * name set when reading them back. It also checks the total score, the padded name, CPU model
 * extraction and the ranking row. Sample is an i7-8700K machine whose scores total 115.
 */
using System;
using Xunit;

namespace CPUppm.Tests {
    public class ClsComputerTests {
        static ClsComputer Sample() {
            var cp = new ClsComputer {
                SystemInfo = "Microsoft Windows 10.0.19045",
                CpuName = "Intel(R) Core(TM) i7-8700K CPU @ 3.70GHz",
                CpuManufacturer = "GenuineIntel",
                CpuMaxClockSpeed = 3700,
                CpuNumberOfCores = 6,
                CpuNumberOfLogicalProcessors = 12
            };
            cp.Score = new[] { 100, 200, 300, 400, 50 };
            return cp;
        }

        [Fact]
        public void ConfigBytesReadBackUnderTheGivenName() {
            var cp = Sample();
            cp.SystemInfo = "Debian GNU/Linux 12 (bookworm) 中文";
            // The bytes constructor keeps the name as given, and scores and upload text must
            // survive non-ASCII system text.
            var back = new ClsComputer("Coputer", cp.ToBytes());
            Assert.Equal("Coputer", back.UserName);
            Assert.Equal(cp.Score, back.Score);
            Assert.Equal(cp.ToUpLoad(), back.ToUpLoad());
        }

        [Fact]
        public void UploadTextReadsBackWithTheNameReshaped() {
            var cp = Sample();
            cp.CpuName = "Intel® Core™ i7-8700K CPU @ 3.70GHz";
            // Upload text is five scores, then six machine fields, with ® and ™ dropped from the
            // CPU name.
            Assert.Equal("100|200|300|400|50|Microsoft Windows 10.0.19045|Intel Core i7-8700K CPU @ 3.70GHz|GenuineIntel|3700|6|12", cp.ToUpLoad());

            // The expected names fit this rule: keep what comes before the first underscore, add _
            // and the model, then keep the last 24 characters, so 26 letters plus _I8700K (33
            // characters) lose their first nine.
            var back = new ClsComputer("DESKTOP_OLDSUFFIX_X", cp.ToUpLoad());
            Assert.Equal("DESKTOP_I8700K", back.UserName);
            Assert.Equal(cp.Score, back.Score);
            Assert.Equal("JKLMNOPQRSTUVWXYZ_I8700K", new ClsComputer("ABCDEFGHIJKLMNOPQRSTUVWXYZ", cp.ToUpLoad()).UserName);
            // Text with fewer than eleven fields must throw.
            Assert.ThrowsAny<Exception>(() => new ClsComputer("x", "1|2|3|4|5|only six"));
        }

        [Fact]
        public void TotalWeighsTheSixteenThreadScoreThreeTimesAndTruncates() {
            var cp = new ClsComputer { Score = new[] { 1, 2, 3, 4, 5 } };
            // With the fifth score tripled, 1+2+3+4+15 is 25; a tenth of that is 2.5, truncated to
            // 2.
            Assert.Equal(2, cp.TotalScore());
        }

        [Fact]
        public void ShownNameIsAlwaysTwentyTwoCharacters() {
            var cp = new ClsComputer { UserName = "PC_I8700K" };
            // A short name is padded on the right to 22 characters; the 31-character name keeps
            // only its last 22.
            Assert.Equal("PC_I8700K             ", cp.ShowUserName());
            cp.UserName = "A-very-long-machine-name_I8700K";
            Assert.Equal("ng-machine-name_I8700K", cp.ShowUserName());
        }

        [Theory]
        [InlineData("Intel(R) Core(TM) i7-8700K CPU @ 3.70GHz", "I8700K")]
        [InlineData("Intel(R) Pentium(R) 4 CPU 3.00GHz", "4")]
        [InlineData("Intel(R) Xeon(R) Processor", "Intel")]
        [InlineData("(@)", "Unknown")]
        [InlineData(" ", "Unknown")]
        public void CpuModelIsTakenFromTheName(string cpuName, string model) {
            Assert.Equal(model, ClsComputer.ExtractCpuModel(cpuName));
        }

        [Fact]
        public void RankingRowShowsTheSixteenThreadScoreTimesThree() {
            var cp = Sample();
            cp.UserName = "PC_I8700K";
            // The row holds the rank, the padded name, the total 115, the first four scores and
            // the fifth tripled to 150.
            Assert.Equal("No.3\tPC_I8700K             \t\t115\t\t100\t200\t300\t400\t150", cp.ToShow(3));
        }
    }
}
