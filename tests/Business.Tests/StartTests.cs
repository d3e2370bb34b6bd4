/*
 * Runs the program's entry point with no arguments, capturing its output in a StringWriter. It
 * checks that the run returns 0 and writes some text.
 */
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Start;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        [Fact]
        public void MainWithNoArgumentEndsWithZeroAndPrintsWhatTheWindowShows()
        {
            var output = new StringWriter();

            int code = Program.Run(new string[0], output);

            Assert.Equal(0, code);
            Assert.NotEqual(string.Empty, output.ToString());
        }
    }
}
